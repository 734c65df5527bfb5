/*
 * Exception type for live-stream errors that appends its message to a log file as soon as it is
 * constructed, even if it is never thrown. Logs go to a LiveLogs folder under the current
 * directory, with one file per hour.
 */
using System;
using System.IO;

namespace CalvaNex.PlatForm
{    
    /// <summary>
    /// 直播异常类
    /// </summary>
    public class LiveException : Exception
    {
        public LiveException(string message)
            : base(message)
        {
            this.WriteLog(message);
        }
        public LiveException(string message, Exception innerException)
            : base(message, innerException)
        {
            this.WriteLog(message);
        }

        /// <summary>
        /// 写Log
        /// </summary>
        /// <param name="logText"></param>
        private void WriteLog(string logText)
        {
            string folderPath = string.Format("{0}\\LiveLogs\\", System.Environment.CurrentDirectory);
            // The name is the date and hour in the "yyyy-MM-dd HH" format followed by "H.log", so
            // every exception within the same hour shares one file.
            string filePath = folderPath + DateTime.Now.ToString("yyyy-MM-dd HH") + "H.log";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            FileInfo logFile = new FileInfo(filePath);
            if (!logFile.Exists)
            {
                FileStream fs = logFile.Create();
                fs.Flush();
                fs.Close();

            }
            // Each entry gets a timestamp to seven fractional-second digits, followed by the
            // message.
            using (StreamWriter w = logFile.AppendText())
            {
                w.WriteLine(string.Format("时间：{0}\t日志内容：{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffff"), logText));
            }
        }
    }
}
