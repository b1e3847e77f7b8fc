// Stand-in for the chess academy game server: the HTTP calls of the app (forgot password, support)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public class HttpServer
    {
        private const string passwordLetters = "abcdefghjkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private readonly State state;
        private readonly HttpListener listener = new HttpListener();

        public HttpServer(State state, int port)
        {
            this.state = state;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    serve(listener.GetContext());
                }
            }) { IsBackground = true }.Start();
        }

        private void serve(HttpListenerContext context)
        {
            Dictionary<string, string> parameters = readParameters(context.Request);
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            Console.WriteLine("HTTP " + context.Request.HttpMethod + " " + path);
            string answer;
            int status = 200;
            lock (state)
            {
                switch (path)
                {
                    case "/admin-module/forgotpassword":
                        answer = forgotPassword(parameters.GetValueOrDefault("email", ""));
                        break;
                    case "/admin-module/sendSupport":
                        Console.WriteLine("support request: " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
                        answer = "ok";
                        break;
                    case "/admin-module/savePuzzle":
                        state.SaveSystemPuzzle(parameters);
                        answer = ""; // the app reads an empty answer as success
                        break;
                    default:
                        status = 404;
                        answer = "not found";
                        break;
                }
            }
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        // The login id comes as "email", an email address or a mobile number; the console stands in for the mail
        private string forgotPassword(string loginId)
        {
            loginId = State.CleanLoginId(loginId);
            Account account = loginId.Contains("@") ? state.FindByLoginId(loginId, "") : state.FindByLoginId("", loginId);
            if (account == null)
            {
                Console.WriteLine("forgot password: no account " + loginId);
                return "false";
            }
            string temporary = new string(Enumerable.Range(0, 8).Select(i => passwordLetters[Random.Shared.Next(passwordLetters.Length)]).ToArray());
            account.password = State.MD5Hash(temporary);
            account.isTemporaryPassword = true;
            Console.WriteLine("mail to " + loginId + " (player " + account.playerId + "): your temporary password is " + temporary);
            return "true";
        }

        // Parameters from the query, and from a form, multipart form or JSON body
        private static Dictionary<string, string> readParameters(HttpListenerRequest request)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            addAll(parameters, request.QueryString);
            if (!request.HasEntityBody)
            {
                return parameters;
            }
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                body = reader.ReadToEnd();
            }
            string contentType = request.ContentType ?? "";
            if (contentType.StartsWith("multipart/form-data"))
            {
                string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + "boundary=".Length).Trim('"');
                foreach (string part in body.Split(boundary))
                {
                    Match name = Regex.Match(part, "name=\"([^\"]*)\"");
                    int start = part.IndexOf("\r\n\r\n");
                    if (name.Success && start >= 0)
                    {
                        parameters[name.Groups[1].Value] = part.Substring(start + 4).TrimEnd('\r', '\n');
                    }
                }
            }
            else if (body.TrimStart().StartsWith("{"))
            {
                foreach (JProperty property in JObject.Parse(body).Properties())
                {
                    parameters[property.Name] = property.Value.Type == JTokenType.String ? (string)property.Value : property.Value.ToString();
                }
            }
            else
            {
                addAll(parameters, HttpUtility.ParseQueryString(body));
            }
            return parameters;
        }

        private static void addAll(Dictionary<string, string> parameters, NameValueCollection values)
        {
            foreach (string key in values.AllKeys.Where(k => k != null))
            {
                parameters[key] = values[key];
            }
        }
    }
}
