/*
 * Handles command "44". It decodes the body as UTF-8 JSON, logs it with its block numbers,
 * deserializes it into a FlashDiskInfo and passes that to the FlashDiskManager singleton to
 * execute.
 */
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Service;
using CalvaNex.PlatForm.Upgrade;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using Newtonsoft.Json;
using SuperSocket.SocketBase.Command;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class FlashDisk : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "44"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            var body = Encoding.UTF8.GetString(requestInfo.Body);
            LoggerUtil.GetInstance().DebugFormat("Key:{0}-Page:{1}-PCount:{2}-Body:{3}", Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, body);

            // Only the current block's bytes are parsed; this command keeps no buffer across
            // blocks.
            FlashDiskInfo flashDiskInfo = JsonConvert.DeserializeObject<FlashDiskInfo>(body);
            FlashDiskManager.GetInstance().Execute(flashDiskInfo);
        }
    }
}
