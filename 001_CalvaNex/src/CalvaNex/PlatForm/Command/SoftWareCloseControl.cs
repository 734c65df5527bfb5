/*
 * Handles command "30" by parsing the UTF-8 JSON body and publishing a hub message that carries
 * only the command name.
 */
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using Newtonsoft.Json;
using System.Text;
using Easy.MessageHub;
using SuperSocket.SocketBase.Command;

namespace CalvaNex.PlatForm.Command
{
    [LoggedInValidationFilter, LogTimeCommandFilter]
    public class SoftWareCloseControl : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "30"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            byte[] _buffer = requestInfo.Body;
            // Malformed JSON throws here, so the hub message is published only for a body that
            // parses.
            SoftWareCloseInfo softWareCloseInfo = JsonConvert.DeserializeObject<SoftWareCloseInfo>(Encoding.UTF8.GetString(_buffer));
            MessageHub.Instance.Publish(new CommandInfo() { Name = Name });
        }
    }
}
