// Stand-in for UnityEngine.Debug (engine): logging to standard output (warnings too), errors and
// exceptions to standard error.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Writes each message with a level prefix, showing null as "Null", under one lock. Errors
    /// flush standard output first so the two streams keep their order. Every context argument is
    /// ignored, and Assert always logs in this stub.
    /// </summary>
    public static class Debug
    {

        static readonly object gate = new object();
        static void Out(string prefix, object message)
        {
            lock (gate) Console.Out.WriteLine(prefix + (message ?? "Null"));
        }
        static void Err(string prefix, object message)
        {
            lock (gate) { Console.Out.Flush(); Console.Error.WriteLine(prefix + (message ?? "Null")); }
        }

        public static void Log(object message) => Out("", message);
        public static void Log(object message, Object context) => Out("", message);
        public static void LogFormat(string format, params object[] args) => Out("", string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Out("", string.Format(format, args));
        public static void LogWarning(object message) => Out("Warning: ", message);
        public static void LogWarning(object message, Object context) => Out("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Out("Warning: ", string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Out("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Err("Error: ", message);
        public static void LogError(object message, Object context) => Err("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Err("Error: ", string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Err("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Err("Exception: ", exception);
        public static void LogException(Exception exception, Object context) => Err("Exception: ", exception);
        public static void LogAssertion(object message) => Err("Assertion failed: ", message);

        public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }

    }
}
