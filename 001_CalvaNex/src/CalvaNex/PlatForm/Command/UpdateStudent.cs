/*
 * Reassembles a Student JSON payload from one or more blocks and applies it to the in-memory
 * student list. The first student with the same sNumber gets the new sn and has its macAddress
 * cleared. Nothing is published and no reply is sent.
 */
using Newtonsoft.Json;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LoggedInValidationFilter]
    [LogTimeCommandFilter]
    public class UpdateStudent : SuperSocket.SocketBase.Command.CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "38"; }
        }

        /// <summary>
        /// Buffer for the student payload in progress; created on block 1 and extended by later
        /// blocks until the last one.
        /// </summary>
        List<Byte> dicData;

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {

            Service.LoggerUtil.GetInstance().ShowDebugMessage(string.Format("Key:{0}-Page:{1}-PCount:{2}-Body:{3}", Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, Encoding.UTF8.GetString(requestInfo.Body)));

            // Block 1 starts a fresh buffer, so blocks must arrive in order; a single-block
            // payload completes in the same call.
            if (requestInfo.CurrentBlockNo == 1)
            { dicData = new List<Byte>(); dicData.AddRange(requestInfo.Body); }
            else { dicData.AddRange(requestInfo.Body); }

            if (requestInfo.CurrentBlockNo == requestInfo.TotalBlockCount)
            {
                string json = Encoding.UTF8.GetString(dicData.ToArray());
                Student studentInfo = JsonConvert.DeserializeObject<Student>(json);

                // Only the first match is changed. If no student has that sNumber, the update is
                // dropped without notice.
                var stu = Memory.StudentList.FirstOrDefault(p=>p.sNumber==studentInfo.sNumber);
                if (stu != null)
                {
                    stu.sn = studentInfo.sn;
                    stu.macAddress = null;
                }
            }
        }
    }
}
