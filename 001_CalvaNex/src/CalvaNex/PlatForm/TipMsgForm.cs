using CalvaNex.Strings.Models;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 答题提示窗口（命令14）：flag 0 作业答题（DType 2），1 多道批改（3），2 作业批改/日常工作（4、5）
    /// </summary>
    public class TipMsgForm : Form
    {
        private static readonly string[] Tips = { "请用答题器作答", "请用答题器批改", "请用答题器批改作业" };
        private static readonly string[] TypeNames = { "单选题", "多选题", "是非题", "判断题" };
        private readonly Label lblTip = new Label();
        private readonly ListBox lstQuestions = new ListBox();

        public TipMsgForm()
        {
            Text = "答题";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            TopMost = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(420, 360);
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(screen.Right - Width - 20, screen.Top + 20);
            lblTip.Dock = DockStyle.Top;
            lblTip.Height = 70;
            lblTip.TextAlign = ContentAlignment.MiddleCenter;
            lblTip.Font = new Font("Microsoft YaHei UI", 16f, FontStyle.Bold);
            lstQuestions.Dock = DockStyle.Fill;
            lstQuestions.Font = new Font("Microsoft YaHei UI", 12f);
            Controls.Add(lstQuestions);
            Controls.Add(lblTip);
        }

        public void SetTipMsg(int flag, Question[] questions, string workName)
        {
            Text = workName;
            lblTip.Text = workName + "\n" + Tips[flag >= 0 && flag < Tips.Length ? flag : 0];
            lstQuestions.Items.Clear();
            foreach (var q in questions ?? new Question[0])
            {
                string typeName = q.type >= 0 && q.type < TypeNames.Length ? TypeNames[q.type] : "题型" + q.type;
                lstQuestions.Items.Add(string.Format("第{0}大题 第{1}小题  {2}", q.bnum, q.snum, typeName));
            }
        }
    }
}
