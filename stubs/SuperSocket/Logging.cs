// Stand-in for SuperSocket (SuperSocket.SocketBase.Logging): the ILog the program and the server
// log through, and Log4NetLogFactory, which hands out loggers over log4net (configured from
// log4net.config when that file is found; without it log4net writes nothing).
using System;
using System.IO;
using log4net.Config;

namespace SuperSocket.SocketBase.Logging
{
    public interface ILog
    {
        bool IsInfoEnabled { get; }
        bool IsErrorEnabled { get; }
        void Debug(object message);
        void DebugFormat(string format, params object[] args);
        void Info(object message);
        void InfoFormat(string format, params object[] args);
        void Error(object message);
        void Error(object message, Exception exception);
        void ErrorFormat(string format, params object[] args);
    }

    public class Log4NetLogFactory
    {
        private static readonly object configLock = new object();
        private static bool configured;

        public Log4NetLogFactory()
        {
            lock (configLock)
            {
                if (configured)
                    return;
                configured = true;
                foreach (var dir in new[] { Environment.CurrentDirectory, AppDomain.CurrentDomain.BaseDirectory })
                {
                    var file = new FileInfo(Path.Combine(dir, "log4net.config"));
                    if (file.Exists)
                    {
                        XmlConfigurator.Configure(log4net.LogManager.GetRepository(typeof(Log4NetLogFactory).Assembly), file);
                        break;
                    }
                }
            }
        }

        public ILog GetLog(string name)
        {
            return new Log4NetLog(log4net.LogManager.GetLogger(typeof(Log4NetLogFactory).Assembly, name));
        }

        private class Log4NetLog : ILog
        {
            private readonly log4net.ILog log;

            public Log4NetLog(log4net.ILog log)
            {
                this.log = log;
            }

            public bool IsInfoEnabled { get { return log.IsInfoEnabled; } }
            public bool IsErrorEnabled { get { return log.IsErrorEnabled; } }

            public void Debug(object message) { log.Debug(message); }
            public void DebugFormat(string format, params object[] args) { log.DebugFormat(format, args); }
            public void Info(object message) { log.Info(message); }
            public void InfoFormat(string format, params object[] args) { log.InfoFormat(format, args); }
            public void Error(object message) { log.Error(message); }
            public void Error(object message, Exception exception) { log.Error(message, exception); }
            public void ErrorFormat(string format, params object[] args) { log.ErrorFormat(format, args); }
        }
    }
}
