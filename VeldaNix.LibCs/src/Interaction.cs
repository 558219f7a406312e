using System;

namespace VeldaNix.LibCs
{
    public enum InteractionType
    {
        Information,
        Warning,
        Error,
        ProgrammingError,
    }

    /// <summary>
    /// A message for the user about the result of an operation. When ToConsole is set, a new
    /// message is written to the console once, as soon as it is made; WriteToConsole writes it
    /// only if that has not happened yet.
    /// </summary>
    public class Interaction
    {
        public static bool ToConsole { get; set; }

        public InteractionType Type { get; private set; }
        public string Message { get; private set; }
        private bool written;

        public Interaction(InteractionType type, string message)
        {
            Type = type;
            Message = message;
            Logger.Debug("{0}: {1}", type, message);
            if (ToConsole)
                WriteToConsole();
        }

        public void WriteToConsole()
        {
            if (written)
                return;
            written = true;
            if (Type == InteractionType.Information)
                Console.WriteLine(Message);
            else
                Console.Error.WriteLine("{0}: {1}", Type, Message);
        }

        public override string ToString()
        {
            return Message;
        }
    }
}
