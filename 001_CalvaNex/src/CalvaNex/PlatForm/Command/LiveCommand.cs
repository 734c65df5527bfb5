/*
 * Forwards a live-command request to the message hub as a LiveCommandInfo that carries just the
 * first byte of the body.
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.TransferServer;

namespace CalvaNex.PlatForm.Command
{
    [LoggedInValidationFilter]
    [LogTimeCommandFilter]
    public class LiveCommand : SuperSocket.SocketBase.Command.CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "23"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            // Any bytes after the first one are ignored.
            MessageHub.Instance.Publish(new LiveCommandInfo { Name = this.Name, Body = requestInfo.Body[0] });
        }
    }
}
