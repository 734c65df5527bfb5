/*
 * Handles command "40" by deserializing a TouchControlInfo from the body and passing it to Excute
 * on the TouchControlManager singleton, after storing the current session on that manager.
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
    public class TouchControlCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "40"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            var byArr = requestInfo.Body;
            var touchControlInfo = JsonConvert.DeserializeObject<TouchControlInfo>(Encoding.UTF8.GetString(byArr));
            // The session is assigned before Excute so the shared manager holds this caller's
            // session; a later call from another session replaces it.
            TouchControlManager.GetInstance().SocketSession = session;
            TouchControlManager.GetInstance().Excute(touchControlInfo);
        }
    }
}
