using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PlayableGoku.Tests
{
    // Starts the game (stubs/Host, which loads the plug-in as BepInEx does) in its own process and working folder,
    // plays a script of player actions and returns what the game printed.
    public static class GameHost
    {
        public static string Play(string script, string workDir = null)
        {
            // Only a folder created here is deleted at the end; a folder passed in is kept, so a
            // caller can reuse or inspect it.
            bool ownDir = workDir == null;
            workDir ??= Directory.CreateTempSubdirectory("goku").FullName;
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                WorkingDirectory = workDir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using Process process = Process.Start(start);
            process.StandardInput.Write(script);
            // Closing the input ends the script, because the host reads lines until none is left.
            process.StandardInput.Close();
            // Both streams are drained before the wait, so a full pipe cannot stall the game and
            // make the wait time out.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEndAsync();
            // 120000 ms gives the whole script two minutes.
            if (!process.WaitForExit(120000))
            {
                process.Kill(true);
                Assert.Fail("the game did not finish");
            }
            Assert.True(process.ExitCode == 0, output.Result + error.Result);
            // What the mod throws inside the game's messages is caught and printed as Unity does; only the character
            // select display model's NetworkUser lookup (no NetworkIdentity on a display) is expected to throw.
            foreach (string exception in Regex.Split(error.Result, "^Exception: ", RegexOptions.Multiline).Skip(1))
            {
                Assert.Contains("CharacterModComponent.<Inititialise>", exception);
            }
            if (ownDir)
            {
                Directory.Delete(workDir, true);
            }
            return output.Result;
        }

        // The lines printed for the n-th occurrence (from 0) of a command, up to the next command.
        public static string After(string output, string command, int occurrence = 0)
        {
            int at = -1;
            // Each search starts just past the previous hit, so occurrence 1 finds the second ">
            // command" line.
            for (int i = 0; i <= occurrence; i++)
            {
                // The newline in the needle makes the command match a whole line, so "screen" does
                // not match a longer command that starts with it.
                at = output.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
                Assert.True(at >= 0, "no output for " + command + " in:\n" + output);
            }
            // 3 is the length of "> " plus the newline after the command.
            int start = at + command.Length + 3;
            int end = output.IndexOf("\n> ", start, StringComparison.Ordinal);
            // The "+ 1" keeps the newline that ends the last printed line. With no later command,
            // everything to the end is returned.
            return end < 0 ? output.Substring(start) : output.Substring(start, end - start + 1);
        }

        // A number that a pattern's first group finds in printed text.
        public static float Number(string text, string pattern)
        {
            Match match = Regex.Match(text, pattern);
            Assert.True(match.Success, pattern + " not in:\n" + text);
            return float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
        }

        // The first GolemBody's health in the n-th `enemies`, and the Ki bar's current Ki in the n-th `screen`.
        public static float Golem(string output, int n) => Number(After(output, "enemies", n), @"GolemBody\(Clone\): health ([\d.]+) /");

        public static float Ki(string output, int n) => KiBar(After(output, "screen", n)).current;

        // The Ki bar's "current / max" on a printed screen.
        public static (int current, int max) KiBar(string screen)
        {
            // The count must be followed directly by a line end, e.g. "] 100 / 100".
            Match match = Regex.Match(screen, @"\] (\d+) / (\d+)\n");
            Assert.True(match.Success, screen);
            return (int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value));
        }
    }
}
