/*
 * Draws incoming drawing commands onto a transparent, borderless, topmost overlay form, with every
 * stroke held as a chart series on chart1. Execute dispatches on model.cmd to a draw method or to
 * series removal. Each draw method gets the series named "Ch{id}" from GetSeriesStyle, and that
 * method's Tag tells it whether the series still has to be added to the chart. The chart is sized
 * to Memory.ZImageWidth/Height and centred on the form, and its axis maxima are set to
 * Memory.LImageWidth/Height, so points in image coordinates are scaled onto the chart. For
 * example, with LImageWidth 1920 and ZImageWidth 960, x = 960 lands at the chart's horizontal
 * middle, and the reversed Y axis puts y = 0 at the top.
 */
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 画板
    /// </summary>
    public partial class DrawingBoard : Form
    {
        /// <summary>
        /// Last applied image and scaled sizes; SetChartStyle compares them with Memory so the
        /// chart is only resized when one of the four values changes.
        /// </summary>
        public int initImageWidth;
        public int initImageHeight;
        public int initZImageWidth;
        public int initZImageHeight;
        private int penWidth = 6;
        /// <summary>
        /// Point trail of the current curve stroke, logged by WriteTrail when the next new curve
        /// series starts.
        /// </summary>
        private StringBuilder trailStr = new StringBuilder();


        public DrawingBoard()
        {
            InitializeComponent();

            // The form background becomes see-through, and the chart background is transparent
            // too, so only the drawn strokes cover the screen.
            TransparencyKey = this.BackColor;
            WindowState = FormWindowState.Maximized;
            FormBorderStyle = FormBorderStyle.None;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;

            // This is a static setting, so it switches off the cross-thread check for every
            // control in the process, not only this form.
            Control.CheckForIllegalCrossThreadCalls = false;

            this.Load += DrawingBoard_Load;
        }

        private void DrawingBoard_Load(object sender, EventArgs e)
        {
            TopMost = true;
        }

        public void ShowForm()
        {
            // BeginInvoke queues the work on the form's UI thread, and DoEvents then pumps pending
            // messages on the calling thread.
            this.BeginInvoke(new Action(() =>
            {
                this.Show();
                this.Activate();
                this.TopMost = true;
            }));
            System.Windows.Forms.Application.DoEvents();
        }

        public void HideForm()
        {
            this.BeginInvoke(new Action(() =>
            {
                this.Hide();
            }));
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// 初始化画布
        /// </summary>
        public void InitChart()
        {
            // Size must come first, because InitChartPosition centres using the chart's new width
            // and height.
            this.InitChartSize();
            this.InitChartPosition();
            this.InitChartAreaAxis();
            System.Windows.Forms.Application.DoEvents();
        }

        private void InitChartArea()
        {
            ChartArea chartArea1 = new ChartArea("Default");
            chartArea1.BackColor = System.Drawing.Color.Transparent;
            chartArea1.AxisX.LineWidth = 0;
            chartArea1.AxisX.Minimum = 0;
            chartArea1.AxisX.Maximum = this.chart1.Width;
            chartArea1.AxisX.Enabled = AxisEnabled.False;
            chartArea1.AxisY.LineWidth = 0;
            chartArea1.AxisY.Minimum = 0;
            chartArea1.AxisY.Maximum = this.chart1.Height;
            chartArea1.AxisY.Enabled = AxisEnabled.False;
            chartArea1.AxisY.IsReversed = true;
            chartArea1.AxisX.MajorGrid.LineWidth = 0;
            chartArea1.AxisY.MajorGrid.LineWidth = 0;
            chartArea1.Position.Auto = false;
            chartArea1.Position.X = 0;
            chartArea1.Position.Y = 0;
            chartArea1.Position.Width = 100;
            chartArea1.Position.Height = 100;
            this.chart1.ChartAreas.Add(chartArea1);
        }

        private void InitChartSize()
        {
            this.chart1.Width = Memory.ZImageWidth;
            this.chart1.Height = Memory.ZImageHeight;
        }

        private void InitChartPosition()
        {
            // Centres the chart in the form; a 1920-wide form with a 960-wide chart gives x =
            // (1920 - 960) / 2 = 480, and a chart wider than the form gives a negative offset.
            var x = (this.Width - this.chart1.Width) / 2;
            var y = (this.Height - this.chart1.Height) / 2;
            this.chart1.Location = new System.Drawing.Point(x, y);
        }

        private void InitChartAreaAxis()
        {
            // Only the first chart area is rescaled, which is the "Default" area created in the
            // designer.
            var chartArea = this.chart1.ChartAreas.FirstOrDefault();
            if (chartArea != null)
            {
                chartArea.AxisX.Maximum = Memory.LImageWidth;
                chartArea.AxisY.Maximum = Memory.LImageHeight;
            }
        }

        private void SetChartStyle()
        {
            // The cached fields start at 0, so the first call resizes unless every Memory value is
            // also 0.
            if (initImageWidth != Memory.LImageWidth || initImageHeight != Memory.LImageHeight || initZImageWidth != Memory.ZImageWidth || initZImageHeight != Memory.ZImageHeight)
            {
                initImageWidth = Memory.LImageWidth;
                initImageHeight = Memory.LImageHeight;
                initZImageWidth = Memory.ZImageWidth;
                initZImageHeight = Memory.ZImageHeight;
                this.InitChartSize();
                this.InitChartPosition();
                this.InitChartAreaAxis();
            }
        }

        private System.Windows.Forms.DataVisualization.Charting.Series GetSeriesStyle(int i, System.Drawing.Pen pen, System.Windows.Forms.DataVisualization.Charting.SeriesChartType lineType)
        {
            var name = string.Format("Ch{0}", i);
            // Series are keyed by command id, so every command with the same id reuses one series.
            var s = this.chart1.Series.FindByName(name);
            if (s == null)
            {
                s = new System.Windows.Forms.DataVisualization.Charting.Series(name);
                s.Tag = 0; //新创建的画笔，未添加到画板上
            }
            else
            {
                s.Tag = 1; //已存在，闭包使用
                // An existing series is returned without restyling, so the pen and chart type of
                // the first command for that id stay in effect.
                return s;
            }
            s.ChartType = lineType;
            // The pen's width and colour are copied into the series, so disposing the pen
            // afterwards leaves the series unchanged.
            s.BorderWidth = System.Convert.ToInt32(pen.Width);
            s.IsVisibleInLegend = false;
            s.Color = pen.Color;
            return s;
        }

        private void DrawSeriesCurve(int number, System.Drawing.Pen pen, SPoint[] points)
        {
            //至少1个点
            if (points == null || points.Count() < 1)
                return;
            // Points are appended without clearing, so repeated curve commands with the same id
            // extend one stroke.
            var series = this.GetSeriesStyle(number, pen, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline);
            foreach (var p in points)
                series.Points.AddXY(p.x, p.y);
            // The series holds at least one point here, so First and Last have something to read.
            LoggerUtil.GetInstance().ShowDebugMessage($"画笔Id：{number}-画笔起点：{series.Points.First().ToString()}-画笔末点：{series.Points.Last().ToString()}");
            //画笔跟踪信息
            if ((int)series.Tag == 0)
            {
                this.chart1.Series.Add(series);
                // A new stroke first logs the trail collected for the previous stroke, then resets
                // the buffer and starts it with this stroke's points.
                WriteTrail(series, number, trailStr.ToString());
                trailStr.Clear();
                foreach (var item in points)
                    trailStr.Append($"({item.x}-{item.y})");
            }
            else
                foreach (var item in points)
                    trailStr.Append($"({item.x}-{item.y})");
        }

        private void WriteTrail(System.Windows.Forms.DataVisualization.Charting.Series series, int number, string trail)
        {
            var ch1Area = this.chart1.ChartAreas.FirstOrDefault();

            // Both maxima stay 0 in the log when the chart has no area.
            double xAxisMaximum = 0;
            double yAxisMaximum = 0;
            if (ch1Area != null)
            {
                xAxisMaximum = ch1Area.AxisX.Maximum;
                yAxisMaximum = ch1Area.AxisY.Maximum;
            }

            string s = $"画笔Id：{number}- 画板宽高[{this.chart1.Width}-{this.chart1.Height}] X轴Y轴[{xAxisMaximum}-{yAxisMaximum}] 画板位置[{this.chart1.Location.X}-{this.chart1.Location.Y}] 图片宽高[{Memory.LImageWidth}-{Memory.LImageHeight}] 缩放宽高[{Memory.ZImageWidth}-{Memory.ZImageHeight}] 画笔轨迹[{trail}]";
            LoggerUtil.GetInstance().Debug(s);
        }

        private void DrawSeriesRect(int number, System.Drawing.Pen pen, SPoint[] points)
        {
            //至少2个点
            if (points == null || points.Count() < 2)
                return;
            var series = this.GetSeriesStyle(number, pen, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line);
            // Clearing means each command replaces the rectangle, so a drag redraws one shape
            // rather than stacking outlines.
            series.Points.Clear();
            // Only the first two points are used, as opposite corners; (10,20) and (50,80) give
            // (10,20), (50,20), (50,80), (10,80), and back to (10,20).
            var start_x = points[0].x;
            var end_x = points[1].x;
            var start_y = points[0].y;
            var end_y = points[1].y;
            var offset_x = end_x - start_x;
            var offset_y = end_y - start_y;
            series.Points.AddXY(start_x, start_y);
            series.Points.AddXY((start_x + offset_x), start_y);
            series.Points.AddXY((start_x + offset_x), start_y + offset_y);
            series.Points.AddXY(start_x, start_y + offset_y);
            series.Points.AddXY(start_x, start_y);
            LoggerUtil.GetInstance().ShowDebugMessage($"画笔Id：{number}-画笔顺时针轨迹：{series.Points[0].ToString()}-{series.Points[1].ToString()}-{series.Points[2].ToString()}-{series.Points[3].ToString()}");
            if ((int)series.Tag == 0)
                this.chart1.Series.Add(series);
        }

        private void DrawSeriesLine(int number, System.Drawing.Pen pen, SPoint[] points)
        {
            //至少2个点
            if (points == null || points.Count() < 2)
                return;
            var series = this.GetSeriesStyle(number, pen, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line);
            series.Points.Clear();
            foreach (var p in points)
                series.Points.AddXY(p.x, p.y);
            // Repeating the first point closes the path, so two points draw out and back, and more
            // points form a closed polygon.
            series.Points.AddXY(points[0].x, points[0].y);
            if ((int)series.Tag == 0)
                this.chart1.Series.Add(series);
        }

        private void DrawDashLine(int number, System.Drawing.Pen pen, SPoint[] points)
        {
            //至少2个点
            if (points == null || points.Count() < 2)
                return;
            var series = this.GetSeriesStyle(number, pen, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line);
            // The dash style is set after GetSeriesStyle, so it also applies to a series that
            // already existed.
            series.BorderDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            series.Points.Clear();
            // Unlike DrawSeriesLine, the path is left open.
            foreach (var p in points)
                series.Points.AddXY(p.x, p.y);
            if ((int)series.Tag == 0)
                this.chart1.Series.Add(series);
        }


        private void DrawSeriesCircle(int number, System.Drawing.Pen pen, SPoint[] points)
        {
            //至少2个点
            if (points == null || points.Count() < 2)
                return;
            var series = this.GetSeriesStyle(number, pen, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline);
            series.Points.Clear();
            int x = Convert.ToInt32(points[0].x);
            int y = Convert.ToInt32(points[0].y);
            // The two points are corners of the bounding rectangle; width and height are
            // differences and can be negative when the second point lies left of or above the
            // first.
            int width = Convert.ToInt32(points[1].x - x);
            int height = Convert.ToInt32(points[1].y - y);
            var cps = MathHelper.CircularPoint(new System.Drawing.Rectangle(x, y, width, height));
            // Each returned element is read as an x,y pair, and the first pair is appended again
            // to close the outline.
            foreach (var cp in cps)
                series.Points.AddXY(cp[0], cp[1]);
            series.Points.AddXY(cps[0][0], cps[0][1]);
            if ((int)series.Tag == 0)
                this.chart1.Series.Add(series);
        }

        public void RemoSeriesLine(int i)
        {
            // Id 0 clears every series; the following lookup for "Ch0" then finds nothing.
            if (i == 0 && this.chart1.Series != null)
                this.chart1.Series.Clear();
            var s = this.chart1.Series.FindByName("Ch" + i);
            if (s != null)
                this.chart1.Series.Remove(s);
            System.Windows.Forms.Application.DoEvents();
        }

        private System.Drawing.Pen GetPen(int width, string color)
        {
            // Defaults are red and penWidth (6); a width of 1 or less keeps 6.
            var pen = new System.Drawing.Pen(System.Drawing.Color.Red, penWidth);
            try
            {
                // Width is set before the colour is parsed, so an unparseable colour string still
                // keeps the requested width but leaves the colour red.
                if (width > 1)
                    pen.Width = width;
                if (!string.IsNullOrEmpty(color))
                    pen.Color = System.Drawing.ColorTranslator.FromHtml(color);
            }
            catch (Exception)
            {
            }
            return pen;
        }

        public void Execute(DrawBoardModel model)
        {
            // Only the curve and rectangle commands refresh the chart size and axes from Memory
            // before drawing.
            if (model.cmd == 0)//曲线
            {
                SetChartStyle();
                using (var pen = GetPen(model.width, model.Color)) DrawSeriesCurve(model.id, pen, model.points);
            }
            else if (model.cmd == 1)//矩形
            {
                SetChartStyle();
                using (var pen = GetPen(model.width, model.Color)) DrawSeriesRect(model.id, pen, model.points);
            }
            else if (model.cmd == 2)//橡皮
            {
                RemoSeriesLine(model.id);
            }
            else if (model.cmd == 3 || model.cmd == 4)//粉笔（单笔，多笔）
            {
                // Commands 3 and 4 both remove every series.
                RemoSeriesLine(0);
            }
            else if (model.cmd == 5)//直线
            {
                using (var pen = GetPen(model.width, model.Color)) DrawSeriesLine(model.id, pen, model.points);
            }
            else if (model.cmd == 6)//椭圆
            {
                using (var pen = GetPen(model.width, model.Color)) DrawSeriesCircle(model.id, pen, model.points);
            }
            else if (model.cmd == 7)//虚线
            {
                using (var pen = GetPen(model.width, model.Color)) DrawDashLine(model.id, pen, model.points);
            }
            // Any command, including an unknown cmd value that matches no branch, ends by pumping
            // pending messages.
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
