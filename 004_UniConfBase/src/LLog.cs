/*
 * Sends this assembly's log messages to one log4net logger named "Mod", through thin wrappers for
 * each level, with and without an exception. The static constructor runs before the first call to
 * any wrapper and writes the assembly's name and version once, at Info level.
 */
namespace DE.Velmerix.UniConf.Base
{
    using System.Diagnostics;
    using System.Reflection;
    using log4net;

    internal static class LLog
    {
        static LLog()
        {
            // The Log initializer runs before this body, so the logger already exists when the
            // version line is written.
            AssemblyName assemblyName = Assembly.GetAssembly(typeof(LLog)).GetName();
            Log.Info($"{assemblyName.Name} ({assemblyName.Version})");
        }

        private static ILog Log { get; } = LogManager.GetLogger("Mod");

        internal static void Info(object message)
        {
            Log.Info(message);
        }

        internal static void Info(object message, System.Exception exception)
        {
            Log.Info(message, exception);
        }

        internal static void Warn(object message)
        {
            Log.Warn(message);
        }

        internal static void Warn(object message, System.Exception exception)
        {
            Log.Warn(message, exception);
        }

        internal static void Error(object message)
        {
            Log.Error(message);
        }

        internal static void Error(object message, System.Exception exception)
        {
            Log.Error(message, exception);
        }

        /// <summary>
        /// Calls to Debug, argument expressions included, are dropped from any build that does not
        /// define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void Debug(object message)
        {
            Log.Debug(message);
        }

        [Conditional("DEBUG")]
        internal static void Debug(object message, System.Exception exception)
        {
            Log.Debug(message, exception);
        }

        internal static void Fatal(object message)
        {
            Log.Fatal(message);
        }

        internal static void Fatal(object message, System.Exception exception)
        {
            Log.Fatal(message, exception);
        }
    }
}
