// Stands in for the .NET Framework chart control (System.Windows.Forms.DataVisualization), which Mono
// ships only as an empty shell: a series, its data points and their collection.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Series : ChartNamedElement
    {
        private SeriesChartType chartType = SeriesChartType.Column;
        private Color color = Color.Empty;
        private int borderWidth = 1;
        private ChartDashStyle borderDashStyle = ChartDashStyle.Solid;
        private bool isVisibleInLegend = true;
        private bool isValueShownAsLabel;

        public Series()
        {
            Points = new DataPointCollection(this);
        }

        public Series(string name) : this()
        {
            Name = name;
        }

        public DataPointCollection Points { get; }

        public SeriesChartType ChartType
        {
            get => chartType;
            set { chartType = value; Changed(); }
        }

        /// <summary>The line or bar colour; Empty takes the next palette colour.</summary>
        public Color Color
        {
            get => color;
            set { color = value; Changed(); }
        }

        /// <summary>The line width in pixels for line and spline series.</summary>
        public int BorderWidth
        {
            get => borderWidth;
            set { borderWidth = value; Changed(); }
        }

        public ChartDashStyle BorderDashStyle
        {
            get => borderDashStyle;
            set { borderDashStyle = value; Changed(); }
        }

        /// <summary>Kept only: this chart draws no legend.</summary>
        public bool IsVisibleInLegend
        {
            get => isVisibleInLegend;
            set { isVisibleInLegend = value; Changed(); }
        }

        /// <summary>Writes each point's Y value beside it (above a column).</summary>
        public bool IsValueShownAsLabel
        {
            get => isValueShownAsLabel;
            set { isValueShownAsLabel = value; Changed(); }
        }
    }

    public class DataPoint
    {
        public DataPoint() : this(0, 0) { }

        public DataPoint(double xValue, double yValue)
        {
            XValue = xValue;
            YValues = new[] { yValue };
        }

        public double XValue { get; set; }

        public double[] YValues { get; set; }

        /// <summary>The text under the point on the X axis (the X value when it was given as text).</summary>
        public string AxisLabel { get; set; } = string.Empty;

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{{X={0}, Y={1}}}", XValue,
                YValues != null && YValues.Length > 0 ? YValues[0] : 0);
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        private readonly Series series;

        internal DataPointCollection(Series series)
        {
            this.series = series;
        }

        public int AddXY(double xValue, double yValue)
        {
            Add(new DataPoint(xValue, yValue));
            return Count - 1;
        }

        /// <summary>
        /// An X value that is not a number (a question's name, say) places the point at the next
        /// index (1, 2, …) and becomes its axis label.
        /// </summary>
        public int AddXY(object xValue, params object[] yValue)
        {
            var point = new DataPoint();
            if (xValue is string || xValue == null)
            {
                point.XValue = Count + 1;
                point.AxisLabel = (string)xValue ?? string.Empty;
            }
            else
                point.XValue = Convert.ToDouble(xValue, CultureInfo.InvariantCulture);
            point.YValues = yValue == null || yValue.Length == 0
                ? new[] { 0.0 }
                : Array.ConvertAll(yValue, v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
            Add(point);
            return Count - 1;
        }

        protected override void InsertItem(int index, DataPoint item)
        {
            base.InsertItem(index, item ?? throw new ArgumentNullException(nameof(item)));
            series.Changed();
        }

        protected override void SetItem(int index, DataPoint item)
        {
            base.SetItem(index, item ?? throw new ArgumentNullException(nameof(item)));
            series.Changed();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            series.Changed();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            series.Changed();
        }
    }
}
