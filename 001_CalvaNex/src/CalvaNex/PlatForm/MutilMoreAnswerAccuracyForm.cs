using CalvaNex.Strings.Models;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 多题正确率表格（20题以上）
    /// </summary>
    public class MutilMoreAnswerAccuracyForm : Form
    {
        private readonly DataGridView grid = new DataGridView();

        public MutilMoreAnswerAccuracyForm()
        {
            Text = "多题正确率";
            Size = new Size(600, 700);
            StartPosition = FormStartPosition.CenterScreen;
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.Columns.Add("Number", "题号");
            grid.Columns.Add("Accuracy", "正确率");
            Controls.Add(grid);
        }

        public void MutilAnswerAccuracyTable(MutilAswerAccuracyInfo info)
        {
            grid.Rows.Clear();
            for (int i = 0; i < info.questionAccuracy.Length; i++)
            {
                grid.Rows.Add("第" + (i + 1) + "题", info.questionAccuracy[i]);
            }
        }
    }
}
