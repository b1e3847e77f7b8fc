/*
 * Desktop implementation of the native-call layer. It opens a downloaded installer through the
 * operating system shell and keeps the Stockfish executable in Unity's persistent data folder.
 * Before each evaluation it runs a short test session with that engine over redirected standard
 * streams. The move-list and best-move overrides pass straight to the base class.
 */
using UnityEngine;
using Ookii.Dialogs;
using System.Net.NetworkInformation;

using System;
using System.Linq;

using System.Diagnostics;
using CommonLib;

public class StandaloneNativeCall : BaseNativeCall
{
    public override void InstallDownloadedApp()
    {
        // Shell execution lets the operating system open the file with whatever handler is
        // registered for its type.
        var processInfo = new ProcessStartInfo
        {
            UseShellExecute = true,
            FileName = GetDownloadedAppLocation()
        };
        var process = Process.Start(processInfo);
    }

    public override void CopyStockfishEngine()
    {
        // Places the engine where GetStockfishEngineLocation looks for it; both use the persistent
        // data path and the same file name.
        Utilities.MoveToWritableFolder("stockfish.exe", "stockfish.exe", Application.persistentDataPath);
    }

    public override string GetStockfishEngineLocation()
    {
        return Application.persistentDataPath + "/" + "stockfish.exe";
    }

    public override string GetEvalScore(string fen, string moves, int timeToCheckInMilli)
    {
        // Runs synchronously and catches its own errors, so the base evaluation still follows even
        // when the test session fails.
        setupStockfish();
        return base.GetEvalScore(fen, moves, timeToCheckInMilli);
    }

    public override string GetBestMoveListWithScore(string fen, string moves, int timeToCheckInMilli)
    {
        return base.GetBestMoveListWithScore(fen, moves, timeToCheckInMilli);
    }

    public override string GetBestMoveList(string fen, string moves, int timeToCheckInMilli)
    {
        return base.GetBestMoveList(fen, moves, timeToCheckInMilli);
    }

    public override string GetNextBestMove(string fen, string moves, int timeToCheckInMilli)
    {
        return base.GetNextBestMove(fen, moves, timeToCheckInMilli);
    }

    /// <summary>
    /// Starts the engine with all three standard streams redirected, which requires UseShellExecute
    /// to be false. It completes the UCI handshake, then searches a fixed position for 1000 ms at
    /// skill level 20. It shows the returned move in a toast, sends quit and blocks until the
    /// process exits.
    /// </summary>
    void setupStockfish()
    {
        try
        {
            System.Diagnostics.Process stockfishProcess = new System.Diagnostics.Process();

            stockfishProcess.StartInfo.FileName = GetStockfishEngineLocation();
            stockfishProcess.StartInfo.UseShellExecute = false;
            stockfishProcess.StartInfo.RedirectStandardError = true;
            stockfishProcess.StartInfo.RedirectStandardInput = true;
            stockfishProcess.StartInfo.RedirectStandardOutput = true;

            // Start the process
            stockfishProcess.Start();
            sendCommand("uci", stockfishProcess);

            // Reads lines until one contains uciok, the engine's signal that it accepts commands;
            // if the stream ends first, ReadLine returns null and the Contains call throws, which
            // the catch below handles.
            string tempOutput = stockfishProcess.StandardOutput.ReadLine();
            while (tempOutput.Contains("uciok") == false)
            {
                tempOutput = stockfishProcess.StandardOutput.ReadLine();
            }

            sendCommand("ucinewgame", stockfishProcess);
            sendCommand("setoption name Skill Level value 20", stockfishProcess);

            sendCommand("position fen r1b2nk1/ppq2ppp/8/1BP1p1NQ/5p2/8/PP3PPP/3R2K1 w - - 0 1 moves "
            , stockfishProcess);
            sendCommand("go movetime 1000", stockfishProcess);

            tempOutput = stockfishProcess.StandardOutput.ReadLine();
            while (tempOutput.Contains("bestmove") == false)
            {
                tempOutput = stockfishProcess.StandardOutput.ReadLine();
            }
            // A reply such as "bestmove e2e4 ponder e7e5" splits on spaces, and index 1 yields
            // "e2e4".
            string bestMove = tempOutput.Split(' ')[1];
            Toast.Instance.ShowToast(GetStockfishEngineLocation() + " : " + bestMove, 200, Toast.DisplayPosition.Middle);

            sendCommand("quit", stockfishProcess);
            stockfishProcess.WaitForExit();
        }
        catch (Exception ex)
        {
            // Failures are logged and shown in a toast but not rethrown.
            UnityEngine.Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            Toast.Instance.ShowToast(ex.Message + "\n" + ex.StackTrace, 200, Toast.DisplayPosition.Middle);
        }
    }

    void sendCommand(string command, System.Diagnostics.Process stockfishProcess)
    {
        //// Lets pass some basic commands
        stockfishProcess.StandardInput.WriteLine(command);
        // Flushing delivers each command to the engine immediately, which the reply-reading loops
        // above depend on.
        stockfishProcess.StandardInput.Flush();
    }

}
