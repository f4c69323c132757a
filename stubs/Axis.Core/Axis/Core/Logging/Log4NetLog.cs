// Stand-in for the maker's Axis.Core library: the ILog that Log.Create hands out, handing on to log4net.
using System.Globalization;

namespace Axis.Core.Logging
{
    internal sealed class Log4NetLog : ILog
    {
        private readonly log4net.ILog logger;

        public Log4NetLog(log4net.ILog logger)
        {
            this.logger = logger;
        }

        public void Trace(object message) => logger.Debug(message);

        public void Trace(string format, params object[] args) => logger.Debug(Format(format, args));

        public void Debug(string format, params object[] args) => logger.Debug(Format(format, args));

        public void Info(object message) => logger.Info(message);

        public void Info(string format, params object[] args) => logger.Info(Format(format, args));

        public void Warn(string format, params object[] args) => logger.Warn(Format(format, args));

        public void Error(string format, params object[] args) => logger.Error(Format(format, args));

        private static string Format(string format, object[] args) =>
            args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
    }
}
