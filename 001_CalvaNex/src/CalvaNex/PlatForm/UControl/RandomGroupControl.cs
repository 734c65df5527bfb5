using CalvaNex.Strings;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CalvaNex.PlatForm.UControl
{
    /// <summary>
    /// 分组卡片：组名与组员姓名（组员为学号，按 Memory.StudentList 换成姓名）
    /// </summary>
    public class RandomGroupControl : UserControl
    {
        private readonly Label lblName = new Label();
        private readonly FlowLayoutPanel flowMembers = new FlowLayoutPanel();
        private List<string> groupMembers = new List<string>();

        public RandomGroupControl()
        {
            Margin = new Padding(10);
            BackColor = Color.White;
            BorderStyle = BorderStyle.FixedSingle;
            lblName.Dock = DockStyle.Top;
            lblName.Height = 50;
            lblName.TextAlign = ContentAlignment.MiddleCenter;
            lblName.BackColor = Color.FromArgb(240, 240, 240);
            lblName.Font = new Font("Microsoft YaHei UI", 20f, FontStyle.Bold);
            flowMembers.Dock = DockStyle.Fill;
            flowMembers.Padding = new Padding(10);
            flowMembers.Font = new Font("Microsoft YaHei UI", 18f);
            Controls.Add(flowMembers);
            Controls.Add(lblName);
        }

        public string GroupName
        {
            get { return lblName.Text; }
            set { lblName.Text = value; }
        }

        /// <summary>
        /// 组员学号
        /// </summary>
        public List<string> GroupMembers
        {
            get { return groupMembers; }
            set
            {
                groupMembers = value ?? new List<string>();
                var old = flowMembers.Controls.Cast<Control>().ToArray();
                flowMembers.Controls.Clear();
                foreach (var c in old)
                {
                    c.Dispose();
                }
                foreach (string no in groupMembers)
                {
                    string name = Memory.StudentList.FirstOrDefault(s => s.sNumber == no)?.name ?? no;
                    flowMembers.Controls.Add(new Label { Text = name, AutoSize = true, Margin = new Padding(8) });
                }
            }
        }
    }
}
