/*
 * Takes a single-block JSON document request and runs it on a background task. The Office-based
 * manager is used when an Office version is cached; otherwise the WPS-based one is used when WPS
 * is installed. If neither holds, the request is decoded and logged but nothing runs.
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
using System.Threading.Tasks;

namespace CalvaNex.PlatForm.Command
{
    [LoggedInValidationFilter]
    [LogTimeCommandFilter]
    public class DocumentControl : SuperSocket.SocketBase.Command.CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "05"; }
        }
        public string FileName { get; set; }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            var body = requestInfo.Body;
            string json = Encoding.UTF8.GetString(body);
            DocumentInfo doucumentInfo = JsonConvert.DeserializeObject<DocumentInfo>(json);
            LoggerUtil.GetInstance()?.Info(json);

            // The work is queued on a new task, so ExecuteCommand returns without waiting for the
            // document operation to finish.
            var t = new TaskFactory();

            t.StartNew(() =>
            {
                // A non-zero cached Office version takes priority over WPS, even when both are
                // present.
                if (CacheOfficeOrWpsVersion.IntOfficeVersion != 0)
                {
                    LoggerUtil.GetInstance().Info("使用office");
                    DocumentControlManager.GetInstance().Execute(doucumentInfo);
                }
                else if (CacheOfficeOrWpsVersion.IsInstallWPS)
                {

                    // The WPS path waits 200 ms first and gives the manager the current session,
                    // which the Office path does not do.
                    Task.Delay(200).Wait();
                    LoggerUtil.GetInstance().Info($"使用WPS{CacheOfficeOrWpsVersion.IsInstallWPS}");
                    DocumentWPSControlManager.GetInstance().SocketSession = session;
                    DocumentWPSControlManager.GetInstance().Execute(doucumentInfo);
                }
            });

        }
    }
}
