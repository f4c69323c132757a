// Stand-in for the maker's Axis.Core library: ILog, written from its callers (AcsCore's per-class loggers).
namespace Axis.Core.Logging
{
    public interface ILog
    {
        void Trace(object message);

        void Trace(string format, params object[] args);

        void Debug(object message);

        void Debug(string format, params object[] args);

        void Info(object message);

        void Info(string format, params object[] args);

        void Warn(object message);

        void Warn(string format, params object[] args);

        void Error(object message);

        void Error(string format, params object[] args);
    }
}
