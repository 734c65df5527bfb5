using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 有新版本可升级的提示
    /// </summary>
    public class FrmCanUpgrade : Form
    {
        private readonly Label lblMessage = new Label();
        private readonly Button btnClose = new Button();

        public FrmCanUpgrade()
        {
            Text = "软件升级";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 120);
            lblMessage.Location = new Point(0, 16);
            lblMessage.Size = new Size(320, 40);
            lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            lblMessage.Text = "发现新版本，可从平板发送升级包";
            btnClose.Location = new Point(120, 72);
            btnClose.Size = new Size(80, 30);
            btnClose.Text = "关闭";
            btnClose.Click += new EventHandler(btnClose_Click);
            Controls.Add(lblMessage);
            Controls.Add(btnClose);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
