/*
 * Handles command "02", a file upload split into numbered blocks. Block 1 carries JSON metadata,
 * later blocks carry file data, and every request body ends with 8 bytes of CRC text. Fields
 * persist between calls, so the metadata from block 1 and the stored blocks build up until all
 * data blocks are in. Each block is acknowledged with a "09" reply and a progress message on the
 * hub. Once the upload is complete, the blocks are put in order and passed to
 * FileProcess.DownloadFile, and the metadata goes to CourseWareManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalvaNex.TransferServer;
using SuperSocket.SocketBase.Command;
using Newtonsoft.Json;
using CalvaNex.Strings.Models;
using CalvaNex.PlatForm.Service;
using CalvaNex.Utility;
using CalvaNex.PlatForm.Filters;
using CalvaNex.Strings;
using Easy.MessageHub;
using CalvaNex.PlatForm.Models;

namespace CalvaNex.PlatForm.Command
{
    [LoggedInValidationFilter, LogTimeCommandFilter]
    public class ReceiveFile : CommandBase<K12SocketSession, K12RequestInfo>
    {
        private readonly FileProcess fileProcess;

        public ReceiveFile()
        {
            fileProcess = new FileProcess();
        }

        public override string Name { get { return "02"; } }

        public event ReceivedEventHandler Received;

        protected virtual void OnReceived(ReceivedEventArgs args)
        {
            Received?.Invoke(this, args);
        }

        #region 私有变量

        public string FileName { get; set; } //文件名full
        public string Crc32 { get; set; } //文件Crc32
        public string FileUUID { get; set; } //文件ID
        public float FileSize { get; set; } //文件大小
        public string FName { get; set; }//文件名

        /// <summary>
        /// Data blocks of the current upload, one per block number; cleared at each block 1 so
        /// blocks of an earlier file are not counted.
        /// </summary>
        List<FileDataInfo> fileData = new List<FileDataInfo>(); //接收文件的数据

        ReceiveFileInfo receiveFileInfo = new ReceiveFileInfo(); //接收文件的基本信息

        private MessageHub hub = MessageHub.Instance;
        #endregion 私有变量

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            session.HeartBeatTime = DateTime.Now;

            // The body must hold at least 8 bytes: a 1032-byte body gives a 1024-byte payload plus
            // the 8 CRC bytes from its tail.
            var bodyLength = requestInfo.Body.Length - 8; //数据总长度 -8= 需要发送的字节数组
            byte[] bodyBuffer = new byte[bodyLength]; //中间长度的Byte数组，需要CopyBody

            byte[] headBuffer = requestInfo.Body.Skip(bodyLength).Take(8).ToArray(); //取8位字节数组
            Buffer.BlockCopy(requestInfo.Body, 0, bodyBuffer, 0, bodyLength);  //获得字节数组

            FileDataInfo fileDataInfo = new FileDataInfo();
            string strCrc32 = Encoding.UTF8.GetString(headBuffer);
            fileDataInfo.CRC32 = strCrc32;
            //requestInfo.CurrentBlockNo为1时，是一个文件的开始
            if (requestInfo.CurrentBlockNo == 1)
            {
                try
                {
                    fileData.Clear();  //发送第一个包，清理fileData中的数据
                    string value = Encoding.UTF8.GetString(bodyBuffer);
                    LoggerUtil.GetInstance().Info(string.Format("收到文件信息:{0}", value));
                    // A parse failure, or a null result that makes the next line throw, goes to
                    // the catch, and the fields keep the previous upload's values.
                    receiveFileInfo = JsonConvert.DeserializeObject<ReceiveFileInfo>(value);
                    FileName = receiveFileInfo.FileName;

                    FileUUID = receiveFileInfo.UUID;
                    FileSize = receiveFileInfo.FileSize;
                    FName = receiveFileInfo.Name;
                }
                catch (Exception ex)
                {
                    hub.Publish(new CommandInfo()
                    {
                        Name = "02",
                        LoadingFlag = 0
                    });
                    LoggerUtil.GetInstance().Error(string.Format("收到出现异常:{0}", ex));

                    byte[] _array = PackageHelper.MessageToBytes("Error", "99");
                    session.Send(_array, 0, _array.Length);
                }
            }
            else
            {
                fileDataInfo.CurrentBlock = requestInfo.CurrentBlockNo;
                fileDataInfo.Body = bodyBuffer;
                // A resent block number is dropped and the first copy is kept, but the block is
                // still acknowledged below.
                if (fileData.FirstOrDefault(p => p.CurrentBlock == requestInfo.CurrentBlockNo) == null)
                {
                    fileData.Add(fileDataInfo);
                }
            }
            // No reply goes out until some metadata block has parsed, since the reply carries
            // FileUUID.
            if (FileUUID != null)
            {
                //获取当前包的序号、发送的包序号、文件唯一ID
                byte[] nackBuffer = PackageHelper.MessageToBytes(string.Format("{{\"CurrentPackageNo\":{0},\"UUID\":\"{1}\"}}", requestInfo.CurrentBlockNo, FileUUID), "09");
                session.Send(nackBuffer, 0, nackBuffer.Length);
            }

            // Integer division scales progress to about 0..20: 100 blocks give a divisor of 5, so
            // block 50 reports 10; under 20 blocks the divisor is 1.
            hub.Publish(new CommandInfo()
            {
                Name=Name,
                LoadingFlag = 1,
                LoadingValue = requestInfo.CurrentBlockNo / (requestInfo.TotalBlockCount / 20 == 0 ? 1 : requestInfo.TotalBlockCount / 20),
                FileName=FileName,
                FileSize=FileSize,
                ChineseName=FName
            });

            //判断是否需要组装文件
            if (fileData.Count(p => p.CRC32 == strCrc32) == requestInfo.TotalBlockCount - 1)//因为第一个包是说明信息，一定不要
            {
                if (fileProcess != null)
                {
                    // Reached when the stored blocks with this request's CRC text number
                    // TotalBlockCount - 1, e.g. 4 for a total of 5; with a total of 1 the empty
                    // list already matches. Sorting by CRC and then by block number gives
                    // DownloadFile blocks 2, 3, 4, 5 in order.
                    var li = fileData.OrderBy(p => p.CRC32).ThenBy(p => p.CurrentBlock).ToList();
                    fileProcess.DownloadFile(FileName, strCrc32, li);

                    CourseWareManager.GetInstance().SocketSession = session;
                    // The flag is true only while SendZipPackage runs and the closing LoadingFlag
                    // 0 message is published.
                    CacheScreenRecordStatus.ScrRecordStatu = true;
                    CourseWareManager.GetInstance().SendZipPackage(receiveFileInfo);
                    hub.Publish(new CommandInfo()
                    {
                        Name = Name,
                        LoadingFlag = 0
                    });
                    CacheScreenRecordStatus.ScrRecordStatu = false;
                }
            }

        }

        public class ReceivedEventArgs : EventArgs
        {
            public readonly List<byte[]> Data;

            public ReceivedEventArgs(List<byte[]> data)
            {
                Data = data;
            }
        }

        public delegate void ReceivedEventHandler(object sender, ReceivedEventArgs e);

    }
}
