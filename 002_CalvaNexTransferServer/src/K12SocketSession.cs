/*
 * Per-connection session that reports status: it sends a packaged Connected message with code 00
 * on start, and an Error message with code 99 when an exception occurs, before base handling.
 * Requests no command handles get the plain string Error:key. K12SendBackBytes.SendBytes refreshes
 * HeartBeatTime.
 */
using System;
using SuperSocket.SocketBase.Protocol;
using SuperSocket.SocketBase;
using CalvaNex.Utility;

namespace CalvaNex.TransferServer
{
    public class K12SocketSession : AppSession<K12SocketSession, K12RequestInfo>
    {
        public bool IsLoggedIn { get; set; }
        public DateTime HeartBeatTime { get; set; }
        
        protected override void OnSessionStarted()
        {
            var SendingMessageBytes = PackageHelper.MessageToBytes("Connected" ,"00");
            this.Send(SendingMessageBytes, 0, SendingMessageBytes.Length);
        }

        protected override void HandleException(Exception e)
        {
            var SendingMessageBytes = PackageHelper.MessageToBytes("Error" ,"99");
            this.Send(SendingMessageBytes, 0, SendingMessageBytes.Length);
            base.HandleException(e);
        }

        protected override void HandleUnknownRequest(K12RequestInfo requestInfo)
        {
            this.Send("Error:" + requestInfo.Key);
        }
        

        protected override void OnSessionClosed(CloseReason reason)
        {
            base.OnSessionClosed(reason);
        }
    }
}
