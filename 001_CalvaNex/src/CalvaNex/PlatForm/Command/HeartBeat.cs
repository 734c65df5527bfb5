/*
 * Answers a keep-alive by recording the time on the session and sending back an empty message
 * under the same key, "04".
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using SuperSocket.SocketBase;
using System;

namespace CalvaNex.PlatForm.Command
{
    [LoggedInValidationFilter]
    [LogTimeCommandFilter]
    public class HeartBeat : SuperSocket.SocketBase.Command.CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "04"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            try
            {
                // HeartBeatTime is stamped with local time from DateTime.Now before the reply is
                // sent.
                session.HeartBeatTime = DateTime.Now;
                var buffer = PackageHelper.MessageToBytes("", "04");
                session.Send(buffer, 0, buffer.Length);
            }
            catch (Exception ex)
            {
                // Packing or send failures are logged and swallowed, so a failed heartbeat does
                // not raise out of the command.
                LoggerUtil.GetInstance().Error("心跳包ERROR",ex);
            }
        }
    }
}
