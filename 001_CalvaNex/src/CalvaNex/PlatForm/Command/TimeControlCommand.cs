/*
 * Handles command "41". It deserializes a TimeControlInfo from the JSON body, logs the raw body at
 * info level and publishes a TimeControlModel with the command name and that info on the message
 * hub.
 */
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using Newtonsoft.Json;
using SuperSocket.SocketBase.Command;
using System.Text;
using Easy.MessageHub;
using CalvaNex.PlatForm.Models;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class TimeControlCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "41"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            byte[] byArr = requestInfo.Body;

            string body = Encoding.UTF8.GetString(byArr);
            TimeControlInfo TimeControlInfo = JsonConvert.DeserializeObject<TimeControlInfo>(body);
            // The null-conditional skips logging when no logger instance is returned. Parsing
            // happens first, so invalid JSON throws before anything is logged.
            LoggerUtil.GetInstance()?.Info(body);

            MessageHub.Instance.Publish(new TimeControlModel()
            {
                Name = this.Name,
                TimeControlInfo = TimeControlInfo
            });
        }
    }
}
