using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.TransferServer;
using SuperSocket.SocketBase.Command;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class ClassOverCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "98"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            MessageHub.Instance.Publish(new ClassOverModel());
        }
    }
}
