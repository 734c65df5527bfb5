/*
 * Plain data holders. NetworkInterfaceInfo carries address and port pairs plus an availability
 * flag. VWirelessNetwork keeps the raw text of a netsh hosted-network query, together with the
 * settings and status that VWirelessNetworkManager parses out of it.
 */
using System.Collections.Generic;

namespace CalvaNex.Utility
{
    public class NetworkInterfaceInfo
    {
        /// <summary>
        /// IpV4地址
        /// </summary>
        public string InterNetwork { get; set; }
        /// <summary>
        /// IpV6地址 
        /// </summary>
        public string InterNetwork2 { get; set; }
        /// <summary>
        /// 端口号
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// IpV4地址
        /// </summary>
        public string InterNetworkOfLive { get; set; }
        /// <summary>
        /// IpV6地址 
        /// </summary>
        public string InterNetwork2OfLive { get; set; }
        /// <summary>
        /// 端口号
        /// </summary>
        public int PortOfLive { get; set; }
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsSuccess { get; set; }
    }
}

namespace CalvaNex.Utility
{
    public class VWirelessNetwork
    {
        /// <summary>
        /// Holds the entire netsh session output, including its netsh&gt; prompts;
        /// IsHasOSLevelError throws if it is null.
        /// </summary>
        public string RawVWirelessNetworkShowInfo { get; set; }
        public bool IsEnableDynamicKey { get; set; }
        /// <summary>
        /// Null when the manager's parse found too few lines.
        /// </summary>
        public BearerNetworkSettings BearerNetworkSettings { get; set; }
        public BearerNetworkStatus BearerNetworkStatus { get; set; }

        public bool IsHasOSLevelError
        {
            get
            {
                // Splitting on CR and LF separately turns each CRLF into an extra empty entry, so
                // the count and indices below include those empties.
                string[] traceTexts = this.RawVWirelessNetworkShowInfo.Split(new[] { '\r', '\n' });

                // Matches only an exact nine-entry output whose first line is a fixed netsh error
                // message and whose seventh entry is a bare prompt.
                if (
                    traceTexts.Length == 9 &&
                    traceTexts[0] == "netsh>组或资源的状态不是执行请求操作的正确状态。" &&
                    traceTexts[6] == "netsh>"
                )
                {
                    return true;
                }

                return false;
            }
        }
    }

    public class BearerNetworkSettings
    {
        public string Mode { get; set; }
        public string SSID { get; set; }
        public int MaxClientQuantity { get; set; }
        public string Authentication { get; set; }
        public string Key { get; set; }
    }

    public class BearerNetworkStatus
    {
        public string Status { get; set; }
        public string BSSID { get; set; }
        public string WirelessType { get; set; }
        public int Channels { get; set; }
        public int ClientQuantity { get; set; }
        /// <summary>
        /// A read-only reference to a list each instance creates; the manager adds client entries
        /// to it directly.
        /// </summary>
        public IList<string> Clients { get { return this.clients; } }
        private IList<string> clients = new List<string>();
    }
}
