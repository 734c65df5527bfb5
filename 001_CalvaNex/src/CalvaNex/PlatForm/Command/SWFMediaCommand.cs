/*
 * Decodes a single-block SWFMediaInfo JSON body and publishes it on the message hub in the
 * SWFMediaInfo field of a CommandInfo.
 */
using Easy.MessageHub;
using Newtonsoft.Json;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LoggedInValidationFilter]
    [LogTimeCommandFilter]
    public class SWFMediaCommand : SuperSocket.SocketBase.Command.CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "21"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            // Only this block is read; nothing is buffered across blocks.
            var body = requestInfo.Body;
            string json = Encoding.UTF8.GetString(body);
           SWFMediaInfo mediaInfo = JsonConvert.DeserializeObject<SWFMediaInfo>(json);

           MessageHub.Instance.Publish(new CommandInfo { Name = this.Name, SWFMediaInfo = mediaInfo });
        }
    }
}
