/*
 * Handles command "96" by publishing a CommandInfo that carries only the command name on the
 * message hub, without reading the body. Unlike most commands here, it has just the timing filter
 * and no logged-in validation filter.
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.TransferServer;
using SuperSocket.SocketBase.Command;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    public class CleanAllFormCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "96"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            CommandInfo commandInfo = new CommandInfo()
            {
                Name = this.Name
            };
            MessageHub.Instance.Publish(commandInfo);
        }
    }
}
