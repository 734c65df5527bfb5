/*
 * Handles command "26" by deserializing the single-block JSON body into a MutilAswerAccuracyInfo
 * and publishing it on the message hub. The info travels in the CommandInfo's
 * mutilAswerAccuracyInfo field, not in ObjectData as it does for the block-joining commands.
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.SocketBase.Command;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class MutilAnswerAccuracyControl : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "26"; }
        }
        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            var byteArr = requestInfo.Body;
            var contentInfo = JsonConvert.DeserializeObject<MutilAswerAccuracyInfo>(Encoding.UTF8.GetString(byteArr));
            MessageHub.Instance.Publish(new CommandInfo()
            {
                Name = this.Name,
                mutilAswerAccuracyInfo = contentInfo
            });
        }
    }
}
