using CalvaNex.PlatForm.Service;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 隐藏菜单（双击两次基站状态打开）：打开调试窗口
    /// </summary>
    public class HidMenuForm : Form
    {
        private readonly Button btnDebug = new Button();

        public HidMenuForm()
        {
            Text = "隐藏菜单";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(200, 60);
            btnDebug.Location = new Point(40, 14);
            btnDebug.Size = new Size(120, 32);
            btnDebug.Text = "调试窗口";
            btnDebug.Click += new EventHandler(btnDebug_Click);
            Controls.Add(btnDebug);
        }

        private void btnDebug_Click(object sender, EventArgs e)
        {
            FormManager.GetInstance().ShowDebugForm();
            Close();
        }
    }
}
