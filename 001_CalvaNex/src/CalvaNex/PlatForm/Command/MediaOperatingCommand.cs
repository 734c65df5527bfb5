using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.TransferServer;
using SuperSocket.SocketBase.Command;
using CalvaNex.Utility;

namespace CalvaNex.PlatForm.Command
{
    /// <summary>
    /// 影音操作（播放、停止、暂停、恢复、定位、音量）：传过来的数据直接转换为影音操作对象发布
    /// </summary>
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class MediaOperatingCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "10"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            MessageHub messageHub = MessageHub.Instance;
            CommandInfo<MediaOperatingModel> commandInfo = new CommandInfo<MediaOperatingModel>(requestInfo.Body, GlobalConfig.AppSettings.SuperSocket.TextEncoding);
            commandInfo.CommandName = Name;
            messageHub.Publish(commandInfo.Body);
        }
    }
}
