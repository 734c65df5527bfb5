using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 随机抽答窗口：timer1 每跳按权重抽 RandomNumber 个学生并高亮，停表时高亮的即抽中者；
    /// 权重的抽取与减半用 RandomGroupResult 的
    /// </summary>
    public class RandomAnswer : RandomRollForm
    {
        private readonly Random rand = new Random();
        private List<Student> students;
        private List<int> tickets;//号码牌：students 的序号 + 1
        private int[] weights;
        private List<int> picks = new List<int>();//抽中的号码牌：students 的序号 + 1
        private List<string> assignList = new List<string>();

        public RandomAnswer() : base("随机抽答")
        {
            timer1.Tick += timer1_Tick;
            LoadStudents();
        }

        /// <summary>
        /// 每次抽几人
        /// </summary>
        public int RandomNumber { get; set; } = 1;

        /// <summary>
        /// 指定抽中的学号：停止滚动，高亮这些学生
        /// </summary>
        public List<string> AssignStudentNumberList
        {
            get { return assignList; }
            set
            {
                timer1.Enabled = false;
                assignList = value ?? new List<string>();
                picks = new List<int>();
                foreach (string no in assignList)
                {
                    int ticket = students.FindIndex(s => s.sNumber == no) + 1;
                    if (ticket > 0 && !picks.Contains(ticket))
                    {
                        picks.Add(ticket);
                    }
                }
                ShowPicks();
            }
        }

        /// <summary>
        /// 清除上一轮的抽取结果（班级名单变了则重排）
        /// </summary>
        public void ClearStore()
        {
            if (!ReferenceEquals(students, Memory.StudentList) || students.Count != weights.Length)
            {
                LoadStudents();
            }
            picks = new List<int>();
            assignList = new List<string>();
            ShowPicks();
        }

        /// <summary>
        /// 抽中者权重减半，下轮少被抽中
        /// </summary>
        public void UpdataWeight()
        {
            RandomGroupResult.UpdataWeight(weights, picks);
        }

        private void LoadStudents()
        {
            students = Memory.StudentList;
            tickets = new List<int>();
            weights = new int[students.Count];
            List<Control> cells = new List<Control>();
            for (int i = 0; i < students.Count; i++)
            {
                tickets.Add(i + 1);
                weights[i] = 100;
                cells.Add(new Label { Text = students[i].name, Dock = DockStyle.Fill, Margin = new Padding(6), TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Microsoft YaHei UI", 20f, FontStyle.Bold) });
            }
            picks = new List<int>();
            lblHead.Text = students.Count > 0 ? "随机抽答" : "随机抽答：没有学生名单";
            ResetCells(6, cells);
            ShowPicks();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (students.Count == 0)
            {
                return;
            }
            int count = Math.Max(1, Math.Min(RandomNumber, students.Count));
            picks = RandomGroupResult.ControllerRandomExtract(rand, tickets, weights, count);
            ShowPicks();
        }

        private void ShowPicks()
        {
            for (int i = 0; i < layoutPanel.Controls.Count; i++)
            {
                bool picked = picks.Contains(i + 1);
                layoutPanel.Controls[i].BackColor = picked ? Color.Orange : Color.White;
                layoutPanel.Controls[i].ForeColor = picked ? Color.White : Color.Black;
            }
        }
    }
}
