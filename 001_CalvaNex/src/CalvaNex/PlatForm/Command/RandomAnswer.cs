/*
 * Decodes a single-block JSON RandomAnswerInfo and passes it straight to RandomAnswerManager
 * instead of publishing it on the message hub.
 */
using Newtonsoft.Json;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LoggedInValidationFilter]
    [LogTimeCommandFilter]
    public class RandomAnswer : SuperSocket.SocketBase.Command.CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "19"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            var body = requestInfo.Body;
            string json = Encoding.UTF8.GetString(body);

            // The raw JSON is logged before deserializing, so it is recorded even if parsing then
            // fails.
            LoggerUtil.GetInstance().DebugFormat("Key:{0}-Page:{1}-PCount:{2}-Body:{3}", Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, json);

            RandomAnswerInfo randomAnswerInfo = JsonConvert.DeserializeObject<RandomAnswerInfo>(json);

            // Execution happens on the calling thread; the command returns only after the
            // manager's Execute does.
            RandomAnswerManager.GetInstance().Execute(randomAnswerInfo);
        }
    }
}
