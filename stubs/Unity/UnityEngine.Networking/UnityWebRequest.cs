// Stand-in for UnityEngine.Networking: UnityWebRequest over real HTTP (System.Net.Http), completed on the engine's main thread; download and upload handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// While a request is in flight the progress stays 0 until it is done, unlike Unity, which
        /// reports the share of the body received so far.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };
        CancellationTokenSource cancel;
        UnityWebRequestAsyncOperation operation;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public float downloadProgress { get { return isDone ? 1f : operation == null ? -1f : 0f; } }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null); }

        /// <summary>Starts the request; its result is set, and the operation completed, on the main thread at the frame after the response.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            operation = new UnityWebRequestAsyncOperation();
            cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            HttpRequestMessage message;
            try { message = BuildMessage(); }
            catch (Exception e) { Finish(Result.ConnectionError, e.Message, null); return operation; }
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(message, cancel.Token))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        int code = (int)response.StatusCode;
                        string failure = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null;
                        Engine.Post(() => Finish(failure == null ? Result.Success : Result.ProtocolError, failure, body));
                    }
                }
                catch (OperationCanceledException)
                {
                    Engine.Post(() => Finish(Result.ConnectionError, cancel.IsCancellationRequested && timeout > 0 ? "Request timeout" : "Request aborted", null));
                }
                catch (Exception e)
                {
                    Engine.Post(() => Finish(Result.ConnectionError, "Cannot connect to destination host (" + e.GetBaseException().Message + ")", null));
                }
            });
            return operation;
        }

        HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
            }
            return message;
        }

        void Finish(Result outcome, string failure, byte[] body)
        {
            if (isDone) return;
            result = outcome;
            error = failure;
            if (body != null)
            {
                try { downloadHandler?.Receive(body); }
                catch (Exception e) { result = Result.DataProcessingError; error = e.Message; }
            }
            isDone = true;
            operation.Complete();
        }

        public void Dispose()
        {
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        internal void Receive(byte[] body)
        {
            Completed(body);
        }

        /// <summary>What the handler does with the whole body once it has arrived.</summary>
        protected virtual void Completed(byte[] body) { }
        public virtual void Dispose() { }
    }

    /// <summary>
    /// The body is discarded in this stub, unlike Unity, whose DownloadHandlerBuffer keeps it in
    /// its data and text properties.
    /// </summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        protected override void Completed(byte[] body) { File.WriteAllBytes(path, body); }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }
}
