/*
 * Handles command "43". It decodes the body as UTF-8 JSON, logs it with its block numbers,
 * deserializes it into a RandomGroupInfo and hands that to the RandomGroupManager singleton to
 * execute.
 */
using CalvaNex.PlatForm.Filters;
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
    public class RandomGroup : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "43"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            var body = Encoding.UTF8.GetString(requestInfo.Body);
            LoggerUtil.GetInstance().DebugFormat("Key:{0}-Page:{1}-PCount:{2}-Body:{3}", Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, body);

            // Only this request's block is parsed; nothing is buffered across blocks and nothing
            // is sent back from here.
            RandomGroupInfo randomGroupInfo = JsonConvert.DeserializeObject<RandomGroupInfo>(body);
            RandomGroupManager.GetInstance().Execute(randomGroupInfo);
        }
    }
}
