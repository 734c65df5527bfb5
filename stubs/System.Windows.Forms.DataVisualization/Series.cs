// Stands in for the .NET Framework chart control (System.Windows.Forms.DataVisualization), which Mono
// ships only as an empty shell: a series, its data points and their collection.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Line = 3,
        Spline = 4,
        Column = 10,
    }

    public enum ChartDashStyle
    {
        NotSet = 0,
        Dash = 1,
    }

    public class Series : ChartNamedElement
    {
        public Series()
        {
            Points = new DataPointCollection(this);
            ChartType = SeriesChartType.Column;
            BorderWidth = 1;
        }

        public Series(string name) : this()
        {
            Name = name;
        }

        public DataPointCollection Points { get; private set; }

        public SeriesChartType ChartType { get; set; }

        public Color Color { get; set; }

        public int BorderWidth { get; set; }

        public ChartDashStyle BorderDashStyle { get; set; }

        public bool IsVisibleInLegend { get; set; }

        public bool IsValueShownAsLabel { get; set; }
    }

    public class DataPoint
    {
        public double XValue { get; set; }

        public double[] YValues { get; set; }

        /// <summary>The text under the point on the X axis (the X value when it was given as text).</summary>
        public string AxisLabel { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{{X={0}, Y={1}}}", XValue, YValues[0]);
        }
    }

    /// <summary>A series' points; a change repaints the chart that holds the series.</summary>
    public class DataPointCollection : Collection<DataPoint>
    {
        private Series series;

        internal DataPointCollection(Series series)
        {
            this.series = series;
        }

        /// <summary>An X value given as text places the point at the next index (1, 2, …) and labels it.</summary>
        public int AddXY(object xValue, params object[] yValue)
        {
            DataPoint point = new DataPoint();
            point.AxisLabel = xValue as string;
            point.XValue = point.AxisLabel != null ? Count + 1 : Convert.ToDouble(xValue, CultureInfo.InvariantCulture);
            point.YValues = new double[] { Convert.ToDouble(yValue[0], CultureInfo.InvariantCulture) };
            Add(point);
            return Count - 1;
        }

        protected override void InsertItem(int index, DataPoint item)
        {
            base.InsertItem(index, item);
            series.Changed();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            series.Changed();
        }
    }
}
