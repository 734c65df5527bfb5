/*
 * Handles command "42" by reading Path from the JSON body as an FtpPlaerInfo and storing it in the
 * static CacheFtpPath.FtpPath, replacing any earlier value. Nothing is sent back or published.
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.Strings;
using CalvaNex.TransferServer;
using Newtonsoft.Json;
using SuperSocket.SocketBase.Command;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class FtpMediaPlay : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            var body = Encoding.UTF8.GetString(requestInfo.Body);
            CacheFtpPath.FtpPath = JsonConvert.DeserializeObject<FtpPlaerInfo>(body).Path;
        }

        public override string Name
        {
            get { return "42"; }
        }
    }
}
