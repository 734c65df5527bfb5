using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 随机抽答与随机分组的全屏窗口：标题、等分格子的主体、滚动用的 timer1
    /// </summary>
    public class RandomRollForm : Form
    {
        public Timer timer1 = new Timer { Interval = 100 };
        protected readonly Label lblHead = new Label();
        protected readonly TableLayoutPanel layoutPanel = new TableLayoutPanel();

        protected RandomRollForm(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;
            BackColor = Color.FromArgb(240, 240, 240);
            lblHead.Text = title;
            lblHead.Dock = DockStyle.Top;
            lblHead.Height = 90;
            lblHead.TextAlign = ContentAlignment.MiddleCenter;
            lblHead.Font = new Font("Microsoft YaHei UI", 30f, FontStyle.Bold);
            layoutPanel.Dock = DockStyle.Fill;
            layoutPanel.Padding = new Padding(40, 10, 40, 40);
            Controls.Add(layoutPanel);
            Controls.Add(lblHead);
            Disposed += (s, e) => timer1.Dispose();
        }

        /// <summary>
        /// MainForm 在 Socket 线程上显示/隐藏这些窗口：转到窗口线程（Mono 下跨线程 Hide 会卡住）
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new Action(() => SetVisibleCore(value)));
                return;
            }
            base.SetVisibleCore(value);
        }

        /// <summary>
        /// 主体换成这些格子（旧的释放），每行 columns 个，等分
        /// </summary>
        protected void ResetCells(int columns, IEnumerable<Control> cells)
        {
            var controls = cells.ToArray();
            var old = layoutPanel.Controls.Cast<Control>().ToArray();
            layoutPanel.SuspendLayout();
            layoutPanel.Controls.Clear();
            Array.ForEach(old, c => c.Dispose());
            layoutPanel.ColumnStyles.Clear();
            layoutPanel.RowStyles.Clear();
            layoutPanel.ColumnCount = columns;
            layoutPanel.RowCount = Math.Max(1, (controls.Length + columns - 1) / columns);
            for (int i = 0; i < columns; i++)
            {
                layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            }
            for (int i = 0; i < layoutPanel.RowCount; i++)
            {
                layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            }
            layoutPanel.Controls.AddRange(controls);
            layoutPanel.ResumeLayout();
        }
    }
}
