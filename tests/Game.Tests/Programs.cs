/*
 * Starts the server program on two free loopback ports and launches app processes that each have
 * their own data folder and a fixed command script on standard input. Server output goes into a
 * locked buffer that tests poll through Until. Each app's output is read asynchronously from
 * launch and kept in a table keyed by its process, so Finish can return it once the app quits.
 * Dispose kills the server's process tree and deletes every folder Device handed out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Game.Tests
{
    /// <summary>The server stand-in and the app as separate programs, started the way the README says, on free loopback ports.</summary>
    public sealed class Programs : IDisposable
    {
        readonly Process server;
        /// <summary>
        /// Written by the output event on another thread and read by ServerConsole, so both lock
        /// it.
        /// </summary>
        readonly StringBuilder serverConsole = new StringBuilder();
        readonly List<string> dataPaths = new List<string>();
        /// <summary>
        /// Query-style settings passed to each app, quoted, as its only argument.
        /// </summary>
        public readonly string Settings;

        public Programs(string seedFile = null)
        {
            int port = AppFixture.FreePort(), httpPort = AppFixture.FreePort();
            Settings = "server=127.0.0.1&port=" + port + "&http=127.0.0.1:" + httpPort;
            // The server takes its game port and HTTP port, plus a quoted seed file when one is
            // given.
            server = Start("ServerStandIn.dll", port + " " + httpPort + (seedFile == null ? "" : " \"" + seedFile + "\""));
            server.OutputDataReceived += (s, e) => { lock (serverConsole) serverConsole.AppendLine(e.Data); };
            server.BeginOutputReadLine();
            // Waits up to about 10 s for the startup line; it does not fail if the line never
            // comes.
            Until(() => ServerConsole.Contains("game server on"));
        }

        /// <summary>
        /// Returns a copy of the buffer, so callers can search it while more lines arrive.
        /// </summary>
        public string ServerConsole { get { lock (serverConsole) return serverConsole.ToString(); } }

        static Process Start(string dll, string arguments, string dataPath = null)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", dll + " " + arguments)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // Points the app at its own device folder; the server is started without one.
            if (dataPath != null) info.Environment["UNITY_DATA_PATH"] = dataPath;
            info.Environment["TZ"] = "Asia/Kolkata"; // the app reads server times as India time (Utilities.GetDateTime)
            Process process = Process.Start(info);
            // The empty handler with BeginErrorReadLine keeps draining standard error, so a full
            // pipe cannot stop the process.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            return process;
        }

        public static void Until(Func<bool> condition)
        {
            // At most 200 checks, 50 ms apart, so about 10 s; it returns quietly when time runs
            // out.
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
        }

        /// <summary>A data folder of its own, as one device has.</summary>
        public string Device()
        {
            // A fresh GUID folder name for each call; the folder is not created here.
            string path = Path.Combine(Path.GetTempPath(), "chess-device-" + Guid.NewGuid().ToString("N"));
            // Recorded so Dispose can delete it.
            dataPaths.Add(path);
            return path;
        }

        /// <summary>Starts the app, types the commands, and gives what it printed once it has quit.</summary>
        public string Run(string device, params string[] commands)
        {
            return Finish(Launch(device, commands));
        }

        public Process Launch(string device, params string[] commands)
        {
            return LaunchWith(Settings, device, commands);
        }

        /// <summary>Starts the app from a launch URL whose query adds to the settings.</summary>
        public Process LaunchWith(string settings, string device, params string[] commands)
        {
            Process app = Start("ChessAcademy.dll", "\"" + settings + "\"", device);
            // "quit" is added as the last command so the app ends its script, and closing stdin
            // marks the end of the input.
            app.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            app.StandardInput.Close();
            outputs.Add(app, app.StandardOutput.ReadToEndAsync()); // read as it comes: a full pipe would stop the app's frames
            return app;
        }

        /// <summary>
        /// Maps each launched process object to its pending read; an entry lasts only as long as
        /// the Process it belongs to.
        /// </summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Process, System.Threading.Tasks.Task<string>> outputs = new System.Runtime.CompilerServices.ConditionalWeakTable<Process, System.Threading.Tasks.Task<string>>();

        public static string Finish(Process app)
        {
            // A process not launched through LaunchWith falls back to a blocking read; either way
            // the output is complete at end of stream, before the exit wait of up to 60 s.
            string output = outputs.TryGetValue(app, out System.Threading.Tasks.Task<string> read) ? read.Result : app.StandardOutput.ReadToEnd();
            app.WaitForExit(60000);
            return output;
        }

        /// <summary>The last screen the app printed.</summary>
        public static string LastScreen(string output)
        {
            int start = output.LastIndexOf("--- screen ---", StringComparison.Ordinal);
            // The text from the last marker on, marker included, or "" if nothing was printed.
            return start < 0 ? "" : output.Substring(start);
        }

        public static string[] LogIn(string loginId, string password)
        {
            // Opens the login view, fills in both fields, submits, and leaves 3 s for the answer.
            return new[]
            {
                "wait 2",
                "call LoginController/layer1/RegistrationView LoginClicked",
                "wait 0.5",
                "type LoginController/layer1/LoginView/emailOrMobile " + loginId,
                "type LoginController/layer1/LoginView/password " + password,
                "call LoginController/layer1/LoginView LoginClicked",
                "wait 3",
            };
        }

        /// <summary>
        /// Appends more commands after an existing script.
        /// </summary>
        public static string[] Then(string[] first, params string[] more) { return first.Concat(more).ToArray(); }

        public void Dispose()
        {
            // Kill(true) ends the server together with any child processes.
            if (!server.HasExited) server.Kill(true);
            // Folders that were never created raise a DirectoryNotFoundException, an IOException,
            // and are skipped like locked ones.
            foreach (string path in dataPaths)
                try { Directory.Delete(path, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
