using CalvaNex.TransferServer;
using System.Collections.Generic;

namespace CalvaNex.PlatForm.Models
{
    /// <summary>
    /// 已连接的Pad会话
    /// </summary>
    public class SocketSessionEntity
    {
        public static List<K12SocketSession> Clients { get; } = new List<K12SocketSession>();
    }
}
