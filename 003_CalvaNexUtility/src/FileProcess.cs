using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 接收文件的组装
    /// </summary>
    public class FileProcess
    {
        /// <summary>
        /// 把同一CRC32的数据包按包序号拼成文件，写入 DownloadReceiveFile（已有同名文件则覆盖）
        /// </summary>
        public void DownloadFile(string fileName, string crc32, List<FileDataInfo> data)
        {
            string folder = Path.GetFullPath(Path.Combine(Environment.CurrentDirectory, FilePathConstant.DownloadReceiveFile.ToString()));
            string filePath = Path.GetFullPath(Path.Combine(folder, fileName));
            string folderPrefix = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!filePath.StartsWith(folderPrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("文件路径不在接收目录内");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            var blocks = data.Where(p => p.CRC32 == crc32).OrderBy(p => p.CurrentBlock);
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                foreach (FileDataInfo block in blocks)
                {
                    stream.Write(block.Body, 0, block.Body.Length);
                }
            }
        }
    }
}
