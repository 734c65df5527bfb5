/*
 * Handles command "36". It deserializes a ScreenRecordingInfo from the body, stores the session on
 * the ScreenRecordingManager singleton and runs Execute with the info. It then publishes a
 * CommandInfo carrying the info's Flag on the message hub.
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using Newtonsoft.Json;
using SuperSocket.SocketBase.Command;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class ScreenRecordingCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "36"; }
        }
        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            byte[] byArr = requestInfo.Body;
            ScreenRecordingInfo screenRecordingInfo = JsonConvert.DeserializeObject<ScreenRecordingInfo>(Encoding.UTF8.GetString(byArr));
            // The session is set before Execute so that the shared manager holds it when Execute
            // runs; each call replaces it.
            ScreenRecordingManager.GetInstance().SocketSession = session;
            ScreenRecordingManager.GetInstance().Execute(screenRecordingInfo, true);
            MessageHub.Instance.Publish(new CommandInfo()
            {
                Name = this.Name,
                Flag = screenRecordingInfo.Flag
            });
        }
    }
}
