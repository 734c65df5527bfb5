using System;
using System.IO;
using Easy.MessageHub;
using CalvaNex.PlatForm.Models;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// U盘文件（命令46）：Pad在U盘浏览（命令44）中选中的文件，如同Pad发来的文件（命令02）一样收下：
    /// 复制进 DownloadReceiveFile，由 CourseWareManager 回25 {FileName, UUID}，Word/PDF 的页图压缩包以02发给Pad。
    /// </summary>
    public class FlashDiskFileControlManager
    {
        private static volatile FlashDiskFileControlManager _instance = null;
        private static readonly object lockHelper = new object();

        /// <summary>
        /// 要文件的Pad
        /// </summary>
        public K12SocketSession SocketSession;

        private FlashDiskFileControlManager() { }

        public static FlashDiskFileControlManager GetInstance()
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new FlashDiskFileControlManager();
                }
            }
            return _instance;
        }

        public void Execute(string path, string uuid)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    LoggerUtil.GetInstance().Error("U盘文件不存在:" + path);
                    return;
                }
                FileInfo file = new FileInfo(path);
                string folder = Path.Combine(Environment.CurrentDirectory, FilePathConstant.DownloadReceiveFile);
                Directory.CreateDirectory(folder);
                file.CopyTo(Path.Combine(folder, file.Name), true);

                CourseWareManager.GetInstance().SocketSession = SocketSession;
                CacheScreenRecordStatus.ScrRecordStatu = true;
                CourseWareManager.GetInstance().SendZipPackage(new ReceiveFileInfo { FileName = file.Name, UUID = uuid, Name = file.Name, FileSize = file.Length });
                MessageHub.Instance.Publish(new CommandInfo { Name = "02", LoadingFlag = 0 });
                CacheScreenRecordStatus.ScrRecordStatu = false;
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("打开U盘文件失败:" + path, ex);
            }
        }
    }
}
