/*
 * Writes raw byte arrays to a K12 session; SendBytes sends each array in list order and refreshes
 * the session's HeartBeatTime before each send.
 */
using System.Collections.Generic;

namespace CalvaNex.TransferServer
{
    public class K12SendBackBytes
    {
        public static void SendMessageBytes(K12SocketSession SocketSession ,byte[] messageBytes)
        {
            SocketSession.Send(messageBytes, 0 , messageBytes.Length);
        }

        public static void SendBytes(K12SocketSession SocketSession ,List<byte[]> dataList)
        {
            foreach (var dataBytes in dataList)
            {
                SocketSession.HeartBeatTime = System.DateTime.Now;
	            SocketSession.Send(dataBytes, 0 , dataBytes.Length);
            }
        }
    }
}
