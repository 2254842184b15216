/*
 * Logging contract with debug and info levels, each plain or formatted, and errors with an
 * optional exception.
 */
namespace GameKit.Logging
{
    public interface ILog
    {
        void Debug(object message);

        void DebugFormat(string format, params object[] args);

        void Info(object message);

        void InfoFormat(string format, params object[] args);

        void Error(object message);

        void Error(object message, System.Exception exception);
    }
}
