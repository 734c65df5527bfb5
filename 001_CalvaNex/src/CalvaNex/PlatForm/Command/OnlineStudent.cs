/*
 * Handles command "34" by collecting the body across numbered blocks. Once the last block arrives,
 * it publishes a CommandInfo holding only the command name on the message hub.
 */
using Easy.MessageHub;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.PlatForm.Service;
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
    public class OnlineStudent : CommandBase<K12SocketSession, K12RequestInfo>
    {
        /// <summary>
        /// Bytes of the message in progress, kept on the instance between calls; block 1 replaces
        /// the list.
        /// </summary>
        private List<byte> dicData;
        public override string Name
        {
            get { return "34"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            LoggerUtil.GetInstance().ShowDebugMessage(string.Format("Key:{0}-Page:{1}-PCount:{2}-Body:{3}", Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, Encoding.UTF8.GetString(requestInfo.Body)));

            if (requestInfo.CurrentBlockNo == 1)
            {
                dicData = new List<byte>();
                dicData.AddRange(requestInfo.Body);
            }
            else
            {
                dicData.AddRange(requestInfo.Body);
            }
            // Example: with TotalBlockCount 2, block 1 starts the buffer and block 2 appends and
            // publishes once. A single-block message publishes on block 1.
            if (requestInfo.CurrentBlockNo == requestInfo.TotalBlockCount)
            {
                var body = Encoding.UTF8.GetString(dicData.ToArray());
                MessageHub.Instance.Publish(new CommandInfo()
                {
                    Name = this.Name
                });
            }
        }
    }
}
