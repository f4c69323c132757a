// Stand-in for the maker's Axis.Core library: ILog, written from its callers (AcsCore's per-class loggers).
namespace Axis.Core.Logging
{
    public interface ILog
    {
        void Trace(object message);

        void Trace(string format, params object[] args);

        void Debug(string format, params object[] args);

        void Info(object message);

        void Info(string format, params object[] args);

        void Warn(string format, params object[] args);

        void Error(string format, params object[] args);
    }
}
