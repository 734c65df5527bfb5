using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 录屏中的提示小窗：右上角，显示已录时长
    /// </summary>
    public class ScreenRecordingFrm : Form
    {
        private readonly Label lblTime = new Label();
        private readonly Timer clockTimer = new Timer { Interval = 1000 };
        private readonly DateTime startTime = DateTime.Now;

        public ScreenRecordingFrm()
        {
            Text = "录屏";
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(200, 40);
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(screen.Right - Width - 20, screen.Top + 20);
            BackColor = Color.Black;
            lblTime.Dock = DockStyle.Fill;
            lblTime.ForeColor = Color.Red;
            lblTime.TextAlign = ContentAlignment.MiddleCenter;
            lblTime.Font = new Font("Microsoft YaHei UI", 12f, FontStyle.Bold);
            Controls.Add(lblTime);
            ShowTime();
            clockTimer.Tick += (s, e) => ShowTime();
            clockTimer.Start();
            Disposed += (s, e) => clockTimer.Dispose();
        }

        private void ShowTime()
        {
            lblTime.Text = "● 正在录屏 " + (DateTime.Now - startTime).ToString(@"hh\:mm\:ss");
        }
    }
}
