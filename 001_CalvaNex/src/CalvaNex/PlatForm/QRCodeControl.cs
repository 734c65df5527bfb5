using CalvaNex.Utility;
using Newtonsoft.Json;
using QRCoder;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 主界面的二维码：平板扫码得到本机地址与端口
    /// </summary>
    public class QRCodeControl : UserControl
    {
        /// <summary>
        /// 启动服务并返回网络信息（IsSuccess 为服务是否已启动）
        /// </summary>
        public delegate NetworkInterfaceInfo NetworkHandler(object sender);

        public event NetworkHandler StartupSuperSocketSuccessed;

        private readonly PictureBox picQRCode = new PictureBox();
        private readonly Label lblTip = new Label();

        public QRCodeControl()
        {
            Name = "QRCodeControl";
            Size = new Size(220, 296);
            BackColor = Color.Transparent;
            picQRCode.Location = new Point(10, 20);
            picQRCode.Size = new Size(200, 200);
            picQRCode.SizeMode = PictureBoxSizeMode.Zoom;
            lblTip.Location = new Point(0, 230);
            lblTip.Size = new Size(220, 60);
            lblTip.TextAlign = ContentAlignment.TopCenter;
            lblTip.Font = new Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblTip.ForeColor = Color.FromArgb(74, 74, 74);
            Controls.Add(picQRCode);
            Controls.Add(lblTip);
        }

        /// <summary>
        /// 取得服务的地址并画出二维码；服务未启动时返回 false
        /// </summary>
        public bool GenerateQRCode()
        {
            NetworkInterfaceInfo info = StartupSuperSocketSuccessed == null ? null : StartupSuperSocketSuccessed(this);
            if (info == null || !info.IsSuccess)
            {
                return false;
            }
            // 与 UDP 广播同样的字段（TPort、UPort、HostName），另加扫码时无从得知的 IP
            string text = JsonConvert.SerializeObject(new { IP = info.InterNetwork, TPort = info.Port, UPort = info.PortOfLive, HostName = Dns.GetHostName() });
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M))
            using (QRCode qrCode = new QRCode(data))
            {
                Image old = picQRCode.Image;
                picQRCode.Image = qrCode.GetGraphic(8);
                if (old != null)
                {
                    old.Dispose();
                }
            }
            lblTip.Text = string.Format("请用教师平板扫码连接\n{0}:{1}", info.InterNetwork, info.Port);
            return true;
        }
    }
}
