// Stands in for Unity's engine: written from this project's callers.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[Log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }
}
