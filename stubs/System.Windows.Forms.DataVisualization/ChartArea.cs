// Stands in for the .NET Framework chart control (System.Windows.Forms.DataVisualization), which Mono
// ships only as an empty shell: a chart area with its two axes and its position, and the back image
// that the picture window shows (BackImage names an image file).
using System.Drawing;
using System.IO;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum AxisEnabled
    {
        Auto = 0,
        True = 1,
        False = 2,
    }

    public enum ChartImageWrapMode
    {
        Tile = 0,
        Scaled = 4,
    }

    public class ChartArea : ChartNamedElement, IDisposable
    {
        private string backImage = string.Empty;
        private Image image;    // BackImage, read when first painted

        public ChartArea()
        {
            AxisX = new Axis(this);
            AxisY = new Axis(this);
            Position = new ElementPosition();
        }

        public ChartArea(string name) : this()
        {
            Name = name;
        }

        public Axis AxisX { get; private set; }

        public Axis AxisY { get; private set; }

        public ElementPosition Position { get; private set; }

        public Color BackColor { get; set; }

        public string BackImage
        {
            get { return backImage; }
            set
            {
                backImage = value;
                Dispose();  // the former file's image
                Changed();
            }
        }

        public ChartImageWrapMode BackImageWrapMode { get; set; }

        internal Image GetBackImage()
        {
            if (image == null && backImage.Length > 0)
            {
                // Read through memory, so the file stays free for the picture window's rotated copies.
                using (Image read = Image.FromStream(new MemoryStream(File.ReadAllBytes(backImage))))
                {
                    image = new Bitmap(read);
                }
            }
            return image;
        }

        public void Dispose()
        {
            if (image != null)
                image.Dispose();
            image = null;
        }
    }

    public class Axis
    {
        private ChartArea area;
        private double minimum = double.NaN;
        private double maximum = double.NaN;

        internal Axis(ChartArea area)
        {
            this.area = area;
            MajorGrid = new Grid();
        }

        /// <summary>NaN (the default) takes the lowest value from the data.</summary>
        public double Minimum
        {
            get { return minimum; }
            set { minimum = value; area.Changed(); }
        }

        /// <summary>NaN (the default) takes the highest value from the data.</summary>
        public double Maximum
        {
            get { return maximum; }
            set { maximum = value; area.Changed(); }
        }

        public double Interval { get; set; }

        /// <summary>False on the X axis leaves out the labels under the columns.</summary>
        public AxisEnabled Enabled { get; set; }

        /// <summary>A reversed Y axis grows downward.</summary>
        public bool IsReversed { get; set; }

        public int LineWidth { get; set; }

        public Grid MajorGrid { get; private set; }
    }

    public class Grid
    {
        public int LineWidth { get; set; }
    }

    /// <summary>Where the area sits, in percent of the chart; Auto fills the room below the titles.</summary>
    public class ElementPosition
    {
        public ElementPosition()
        {
            Auto = true;
        }

        public bool Auto { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }
    }
}
