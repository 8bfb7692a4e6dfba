using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Runs the start (example/) as a player would: a fresh process in its own working folder
/// (where the device's PlayerPrefs live), fed typed commands, and returns what it printed.
/// </summary>
public class GameRun
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("game-run-").FullName;
    public string Output { get; private set; }
    public string Errors { get; private set; }

    /// <summary>
    /// The device's saved data (PlayerPrefs.txt in the run's folder); set it to start from a save.
    /// </summary>
    public string Saved
    {
        get { return File.ReadAllText(Path.Combine(Folder, "PlayerPrefs.txt")); }
        set { File.WriteAllText(Path.Combine(Folder, "PlayerPrefs.txt"), value); }
    }
    // Command-line arguments of the start, e.g. "NetTest".
    public string Arguments { get; set; } = "";

    public string Play(params string[] commands)
    {
        string exe = typeof(Scenes).Assembly.Location;
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + exe + "\" " + Arguments)
        {
            WorkingDirectory = Folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using (Process process = Process.Start(info))
        {
            var errors = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            process.StandardInput.Close();
            Output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(120000))
            {
                process.Kill();
            }
            Errors = errors.Result;
        }
        return Output;
    }

    // The commands of the parts, one after another.
    public static string[] Concat(params string[][] parts)
    {
        return parts.SelectMany(part => part).ToArray();
    }

    public static string[] Repeat(int times, params string[] commands)
    {
        return Enumerable.Repeat(commands, times).SelectMany(part => part).ToArray();
    }

    // The show blocks of the Fight screen, one a show.
    public static string[] Shows(string shown)
    {
        return Regex.Split(shown, @"(?=\[Fight\] )").Where(s => s.StartsWith("[Fight]")).ToArray();
    }

    // The player's x in a show block.
    public static float X(string show)
    {
        return float.Parse(Regex.Match(show, @"\[Player\] (-?[\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
    }
}
