using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaNex.Strings;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 上课时主窗口最小化，屏幕右上角留下班级名与平板的连接状态
    /// </summary>
    public class AttendClassForm : Form
    {
        private readonly Label lblClassName = new Label();
        private readonly Label lblState = new Label();
        private string classStata;

        public AttendClassForm(string className)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.White;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(240, 64);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width - 10, area.Top + 10);
            lblClassName.Dock = DockStyle.Top;
            lblClassName.Height = 34;
            lblClassName.TextAlign = ContentAlignment.MiddleCenter;
            lblClassName.Font = new Font("微软雅黑", 18F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblClassName.ForeColor = Color.FromArgb(74, 74, 74);
            lblClassName.Text = "正在上课：" + className;
            lblState.Dock = DockStyle.Fill;
            lblState.TextAlign = ContentAlignment.MiddleCenter;
            lblState.Font = new Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            Controls.Add(lblState);
            Controls.Add(lblClassName);
        }

        /// <summary>
        /// "connect" 或 "disconnect"；会话线程也会设置它
        /// </summary>
        public string ClassStata
        {
            get { return classStata; }
            set
            {
                classStata = value;
                if (IsDisposed)
                {
                    return;
                }
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(ShowStata));
                    return;
                }
                ShowStata();
            }
        }

        private void ShowStata()
        {
            lblClassName.Text = "正在上课：" + Memory.ClassName;
            bool connected = classStata == "connect";
            lblState.Text = connected ? "平板已连接" : "平板已断开";
            lblState.ForeColor = connected ? Color.FromArgb(46, 160, 67) : Color.FromArgb(208, 2, 27);
        }
    }
}
