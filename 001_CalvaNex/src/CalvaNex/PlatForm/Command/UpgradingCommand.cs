/*
 * Handles command "35". It builds a CommandInfo<UpgradingModel> from the raw body and the
 * configured SuperSocket text encoding, sets its command name and publishes the resulting Body
 * object on the message hub.
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.TransferServer;
using SuperSocket.SocketBase.Command;
using CalvaNex.Utility;

namespace CalvaNex.PlatForm.Command
{
    /// <summary>
    /// 传过来的数据，直接转换为升级对象，
    /// </summary>
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class UpgradingCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "35"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {

            MessageHub messageHub = MessageHub.Instance;
            CommandInfo<UpgradingModel> commandInfo = new CommandInfo<UpgradingModel>(requestInfo.Body, GlobalConfig.AppSettings.SuperSocket.TextEncoding);
            commandInfo.CommandName = Name;
            // Only commandInfo.Body is published, so subscribers receive that object rather than
            // the wrapper.
            messageHub.Publish(commandInfo.Body);
        }
    }
}
