// Stands in for the .NET Framework chart control (System.Windows.Forms.DataVisualization), which Mono
// ships only as an empty shell: the element base classes and the name-keyed collections. A change to
// an element that sits on a chart asks that chart to repaint.
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public abstract class ChartElement : IDisposable
    {
        internal ChartElement Parent;   // the element this one belongs to (an axis's area, ...)
        internal Chart OwnerChart;      // set on the elements that sit directly in a chart's collection

        public object Tag { get; set; }

        internal Chart GetChart() => OwnerChart ?? Parent?.GetChart();

        internal void Changed() => GetChart()?.ElementsChanged();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public abstract class ChartNamedElement : ChartElement
    {
        private string name = string.Empty;

        public virtual string Name
        {
            get => name;
            set { name = value ?? string.Empty; Changed(); }
        }
    }

    public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement
    {
        private readonly Chart chart;
        private readonly string prefix;

        internal ChartNamedElementCollection(Chart chart, string prefix)
        {
            this.chart = chart;
            this.prefix = prefix;
        }

        public T this[string name] =>
            FindByName(name) ?? throw new ArgumentException("No element named '" + name + "' in the collection.");

        public T FindByName(string name) => this.FirstOrDefault(e => e.Name == name);

        protected override void InsertItem(int index, T item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            if (string.IsNullOrEmpty(item.Name))
            {
                int n = Count + 1;
                while (FindByName(prefix + n) != null)
                    n++;
                item.Name = prefix + n;
            }
            else if (FindByName(item.Name) != null)
                throw new ArgumentException("An element named '" + item.Name + "' is already in the collection.");
            base.InsertItem(index, item);
            item.OwnerChart = chart;
            chart.ElementsChanged();
        }

        protected override void SetItem(int index, T item)
        {
            this[index].OwnerChart = null;
            base.SetItem(index, item);
            item.OwnerChart = chart;
            chart.ElementsChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].OwnerChart = null;
            base.RemoveItem(index);
            chart.ElementsChanged();
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                item.OwnerChart = null;
            base.ClearItems();
            chart.ElementsChanged();
        }
    }

    public class ChartAreaCollection : ChartNamedElementCollection<ChartArea>
    {
        internal ChartAreaCollection(Chart chart) : base(chart, "ChartArea") { }
    }

    public class SeriesCollection : ChartNamedElementCollection<Series>
    {
        internal SeriesCollection(Chart chart) : base(chart, "Series") { }
    }

    public class TitleCollection : ChartNamedElementCollection<Title>
    {
        internal TitleCollection(Chart chart) : base(chart, "Title") { }
    }

    /// <summary>A line of text centred above the chart areas.</summary>
    public class Title : ChartNamedElement
    {
        private string text = string.Empty;

        public Title() { }

        public Title(string text) { this.text = text ?? string.Empty; }

        public string Text
        {
            get => text;
            set { text = value ?? string.Empty; Changed(); }
        }
    }
}
