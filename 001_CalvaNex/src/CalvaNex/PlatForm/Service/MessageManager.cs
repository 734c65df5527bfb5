using System;
using System.Collections.Generic;
using CalvaNex.TransferServer;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 向Pad发送已打包的数据
    /// </summary>
    public static class MessageManager
    {
        /// <summary>
        /// 依次发送各包；会话为空或已断开、无数据、发送出错时返回 false
        /// </summary>
        public static bool SendMessage(K12SocketSession session, List<byte[]> dataList)
        {
            if (session == null || !session.Connected || dataList == null || dataList.Count == 0)
            {
                return false;
            }
            try
            {
                K12SendBackBytes.SendBytes(session, dataList);
                return true;
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("发送数据失败", ex);
                return false;
            }
        }
    }
}
