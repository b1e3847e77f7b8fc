/*
 * Starts the app inside the test process, the way its host does: persistent data goes to a new
 * temp folder, and the server and HTTP addresses point at free loopback ports with nothing
 * listening. One instance is shared by the "app" collection, and tests in the assembly run one at
 * a time because the fixture sets static engine state. Dispose unloads the scene and removes the
 * data folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>The app started in this process the way the host starts it, with no server behind its address.</summary>
    public class AppFixture : IDisposable
    {
        readonly string dataPath = Path.Combine(Path.GetTempPath(), "chess-tests-" + Guid.NewGuid().ToString("N"));

        public AppFixture()
        {
            // The path is set before PlayerPrefs.Reload, so the preferences are read from the new
            // empty folder.
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Reload();
            Program.Start("server=127.0.0.1&port=" + FreePort() + "&http=127.0.0.1:" + FreePort());
            // Ten frames give the startup code a chance to run before any test uses the app.
            Frames(10);
        }

        public static int FreePort()
        {
            // Port 0 makes the system choose a free loopback port, which is read back and then
            // released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Frame();
        }

        public static string Screen()
        {
            StringWriter screen = new StringWriter();
            // Writes the current dump into the writer, which a test can then search as text.
            EngineConsole.Show(screen);
            return screen.ToString();
        }

        public void Dispose()
        {
            Engine.UnloadScene();
            // An IOException while deleting is ignored, so a folder that is still locked does not
            // fail Dispose.
            try { Directory.Delete(dataPath, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Test classes marked with this collection name share a single AppFixture.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
