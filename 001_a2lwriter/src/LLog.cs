/*
 * Routes the assembly's log calls to a single log4net logger named A2L-Parser, which the static
 * constructor fetches once and every method then shares.
 */
namespace DE.Velmerix.Parser.A2L
{
    using System;
    using System.Diagnostics;

    internal static class LLog
    {
        #region Methods

        static LLog()
        {
            Log = log4net.LogManager.GetLogger("A2L-Parser");
        }

        #endregion Methods

        #region Properties

        private static log4net.ILog Log { get; }

        #endregion Properties

        #region log4 Methods

        internal static void Info(object message)
        {
            Log.Info(message);
        }

        internal static void Info(object message, Exception exception)
        {
            Log.Info(message, exception);
        }

        internal static void Warn(object message)
        {
            Log.Warn(message);
        }

        internal static void Warn(object message, Exception exception)
        {
            Log.Warn(message, exception);
        }

        internal static void Error(object message)
        {
            Log.Error(message);
        }

        internal static void Error(object message, Exception exception)
        {
            Log.Error(message, exception);
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to Debug are removed from callers compiled
        /// without DEBUG, and their arguments are not evaluated. The other levels always reach
        /// log4net, which applies its own filtering.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void Debug(object message)
        {
            Log.Debug(message);
        }

        [Conditional("DEBUG")]
        internal static void Debug(object message, Exception exception)
        {
            Log.Debug(message, exception);
        }

        internal static void Fatal(object message)
        {
            Log.Fatal(message);
        }

        internal static void Fatal(object message, Exception exception)
        {
            Log.Fatal(message, exception);
        }

        #endregion log4 Methods
    }
}
