// Stands in for the .NET Framework chart control (System.Windows.Forms.DataVisualization), which Mono
// ships only as an empty shell: the Chart control and its collections. OnPaint draws the titles and
// the first chart area: its back image, its lines and splines, its columns with their labels.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control, ISupportInitialize
    {
        public Chart()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            ChartAreas = new ChartNamedElementCollection<ChartArea>(this);
            Series = new ChartNamedElementCollection<Series>(this);
            Titles = new ChartNamedElementCollection<Title>(this);
        }

        public ChartNamedElementCollection<ChartArea> ChartAreas { get; private set; }

        public ChartNamedElementCollection<Series> Series { get; private set; }

        public ChartNamedElementCollection<Title> Titles { get; private set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            StringFormat centred = new StringFormat();
            centred.Alignment = StringAlignment.Center;

            float top = 0;
            foreach (Title title in Titles)
            {
                g.DrawString(title.Text, Font, Brushes.Black, Width / 2f, top, centred);
                top += Font.Height;
            }
            if (ChartAreas.Count == 0)
                return;

            // The plot: below the titles, or where the area's position puts it in percent of the chart;
            // an X axis that shows leaves a line above for the column values and one below for its labels.
            ChartArea area = ChartAreas[0];
            ElementPosition p = area.Position;
            RectangleF plot = p.Auto ? new RectangleF(0, top, Width, Height - top)
                : new RectangleF(Width * p.X / 100, Height * p.Y / 100, Width * p.Width / 100, Height * p.Height / 100);
            bool labels = area.AxisX.Enabled != AxisEnabled.False;
            if (labels)
            {
                plot.Y += Font.Height;
                plot.Height -= 2 * Font.Height;
            }
            if (plot.Width <= 0 || plot.Height <= 0)
                return;

            Image image = area.GetBackImage();
            if (image != null)
            {
                if (area.BackImageWrapMode == ChartImageWrapMode.Scaled)
                    g.DrawImage(image, plot);
                else
                    using (TextureBrush brush = new TextureBrush(image))
                        g.FillRectangle(brush, plot);
            }

            // An axis range that was not set comes from the data: X with one unit of room each side, Y from zero.
            double xMin = area.AxisX.Minimum, xMax = area.AxisX.Maximum, yMin = area.AxisY.Minimum, yMax = area.AxisY.Maximum;
            double dataXMax = 0, dataYMax = 0;
            foreach (Series s in Series)
                foreach (DataPoint point in s.Points)
                {
                    dataXMax = Math.Max(dataXMax, point.XValue);
                    dataYMax = Math.Max(dataYMax, point.YValues[0]);
                }
            if (double.IsNaN(xMin))
                xMin = 0;
            if (double.IsNaN(xMax))
                xMax = dataXMax + 1;
            if (double.IsNaN(yMin))
                yMin = 0;
            if (double.IsNaN(yMax))
                yMax = dataYMax > yMin ? dataYMax : yMin + 1;

            // Pixels per unit, from the plot's bottom up (from its top down when Y is reversed).
            float xScale = (float)(plot.Width / (xMax - xMin));
            float yScale = (float)(plot.Height / (yMax - yMin));
            float yBase = plot.Bottom;
            if (area.AxisY.IsReversed)
            {
                yScale = -yScale;
                yBase = plot.Top;
            }

            foreach (Series s in Series)
            {
                // Empty takes the first colour of the Framework chart's palette.
                Color color = s.Color.IsEmpty ? Color.FromArgb(65, 140, 240) : s.Color;
                PointF[] points = new PointF[s.Points.Count];
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = new PointF(plot.X + (float)(s.Points[i].XValue - xMin) * xScale, yBase - (float)(s.Points[i].YValues[0] - yMin) * yScale);
                }
                if (s.ChartType == SeriesChartType.Column)
                {
                    // A column is 0.8 of a unit wide.
                    using (SolidBrush brush = new SolidBrush(color))
                        for (int i = 0; i < points.Length; i++)
                        {
                            g.FillRectangle(brush, points[i].X - 0.4f * xScale, points[i].Y, 0.8f * xScale, yBase - points[i].Y);
                            if (s.IsValueShownAsLabel)
                                g.DrawString(s.Points[i].YValues[0].ToString(), Font, Brushes.Black, points[i].X, points[i].Y - Font.Height, centred);
                            if (labels)
                                g.DrawString(s.Points[i].AxisLabel, Font, Brushes.Black, points[i].X, plot.Bottom, centred);
                        }
                }
                else if (points.Length > 1)
                {
                    using (Pen pen = new Pen(color, s.BorderWidth))
                    {
                        if (s.BorderDashStyle == ChartDashStyle.Dash)
                            pen.DashStyle = DashStyle.Dash;
                        if (s.ChartType == SeriesChartType.Spline)
                            g.DrawCurve(pen, points, 0.8f);
                        else
                            g.DrawLines(pen, points);
                    }
                }
            }
        }
    }

    public abstract class ChartNamedElement
    {
        internal Chart Chart;   // the chart whose collection holds this element

        public string Name { get; set; }

        public object Tag { get; set; }

        internal void Changed()
        {
            if (Chart != null)
                Chart.Invalidate();
        }
    }

    /// <summary>A chart's areas, series or titles; a change repaints the chart.</summary>
    public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement
    {
        private Chart chart;

        internal ChartNamedElementCollection(Chart chart)
        {
            this.chart = chart;
        }

        public T FindByName(string name)
        {
            foreach (T item in this)
            {
                if (item.Name == name)
                    return item;
            }
            return null;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.Chart = chart;
            chart.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            chart.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            chart.Invalidate();
        }
    }

    public class Title : ChartNamedElement
    {
        public Title(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }
}
