/*
 * Sends ILog calls to the Unity console: Debug and Info both go to Debug.Log and errors to
 * Debug.LogError, and the formatted and exception variants first build one string and pass it on,
 * so each message carries the type-name prefix exactly once.
 */
using System;

namespace GameKit.Logging
{
    /// <summary>
    /// Writes through the Unity console, each line prefixed with the owning type's name.
    /// </summary>
    public class UnityLogger : ILog
    {
        /// <summary>
        /// Built once per logger, e.g. "[AdsManager] " for typeof(AdsManager), and put in front of
        /// every line.
        /// </summary>
        private readonly string prefix;

        public UnityLogger(Type type)
        {
            this.prefix = string.Format("[{0}] ", type.Name);
        }

        public void Debug(object message)
        {
            UnityEngine.Debug.Log(this.prefix + message);
        }

        public void DebugFormat(string format, params object[] args)
        {
            this.Debug(string.Format(format, args));
        }

        public void Info(object message)
        {
            UnityEngine.Debug.Log(this.prefix + message);
        }

        public void InfoFormat(string format, params object[] args)
        {
            this.Info(string.Format(format, args));
        }

        public void Error(object message)
        {
            UnityEngine.Debug.LogError(this.prefix + message);
        }

        public void Error(object message, Exception exception)
        {
            // The exception text goes on the line after the message.
            this.Error(string.Format("{0}\n{1}", message, exception));
        }
    }
}
