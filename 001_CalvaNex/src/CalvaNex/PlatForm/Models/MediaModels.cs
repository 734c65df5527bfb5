using System.Collections.Generic;
using System.IO;

namespace CalvaNex.PlatForm.Models
{
    /// <summary>
    /// 影音操作：KVPItems 的键为 MediaActionCommand 的名字，值为其参数（Volume 为音量，Locate 为 long 位置）
    /// </summary>
    public class MediaOperatingModel
    {
        public string MediaID { get; set; }

        public string MediaName { get; set; }

        public string MediaPath { get; set; }

        public string Types { get; set; }

        public Dictionary<string, object> KVPItems { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// 播放的影音文件
    /// </summary>
    public class MediaInfo
    {
        public string MediaID { get; set; }

        /// <summary>
        /// 文件名（含扩展名）
        /// </summary>
        public string MediaName { get; set; }

        /// <summary>
        /// 所在文件夹
        /// </summary>
        public string MediaPath { get; set; }

        public string Types { get; set; }

        /// <summary>
        /// 文件全路径
        /// </summary>
        public string MediaFullName
        {
            get { return Path.Combine(MediaPath ?? string.Empty, MediaName ?? string.Empty); }
        }

        /// <summary>
        /// 扩展名，如 ".mp3"
        /// </summary>
        public string MediaExtensionName
        {
            get { return Path.GetExtension(MediaName ?? string.Empty); }
        }
    }

    /// <summary>
    /// FTP媒体（命令42）
    /// </summary>
    public class FtpPlaerInfo
    {
        public string Path { get; set; }

        public string Name { get; set; }
    }
}
