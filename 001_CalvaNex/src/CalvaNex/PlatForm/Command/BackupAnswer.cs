/*
 * Handles command "39" by collecting the request body across numbered blocks. On the last block it
 * replies with the stored answers held in the device manager's BackAnswer list, where each entry
 * is a JSON string read as a ReceiveAnswer. The answers are serialized back to JSON and split into
 * packages by PackageHelper.BuildPackage. The packages go to the same session, and then
 * PadRepeateSend is called on the device manager.
 */
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Service;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using Newtonsoft.Json;
using SuperSocket.SocketBase.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class BackupAnswer : CommandBase<K12SocketSession, K12RequestInfo>
    {
        private List<byte> dicData;
        public override string Name
        {
            get { return "39"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            LoggerUtil.GetInstance().ShowDebugMessage(string.Format("Key:{0}-Page:{1}-PCount:{2}-Body:{3}", this.Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, System.Text.Encoding.UTF8.GetString(requestInfo.Body)));
            // Block 1 starts a new buffer and later blocks append to it, so blocks must arrive in
            // order.
            if (requestInfo.CurrentBlockNo == 1)
            {
                dicData = new List<byte>();
                dicData.AddRange(requestInfo.Body);
            }
            else
            {
                dicData.AddRange(requestInfo.Body);
            }
            if (requestInfo.CurrentBlockNo == requestInfo.TotalBlockCount)
            {
                var body = System.Text.Encoding.UTF8.GetString(dicData.ToArray());
                // Keeps only the last three characters of the decoded body, so "abcdef" becomes
                // "def"; a string of three characters or fewer is left whole.
                if (body.Length > 3)
                {
                    body = body.Substring(body.Length - 3);

                }

                List<Strings.Models.ReceiveAnswer> backupAnswers = new List<Strings.Models.ReceiveAnswer>();
                // If an entry fails to parse, the error is logged and the answers parsed before it
                // are still sent, while the entries after it are dropped.
                try
                {
                    var deviceQueue = K12DeviceManager.GetInstance().BackAnswer;
                    for (int i = 0; i < deviceQueue.Count; i++)
                    {
                        backupAnswers.Add(JsonConvert.DeserializeObject<Strings.Models.ReceiveAnswer>(deviceQueue[i]));
                    }
                }
                catch (Exception e)
                {
                    LoggerUtil.GetInstance().Error(e);
                }
                var content = Newtonsoft.Json.JsonConvert.SerializeObject(backupAnswers);
                var result = Encoding.UTF8.GetBytes(content);

                // The reply reuses key "39" and may span several packages, which are sent in
                // order.
                var byArrs = PackageHelper.BuildPackage("39", result);
                foreach (byte[] item in byArrs)
                {
                    session.Send(item, 0, item.Length);
                }

                K12DeviceManager.GetInstance().PadRepeateSend();
            }
        }
    }
}
