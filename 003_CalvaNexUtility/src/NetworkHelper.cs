using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 网络信息
    /// </summary>
    public class NetworkHelper
    {
        /// <summary>
        /// 本机未停用网卡的IPv4地址（回环地址排在最后）
        /// </summary>
        public static List<string> GetAllIpAddresses()
        {
            var addresses = new List<string>();
            var loopbacks = new List<string>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // 回环网卡在 Linux 下的状态是 Unknown，故只排除 Down
                if (adapter.OperationalStatus == OperationalStatus.Down)
                {
                    continue;
                }
                bool isLoopback = adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback;
                foreach (UnicastIPAddressInformation unicast in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (unicast.Address.AddressFamily != AddressFamily.InterNetwork)
                    {
                        continue;
                    }
                    string ip = unicast.Address.ToString();
                    List<string> target = isLoopback ? loopbacks : addresses;
                    if (!addresses.Contains(ip) && !loopbacks.Contains(ip))
                    {
                        target.Add(ip);
                    }
                }
            }
            addresses.AddRange(loopbacks);
            return addresses;
        }
    }
}
