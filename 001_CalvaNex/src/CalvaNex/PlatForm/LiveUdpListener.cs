using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CalvaNex.Utility;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 数据到达：处理者置 IsHandled = true 即接收此帧
    /// </summary>
    public class AsyncUdpEventArgs : EventArgs
    {
        public bool IsHandled { get; set; }
    }

    /// <summary>
    /// 一帧直播图像（JPEG）
    /// </summary>
    public class LiveEventArgs : EventArgs
    {
        public byte[] ReceivedImageFrameData { get; set; }
        public DateTime ReceivedImageFrameTime { get; set; }
    }

    /// <summary>
    /// 直播 UDP 接收：在 NetworkLive.UDP_Live_Port 上（所有本机地址）收 Pad 推来的图像，一个数据报即一帧 JPEG。
    /// 事件在创建本对象的线程（窗体的 UI 线程）上引发；Stop 之后不再引发。
    /// </summary>
    public class LiveUdpListener
    {
        public event EventHandler<AsyncUdpEventArgs> BeginReceiveData;
        public event EventHandler<LiveEventArgs> PushLiveImageFrame;

        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private UdpClient udpClient;
        private volatile bool stopped;

        public void Start()
        {
            if (udpClient != null) { return; }
            try
            {
                udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, GlobalConfig.AppSettings.NetworkLive.UDP_Live_Port));
            }
            catch (Exception ex)
            {
                throw new LiveException("直播UDP端口监听失败：" + ex.Message, ex);
            }
            stopped = false;
            new Thread(Receive) { IsBackground = true, Name = "LiveUdpListener" }.Start(udpClient);
        }

        public void Stop()
        {
            stopped = true;
            if (udpClient != null) { udpClient.Close(); udpClient = null; }
        }

        private void Receive(object state)
        {
            UdpClient client = (UdpClient)state;
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            while (!stopped)
            {
                byte[] frame;
                try { frame = client.Receive(ref remote); }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.ConnectionReset) { continue; }
                catch (Exception) { return; } // Stop 关闭了套接字
                DateTime time = DateTime.Now;
                if (context != null) { context.Send(_ => Raise(frame, time), null); }
                else { Raise(frame, time); }
            }
        }

        private void Raise(byte[] frame, DateTime time)
        {
            if (stopped) { return; }
            AsyncUdpEventArgs begin = new AsyncUdpEventArgs();
            BeginReceiveData?.Invoke(this, begin);
            if (begin.IsHandled && !stopped) { PushLiveImageFrame?.Invoke(this, new LiveEventArgs { ReceivedImageFrameData = frame, ReceivedImageFrameTime = time }); }
        }
    }
}
