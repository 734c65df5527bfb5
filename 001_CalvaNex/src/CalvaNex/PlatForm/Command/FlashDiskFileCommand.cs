/*
 * Handles command "46". It reads FilePath and UUID from the JSON body and has the
 * FlashDiskFileControlManager singleton execute on them, after first storing the current session
 * on that manager.
 */
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Service;
using CalvaNex.TransferServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.SocketBase.Command;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class FlashDiskFileCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "46"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            var body = Encoding.UTF8.GetString(requestInfo.Body);
            JObject jObject = (JObject)JsonConvert.DeserializeObject(body);

            // Both keys must be present, since a missing key yields null here and ToString then
            // throws.
            string filepath = jObject["FilePath"].ToString();
            string uuid = jObject["UUID"].ToString();

            // The session is set before Execute so that the shared manager holds it when Execute
            // runs; each call overwrites it.
            FlashDiskFileControlManager.GetInstance().SocketSession = session;
            FlashDiskFileControlManager.GetInstance().Execute(filepath, uuid);
        }
    }
}
