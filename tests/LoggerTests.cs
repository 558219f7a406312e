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
        public void LevelNamesAndNumbersParse()
        {
            Assert.Equal(Logger.Level.Debug, Logger.StringToLevel("debug"));
            Assert.Equal(Logger.Level.DEBUG, Logger.StringToLevel("DEBUG"));
            Assert.Equal(Logger.Level.INFOS, Logger.StringToLevel("infos"));
            Assert.Equal(Logger.Level.Full, Logger.StringToLevel("full"));
            Assert.Equal((Logger.Level)4, Logger.StringToLevel("4"));
            Assert.Equal(Logger.Level.Info, (Logger.Level)4);
            Assert.True(Logger.Level.Trace > Logger.Level.Debug && Logger.Level.Full > Logger.Level.Trace);
        }

        [Fact]
        public void WritesOnlyUpToConsoleLevelAndKeepsBracesWithoutArguments()
        {
            var saved = Console.Error;
            var before = Logger.ConsoleLevel;
            var sw = new StringWriter();
            Console.SetError(sw);
            try
            {
                Logger.ConsoleLevel = Logger.Level.Debug;
                Logger.Trace("hidden");
                Logger.Debug("raw {data}");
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
