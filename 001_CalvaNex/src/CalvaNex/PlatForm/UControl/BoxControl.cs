using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm.UControl
{
    /// <summary>
    /// 主窗口右上角的最小化与关闭按钮
    /// </summary>
    public class BoxControl : UserControl
    {
        /// <summary>
        /// 关闭软件前的清理（MainForm 订阅）
        /// </summary>
        public static Action<object, EventArgs> CloseSofeWareHandler;

        private readonly Button btnMin = new Button();
        private readonly Button btnClose = new Button();

        public BoxControl()
        {
            Size = new Size(66, 26);
            InitButton(btnMin, "—", DockStyle.Left);
            InitButton(btnClose, "×", DockStyle.Right);
            btnMin.Click += new EventHandler(btnMin_Click);
            btnClose.Click += new EventHandler(btnClose_Click);
            Controls.Add(btnMin);
            Controls.Add(btnClose);
        }

        public MainForm MainInstance { get; set; }

        private void InitButton(Button button, string text, DockStyle dock)
        {
            button.Dock = dock;
            button.Width = 33;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.BackColor = Color.Transparent;
            button.ForeColor = Color.FromArgb(117, 117, 117);
            button.Font = new Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            button.Text = text;
            button.TabStop = false;
        }

        private void btnMin_Click(object sender, EventArgs e)
        {
            if (MainInstance != null)
            {
                MainInstance.WindowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// 先做关闭前的清理（断开平板、停止服务、保存学生），再退出，与平板的关闭命令（30）一样
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            if (CloseSofeWareHandler != null)
            {
                CloseSofeWareHandler(sender, e);
            }
            Environment.Exit(0);
        }
    }
}
