/*
 * Decodes one block of JSON into a DocumentImageInfo and publishes it on the message hub as a
 * CommandInfo under key "06".
 */
using Easy.MessageHub;
using Newtonsoft.Json;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LoggedInValidationFilter]
    [LogTimeCommandFilter]
    public class DocumentImageControl : SuperSocket.SocketBase.Command.CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "06"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            Service.LoggerUtil.GetInstance().DebugFormat("Key:{0}-Page:{1}-PCount:{2}-Body:{3}", Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, Encoding.UTF8.GetString(requestInfo.Body));

            // Only this block's body is used. Unlike the chunked commands, nothing is buffered
            // across blocks, so the JSON has to arrive in a single block.
            var body = requestInfo.Body;
            string json = Encoding.UTF8.GetString(body);
            DocumentImageInfo documentImageInfo = JsonConvert.DeserializeObject<DocumentImageInfo>(json);
            MessageHub.Instance.Publish(new CommandInfo { Name = this.Name, documentImageInfo = documentImageInfo });
        }
    }
}
