/*
 * Builds the byte packets this program sends. Each packet starts with command bytes, a 4-byte body
 * length, a 4-byte total packet count and a 4-byte packet number, all written by BitConverter in
 * machine byte order, and ends with the UTF-8 marker "＊．＊". The file-based methods read the whole
 * file and first emit an info packet numbered 1, whose body is a description (JSON, or the bare
 * name for video) followed by the file's CRC32 string. They then pass the bytes to the byte-array
 * BuildFilePackge, which cuts them into 65500-byte chunks numbered from 2. BuildPackage uses a
 * separate layout with 2-byte commands and 9977-byte bodies, and MessageToBytes makes a single
 * packet.
 */
using CalvaNex.Strings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CalvaNex.Strings.Models;

namespace CalvaNex.Utility
{
    public class PackageHelper
    {
        /// <summary>
        /// 构造数据包
        /// </summary>
        /// <param name="cmd">数据命令</param>
        /// <param name="body">数据体</param>
        public static List<byte[]> BuildPackage(string cmd, byte[] body)
        {
            // Header layout: the command is at offset 0 (2 bytes), the length at 2, the total
            // count at 6, the packet number at 10, and the body starts at 14.
            const int packageHead = 14;//包头（命令2+包长度4+包总数4+包序号4）
            const int packageBodySize = 9977; //包体最大值
            // The tail is the marker "＊．＊". Its three full-width characters take 3 bytes each in
            // UTF-8, giving 9 bytes.
            const int packageTail = 9;//包尾
            var lstPacks = new List<byte[]>();
            byte[] arrCmd = Encoding.UTF8.GetBytes("＊．＊");
            //命令参数不能为null
            if (String.IsNullOrEmpty(cmd))
            {
                // A null or empty command yields an empty list rather than a packet.
                return lstPacks;
            }
            //拆包数据命令
            byte[] arrCommand = Encoding.UTF8.GetBytes(cmd.PadLeft(2, '0').Substring(0, 2));
            //拆包数据体
            if (body != null && body.Length > 0)
            {
                // Example: a 20000-byte body gives two full 10000-byte packets (14 + 9977 + 9)
                // numbered 1 and 2. The 46 bytes left then go into a 69-byte last packet numbered
                // 3.
                int leftBytes = body.Length;
                int index = 1;
                while (leftBytes > packageBodySize)
                {
                    byte[] pac = new byte[packageHead + packageBodySize + packageTail];
                    //包头
                    Array.Copy(arrCommand, pac, 2);
                    // The length field counts body plus tail, not the 14 header bytes.
                    Array.Copy(BitConverter.GetBytes(packageBodySize + packageTail), 0, pac, 2, 4);
                    // The total count is first written as 1 and is overwritten once all packets
                    // exist.
                    Array.Copy(BitConverter.GetBytes(1), 0, pac, 6, 4);
                    Array.Copy(BitConverter.GetBytes(index), 0, pac, 10, 4);
                    //包体
                    var bodyItems = body.Skip((index-1) * packageBodySize).Take(packageBodySize).ToArray();
                    Array.Copy(bodyItems, 0, pac, 14, bodyItems.Length);
                    //包尾
                    Array.Copy(arrCmd, 0, pac, 14 + packageBodySize, arrCmd.Length);
                    lstPacks.Add(pac);

                    index++;
                    leftBytes -= packageBodySize;
                }
                if (leftBytes > 0)
                {
                    // The last packet is sized to the remaining bytes, so its tail starts at
                    // offset 14 + leftBytes.
                    byte[] lastPac = new byte[packageHead + leftBytes + packageTail];
                    //包头
                    Array.Copy(arrCommand, lastPac, 2);
                    Array.Copy(BitConverter.GetBytes(leftBytes + packageTail), 0, lastPac, 2, 4);
                    Array.Copy(BitConverter.GetBytes(1), 0, lastPac, 6, 4);
                    Array.Copy(BitConverter.GetBytes(index), 0, lastPac, 10, 4);
                    //包体
                    var bodyItems = body.Skip((index-1) * packageBodySize).Take(leftBytes).ToArray();
                    Array.Copy(bodyItems, 0, lastPac, 14, bodyItems.Length);
                    //包尾
                    Array.Copy(arrCmd, 0, lastPac, 14 + bodyItems.Length, arrCmd.Length);
                    lstPacks.Add(lastPac);
                }
            }
            else
            {
                //没有数据包也生成一个数据包
                byte[] pac = new byte[packageHead + packageTail];
                //包头
                Array.Copy(arrCommand, pac, 2);
                // A null or empty body still produces one 23-byte packet: a header with length 9,
                // count 1 and number 1, followed by the tail at offset 14.
                Array.Copy(BitConverter.GetBytes(packageTail), 0, pac, 2, 4);
                Array.Copy(BitConverter.GetBytes(1), 0, pac, 6, 4);
                Array.Copy(BitConverter.GetBytes(1), 0, pac, 10, 4);
                //包尾
                Array.Copy(arrCmd, 0, pac, 14, arrCmd.Length);
                lstPacks.Add(pac);
            }

            // Only the low two bytes of the count are copied into offset 6. The upper two bytes
            // stay zero from the earlier write of 1, so in little-endian order the 4-byte field
            // reads as the count while it is below 65536.
            var count = lstPacks.Count();
            //写包总数
            lstPacks.ForEach(p => Array.Copy(BitConverter.GetBytes(count), 0, p, 6, 2));


            return lstPacks;
        }

