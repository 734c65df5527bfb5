/*
 * Handles command "18" by joining the body across numbered blocks. On the last block it
 * deserializes the UTF-8 JSON into a QImageInfo and publishes it as the ObjectData of a
 * CommandInfo named after the command.
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.SocketBase.Command;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class QuestionImage : CommandBase<K12SocketSession, K12RequestInfo>
    {
        /// <summary>
        /// Buffer for the message in progress. It lives on the command instance, so its contents
        /// span calls until the next block 1 replaces it.
        /// </summary>
        private List<byte> dicData;
        public override string Name
        {
            get { return "18"; }
        }
        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            LoggerUtil.GetInstance().ShowDebugMessage(string.Format("Key:{0}-Page:{1}-PCount:{2}-Body:{3}", this.Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, System.Text.Encoding.UTF8.GetString(requestInfo.Body)));
            if (requestInfo.CurrentBlockNo == 1)
            {
                dicData = new List<byte>();
                dicData.AddRange(requestInfo.Body);
            }
            else
            {
                dicData.AddRange(requestInfo.Body);
            }
            // Decoding waits for the final block because JSON text cut across blocks cannot be
            // parsed piece by piece. For example, blocks 1 to 4 of 4 publish once, after block 4.
            if (requestInfo.CurrentBlockNo == requestInfo.TotalBlockCount)
            {
                var contentInfo = JsonConvert.DeserializeObject<QImageInfo>(Encoding.UTF8.GetString(dicData.ToArray()));
                MessageHub.Instance.Publish(new CommandInfo()
                {
                    Name = this.Name,
                    ObjectData = contentInfo
                });
            }
        }
    }
}
