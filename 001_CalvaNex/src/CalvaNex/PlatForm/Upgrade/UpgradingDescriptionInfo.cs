using Newtonsoft.Json;

namespace CalvaNex.PlatForm.Upgrade
{
    /// <summary>
    /// Maps the server's upgrade JSON reply. The keys code, data and msg fill these properties, and
    /// data holds version, number, mandatory and download. Code is read as a string and mandatory
    /// as an int, so checks must compare those types.
    /// </summary>
    public class UpgradingDescriptionInfo
    {
        /// <summary>
        /// Http 执行结果代码
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }
        
        /// <summary>
        /// Http 执行结果文件信息对象
        /// </summary>
        [JsonProperty("data")]
        public UpgradingFileInfo FileInfo { get; set; }

        /// <summary>
        /// Http 执行结果讯息
        /// </summary>
        [JsonProperty("msg")]
        public string MessageText { get; set; }
    }

    /// <summary>
    /// Http 执行结果文件信息类别
    /// </summary>
    [JsonObject("data")]
    public class UpgradingFileInfo
    {
        /// <summary>
        /// 版本文字
        /// </summary>
        [JsonProperty("version")]
        public string VersionString { get; set; }

        /// <summary>
        /// 版本代码
        /// </summary>
        [JsonProperty("number")]
        public int Number { get; set; }

        /// <summary>
        /// 是否强制
        /// </summary>
        [JsonProperty("mandatory")]
        public int Mandatory { get; set; }

        /// <summary>
        /// 更新档资源位置
        /// </summary>
        [JsonProperty("download")]
        public string Url { get; set; }
    }
}
