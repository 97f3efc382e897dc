// Stand-in for UnityEngine.Debug: log lines go to a writer (the console by default) and to an event.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        static TextWriter output;
        static bool outputSet;

        // Where lines are written: the console's current writer until set; null = silent.
        public static TextWriter Output
        {
            get => outputSet ? output : Console.Out;
            set { output = value; outputSet = true; }
        }

        public static event Action<string> Logged;

        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Write("Error: " + (message?.ToString() ?? "Null"));

        static void Write(string line)
        {
            Output?.WriteLine(line);
            Logged?.Invoke(line);
        }
    }
}
