using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 调试消息窗口：逐行追加 LoggerUtil.ShowDebugMessage 的消息
    /// </summary>
    public class DebugForm : Form
    {
        private readonly TextBox txtMessage = new TextBox();

        public DebugForm()
        {
            Text = "Debug";
            Size = new Size(800, 500);
            StartPosition = FormStartPosition.CenterScreen;
            txtMessage.Dock = DockStyle.Fill;
            txtMessage.Multiline = true;
            txtMessage.ReadOnly = true;
            txtMessage.ScrollBars = ScrollBars.Vertical;
            Controls.Add(txtMessage);
        }

        /// <summary>
        /// 可在任意线程调用
        /// </summary>
        public void ShowMessage(string msg)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(ShowMessage), msg);
                return;
            }
            txtMessage.AppendText(DateTime.Now.ToString("HH:mm:ss.fff") + "  " + msg + Environment.NewLine);
        }
    }
}
