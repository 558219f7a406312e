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
        /// <summary>Starts it with its output redirected; env holds NAME=VALUE settings.</summary>
        public static Process Start(string exe, string arguments, params string[] env)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            foreach (string setting in env)
                info.EnvironmentVariables[setting.Split('=')[0]] = setting.Substring(setting.IndexOf('=') + 1);
            return Process.Start(info);
        }

        public static int Run(string exe, string arguments, out string output, params string[] env)
        {
            using (Process p = Start(exe, arguments, env))
            {
                var err = p.StandardError.ReadToEndAsync();
                var text = p.StandardOutput.ReadToEndAsync();
                if (!p.WaitForExit(120000))
                {
                    p.Kill();
                    throw new TimeoutException(exe + " " + arguments);
                }
                output = text.Result + err.Result;
                return p.ExitCode;
            }
        }
    }
}
