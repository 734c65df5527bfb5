// Stands in for the .NET Framework chart control (System.Windows.Forms.DataVisualization), which Mono
// ships only as an empty shell: the Chart control. OnPaint draws the titles, then each chart area
// (back colour, back image, axes and grid when enabled) and the series of the first area on it.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control, ISupportInitialize
    {
        // The first colours of the Framework chart's default palette (BrightPastel).
        private static readonly Color[] Palette =
        {
            Color.FromArgb(65, 140, 240), Color.FromArgb(252, 180, 65), Color.FromArgb(224, 64, 10),
            Color.FromArgb(5, 100, 146), Color.FromArgb(191, 191, 191), Color.FromArgb(26, 59, 105),
        };

        private bool initializing;

        public Chart()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.White;
            ChartAreas = new ChartAreaCollection(this);
            Series = new SeriesCollection(this);
            Titles = new TitleCollection(this);
        }

        public ChartAreaCollection ChartAreas { get; }

        /// <summary>Every series is drawn in the first chart area.</summary>
        public SeriesCollection Series { get; }

        public TitleCollection Titles { get; }

        public void BeginInit() => initializing = true;

        public void EndInit()
        {
            initializing = false;
            ElementsChanged();
        }

        /// <summary>Repaints after a change to an element (from any thread).</summary>
        internal void ElementsChanged()
        {
            if (initializing || IsDisposed || !IsHandleCreated)
                return;
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(Invalidate));
            else
                Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                foreach (var area in ChartAreas)
                    area.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            RectangleF client = ClientRectangle;

            // Titles stack at the top; areas positioned automatically share the room below them.
            RectangleF free = client;
            foreach (var title in Titles)
            {
                SizeF size = g.MeasureString(title.Text, Font);
                g.DrawString(title.Text, Font, Brushes.Black, free.X + (free.Width - size.Width) / 2, free.Y + 4);
                free.Y += size.Height + 8;
                free.Height -= size.Height + 8;
            }

            int autoCount = ChartAreas.Count(a => a.Position.Auto), autoIndex = 0;
            foreach (var area in ChartAreas)
            {
                var p = area.Position;
                RectangleF rect = p.Auto
                    ? new RectangleF(free.X, free.Y + free.Height * autoIndex++ / autoCount, free.Width, free.Height / autoCount)
                    : new RectangleF(client.Width * p.X / 100, client.Height * p.Y / 100, client.Width * p.Width / 100, client.Height * p.Height / 100);
                if (rect.Width > 0 && rect.Height > 0)
                    PaintArea(g, area, rect, area == ChartAreas[0] ? Series.ToList() : new List<Series>());
            }
        }

        private void PaintArea(Graphics g, ChartArea area, RectangleF rect, List<Series> series)
        {
            Axis ax = area.AxisX, ay = area.AxisY;
            var points = series.SelectMany(s => s.Points).ToList();
            bool columns = series.Any(s => s.ChartType == SeriesChartType.Column);

            // Axis ranges: what was set, else the data's (columns get half a step of room each side,
            // and Y starts from zero).
            double dataXMin = points.Count > 0 ? points.Min(pt => pt.XValue) : 0;
            double dataXMax = points.Count > 0 ? points.Max(pt => pt.XValue) : 1;
            double dataYMin = points.Count > 0 ? points.Min(pt => pt.YValues[0]) : 0;
            double dataYMax = points.Count > 0 ? points.Max(pt => pt.YValues[0]) : 1;
            double xMin = !double.IsNaN(ax.Minimum) ? ax.Minimum : columns ? dataXMin - 1 : dataXMin;
            double xMax = !double.IsNaN(ax.Maximum) ? ax.Maximum : columns ? dataXMax + 1 : dataXMax;
            double yMin = !double.IsNaN(ay.Minimum) ? ay.Minimum : Math.Min(0, dataYMin);
            double yMax = ay.Maximum;
            if (double.IsNaN(yMax))
            {
                double step = NiceStep(dataYMax - yMin);
                yMax = Math.Ceiling(dataYMax / step) * step;
            }
            if (!(xMax > xMin)) xMax = xMin + 1;
            if (!(yMax > yMin)) yMax = yMin + 1;
            double xStep = ax.Interval > 0 ? ax.Interval : NiceStep(xMax - xMin);
            double yStep = ay.Interval > 0 ? ay.Interval : NiceStep(yMax - yMin);

            // The plot rectangle: the whole area, less the room for the labels of enabled axes.
            bool showX = ax.Enabled != AxisEnabled.False, showY = ay.Enabled != AxisEnabled.False;
            var yTicks = Ticks(yMin, yMax, yStep);
            RectangleF plot = rect;
            if (showY)
            {
                float labelWidth = yTicks.Count == 0 ? 0 : yTicks.Max(v => g.MeasureString(Label(v), Font).Width);
                plot.X += labelWidth + 6;
                plot.Width -= labelWidth + 6 + 10;
                plot.Y += Font.Height / 2f;
                plot.Height -= Font.Height / 2f;
            }
            if (showX)
                plot.Height -= Font.Height + 8;
            if (plot.Width <= 0 || plot.Height <= 0)
                return;

            PointF Map(double x, double y)
            {
                double fx = (x - xMin) / (xMax - xMin), fy = (y - yMin) / (yMax - yMin);
                if (ax.IsReversed) fx = 1 - fx;
                if (!ay.IsReversed) fy = 1 - fy;
                return new PointF((float)(plot.X + fx * plot.Width), (float)(plot.Y + fy * plot.Height));
            }

            // Background: colour, then image.
            if (area.BackColor.A > 0)
                using (var brush = new SolidBrush(area.BackColor))
                    g.FillRectangle(brush, plot);
            var image = area.GetBackImage();
            if (image != null)
            {
                if (area.BackImageWrapMode == ChartImageWrapMode.Scaled)
                    g.DrawImage(image, plot);
                else
                    using (var brush = new TextureBrush(image, WrapMode.Tile))
                    {
                        brush.TranslateTransform(plot.X, plot.Y);
                        g.FillRectangle(brush, plot);
                    }
            }

            // Grid, axis lines and labels.
            var labelFormat = new StringFormat { Alignment = StringAlignment.Center };
            if (showY)
            {
                foreach (double v in yTicks)
                {
                    PointF at = Map(xMin, v);
                    if (ay.MajorGrid.LineWidth > 0)
                        using (var pen = new Pen(Color.Black, ay.MajorGrid.LineWidth))
                            g.DrawLine(pen, plot.Left, at.Y, plot.Right, at.Y);
                    string text = Label(v);
                    SizeF size = g.MeasureString(text, Font);
                    g.DrawString(text, Font, Brushes.Black, plot.Left - 4 - size.Width, at.Y - size.Height / 2);
                }
                if (ay.LineWidth > 0)
                    using (var pen = new Pen(Color.Black, ay.LineWidth))
                        g.DrawLine(pen, ax.IsReversed ? plot.Right : plot.Left, plot.Top, ax.IsReversed ? plot.Right : plot.Left, plot.Bottom);
            }
            if (showX)
            {
                // Points added with a text X value are labelled with it; otherwise numbers at each step.
                var labelled = points.Where(pt => pt.AxisLabel.Length > 0).ToList();
                var xTicks = labelled.Count > 0
                    ? labelled.Select(pt => Tuple.Create(pt.XValue, pt.AxisLabel)).ToList()
                    : Ticks(xMin, xMax, xStep).Select(v => Tuple.Create(v, Label(v))).ToList();
                foreach (var tick in xTicks.Where(t => t.Item1 >= xMin && t.Item1 <= xMax))
                {
                    PointF at = Map(tick.Item1, yMin);
                    if (ax.MajorGrid.LineWidth > 0)
                        using (var pen = new Pen(Color.Black, ax.MajorGrid.LineWidth))
                            g.DrawLine(pen, at.X, plot.Top, at.X, plot.Bottom);
                    g.DrawString(tick.Item2, Font, Brushes.Black, at.X, plot.Bottom + 4, labelFormat);
                }
                if (ax.LineWidth > 0)
                    using (var pen = new Pen(Color.Black, ax.LineWidth))
                        g.DrawLine(pen, plot.Left, ay.IsReversed ? plot.Top : plot.Bottom, plot.Right, ay.IsReversed ? plot.Top : plot.Bottom);
            }

            // Series, clipped to the plot.
            var oldClip = g.Clip;
            g.SetClip(plot);
            int columnCount = series.Count(s => s.ChartType == SeriesChartType.Column), columnIndex = 0;
            float unit = (float)(plot.Width / (xMax - xMin));   // pixels per X unit
            for (int i = 0; i < series.Count; i++)
            {
                var s = series[i];
                Color color = s.Color.IsEmpty ? Palette[i % Palette.Length] : s.Color;
                var pts = s.Points.Select(pt => Map(pt.XValue, pt.YValues[0])).ToArray();
                if (s.ChartType == SeriesChartType.Column)
                {
                    // Each point's bar is 0.8 of an X unit wide, shared side by side between column series.
                    float width = 0.8f * unit / columnCount;
                    float baseY = Map(xMin, Math.Max(yMin, Math.Min(yMax, 0))).Y;
                    using (var brush = new SolidBrush(color))
                        for (int k = 0; k < pts.Length; k++)
                        {
                            float left = pts[k].X - 0.4f * unit + columnIndex * width;
                            float top = Math.Min(pts[k].Y, baseY), height = Math.Abs(pts[k].Y - baseY);
                            g.FillRectangle(brush, left, top, width, height);
                            if (s.IsValueShownAsLabel)
                            {
                                string text = Label(s.Points[k].YValues[0]);
                                float textY = top - Font.Height - 2 < plot.Top ? top + 2 : top - Font.Height - 2;
                                g.DrawString(text, Font, Brushes.Black, left + width / 2, textY, labelFormat);
                            }
                        }
                    columnIndex++;
                }
                else if (pts.Length >= 2 && s.BorderWidth > 0)
                {
                    using (var pen = new Pen(color, s.BorderWidth) { LineJoin = LineJoin.Round })
                    {
                        if (s.BorderDashStyle == ChartDashStyle.Dash)
                            pen.DashStyle = DashStyle.Dash;
                        else
                            pen.StartCap = pen.EndCap = LineCap.Round;
                        if (s.ChartType == SeriesChartType.Spline)
                            g.DrawCurve(pen, pts, 0.8f);
                        else
                            g.DrawLines(pen, pts);
                        if (s.IsValueShownAsLabel)
                            for (int k = 0; k < pts.Length; k++)
                                g.DrawString(Label(s.Points[k].YValues[0]), Font, Brushes.Black, pts[k].X, pts[k].Y - Font.Height - 2, labelFormat);
                    }
                }
            }
            g.Clip = oldClip;
        }

        // A step of 1, 2 or 5 times a power of ten that cuts the range into about five parts.
        private static double NiceStep(double range)
        {
            if (!(range > 0))
                return 1;
            double raw = range / 5, magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw))), f = raw / magnitude;
            return (f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10) * magnitude;
        }

        private static List<double> Ticks(double min, double max, double step)
        {
            var ticks = new List<double>();
            for (double v = Math.Ceiling(min / step - 1e-9) * step; v <= max + step * 1e-9 && ticks.Count < 1000; v += step)
                ticks.Add(Math.Round(v, 10));
            return ticks;
        }

        private static string Label(double v) => v.ToString("G", CultureInfo.CurrentCulture);
    }
}
