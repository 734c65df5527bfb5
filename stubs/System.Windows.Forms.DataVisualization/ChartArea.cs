// Stands in for the .NET Framework chart control (System.Windows.Forms.DataVisualization), which Mono
// ships only as an empty shell: a chart area with its two axes and its position, and the back image
// that the picture window shows (BackImage names an image file).
using System.Drawing;
using System.IO;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class ChartArea : ChartNamedElement
    {
        private Color backColor = Color.Empty;
        private string backImage = string.Empty;
        private ChartImageWrapMode backImageWrapMode = ChartImageWrapMode.Tile;
        private Image image;        // BackImage, read once from its file
        private bool imageRead;
        private bool disposed;

        public ChartArea()
        {
            AxisX = new Axis { Parent = this };
            AxisY = new Axis { Parent = this };
            Position = new ElementPosition { Parent = this };
        }

        public ChartArea(string name) : this()
        {
            Name = name;
        }

        public Axis AxisX { get; }

        public Axis AxisY { get; }

        /// <summary>Where the area sits, in percent of the chart; Auto fills the room below the titles.</summary>
        public ElementPosition Position { get; }

        /// <summary>Fills the plot rectangle; Empty and Transparent leave the chart's background.</summary>
        public Color BackColor
        {
            get => backColor;
            set { backColor = value; Changed(); }
        }

        /// <summary>The path of an image file drawn over the plot rectangle.</summary>
        public string BackImage
        {
            get => backImage;
            set
            {
                backImage = value ?? string.Empty;
                ReleaseImage();
                Changed();
            }
        }

        public ChartImageWrapMode BackImageWrapMode
        {
            get => backImageWrapMode;
            set { backImageWrapMode = value; Changed(); }
        }

        /// <summary>The back image, or null when there is none or its file can't be read.</summary>
        internal Image GetBackImage()
        {
            if (!imageRead && !disposed && backImage.Length > 0)
            {
                imageRead = true;
                try
                {
                    // A copy in memory, so the file stays free (the picture window writes rotated
                    // copies beside it) and nothing depends on the stream later.
                    using (var stream = new MemoryStream(File.ReadAllBytes(backImage)))
                    using (var read = Image.FromStream(stream))
                        image = new Bitmap(read);
                }
                catch (Exception)
                {
                    image = null;
                }
            }
            return image;
        }

        private void ReleaseImage()
        {
            image?.Dispose();
            image = null;
            imageRead = false;
        }

        protected override void Dispose(bool disposing)
        {
            disposed = true;
            ReleaseImage();
            base.Dispose(disposing);
        }
    }

    public class Axis : ChartElement
    {
        private double minimum = double.NaN;
        private double maximum = double.NaN;
        private double interval;
        private AxisEnabled enabled = AxisEnabled.Auto;
        private bool isReversed;
        private int lineWidth = 1;

        internal Axis()
        {
            MajorGrid = new Grid { Parent = this };
        }

        /// <summary>The lowest value on the axis; NaN (the default) takes it from the data.</summary>
        public double Minimum
        {
            get => minimum;
            set { minimum = value; Changed(); }
        }

        /// <summary>The highest value on the axis; NaN (the default) takes it from the data.</summary>
        public double Maximum
        {
            get => maximum;
            set { maximum = value; Changed(); }
        }

        /// <summary>The step between labels and grid lines; 0 (the default) picks one.</summary>
        public double Interval
        {
            get => interval;
            set { interval = value; Changed(); }
        }

        /// <summary>False hides the line, labels and grid and gives their room to the plot.</summary>
        public AxisEnabled Enabled
        {
            get => enabled;
            set { enabled = value; Changed(); }
        }

        /// <summary>Runs the axis the other way: a reversed Y axis grows downward.</summary>
        public bool IsReversed
        {
            get => isReversed;
            set { isReversed = value; Changed(); }
        }

        public int LineWidth
        {
            get => lineWidth;
            set { lineWidth = value; Changed(); }
        }

        public Grid MajorGrid { get; }
    }

    public class Grid : ChartElement
    {
        private int lineWidth = 1;

        internal Grid() { }

        /// <summary>0 draws no grid lines.</summary>
        public int LineWidth
        {
            get => lineWidth;
            set { lineWidth = value; Changed(); }
        }
    }

    /// <summary>A rectangle in percent of the chart. Setting X, Y, Width or Height turns Auto off.</summary>
    public class ElementPosition : ChartElement
    {
        private bool auto = true;
        private float x, y, width, height;

        public bool Auto
        {
            get => auto;
            set { auto = value; Changed(); }
        }

        public float X
        {
            get => x;
            set { x = value; auto = false; Changed(); }
        }

        public float Y
        {
            get => y;
            set { y = value; auto = false; Changed(); }
        }

        public float Width
        {
            get => width;
            set { width = value; auto = false; Changed(); }
        }

        public float Height
        {
            get => height;
            set { height = value; auto = false; Changed(); }
        }
    }
}
