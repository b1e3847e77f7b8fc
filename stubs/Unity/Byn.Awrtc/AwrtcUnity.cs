// Stand-in for Byn.Awrtc.Unity and Byn.Unity.Examples: the call factory, video devices (the machine's cameras plus the app's virtual ones) and the media network it creates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace Byn.Awrtc.Unity
{
    public class UnityCallFactory
    {
        public enum LogLevel { Info }

        static UnityCallFactory instance;
        bool loudspeaker;

        public static UnityCallFactory Instance { get { return instance; } }
        public UnityVideoInput VideoInput { get; } = new UnityVideoInput();

        /// <summary>Nothing native is loaded here, so the factory is ready at once.</summary>
        public static void EnsureInit(Action onReady, Action<string> onFailed)
        {
            if (instance == null) instance = new UnityCallFactory();
            onReady?.Invoke();
        }

        /// <summary>The stand-in writes no log.</summary>
        public void RequestLogLevel(LogLevel level) { }
        public IMediaNetwork CreateMediaNetwork(NetworkConfig config) { return new StandInMediaNetwork(config, VideoInput); }

        public string[] GetVideoDevices() { return WebCamTexture.devices.Select(d => d.name).Concat(VideoInput.DeviceNames).ToArray(); }
        public bool IsFrontFacing(string device) { return WebCamTexture.devices.Any(d => d.name == device && d.isFrontFacing); }
        public string GetDefaultVideoDevice() { return WebCamTexture.devices.Select(d => d.name).FirstOrDefault(); }
        public bool CanSelectVideoDevice() { return !Application.isMobilePlatform; }
        public bool GetLoudspeakerStatus() { return loudspeaker; }
        public void SetLoudspeakerStatus(bool state) { loudspeaker = state; }
    }

    /// <summary>Virtual cameras the app feeds with textures.</summary>
    public class UnityVideoInput
    {
        readonly Dictionary<string, VideoFrame> devices = new Dictionary<string, VideoFrame>();

        internal IEnumerable<string> DeviceNames { get { return devices.Keys; } }

        /// <summary>Adds a virtual camera; the frames fed to it keep their own size.</summary>
        public void AddDevice(string name, int width, int height, int fps) { if (!devices.ContainsKey(name)) devices[name] = null; }

        public bool UpdateFrame(string name, Texture2D texture, int rotation, bool reverseRows)
        {
            if (texture == null || !devices.ContainsKey(name)) return false;
            int w = texture.width, h = texture.height;
            Color[] pixels = texture.GetPixels();
            byte[] buffer = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    int row = reverseRows ? h - 1 - y : y;
                    int i = (row * w + x) * 4;
                    buffer[i] = c.r; buffer[i + 1] = c.g; buffer[i + 2] = c.b; buffer[i + 3] = c.a;
                }
            devices[name] = new VideoFrame(buffer, w, h, rotation);
            return true;
        }

        internal IFrame LatestFrame(string name) { return name != null && devices.TryGetValue(name, out VideoFrame f) ? f : null; }
        internal bool Has(string name) { return name != null && devices.ContainsKey(name); }
    }

    class VideoFrame : IFrame
    {
        public VideoFrame(byte[] buffer, int width, int height, int rotation) { Buffer = buffer; Width = width; Height = height; Rotation = rotation; }
        public byte[] Buffer { get; }
        public int Width { get; }
        public int Height { get; }
        public int Rotation { get; }
        public FramePixelFormat Format { get { return FramePixelFormat.ABGR; } }
        public void Dispose() { }
    }

    /// <summary>
    /// Listening on an address connects to the signalling server's host and port (TCP): ServerInitialized once it accepts,
    /// ServerInitFailed when it refuses or cannot be reached. No peer can be reached from here: every outgoing connection
    /// ends in ConnectionFailed, so no remote media or data ever arrives.
    /// The local video is the frame last fed to the configured virtual device, if any.
    /// </summary>
    class StandInMediaNetwork : IMediaNetwork
    {
        readonly NetworkConfig config;
        readonly UnityVideoInput videoInput;
        readonly Queue<NetworkEvent> pending = new Queue<NetworkEvent>();
        readonly Queue<NetworkEvent> events = new Queue<NetworkEvent>();
        MediaConfig media;
        MediaConfigurationState state = MediaConfigurationState.NoConfiguration;
        string configError;
        string serverAddress;
        TcpClient signalling;
        Task listening;
        short nextId = 1;
        bool mute;
        bool disposed;

        public StandInMediaNetwork(NetworkConfig config, UnityVideoInput videoInput) { this.config = config; this.videoInput = videoInput; }

        public void Configure(MediaConfig config)
        {
            media = config;
            state = MediaConfigurationState.InProgress;
            configError = null;
        }

        public MediaConfigurationState GetConfigurationState() { return state; }
        public string GetConfigurationError() { return configError; }

        public void StartServer(string address)
        {
            if (serverAddress != null || string.IsNullOrEmpty(address) || !Uri.TryCreate(config.SignalingUrl, UriKind.Absolute, out Uri url))
            {
                pending.Enqueue(new NetworkEvent(NetEventType.ServerInitFailed, ConnectionId.INVALID, null, address));
                return;
            }
            serverAddress = address;
            signalling = new TcpClient();
            listening = signalling.ConnectAsync(url.Host, url.Port);
        }

        public ConnectionId Connect(string address)
        {
            ConnectionId id = new ConnectionId(nextId++);
            pending.Enqueue(new NetworkEvent(NetEventType.ConnectionFailed, id, null, address));
            return id;
        }

        public bool SendData(ConnectionId id, byte[] data, int offset, int length, bool reliable) { return false; }

        public void Update()
        {
            if (disposed) return;
            if (state == MediaConfigurationState.InProgress)
            {
                bool knownDevice = string.IsNullOrEmpty(media.VideoDeviceName) || videoInput.Has(media.VideoDeviceName)
                    || WebCamTexture.devices.Any(d => d.name == media.VideoDeviceName);
                state = !media.Video || knownDevice ? MediaConfigurationState.Success : MediaConfigurationState.Failed;
                if (state == MediaConfigurationState.Failed) configError = "Video device not found: " + media.VideoDeviceName;
            }
            if (listening != null && listening.IsCompleted)
            {
                bool reached = listening.Status == TaskStatus.RanToCompletion;
                pending.Enqueue(new NetworkEvent(reached ? NetEventType.ServerInitialized : NetEventType.ServerInitFailed, ConnectionId.INVALID, null, serverAddress));
                if (!reached) serverAddress = null;
                listening = null;
            }
            while (pending.Count > 0) events.Enqueue(pending.Dequeue());
        }

        public void Flush() { }
        public bool Dequeue(out NetworkEvent evt)
        {
            if (events.Count > 0) { evt = events.Dequeue(); return true; }
            evt = default(NetworkEvent);
            return false;
        }

        public IFrame TryGetFrame(ConnectionId id)
        {
            if (id != ConnectionId.INVALID || media == null || !media.Video || state != MediaConfigurationState.Success) return null;
            return videoInput.LatestFrame(media.VideoDeviceName);
        }

        /// <summary>No remote audio ever plays, so there is nothing to set a volume on.</summary>
        public void SetVolume(double volume, ConnectionId id) { }
        public void SetMute(bool mute) { this.mute = mute; }
        public bool IsMute() { return mute; }

        public void Dispose()
        {
            disposed = true;
            serverAddress = null;
            signalling?.Dispose();
            pending.Clear();
            events.Clear();
        }
    }
}

namespace Byn.Unity.Examples
{
    /// <summary>The vendor's example call screen; the app only names its type (a prefab registered for it).</summary>
    public class CallApp : MonoBehaviour { }

    /// <summary>Turns frames into textures; this stand-in keeps none, so there is nothing to free.</summary>
    public class FrameProcessor : MonoBehaviour
    {
        public void FreeAll() { }
    }
}
