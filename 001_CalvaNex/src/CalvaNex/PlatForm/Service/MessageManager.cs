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
        /// 依次发送各包；发送出错时返回 false
        /// </summary>
        public static bool SendMessage(K12SocketSession session, List<byte[]> dataList)
        {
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