        /// <summary>
        /// 将文件转成列表字节数组
        /// </summary>
        /// <param name="fileInfo">文件信息模型</param>
        public static List<byte[]> FileToListBytes(ReceiveFileInfo fileInfo, string command)
        {
            // Reads the compressed copy at <current dir>\zipFilePath\<FileName without
            // extension>.zip, not the file named in fileInfo.
            string filePath = Path.Combine(System.Environment.CurrentDirectory, "zipFilePath", Path.GetFileNameWithoutExtension(fileInfo.FileName) + ".zip");
            var lstRet = new List<byte[]>();
            using (FileStream fsOpen = new FileStream(filePath,
            FileMode.Open, FileAccess.Read))
            {
                byte[] bFile = new byte[fsOpen.Length];
                fsOpen.Read(bFile, 0, bFile.Length);
                //计算文件的CRC32验证码
                string filecrc32 = HashHelper.ComputeCRC32(filePath);
                // The CRC32 is computed from the file on disk and sent as text, both in the info
                // packet and at the end of every data packet.
                byte[] arrFilecrc32 = Encoding.UTF8.GetBytes(filecrc32);
                byte[] arrCrc32 = Encoding.UTF8.GetBytes("＊．＊");
                byte[] arrCmd = Encoding.UTF8.GetBytes(command);
                byte[] arrPacketNum = BitConverter.GetBytes(1);
                // fileInfo is changed in place: its name may be replaced by the .zip form and its
                // size is set to the zip's length, and the caller sees both changes.
                fileInfo.FileName = JudgeFileName(fileInfo.FileName);
                fileInfo.FileSize = fsOpen.Length;
                string fileInfoJson = JsonConvert.SerializeObject(fileInfo);
                byte[] arrJson = Encoding.UTF8.GetBytes(fileInfoJson);
                // The info body is JSON, then CRC text, then marker. Its length does not include
                // the 12 header bytes that follow the command.
                byte[] arrBodyLength = BitConverter.GetBytes(arrJson.Length + arrFilecrc32.Length + arrCrc32.Length);
                // This is the total for the whole transfer, the info packet plus the data packets;
                // for example, 150000 bytes gives 4.
                byte[] packageNumber = BitConverter.GetBytes(CalculatePackageNumber(bFile));
                // Info packet layout: command, body length, total count, packet number 1, JSON,
                // CRC text, marker.
                byte[] packInfo = arrCmd.Concat(arrBodyLength).Concat(packageNumber).Concat(arrPacketNum).Concat(arrJson).Concat(arrFilecrc32).Concat(arrCrc32).ToArray();
                lstRet.Add(packInfo);
                // Data packets are numbered from 2 because this info packet is number 1.
                lstRet.AddRange(BuildFilePackge(command, bFile, filecrc32, 2));
                fsOpen.Close();
            }
            return lstRet;
        }
        public static List<byte[]> SingleImageListByte(PPTSingleImageInfo singleImageInfo, string command)
        {
            // The image folder is <current dir>\ImagesOfDownLoadFilePath\PPT\<GuidName without
            // extension>, resolved to an absolute path.
            var imageFolder = Path.GetFullPath(Path.Combine(System.Environment.CurrentDirectory, FilePathConstant.ImagesOfDownLoadFilePath.ToString(), "PPT", Path.GetFileNameWithoutExtension(singleImageInfo.GuidName)));
            var filePath = Path.GetFullPath(Path.Combine(imageFolder, singleImageInfo.ImageName));
            // A separator is appended so that a sibling folder such as ...\abcd does not pass as
            // being inside ...\abc.
            var folderPrefix = imageFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // An ImageName that resolves outside the image folder, for example "..\other.jpg",
            // makes the method throw instead of reading the file. The comparison ignores case.
            if (!filePath.StartsWith(folderPrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("图片路径不在图片目录内");
            }

            var listByte = new List<byte[]>();
            using (FileStream fsOpen = new FileStream(filePath,
           FileMode.Open, FileAccess.Read))
            {
                byte[] bFile = new byte[fsOpen.Length];
                fsOpen.Read(bFile, 0, bFile.Length);
                //计算文件的CRC32验证码
                string filecrc32 = HashHelper.ComputeCRC32(filePath);
                byte[] arrFilecrc32 = Encoding.UTF8.GetBytes(filecrc32);
                byte[] arrCrc32 = Encoding.UTF8.GetBytes("＊．＊");
                byte[] arrCmd = Encoding.UTF8.GetBytes(command);
                byte[] arrPacketNum = BitConverter.GetBytes(1);
                // The whole singleImageInfo object is serialized as the description.
                string fileInfoJson = JsonConvert.SerializeObject(singleImageInfo);
                byte[] arrJson = Encoding.UTF8.GetBytes(fileInfoJson);
                byte[] arrBodyLength = BitConverter.GetBytes(arrJson.Length + arrFilecrc32.Length + arrCrc32.Length);
                byte[] packageNumber = BitConverter.GetBytes(CalculatePackageNumber(bFile));
                byte[] packInfo = arrCmd.Concat(arrBodyLength).Concat(packageNumber).Concat(arrPacketNum).Concat(arrJson).Concat(arrFilecrc32).Concat(arrCrc32).ToArray();
                listByte.Add(packInfo);
                listByte.AddRange(BuildFilePackge(command, bFile, filecrc32, 2));

            }
            return listByte;
        }

        /// <summary>
        /// 单张图片转字节数组
        /// </summary>
        /// <param name="filePath">文件全路径</param>
        /// <param name="uuid">文件唯一标识</param>
        /// <param name="command">打包文件命令</param>
        public static List<byte[]> SingleImageListByte(string filePath, string uuid, string command)
        {
            var listByte = new List<byte[]>();
            using (FileStream fsOpen = new FileStream(filePath,
           FileMode.Open, FileAccess.Read))
            {
                byte[] bFile = new byte[fsOpen.Length];
                fsOpen.Read(bFile, 0, bFile.Length);
                //计算文件的CRC32验证码
                string filecrc32 = HashHelper.ComputeCRC32(filePath);
                byte[] arrFilecrc32 = Encoding.UTF8.GetBytes(filecrc32);
                byte[] arrCrc32 = Encoding.UTF8.GetBytes("＊．＊");
                byte[] arrCmd = Encoding.UTF8.GetBytes(command);
                byte[] arrPacketNum = BitConverter.GetBytes(1);
                // The description is a JSON object with a single UUID field, built by string
                // formatting from the given uuid.
                string fileInfoJson = String.Format("{{\"UUID\":\"{0}\"}}", uuid);
                byte[] arrJson = Encoding.UTF8.GetBytes(fileInfoJson);
                byte[] arrBodyLength = BitConverter.GetBytes(arrJson.Length + arrFilecrc32.Length + arrCrc32.Length);
                byte[] packageNumber = BitConverter.GetBytes(CalculatePackageNumber(bFile));
                byte[] packInfo = arrCmd.Concat(arrBodyLength).Concat(packageNumber).Concat(arrPacketNum).Concat(arrJson).Concat(arrFilecrc32).Concat(arrCrc32).ToArray();
                listByte.Add(packInfo);
                listByte.AddRange(BuildFilePackge(command, bFile, filecrc32, 2));
            }
            return listByte;
        }

        /// <summary>
        /// 构造文件包
        /// </summary>
        /// <param name="cmd">文件包命令</param>
        /// <param name="filePath">文件路径</param>
        public static List<byte[]> BuildFilePackge(string cmd, string filePath)
        {
            var listBuildPackage = new List<byte[]>();
            // A missing file gives an empty list, not even an info packet.
            if (!File.Exists(filePath))
            {
                return listBuildPackage;
            }
            using (FileStream fsOpen = new FileStream(filePath,
            FileMode.Open, FileAccess.Read))
            {
                byte[] bFile = new byte[fsOpen.Length];
                fsOpen.Read(bFile, 0, bFile.Length);
                //计算文件的CRC32验证码
                string filecrc32 = HashHelper.ComputeCRC32(filePath);
                byte[] arrFilecrc32 = Encoding.UTF8.GetBytes(filecrc32);
                byte[] arrCrc32 = Encoding.UTF8.GetBytes("＊．＊");
                byte[] arrCmd = Encoding.UTF8.GetBytes(cmd);
                byte[] arrPacketNum = BitConverter.GetBytes(1);
                var fileInfo = new ReceiveFileInfo();
                fileInfo.FileName = Path.GetFileName(filePath);
                // The description carries a fixed UUID of "HtmlImage" along with the file's name
                // and size.
                fileInfo.UUID = "HtmlImage";
                fileInfo.FileSize = fsOpen.Length;
                string fileInfoJson = JsonConvert.SerializeObject(fileInfo);
                byte[] arrJson = Encoding.UTF8.GetBytes(fileInfoJson);
                byte[] arrBodyLength = BitConverter.GetBytes(arrJson.Length + arrFilecrc32.Length + arrCrc32.Length);
                byte[] packageNumber = BitConverter.GetBytes(CalculatePackageNumber(bFile));
                byte[] packInfo = arrCmd.Concat(arrBodyLength).Concat(packageNumber).Concat(arrPacketNum).Concat(arrJson).Concat(arrFilecrc32).Concat(arrCrc32).ToArray();
                listBuildPackage.Add(packInfo);
                listBuildPackage.AddRange(BuildFilePackge(cmd, bFile, filecrc32, 2));
                fsOpen.Close();
            }
            return listBuildPackage;
        }

        /// <summary>
        /// Uses the same framing as the other file builders, except that the info body carries the
        /// plain file name instead of JSON.
        /// </summary>
        public static List<byte[]> BuildVideoFilePackge(string filePath, string command)
        {
            var listBuildPackage = new List<byte[]>();
            // A missing file gives an empty list.
            if (!File.Exists(filePath))
            {
                return listBuildPackage;
            }
            using (FileStream fsOpen = new FileStream(filePath,
            FileMode.Open, FileAccess.Read))
            {
                byte[] bFile = new byte[fsOpen.Length];
                fsOpen.Read(bFile, 0, bFile.Length);

                string fileName = Path.GetFileName(filePath);
                //计算文件的CRC32验证码
                string filecrc32 = HashHelper.ComputeCRC32(filePath);
                byte[] arrFilecrc32 = Encoding.UTF8.GetBytes(filecrc32);
                byte[] arrCrc32 = Encoding.UTF8.GetBytes("＊．＊");
                byte[] arrCmd = Encoding.UTF8.GetBytes(command);
                byte[] arrPacketNum = BitConverter.GetBytes(1);
                byte[] arrJson = Encoding.UTF8.GetBytes(fileName);
                byte[] arrBodyLength = BitConverter.GetBytes(arrJson.Length + arrFilecrc32.Length + arrCrc32.Length);
                byte[] packageNumber = BitConverter.GetBytes(CalculatePackageNumber(bFile));
                byte[] packInfo = arrCmd.Concat(arrBodyLength).Concat(packageNumber).Concat(arrPacketNum).Concat(arrJson).Concat(arrFilecrc32).Concat(arrCrc32).ToArray();
                listBuildPackage.Add(packInfo);
                listBuildPackage.AddRange(BuildFilePackge(command, bFile, filecrc32, 2));
                fsOpen.Close();
            }
            return listBuildPackage;
        }

        /// <summary>
        /// 构造文件包
        /// </summary>
        /// <param name="cmd">文件包命令</param>
        /// <param name="dataFile">文件数据</param>
        /// <param name="CRC32">CRC32验证码</param>
        public static List<byte[]> BuildFilePackge(string cmd, byte[] dataFile, string CRC32, int packNumber = 1)
        {
            var lstFilePackage = new List<byte[]>();
            byte[] arrCmd = Encoding.UTF8.GetBytes(cmd);
            // Each data packet carries at most 65500 file bytes.
            const int packageBodySize = 65500; //包体最大值
            //包尾
            byte[] arrCrc32 = Encoding.UTF8.GetBytes("＊．＊");
            // Example: 150000 bytes gives multiple 2 and remainder 19000, which means two full
            // packets and one packet of 19000 bytes.
            int multiple = (int)(dataFile.Length / packageBodySize);
            int remainder = (int)(dataFile.Length - (packageBodySize * multiple));
            // The count is one more than the number of data packets, using the same formula as
            // CalculatePackageNumber, so it includes the info packet.
            byte[] arrPacketNum = BitConverter.GetBytes(remainder > 0 ? (multiple + 2) : (multiple + 1));
            byte[] crc32Byte = Encoding.UTF8.GetBytes(CRC32);
            // Length field for full packets: 65500 body bytes plus the CRC text plus the 9-byte
            // marker.
            int lastLen = packageBodySize + crc32Byte.Length + arrCrc32.Length;
            byte[] arrPackLen = BitConverter.GetBytes(lastLen);
            // One buffer is reused for every full chunk. Concat(...).ToArray() copies its current
            // contents into each packet, so later overwrites do not change packets already built.
            byte[] packAge = new byte[packageBodySize];
            for (int count = 0; count < multiple; count++)
            {
                Buffer.BlockCopy(dataFile, (count) * packageBodySize, packAge, 0, packageBodySize);
                byte[] packNumberByte = BitConverter.GetBytes(packNumber);
                byte[] filePackge = arrCmd.Concat(arrPackLen).Concat(arrPacketNum).Concat(packNumberByte).Concat(packAge).Concat(crc32Byte).Concat(arrCrc32).ToArray();
                lstFilePackage.Add(filePackge);
                packNumber++;
            }
            // A file whose size is an exact multiple of 65500 gets no short last packet, and an
            // empty file gets no data packets at all.
            if (remainder != 0)
            {
                packAge = new byte[remainder];
                packAge = dataFile.Skip(multiple * packageBodySize).Take(remainder).ToArray();
                // The last packet's length field is recomputed for its shorter body.
                arrPackLen = BitConverter.GetBytes(remainder + crc32Byte.Length + arrCrc32.Length);
                byte[] packNumberByte = BitConverter.GetBytes(packNumber);
                byte[] filePackge = arrCmd.Concat(arrPackLen).Concat(arrPacketNum).Concat(packNumberByte).Concat(packAge).Concat(crc32Byte).Concat(arrCrc32).ToArray();
                lstFilePackage.Add(filePackge);
            }
            return lstFilePackage;
        }

        /// <summary>
        /// 计算包的个数
        /// </summary>
        /// <param name="dataFile">文件内容</param>
        private static int CalculatePackageNumber(byte[] dataFile)
        {
            const int packageBodySize = 65500; //包体最大值
            int multiple = (int)(dataFile.Length / packageBodySize);
            int remainder = (int)(dataFile.Length - (packageBodySize * multiple));
            // Examples: 0 bytes gives 1 (the info packet only), 131000 gives 3, and 131001 gives
            // 4.
            return remainder > 0 ? multiple + 2 : multiple + 1;
        }
        /// <summary>
        /// 将消息转成字节数组
        /// </summary>
        public static byte[] MessageToBytes(string message, string command)
        {
            // Builds one packet: command, length of message plus marker, count, number, message,
            // marker. Unlike the file packets, it has no CRC.
            byte[] messageByte = Encoding.UTF8.GetBytes(message);
            byte[] arrCmd = Encoding.UTF8.GetBytes(command);
            byte[] arrPacketNum = BitConverter.GetBytes(1);

            //包尾
            byte[] arrCrc32 = Encoding.UTF8.GetBytes("＊．＊");
            byte[] arrBodyLength = BitConverter.GetBytes(messageByte.Length + arrCrc32.Length);
            // The same 4-byte value 1 is appended twice, once as the total count and once as the
            // packet number.
            byte[] cmdInfo = arrCmd.Concat(arrBodyLength).Concat(arrPacketNum).Concat(arrPacketNum).Concat(messageByte).Concat(arrCrc32).ToArray();
            return cmdInfo;
        }

        /// <summary>
        /// 如果是压缩文件，返回文件的实际名字，不是压缩文件 直接返回文件名
        /// </summary>
        /// <param name="fileName">文件名称</param>
        private static string JudgeFileName(string fileName)
        {
            string fileFullName = fileName;
            // Names that DocumentChecks classifies as COMP, ZIP or APPLICATION_JSON_Z are reported
            // under their .zip name, so "lesson.xyz" in one of those classes becomes "lesson.zip".
            // Other names pass through unchanged.
            if (DocumentType.COMP == DocumentChecks.DocumentCheck(fileName) || DocumentType.ZIP == DocumentChecks.DocumentCheck(fileName) || DocumentType.APPLICATION_JSON_Z == DocumentChecks.DocumentCheck(fileName))
            {
                fileFullName = Path.GetFileNameWithoutExtension(fileName) + ".zip";
            }
            return fileFullName;
        }

    }
}
