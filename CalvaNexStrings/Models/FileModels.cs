namespace CalvaNex.Strings.Models
{
    /// <summary>
    /// 文件信息（接收文件的首包，也随文件包发回Pad）
    /// </summary>
    public class ReceiveFileInfo
    {
        public string FileName { get; set; }

        public string UUID { get; set; }

        /// <summary>
        /// 中文名（进度窗口显示）
        /// </summary>
        public string Name { get; set; }

        public long FileSize { get; set; }
    }

    /// <summary>
    /// 接收文件的一个数据包
    /// </summary>
    public class FileDataInfo
    {
        public string CRC32 { get; set; }

        public int CurrentBlock { get; set; }

        public byte[] Body { get; set; }
    }
}
