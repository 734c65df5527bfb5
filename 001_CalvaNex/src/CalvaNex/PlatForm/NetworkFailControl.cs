using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 网络不可用的提示（MainForm 按 Name 认出它）
    /// </summary>
    public class NetworkFailControl : UserControl
    {
        private readonly Label lblMessage = new Label();

        public NetworkFailControl()
        {
            Name = "NetworkFailControl";
            Size = new Size(220, 296);
            BackColor = Color.Transparent;
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            lblMessage.Font = new Font("微软雅黑", 16F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblMessage.ForeColor = Color.FromArgb(208, 2, 27);
            lblMessage.Text = "网络不可用\n请检查网络连接";
            Controls.Add(lblMessage);
        }
    }
}
