using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// MultiConf's batch start (Program, SimpleForm) on a network reader: the telnet stand-in of
/// stubs/Iwm2Reader.
/// </summary>
[Collection("readers")]
public class SimpleFormTests
{
    /// <summary>MultiConf's batch start: its exit code, -1 when it has not ended by itself within 60 s (a box waits).</summary>
    internal static int Batch(string args)
    {
        using (Process mc = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MultiConf.exe") + "\" " + args) { UseShellExecute = false }))
        {
            if (mc.WaitForExit(60000))
                return mc.ExitCode;
            mc.Kill();
            return -1;
        }
    }

    [Fact]
    public void BatchModeWritesANetworkReader()
    {
        string dir = Path.Combine(Path.GetTempPath(), "simpleform-tests-" + Guid.NewGuid().ToString("N"));
        string project = Path.Combine(dir, "reader.multiconf"), regs = Path.Combine(dir, "telnet.regs");
        Directory.CreateDirectory(dir);
        File.WriteAllText(project, "[general]\nproduct=demo-reader\n[raw]\n0C=05\n62=C0A80002\n");
        Process sim = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iwm2-reader-sim.exe") + "\" --telnet --listen 127.0.0.8 --password secret --regs " + regs) { UseShellExecute = false, RedirectStandardOutput = true });
        try
        {
            // up once it prints its address
            sim.StandardOutput.ReadLine();
            Assert.Equal(0, Batch("--autorun --mode=rdr-telnet --device=127.0.0.8 --pin=secret " + project));
            Assert.Equal("# resets=1\n0C=05\n62=C0A80002\n", File.ReadAllText(regs).Replace("\r", ""));
        }
        finally
        {
            sim.Kill();
            sim.Dispose();
        }
    }
}
