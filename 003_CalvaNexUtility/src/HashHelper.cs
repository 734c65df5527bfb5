using System.IO;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 文件校验码
    /// </summary>
    public class HashHelper
    {
        private static readonly uint[] crcTable = BuildTable();

        private static uint[] BuildTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint crc = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
                table[i] = crc;
            }
            return table;
        }

        /// <summary>
        /// 计算文件的CRC32（8位十六进制）
        /// </summary>
        public static string ComputeCRC32(string path)
        {
            uint crc = 0xFFFFFFFF;
            using (var stream = File.OpenRead(path))
            {
                var buffer = new byte[8192];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                    {
                        crc = crcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
                    }
                }
            }
            return (~crc).ToString("X8");
        }
    }
}
