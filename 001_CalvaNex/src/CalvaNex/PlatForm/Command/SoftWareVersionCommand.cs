/*
 * Handles command "29" by replying to the session with a JSON object of aVers, iVers, pVers and
 * Lport. The values come from ClientVersion, the main assembly version and the configured UDP live
 * port.
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.PlatForm.Upgrade;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using SuperSocket.SocketBase.Command;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class SoftWareVersionCommand : CommandBase<K12SocketSession,K12RequestInfo>
    {
        public override string Name
        {
            get { return "29"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            if (session != null)
            {
                // Doubled braces in the format string produce literal { and }, and every value is
                // written inside quotes, so Lport is sent as a string.
                var body = PackageHelper.MessageToBytes(string.Format("{{\"aVers\":\"{0}\",\"iVers\":\"{1}\",\"pVers\":\"{2}\",\"Lport\":\"{3}\"}}", ClientVersion.AndroidVersion, ClientVersion.IOSVersion, MainFileVersion.AssemblyVersion, GlobalConfig.AppSettings.NetworkLive.UDP_Live_Port), "29");
                session.Send(body, 0, body.Length);
            }
        }
    }
}
