using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 全局配置：程序目录下的 AppSettings.json
    /// </summary>
    public static class GlobalConfig
    {
        public static readonly AppSettingsConfig AppSettings = JsonConvert.DeserializeObject<AppSettingsConfig>(
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppSettings.json")));
    }

    public class AppSettingsConfig
    {
        public AppConfig App { get; set; }
        public SuperSocketConfig SuperSocket { get; set; }
        public NetworkLiveConfig NetworkLive { get; set; }
    }

    public class AppConfig
    {
        public int MaxPages { get; set; }
        /// <summary>文档转图片的质量，乘以50即为dpi</summary>
        public int DocumentImageQualityValue { get; set; }
        public int RandomStudentCounts { get; set; }
        /// <summary>平板登录的用户名(小写)和密码</summary>
        public string LoginUseName { get; set; }
        public string LoginPassword { get; set; }
    }

    public class SuperSocketConfig
    {
        public string IPv4Address { get; set; }
        public string BroadcastAddress { get; set; }
        public int Port { get; set; }
        public int BroadcastPort { get; set; }
        public int ReceiveBufferSize { get; set; }
        public int MaxRequestLength { get; set; }
        [JsonProperty("TextEncoding")]
        public string TextEncodingName { get; set; }
        [JsonIgnore]
        public Encoding TextEncoding => Encoding.GetEncoding(TextEncodingName);
        public int SendTimeOut { get; set; }
        public bool LogAllSocketException { get; set; }
    }

    public class NetworkLiveConfig
    {
        public string UDP_Live_IPv4Address { get; set; }
        public int UDP_Live_Port { get; set; }
    }
}
