using System;
using System.Diagnostics;
using System.IO;

namespace VeldaNix.Tests
{
    /// <summary>
    /// Runs one of the programs (copied beside the tests) from its start, with Mono, and returns
    /// its exit code and what it printed.
    /// </summary>
    public static class ProgramRunner
    {
        public static int Run(string exe, string arguments, out string output)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            using (Process p = Process.Start(info))
            {
                var err = p.StandardError.ReadToEndAsync();
                output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120000))
                {
                    p.Kill();
                    throw new TimeoutException(exe + " " + arguments);
                }
                output += err.Result;
                return p.ExitCode;
            }
        }
    }
}
