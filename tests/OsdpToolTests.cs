/*
 * Runs the osdp-tool program through ProgramRunner.Run, which returns the exit code and the
 * printed output, and checks both. Help, version, self-test and simulator runs must exit with 0,
 * and refused command lines must exit with 255 and print their own message. The simulator theory
 * serves the tool from a UDP simulator on a separate thread while the tool runs in the foreground.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace VeldaNix.Tests
{
    public class OsdpToolTests
    {
        [Fact]
        public void HelpVersionAndSelfTestRun()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run("osdp-tool.exe", "--help", out output));
            Assert.Contains("--selftest, --test-sim1", output);
            Assert.Equal(0, ProgramRunner.Run("osdp-tool.exe", "--version", out output));
            Assert.Contains("osdp-tool version 1.0.0", output);
            Assert.Equal(0, ProgramRunner.Run("osdp-tool.exe", "--self-test", out output));
            Assert.Contains("OK!", output);
        }

        [Fact]
        public void BadCommandLinesAreRefused()
        {
            string output;
            // Asking for two actions at once is refused. An option with no action and an unknown
            // option are refused the same way, each with its own message.
            Assert.Equal(255, ProgramRunner.Run("osdp-tool.exe", "--selftest -1", out output));
            Assert.Contains("Please select a single ACTION", output);
            Assert.Equal(255, ProgramRunner.Run("osdp-tool.exe", "--test-length 5", out output));
            Assert.Contains("No ACTION specified", output);
            Assert.Equal(255, ProgramRunner.Run("osdp-tool.exe", "--bogus", out output));
            Assert.Contains("Invalid argument on command line", output);
        }

        // sim1: discovery POLL, POLL, then uplink, downlink and exchange tests: five frames.
        // sim3 (secure channel): 12 frames to open the session, POLL and ask the ID, then the
        // three tests for lengths 0 and 1.
        [Theory]
        [InlineData("--test-sim1 --test-length 40", 5)]
        [InlineData("--test-sim3 --test-length 2", 18)]
        public void SimulatorTestRunsThroughTheStandIn(string arguments, int frames)
        {
            // The socket is bound to loopback port 1030 before the simulator thread starts. It is
            // disposed only after the thread has been joined.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1030)))
            {
                var simulator = new Thread(() => OsdpSimulator.Program.Serve(udp, 1029, frames));
                simulator.Start();
                string output;
                Assert.Equal(0, ProgramRunner.Run("osdp-tool.exe", arguments, out output));
                Assert.Contains("OK!", output);
                // Join waits at most 10 seconds; if the simulator thread has not ended by then,
                // the test fails.
                Assert.True(simulator.Join(10000));
            }
        }
    }
}
