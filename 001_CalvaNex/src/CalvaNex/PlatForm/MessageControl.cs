using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 主窗口里只显示一行红色提示的界面
    /// </summary>
    public class MessageControl : UserControl
    {
        private readonly Label lblMessage = new Label();

        protected MessageControl(string name, string message)
        {
            Name = name;
            Size = new Size(220, 296);
            BackColor = Color.Transparent;
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            lblMessage.Font = new Font("微软雅黑", 16F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblMessage.ForeColor = Color.FromArgb(208, 2, 27);
            lblMessage.Text = message;
            Controls.Add(lblMessage);
        }
    }
}
