/*
 * Handles command "22" by reading an integer Flag from the JSON body and publishing it on the
 * message hub in a LiveUdpModel named after the command.
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.TransferServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.SocketBase.Command;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class LiveUdpCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "22"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            var byArr = requestInfo.Body;
            var body = Encoding.UTF8.GetString(byArr);
            var data = JsonConvert.DeserializeObject<dynamic>(body);
            JObject jObject = data;
            // Flag may be a JSON number or a numeric string, because it is turned into text and
            // then parsed. A non-numeric or missing value throws before anything is published.
            int flag = int.Parse(jObject["Flag"].ToString());
            var liveUdpModel = new LiveUdpModel()
            {
                Name = this.Name,
                Flag = flag
            };
            MessageHub.Instance.Publish(liveUdpModel);
        }
    }
}
