using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CalvaNex.Strings.Models;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 计时器（命令41）：大屏右上角的秒表窗口。Flag 按 ControlType：S 从零开始计时（窗口未开则打开），
    /// P 暂停，C 继续，R 结束并关闭（断开时主窗口也发 R）。须在界面线程调用。
    /// </summary>
    public class TimeControlManager
    {
        private static readonly TimeControlManager _instance = new TimeControlManager();
        private TimeForm _timeForm;

        private TimeControlManager() { }

        public static TimeControlManager Instance
        {
            get { return _instance; }
        }

        public void Excute(TimeControlInfo timeControlInfo)
        {
            ControlType controlType;
            if (timeControlInfo == null || !Enum.TryParse(timeControlInfo.Flag, out controlType))
            {
                return;
            }
            switch (controlType)
            {
                case ControlType.S:
                    if (_timeForm == null || _timeForm.IsDisposed)
                    {
                        _timeForm = new TimeForm();
                        _timeForm.Show();
                    }
                    _timeForm.Begin();
                    break;
                case ControlType.P:
                    if (_timeForm != null && !_timeForm.IsDisposed)
                    {
                        _timeForm.Pause();
                    }
                    break;
                case ControlType.C:
                    if (_timeForm != null && !_timeForm.IsDisposed)
                    {
                        _timeForm.Continue();
                    }
                    break;
                case ControlType.R:
                    if (_timeForm != null)
                    {
                        _timeForm.Close();
                        _timeForm = null;
                    }
                    break;
            }
        }

        private class TimeForm : Form
        {
            private readonly Label lblTime = new Label();
            private readonly Timer timer = new Timer();
            private readonly Stopwatch watch = new Stopwatch();

            public TimeForm()
            {
                Text = "计时器";
                FormBorderStyle = FormBorderStyle.FixedToolWindow;
                ShowInTaskbar = false;
                TopMost = true;
                StartPosition = FormStartPosition.Manual;
                Size = new Size(360, 140);
                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                Location = new Point(area.Right - Width - 20, area.Top + 20);
                lblTime.Dock = DockStyle.Fill;
                lblTime.TextAlign = ContentAlignment.MiddleCenter;
                lblTime.Font = new Font("Microsoft YaHei", 36F, FontStyle.Bold);
                Controls.Add(lblTime);
                timer.Interval = 200;
                timer.Tick += (sender, e) => ShowTime();
                ShowTime();
            }

            public void Begin()
            {
                watch.Restart();
                timer.Start();
                ShowTime();
            }

            public void Continue()
            {
                watch.Start();
                timer.Start();
            }

            public void Pause()
            {
                watch.Stop();
                timer.Stop();
                ShowTime();
            }

            private void ShowTime()
            {
                lblTime.Text = watch.Elapsed.ToString(@"hh\:mm\:ss");
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    timer.Dispose();
                }
                base.Dispose(disposing);
            }
        }
    }
}
