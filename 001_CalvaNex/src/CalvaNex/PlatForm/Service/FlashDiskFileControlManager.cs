using System;
using System.Collections.Generic;
using System.IO;
using CalvaNex.TransferServer;
using CalvaNex.Utility;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// U盘文件（命令46）：把Pad在U盘浏览（命令44）中选中的文件发给Pad。
    /// 分包同PC发出的其他文件：首包为 {"UUID":uuid}+文件CRC32，其后各包为文件数据+CRC32，键为46。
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
                List<byte[]> packages = PackageHelper.SingleImageListByte(path, uuid, "46");
                if (MessageManager.SendMessage(SocketSession, packages))
                {
                    LoggerUtil.GetInstance().Info("已发送U盘文件:" + path);
                }
                else
                {
                    LoggerUtil.GetInstance().Error("发送U盘文件失败:" + path);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("发送U盘文件失败:" + path, ex);
            }
        }
    }
}
