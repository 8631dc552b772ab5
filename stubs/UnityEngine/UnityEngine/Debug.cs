// Stand-in for UnityEngine.Debug: the log, written to the console (the Player's output).
using System;

namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Log(object message)
        {
            if (Host.LogToConsole) Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            if (Host.LogToConsole) Console.Error.WriteLine(message);
        }
    }
}
