using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 文件接收与转换进度（0-100）
    /// </summary>
    public class ProgressBarForm : Form
    {
        private readonly Label lblFile = new Label();
        private readonly ProgressBar progressBar = new ProgressBar();

        public ProgressBarForm()
        {
            Text = "正在接收文件";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ShowInTaskbar = false;
            ClientSize = new Size(480, 90);
            lblFile.Dock = DockStyle.Top;
            lblFile.Height = 45;
            lblFile.TextAlign = ContentAlignment.MiddleLeft;
            lblFile.Padding = new Padding(10, 0, 10, 0);
            progressBar.SetBounds(10, 50, 460, 26);
            progressBar.Maximum = 100;
            Controls.Add(progressBar);
            Controls.Add(lblFile);
        }

        /// <param name="fName">文件名</param>
        /// <param name="fileSize">文件大小（字节）</param>
        /// <param name="value">进度</param>
        public void workder_ValueChanged(string fName, float fileSize, int value)
        {
            progressBar.Value = Math.Max(0, Math.Min(progressBar.Maximum, value));
            lblFile.Text = string.Format("{0}  {1:0.##} MB  {2}%", fName, fileSize / 1048576f, progressBar.Value);
        }
    }
}
