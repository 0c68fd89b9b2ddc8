/*
 * Starts player.exe under mono with redirected streams and gathers standard output and error into
 * one buffer from event threads. That buffer is split into per-call answers by a marker command
 * sent after each batch. Restart ends the process and starts a new one with the same arguments and
 * Data folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;

// The player program on one data folder (optionally holding a stored login), fed line by line and
// started again on the same folder as a person restarts the game.
class PlayerRun : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
    readonly string arguments;
    Process process;
    StringBuilder output;
    int read;

    /// <summary>
    /// With a login, the in-process engine writes it into Data before the player first starts, so
    /// the player finds it stored.
    /// </summary>
    public PlayerRun(string options = "", string login = null, string password = null)
    {
        if (login != null)
        {
            Engine.Reset();
            Engine.PersistentDataPath = Data;
            JcConnectionHelper.ChangeLoginAndPassword(login, password);
            PlayerPrefs.Save();
        }
        arguments = string.Format("\"{0}\" --data \"{1}\" --resources \"{2}\" {3}", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "player.exe"), Data, TestServer.Resources, options);
        Start();
    }

    void Start()
    {
        var start = new ProcessStartInfo("mono", arguments)
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        };
        // A fresh buffer and offset at each start mean that after Restart only the new process's
        // output is read.
        output = new StringBuilder();
        read = 0;
        process = Process.Start(start);
        // These handlers run on other threads, hence the lock shared with Do. Error lines are kept
        // with an "ERR " prefix.
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine("ERR " + e.Data); };
        process.BeginErrorReadLine();
    }

    public void Restart()
    {
        Dispose();
        Start();
    }

    // Runs the commands and returns what they printed (waiting up to 60 s for the last one to end).
    public string Do(params string[] lines)
    {
        foreach (var line in lines)
            process.StandardInput.WriteLine(line);
        // The echo "> frames 0" ends the answer: text from read up to it is returned, and read
        // moves past its 10 characters.
        process.StandardInput.WriteLine("frames 0");
        for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60; System.Threading.Thread.Sleep(100))
            lock (output)
            {
                int end = output.ToString().IndexOf("> frames 0", read, StringComparison.Ordinal);
                if (end >= 0)
                {
                    string printed = output.ToString(read, end - read);
                    read = end + 10;
                    return printed;
                }
            }
        // On timeout all unread output is returned and read stays where it was.
        lock (output) return output.ToString(read, output.Length - read);
    }

    public void Dispose()
    {
        process.StandardInput.Close();
        // Closing standard input lets the player end; after 20 s it is killed.
        if (!process.WaitForExit(20000)) process.Kill();
    }
}
