using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 服务未能启动的提示
    /// </summary>
    public class ServerNotStart : UserControl
    {
        private readonly Label lblMessage = new Label();

        public ServerNotStart()
        {
            Name = "ServerNotStart";
            Size = new Size(220, 296);
            BackColor = Color.Transparent;
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            lblMessage.Font = new Font("微软雅黑", 16F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblMessage.ForeColor = Color.FromArgb(208, 2, 27);
            lblMessage.Text = "服务未启动\n请检查端口是否被占用";
            Controls.Add(lblMessage);
        }
    }
}
