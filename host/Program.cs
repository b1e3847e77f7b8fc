// The start: plays Unity's part. Reads the settings, declares the scenes, loads scene 0 and runs the engine loop.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public const string DefaultSettings = "server=127.0.0.1&port=9100&http=127.0.0.1:9101";

    public static int Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : DefaultSettings);
        EngineConsole.Run(Console.In, Console.Out);
        return 0;
    }

    /// <summary>What launching the app does: the settings arrive as the launch URL's query, then scene 0 loads.</summary>
    public static void Start(string settings)
    {
        Application.absoluteURL = "chessacademy://launch?" + settings;
        SceneTable.Declare();
        SceneManager.LoadScene(0);
    }
}
