/*
 * Captures standard error while the console level is Debug, and checks that Trace output is
 * dropped, a message with no arguments keeps its braces as written, and a message with arguments
 * is formatted.
 */
using System;
using System.IO;
using VeldaNix.LibCs;
using Xunit;

namespace VeldaNix.Tests
{
    [Collection("Console")]
    public class LoggerTests
    {
        [Fact]
        public void WritesOnlyUpToConsoleLevelAndKeepsBracesWithoutArguments()
        {
            var saved = Console.Error;
            var before = Logger.ConsoleLevel;
            var sw = new StringWriter();
            Console.SetError(sw);
            // The error writer and the level are global to the process, so both are restored in
            // finally, and tests in the same "Console" collection run one at a time.
            try
            {
                Logger.ConsoleLevel = Logger.Level.Debug;
                Logger.Trace("hidden");
                Logger.Debug("raw {data}");
                // The format "X02" prints 10 as two hex digits, "0A".
                Logger.Info("n={0:X02}", (byte)10);
            }
            finally
            {
                Console.SetError(saved);
                Logger.ConsoleLevel = before;
            }
            string text = sw.ToString();
            Assert.DoesNotContain("hidden", text);
            Assert.Contains("raw {data}", text);
            Assert.Contains("n=0A", text);
        }
    }
}
