/*
 * Collects a question payload that may arrive split over several blocks, then acts on it once the
 * last block is in. The joined bytes are read as UTF-8 JSON into a SendQuestion. For some commands
 * a CommandInfo is published on the message hub, and the question is then handed to
 * K12DeviceManager. GetCourseName supplies the label placed before the question name, both in the
 * published work name and on the older-device path.
 */
using Easy.MessageHub;
using Newtonsoft.Json;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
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
    public class AnswerDevice : SuperSocket.SocketBase.Command.CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "14"; }
        }
        /// <summary>
        /// Bytes gathered so far for the payload in progress; created when block 1 arrives and kept
        /// on the command instance between calls until the last block is decoded.
        /// </summary>
        List<Byte> dicData;

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            LoggerUtil.GetInstance().Debug(string.Format("***pad->pc***Key:{0}-Page:{1}-PCount:{2}-Body:{3}",Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, Encoding.UTF8.GetString(requestInfo.Body)));

            // Block 1 starts a fresh buffer and later blocks append to it, so blocks must come in
            // order starting from 1. A one-block payload (block 1 of 1) is created and completed
            // in the same call.
            if (requestInfo.CurrentBlockNo == 1)
            { dicData = new List<Byte>(); dicData.AddRange(requestInfo.Body); }
            else { dicData.AddRange(requestInfo.Body); }

            // Only the final block triggers decoding; for example, blocks of 1024, 1024 and 300
            // bytes are joined into 2348 bytes before UTF-8 decoding.
            if (requestInfo.CurrentBlockNo == requestInfo.TotalBlockCount)
            {
                string json = Encoding.UTF8.GetString(dicData.ToArray());
                SendQuestion question = JsonConvert.DeserializeObject<SendQuestion>(json);


                // Publishing happens only when showTip is 0 and cmd is 2 to 6; cmd 1 or 7, for
                // example, skips it, but the device send below still runs.
                if (question.showTip == 0 && question.cmd > 1 && question.cmd <7)
                {
                    MessageHub.Instance.Publish(new CommandInfo { Name = this.Name, DType = question.cmd, WorkName = GetCourseName(question.course) + question.name,questions= question.questions!=null? question.questions:null });


                }
                 if (K12DeviceManager.GetInstance().IsNewDevice)
                {
                    K12DeviceManager.GetInstance().SendQuestionCmd_NEW(question);
                }
                else
                {
                    // Older devices get the course label written into question.name itself, so
                    // course 3 with name "Unit 2" becomes the label for 3 followed by "Unit 2".
                    // The new-device path leaves the name unchanged.
                    question.name = GetCourseName(question.course) + question.name;
                    K12DeviceManager.GetInstance().SendQuestionCmd(question);
                }
            }
        }



        /// <summary>
        /// Maps a course code to a fixed Chinese label for codes 1 to 11. Any other code, including
        /// 0 or a negative value, yields an empty string, so the name then gets no prefix.
        /// </summary>
        public string GetCourseName(int type)
        {
            if (type == 1)
            {
                return "数学";
            }
            if (type == 2)
            {
                return "语文";
            }
            if (type == 3)
            {
                return "英语";
            }
            if (type == 4)
            {
                return "物理";
            }
            if (type == 5)
            {
                return "化学";
            }
            if (type == 6)
            {
                return "生物";
            }
            if (type == 7)
            {
                return "地理";
            }
            if (type == 8)
            {
                return "政治";
            }
            if (type == 9)
            {
                return "历史";
            }
            if (type == 10)
            {
                return "技术";
            }
            if (type == 11)
            {
                return "其他";
            }
            return "";
        }


    }
}
