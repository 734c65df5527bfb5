/*
 * Handles command "03", a class roster sent as UTF-8 JSON over numbered blocks. Bytes collect from
 * block 1 through the last block. The roster then replaces Memory.StudentList and
 * Memory.ClassName, unless it matches what is already loaded. Binding flags are restored from an
 * XML file named after the class, and a hub message reports the change.
 */
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Easy.MessageHub;
using SuperSocket.SocketBase.Command;
using Newtonsoft.Json;

namespace CalvaNex.PlatForm.Command
{
    [LoggedInValidationFilter, LogTimeCommandFilter]
	public class ReceiveStudent : CommandBase<K12SocketSession, K12RequestInfo>
	{
		public override string Name
		{
			get { return "03"; }
		}
        /// <summary>
        /// Bytes are joined before decoding so that a character split across blocks decodes whole;
        /// block 1 must come first, since it creates the buffer.
        /// </summary>
        List<byte> dicData;
		public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
		{
            LoggerUtil.GetInstance().Debug(string.Format("Key:{0}-Page:{1}-PCount:{2}-Body:{3}", Name,                requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, Encoding.UTF8.GetString(requestInfo.Body)));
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
                ClassInfo dic = JsonConvert.DeserializeObject<ClassInfo>(Encoding.UTF8.GetString(dicData.ToArray()));
                if (dic.cName.Equals("考试"))
                {
                    string names = string.Join(",", Memory.StudentList.Select(p => p.name));
                    // Null students count as empty: an empty current list and a null incoming list
                    // both join to "", so nothing reloads.
                    if (names.Equals(string.Join(",", dic.students?.Select(p => p.name) ?? new string[0])))
                    {
                        return;
                    }
                }
                else if(dic.cName.Equals(Memory.ClassName))
                {
                    return;
                }
                Memory.StudentList.Clear();
                Memory.StudentList.AddRange(dic.students??new Student[0]);
                Memory.ClassName = dic.cName;
                try
                {
                    string resultFileName = dic.cName;
                    // Strips characters that are invalid in file names, e.g. "Class 3/2" becomes
                    // "Class 32".
                    foreach (var invalidChar in Path.GetInvalidFileNameChars())
                    {
                        resultFileName = resultFileName.Replace(invalidChar.ToString(), string.Empty);
                    }
                    object xmlD = XmlSerializerHelper.LoadFromXml(Environment.CurrentDirectory + "/xml/" + resultFileName + ".xml", typeof(List<StudentXml>));
                    if (xmlD != null)
                    {
                        (xmlD as List<StudentXml>).ForEach(p =>
                        {
                            // IsBind is copied only when name, sn and sNumber all match; XML
                            // entries with no match are ignored.
                            var stu = Memory.StudentList.FirstOrDefault(s => s.name.Equals(p.Name) && s.sn.Equals(p.SN) && s.sNumber.Equals(p.sNumber));
                            if(stu != null)
                            {
                                stu.IsBind = p.IsBind;
                            }
                        });

                    }
                }
                catch (Exception ex)
                {
                    // XML failures are only logged; the new roster stays in Memory and the hub
                    // message still goes out.
                    LoggerUtil.GetInstance().Error(ex.ToString());
                }
                MessageHub.Instance.Publish(new CommandInfo() { Name = Name });
            }
        }
	}
}
