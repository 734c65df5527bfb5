using System;
using SuperSocket.SocketBase.Logging;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 日志：写入主窗口交给它的 ILog。SetLogger 之前，错误写到控制台，其余丢弃。
    /// ShowDebugMessage 另把消息交给 FormManager 的调试窗口（窗口未打开时丢弃）。
    /// </summary>
    public class LoggerUtil
    {
        private static volatile LoggerUtil _instance = null;
        private static readonly object lockHelper = new object();
        private ILog _logger;

        private LoggerUtil() { }

        public static LoggerUtil GetInstance()
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new LoggerUtil();
                }
            }
            return _instance;
        }

        public void SetLogger(ILog logger)
        {
            _logger = logger;
        }

        public void Info(object message)
        {
            _logger?.Info(message);
        }

        public void InfoFormat(string format, params object[] args)
        {
            _logger?.InfoFormat(format, args);
        }

        public void Debug(object message)
        {
            _logger?.Debug(message);
        }

        public void DebugFormat(string format, params object[] args)
        {
            _logger?.DebugFormat(format, args);
        }

        public void Error(object message)
        {
            var logger = _logger;
            if (logger == null)
                Console.Error.WriteLine(message);
            else
                logger.Error(message);
        }

        public void Error(object message, Exception exception)
        {
            var logger = _logger;
            if (logger == null)
                Console.Error.WriteLine("{0} {1}", message, exception);
            else
                logger.Error(message, exception);
        }

        /// <summary>
        /// 调试消息：写入Debug日志，并显示在调试窗口（FormManager.ShowDebugForm 打开的窗口）
        /// </summary>
        public void ShowDebugMessage(string msg)
        {
            Debug(msg);
            FormManager.GetInstance().ShowDebugMsg(msg);
        }
    }
}
