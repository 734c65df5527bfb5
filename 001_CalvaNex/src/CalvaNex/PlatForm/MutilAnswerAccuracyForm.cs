using CalvaNex.Strings.Models;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 多题正确率柱状图（20题以内）
    /// </summary>
    public class MutilAnswerAccuracyForm : Form
    {
        private readonly Chart chart = new Chart();

        public MutilAnswerAccuracyForm()
        {
            Text = "多题正确率";
            Size = new Size(1000, 600);
            StartPosition = FormStartPosition.CenterScreen;
            chart.Dock = DockStyle.Fill;
            var area = new ChartArea("Default");
            area.AxisX.Interval = 1;
            area.AxisY.Minimum = 0;
            chart.ChartAreas.Add(area);
            chart.Titles.Add(new Title("各题正确率"));
            Controls.Add(chart);
        }

        public void MutilAnswerAccuracyChart(MutilAswerAccuracyInfo info)
        {
            chart.Series.Clear();
            var series = new Series("正确率") { ChartType = SeriesChartType.Column, IsValueShownAsLabel = true };
            for (int i = 0; i < info.questionAccuracy.Length; i++)
            {
                series.Points.AddXY("第" + (i + 1) + "题", info.questionAccuracy[i]);
            }
            chart.Series.Add(series);
        }
    }
}
