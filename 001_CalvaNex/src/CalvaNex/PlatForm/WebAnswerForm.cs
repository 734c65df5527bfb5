using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 学生答题屏（命令20）：全班学生与是否已作答，每秒刷新；cmd 3 由 FormManager 关闭
    /// </summary>
    public class WebAnswerForm : Form
    {
        private readonly Label lblCount = new Label();
        private readonly FlowLayoutPanel flowPanel = new FlowLayoutPanel();
        private readonly Timer refreshTimer = new Timer { Interval = 1000 };

        public WebAnswerForm()
        {
            Text = "学生答题";
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.WorkingArea;
            lblCount.Dock = DockStyle.Top;
            lblCount.Height = 60;
            lblCount.TextAlign = ContentAlignment.MiddleCenter;
            lblCount.Font = new Font("Microsoft YaHei UI", 20f, FontStyle.Bold);
            flowPanel.Dock = DockStyle.Fill;
            flowPanel.AutoScroll = true;
            flowPanel.Padding = new Padding(20);
            Controls.Add(flowPanel);
            Controls.Add(lblCount);
            refreshTimer.Tick += (s, e) => RefreshAnswers();
            refreshTimer.Start();
            Disposed += (s, e) => refreshTimer.Dispose();
        }

        public void Execute(AnswerScreenInfo answerScreenInfo)
        {
            RefreshAnswers();
        }

        private void RefreshAnswers()
        {
            var students = Memory.StudentList.ToList();
            if (flowPanel.Controls.Count != students.Count)
            {
                var old = flowPanel.Controls.Cast<Control>().ToArray();
                flowPanel.Controls.Clear();
                foreach (var c in old)
                {
                    c.Dispose();
                }
                foreach (var student in students)
                {
                    flowPanel.Controls.Add(new Label { Size = new Size(160, 70), Margin = new Padding(8), TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Microsoft YaHei UI", 14f) });
                }
            }
            for (int i = 0; i < students.Count; i++)
            {
                Control label = flowPanel.Controls[i];
                label.Text = students[i].name + "\n" + (students[i].IsAnswer ? "已答" : "未答");
                label.BackColor = students[i].IsAnswer ? Color.MediumSeaGreen : Color.LightGray;
            }
            lblCount.Text = string.Format("已答 {0} / {1}", students.Count(s => s.IsAnswer), students.Count);
        }
    }
}
