using System;

namespace VeldaNix.LibCs
{
    /// <summary>
    /// Levelled logging to the console (standard error, so that a program's own output on
    /// standard output stays clean). A message is written when its level is at most ConsoleLevel.
    /// </summary>
    public static class Logger
    {
        public enum Level
        {
            None = 0,
            Fatal = 1,
            Error = 2,
            Warning = 3,
            Info = 4,
            INFOS = Info,
            Debug = 5,
            DEBUG = Debug,
            Trace = 6,
            Full = 7,
        }

        public static Level ConsoleLevel { get; set; } = Level.Warning;

        private static readonly object sync = new object();

        /// <summary>
        /// A level from its name (any case) or its number. An unknown name gives Full, so that
        /// asking for a level that does not exist still shows everything.
        /// </summary>
        public static Level StringToLevel(string text)
        {
            Level level;
            if (text != null && Enum.TryParse(text.Trim(), true, out level))
                return level;
            return Level.Full;
        }

        private static void Write(Level level, string format, object[] args)
        {
            if (level > ConsoleLevel)
                return;
            // A message without arguments is written as it is: it may hold braces.
            string message = (args == null || args.Length == 0) ? format : String.Format(format, args);
            lock (sync)
            {
                Console.Error.WriteLine("[{0}] {1}", level.ToString().ToUpper(), message);
            }
        }

        public static void Fatal(string format, params object[] args) { Write(Level.Fatal, format, args); }
        public static void Error(string format, params object[] args) { Write(Level.Error, format, args); }
        public static void Warning(string format, params object[] args) { Write(Level.Warning, format, args); }
        public static void Info(string format, params object[] args) { Write(Level.Info, format, args); }
        public static void Debug(string format, params object[] args) { Write(Level.Debug, format, args); }
        public static void Trace(string format, params object[] args) { Write(Level.Trace, format, args); }
    }
}
