/*
 * Controls the Windows hosted network by writing wlan commands into a netsh process that a static
 * field holds and all instances share. Each operation calls RunNetsh, which relaunches netsh if
 * the previous command ended it, writes one command, sends exit through ExitNetsh, and then reads
 * standard output to the end; that read returns once netsh has exited. Most operations then call
 * GetVWirelessNetwork, which runs wlan show hostednetwork the same way and parses settings and
 * status by fixed line positions, before raising the matching event with both outputs. The key and
 * dynamic-key flag from the last set call are kept per instance and decide how the key is
 * reported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 虚拟无线网络管理器
    /// </summary>
    public class VWirelessNetworkManager
    {
        /// <summary>
        /// 获取当前虚拟无线网络的信息
        /// </summary>
        public VWirelessNetwork VWirelessNetworkInfo { get { return this.GetVWirelessNetwork(); } }
        /// <summary>
        /// 获得一个值，该值指示虚拟无线网络是否处于打开状态
        /// </summary>
        public bool IsRunning { get { return isRunning; } }
        /// <summary>
        /// 检查虚拟无线网络
        /// </summary>
        public event VWirelessNetworkCheckHandler VWirelessChecking;
        /// <summary>
        /// 虚拟无线网络已经启动
        /// </summary>
        public event EventHandler<VWirelessNetworkEventArgs> VWirelessStarted;
        /// <summary>
        /// 虚拟无线网络已经停止
        /// </summary>
        public event EventHandler<VWirelessNetworkEventArgs> VWirelessStopped;
        /// <summary>
        /// 虚拟无线网络已经设置
        /// </summary>
        public event EventHandler<VWirelessNetworkEventArgs> VWirelessSetted;
        /// <summary>
        /// 虚拟无线网络禁用
        /// </summary>
        public event EventHandler<VWirelessNetworkEventArgs> VWirelessDisallowed;
        /// <summary>
        /// 虚拟无线网络已经启用
        /// </summary>
        public event EventHandler<VWirelessNetworkEventArgs> VWirelessAllowed;
        /// <summary>
        /// Copy of the flag from the last SetVWirelessNetworkInfo call; it decides whether the
        /// parsed key or cleartextKey is reported.
        /// </summary>
        private bool isEnableDynamicKey;
        /// <summary>
        /// The key as passed to the last set call, reported in place of netsh's output when dynamic
        /// keys are off.
        /// </summary>
        private string cleartextKey;
        private static readonly Process currentProcess = null;
        /// <summary>
        /// isRunNetsh and isExitNetsh always hold opposite values; they start as running because
        /// the static constructor has already launched netsh.
        /// </summary>
        private static bool isRunNetsh = true;
        private static bool isExitNetsh = false;
        /// <summary>
        /// Static, so IsRunning is shared by all instances and tracks only whether Start or Stop
        /// was called last, not what netsh reported.
        /// </summary>
        private static bool isRunning = false;
        /// <summary>
        /// Runs once before the type is first used, starting netsh with all three streams
        /// redirected and no window.
        /// </summary>
        static VWirelessNetworkManager()
        {
            currentProcess = new Process();
            currentProcess.StartInfo = new ProcessStartInfo()
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                FileName = "netsh"
            };
            currentProcess.Start();
        }
        /// <summary>
        /// Relaunches netsh on the same Process object only after ExitNetsh has ended it, so the
        /// first command goes to the process started by the static constructor.
        /// </summary>
        private bool RunNetsh()
        {
            if (!isRunNetsh)
            {
                isRunNetsh = true;
                isExitNetsh = false;
                currentProcess.Start();
            }
            return isRunNetsh;
        }
        /// <summary>
        /// Writing exit ends netsh, which closes its output and lets the following ReadToEnd
        /// return; without it, ReadToEnd would keep waiting.
        /// </summary>
        private bool ExitNetsh()
        {
            if (!isExitNetsh)
            {
                currentProcess.StandardInput.WriteLine("exit");
                isRunNetsh = false;
                isExitNetsh = true;
            }
            return isExitNetsh;
        }
        private static Process CurrentProcess { get; }

        /// <summary>
        /// 设置虚拟无线网络信息
        /// </summary>
        /// <param name="isEnableDynamicKey">是否要进行动态密码处理</param>
        public void SetVWirelessNetworkInfo(bool isEnableDynamicKey)
        {
            // The SSID is K12- followed by the hosted adapter's MAC in PhysicalAddress form,
            // twelve uppercase hex digits with no separators; the adapter must exist or this call
            // throws.
            string sSID = string.Format("K12-{0}", this.GetMicrosoftHostedNetworkVirtualAdapter().GetPhysicalAddress().ToString());
            if (isEnableDynamicKey)
            {
                SetVWirelessNetworkInfo(sSID);
            }
            else
            {
                // Without a dynamic key, the key is the time of day as HHmmssfff; for example,
                // 14:05:07.123 becomes 140507123, nine digits.
                SetVWirelessNetworkInfo(sSID, DateTime.Now.ToString("HHmmssfff"), isEnableDynamicKey);
            }
        }
        /// <summary>
        /// 设置虚拟无线网络信息
        /// </summary>
        /// <param name="sSID">SSID</param>
        public void SetVWirelessNetworkInfo(string sSID)
        {
            string encryptPlus = null;
            // The key is 32 hex characters derived from the SSID plus a fresh GUID, so each call
            // gives a new key; the GUID part is dropped here.
            string key = GetDynamicVWirelessKey(sSID, out encryptPlus);
            SetVWirelessNetworkInfo(sSID, key, true);
        }
        /// <summary>
        /// 设置虚拟无线网络信息
        /// </summary>
        /// <param name="key">密码</param>
        public void SetVWirelessNetworkInfo(string sSID, string key)
        {
            // Keys given through this overload count as static, so later queries report this key
            // rather than the one netsh prints.
            SetVWirelessNetworkInfo(sSID, key, false);
        }
        /// <summary>
        /// 设置虚拟无线网络信息
        /// </summary>
        /// <param name="sSID">SSID</param>
        /// <param name="key">密码</param>
        /// <param name="isEnableDynamicKey">是否要进行动态密码处理</param>
        public void SetVWirelessNetworkInfo(string sSID, string key, bool isEnableDynamicKey)
        {
            // Stored before any netsh work so that GetVWirelessNetwork, called below, already
            // reports with the new key and flag.
            this.cleartextKey = key;
            this.isEnableDynamicKey = isEnableDynamicKey;
            RunNetsh();
            // AutoFlush pushes each line to netsh at once; otherwise the command and exit could
            // sit in the writer's buffer and ReadToEnd would wait on a netsh that never received
            // them.
            currentProcess.StandardInput.AutoFlush = true;
            currentProcess.StandardInput.WriteLine("wlan set hostednetwork mode=allow ssid={0} key={1}", sSID, key);
            ExitNetsh();
            VWirelessNetworkEventArgs eventArgs = new VWirelessNetworkEventArgs();
            // Holds everything netsh printed in this session, prompts included, which is why the
            // read must come after ExitNetsh.
            eventArgs.CommandExecutedResult = currentProcess.StandardOutput.ReadToEnd();
            // A second netsh session, so the event carries both the command's output and the
            // resulting state.
            eventArgs.VWirelessNetworkShowInfo = this.GetVWirelessNetwork();
            OnVWirelessSetted(eventArgs);
        }
        /// <summary>
        /// 打开虚拟无线网络
        /// </summary>
        public void StartVWirelessNetwork()
        {
            RunNetsh();
            currentProcess.StandardInput.AutoFlush = true;
            currentProcess.StandardInput.WriteLine("wlan start hostednetwork");
            ExitNetsh();
            VWirelessNetworkEventArgs eventArgs = new VWirelessNetworkEventArgs();
            eventArgs.CommandExecutedResult = currentProcess.StandardOutput.ReadToEnd();
            eventArgs.VWirelessNetworkShowInfo = this.GetVWirelessNetwork();
            // Set without looking at the command output, so IsRunning becomes true even if netsh
            // reported a failure.
            isRunning = true;
            OnVWirelessStarted(eventArgs);
        }
        /// <summary>
        /// 关闭虚拟无线网络
        /// </summary>
        public void StopVWirelessNetwork()
        {
            RunNetsh();
            currentProcess.StandardInput.AutoFlush = true;
            currentProcess.StandardInput.WriteLine("wlan stop hostednetwork");
            ExitNetsh();
            VWirelessNetworkEventArgs eventArgs = new VWirelessNetworkEventArgs();
            eventArgs.CommandExecutedResult = currentProcess.StandardOutput.ReadToEnd();
            eventArgs.VWirelessNetworkShowInfo = this.GetVWirelessNetwork();
            isRunning = false;
            OnVWirelessStopped(eventArgs);
        }
        /// <summary>
        /// 禁用虚拟无线网络
        /// </summary>
        public void DisallowVWirelessNetwork()
        {
            RunNetsh();
            currentProcess.StandardInput.AutoFlush = true;
            currentProcess.StandardInput.WriteLine("wlan set hostednetwork mode=disallow");
            ExitNetsh();
            VWirelessNetworkEventArgs eventArgs = new VWirelessNetworkEventArgs();
            eventArgs.CommandExecutedResult = currentProcess.StandardOutput.ReadToEnd();
            eventArgs.VWirelessNetworkShowInfo = this.GetVWirelessNetwork();
            OnVWirelessDisallowed(eventArgs);
        }
        /// <summary>
        /// 启用虚拟无线网络
        /// </summary>
        public void AllowVWirelessNetwork()
        {
            RunNetsh();
            currentProcess.StandardInput.AutoFlush = true;
            currentProcess.StandardInput.WriteLine("wlan set hostednetwork mode=allow");
            ExitNetsh();
            VWirelessNetworkEventArgs eventArgs = new VWirelessNetworkEventArgs();
            eventArgs.CommandExecutedResult = currentProcess.StandardOutput.ReadToEnd();
            eventArgs.VWirelessNetworkShowInfo = this.GetVWirelessNetwork();
            OnVWirelessAllowed(eventArgs);
        }
        /// <summary>
        /// 检查虚拟无线网络操作环境
        /// </summary>
        public bool CheckVWirelessNetwork()
        {
            bool isOnceAllowed = true;
            VWirelessNetworkCheckEventArgs eventArgs =
                new VWirelessNetworkCheckEventArgs(new List<string>());
            eventArgs.VWirelessNetworkShowInfo =
                this.GetVWirelessNetwork();
            // ?. covers a query too short to parse, in which case nothing is allowed. When the
            // mode reads as disabled, the network is allowed and its state is read again.
            if (eventArgs.VWirelessNetworkShowInfo.BearerNetworkSettings?.Mode == "已禁用")
            {
                this.AllowVWirelessNetwork();
                eventArgs.VWirelessNetworkShowInfo =
                    this.GetVWirelessNetwork();
            }
            // A missing hosted adapter is the only condition that makes this method return false.
            NetworkInterface adapter = this.GetMicrosoftHostedNetworkVirtualAdapter();
            if (adapter == null)
            {
                eventArgs.ErrorTexts.Add("未能检测到本地计算机安装USB无线网卡！");
                isOnceAllowed = false;
            }
            // Handlers get the error list and may add to it, but the return value was already
            // settled above.
            this.OnVWirelessChecking(eventArgs);
            return isOnceAllowed;
        }

        /// <summary>
        /// 获取IPV4地址
        /// </summary>
        /// <returns></returns>
        public string GetIPV4Address()
        {
            // Stays null when no hosted adapter exists.
            string serverIP = null;
            var waitAdapter = this.GetMicrosoftHostedNetworkVirtualAdapter();
            if (waitAdapter != null)
            {
                var serverIPCollection = waitAdapter.GetIPProperties().UnicastAddresses;
                // With several unicast addresses, index 1 is taken on the assumption that index 0
                // is the IPv6 one; with exactly one address, that one is returned, and an empty
                // collection throws.
                if (serverIPCollection.Count > 1)
                {
                    serverIP = serverIPCollection[1].Address.ToString();
                }
                else
                {
                    serverIP = serverIPCollection[0].Address.ToString();
                }
            }
            return serverIP;
        }
        /// <summary>
        /// 获取IPV6地址
        /// </summary>
        /// <returns></returns>
        public string GetIPV6Address()
        {
            string serverIP = null;
            // Unlike GetIPV4Address, there is no null check, so a missing adapter throws here.
            var serverIPCollection =
                this.GetMicrosoftHostedNetworkVirtualAdapter().
                GetIPProperties().UnicastAddresses;
            // Index 0 is returned only when there are at least two addresses; a single address
            // gives null.
            if (serverIPCollection.Count > 1)
            {
                serverIP = serverIPCollection[0].Address.ToString();
            }
            return serverIP;
        }
        /// <summary>
        /// 获取Microsoft Hosted Network虚拟适配器
        /// </summary>
        /// <returns></returns>
        public NetworkInterface GetMicrosoftHostedNetworkVirtualAdapter()
        {
            // Returns the first 802.11 interface whose description contains either adapter name,
            // or null when none matches.
            return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(w =>
               ((w.Description.Contains("Microsoft Hosted Network Virtual Adapter") || w.Description.Contains("Microsoft Virtual Wifi Miniport Adapter")) && w.NetworkInterfaceType == NetworkInterfaceType.Wireless80211));
        }
        /// <summary>
        /// 获取虚拟无线网络详细信息
        /// </summary>
        /// <returns></returns>
        protected virtual VWirelessNetwork GetVWirelessNetwork()
        {
            RunNetsh();
            currentProcess.StandardInput.AutoFlush = true;
            currentProcess.StandardInput.WriteLine("wlan show hostednetwork");
            ExitNetsh();
            VWirelessNetwork vWirelessNetworkInfo = new VWirelessNetwork();
            vWirelessNetworkInfo.IsEnableDynamicKey = this.isEnableDynamicKey;
            vWirelessNetworkInfo.RawVWirelessNetworkShowInfo = currentProcess.StandardOutput.ReadToEnd();
            // Each CRLF splits into two entries with an empty string between them, so data lines
            // sit at even indices.
            string[] traceTexts = vWirelessNetworkInfo.RawVWirelessNetworkShowInfo.Split(new[] { '\r', '\n' });
            // Fewer than 15 entries means there is no usable report, which leaves settings and
            // status null.
            if (traceTexts.Length > 14)
            {
                vWirelessNetworkInfo.BearerNetworkSettings = new BearerNetworkSettings();
                // Each field is the text after the first colon of its line, trimmed.
                vWirelessNetworkInfo.BearerNetworkSettings.Mode = traceTexts[6].Split(new[] { ':' })[1].Trim();
                // Strips the curly quotes netsh puts around the SSID.
                vWirelessNetworkInfo.BearerNetworkSettings.SSID = traceTexts[8].Split(new[] { ':' })[1].Trim().Trim(new[] { '“', '”' });
                // int.Parse accepts the leading and trailing spaces left over from the split.
                vWirelessNetworkInfo.BearerNetworkSettings.MaxClientQuantity = int.Parse(traceTexts[10].Split(new[] { ':' })[1]);
                vWirelessNetworkInfo.BearerNetworkSettings.Authentication = traceTexts[12].Split(new[] { ':' })[1].Trim();
                vWirelessNetworkInfo.BearerNetworkSettings.Key = this.isEnableDynamicKey ? traceTexts[14].Split(new[] { ':' })[1].Trim() : this.cleartextKey;
                vWirelessNetworkInfo.BearerNetworkStatus = new BearerNetworkStatus();
                string status = traceTexts[22].Split(new[] { ':' })[1].Trim();
                vWirelessNetworkInfo.BearerNetworkStatus.Status = status;
                // Detail lines are parsed only when the status matches the started value.
                if (status == "已启动")
                {
                    // The BSSID itself contains colons, so it is cut by position instead: 17
                    // characters starting at column 28, the length of a MAC written as six
                    // colon-separated hex pairs.
                    vWirelessNetworkInfo.BearerNetworkStatus.BSSID = traceTexts[24].Substring(28, 17);
                    vWirelessNetworkInfo.BearerNetworkStatus.WirelessType = traceTexts[26].Split(new[] { ':' })[1].Trim();
                    vWirelessNetworkInfo.BearerNetworkStatus.Channels = int.Parse(traceTexts[28].Split(new[] { ':' })[1]);
                    int cq = int.Parse(traceTexts[30].Split(new[] { ':' })[1]);
                    vWirelessNetworkInfo.BearerNetworkStatus.ClientQuantity = cq;
                    if (cq > 0)
                    {
                        for (int i = 1; i <= cq; i++)
                        {
                            // Client lines follow the count at every second entry, so with cq = 2
                            // they are entries 32 and 34. TrimStart with an empty array strips
                            // leading whitespace, and the first 17 characters that remain are the
                            // client MAC.
                            vWirelessNetworkInfo.BearerNetworkStatus.Clients.Add(traceTexts[30 + i * 2].TrimStart(new char[0]).Substring(0, 17));
                        }
                    }
                }
            }
            return vWirelessNetworkInfo;
        }
        /// <summary>
        /// Each On method raises its event only when a handler is attached, with this manager as
        /// sender.
        /// </summary>
        protected virtual void OnVWirelessSetted(VWirelessNetworkEventArgs e)
        {
            if (VWirelessSetted != null)
            {
                VWirelessSetted(this, e);
            }
        }
        protected virtual void OnVWirelessStarted(VWirelessNetworkEventArgs e)
        {
            if (VWirelessStarted != null)
            {
                VWirelessStarted(this, e);
            }
        }
        protected virtual void OnVWirelessStopped(VWirelessNetworkEventArgs e)
        {
            if (VWirelessStopped != null)
            {
                VWirelessStopped(this, e);
            }
        }
        protected virtual void OnVWirelessDisallowed(VWirelessNetworkEventArgs e)
        {
            if (VWirelessDisallowed != null)
            {
                VWirelessDisallowed(this, e);
            }
        }
        protected virtual void OnVWirelessAllowed(VWirelessNetworkEventArgs e)
        {
            if (VWirelessAllowed != null)
            {
                VWirelessAllowed(this, e);
            }
        }
        protected virtual void OnVWirelessChecking(VWirelessNetworkCheckEventArgs e)
        {
            if (VWirelessChecking != null)
            {
                VWirelessChecking(this, e);
            }
        }
        private static string GetDynamicVWirelessKey(string sSID, out string encryptPlus)
        {

            // The SSID is hashed first, and that hash is then wrapped in two halves of a random
            // GUID.
            string encryptValue = GetHashedString32(sSID);
            string oddNumber = null;
            string evenNumber = null;
            encryptPlus = Guid.NewGuid().ToString();
            // The GUID's 36-character text splits into 18 characters at even indices, which go to
            // oddNumber, and 18 at odd indices, which go to evenNumber.
            char[] chars = encryptPlus.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (i % 2 == 0)
                {
                    oddNumber += chars[i].ToString();
                }
                else
                {
                    evenNumber += chars[i].ToString();
                }
            }
            // Hashing oddNumber + SSID hash + evenNumber gives the final 32-character hex key.
            return GetHashedString32(oddNumber + encryptValue + evenNumber);
        }
        /// <summary>
        /// 获取一个32位的哈希字符串
        /// </summary>
        /// <param name="waitingEncryptString">等待加密的字符串</param>
        /// <returns></returns>
        private static string GetHashedString32(string waitingEncryptString)
        {
            string hashedString = null;
            // MD5 turns the UTF-8 bytes into 16 bytes, which X2 formats as 32 uppercase hex
            // characters; a null input throws.
            byte[] sourceByteArray = Encoding.UTF8.GetBytes(waitingEncryptString);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] encryptByteArray = md5.ComputeHash(sourceByteArray);
            foreach (byte curByte in encryptByteArray)
            {
                hashedString += curByte.ToString("X2");
            }
            return hashedString;
        }
        /// <summary>
        /// 提供虚拟无线网络检查委托
        /// </summary>
        public delegate void VWirelessNetworkCheckHandler(object sender,
            VWirelessNetworkCheckEventArgs e);
    }

    /// <summary>
    /// 提供虚拟无线网络事件的参数
    /// </summary>
    public class VWirelessNetworkEventArgs :
        EventArgs
    {
        /// <summary>
        /// 获取或设置命令执行后的输出
        /// </summary>
        public string CommandExecutedResult { get; set; }
        /// <summary>
        /// 获取或设置虚拟无线网络的信息
        /// </summary>
        public VWirelessNetwork VWirelessNetworkShowInfo { get; set; }
    }

    /// <summary>
    /// 提供虚拟无线网络检查事件的参数
    /// </summary>
    public class VWirelessNetworkCheckEventArgs :
        VWirelessNetworkEventArgs
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy, so entries added by handlers show up in the
        /// caller's list.
        /// </summary>
        private IList<string> errorTexts;
        /// <summary>
        /// 用已经存在的错误集合初始化
        /// VWirelessNetworkEventArgs类
        /// </summary>
        public VWirelessNetworkCheckEventArgs(IList<string> errorTexts)
        {
            this.errorTexts = errorTexts;
        }
        /// <summary>
        /// 获取一个值，该值引用了错误集合
        /// </summary>
        public IList<string> ErrorTexts { get { return this.errorTexts; } }
    }
}
