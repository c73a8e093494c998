// Stand-in for the maker's logging library: hands every call on to log4net.
using System;

namespace Brarivik.Common.Logging
{
    public interface ILog
    {
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    public static class LogManager
    {
        public static ILog GetLogger(Type type)
        {
            return new Log4NetLogger(log4net.LogManager.GetLogger(type));
        }

        private class Log4NetLogger : ILog
        {
            private readonly log4net.ILog _log;

            public Log4NetLogger(log4net.ILog log)
            {
                _log = log;
            }

            public void Debug(string message) => _log.Debug(message);
            public void Info(string message) => _log.Info(message);
            public void Warn(string message) => _log.Warn(message);
            public void Error(string message) => _log.Error(message);
        }
    }
}

namespace Brarivik.Common.Logging.Log4Net
{
    public static class Log4NetLogger
    {
        /// <summary>
        /// Configures log4net from the XML file; false when the file does not exist.
        /// </summary>
        public static bool SetupLog4Net(string configFilePath)
        {
            var file = new System.IO.FileInfo(configFilePath);
            if (!file.Exists)
            {
                return false;
            }
            log4net.Config.XmlConfigurator.Configure(file);
            return true;
        }
    }
}
