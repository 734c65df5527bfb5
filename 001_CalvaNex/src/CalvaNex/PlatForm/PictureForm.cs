/*
 * Shows a full-screen, borderless picture with pen strokes drawn over it, driven by numeric
 * commands passed to Execute. The picture is the background image of chart1's single chart area,
 * whose axes span the image's pixel size with Y reversed, so stroke points given in image pixels
 * land on the matching pixels; chart1 itself is resized and moved to zoom and pan. Strokes are
 * kept twice: as chart series named "Ch" plus the stroke number, and in SeriesBack with unrotated
 * coordinates, so RotateFlip can swap in a rotated copy of the file and redraw every stroke
 * through GetAbsolutePoint. GIF files are shown in a WebBrowser instead, and while one is shown
 * every non-zero command is ignored.
 */
using CalvaNex.Strings.Models;
using CalvaNex.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using CalvaNex.PlatForm.Service;

namespace CalvaNex.PlatForm
{
    public partial class PictureForm : Form
    {
        /// <summary>
        /// Path of the file currently set as background; after a rotation it holds the rotated
        /// copy's path, and RotateFlip builds its cache names from it.
        /// </summary>
        private string imagePath = string.Empty;
        /// <summary>
        /// Path of the unrotated picture, set only when SetBackImage gets a non-zero flag;
        /// RotateFlip reads its bitmap and uses it directly for the unrotated view.
        /// </summary>
        private string backImagePath = string.Empty;
        /// <summary>
        /// Chart size after the last fit by InitChartSize; ZoomImage scales from these values, so
        /// scale 1 restores the fitted size.
        /// </summary>
        private int initChartWidth = 1;//初始化chart宽度
        private int initChartHeight = 1;//初始化chart高度
        /// <summary>
        /// Pixel size of the file now shown, rotated or not; it drives fitting, axis ranges and
        /// part views.
        /// </summary>
        private int initImageWidth = 1;//当前显示图片的宽度
        private int initImageHeight = 1;//当前显示图片的高度

        /// <summary>
        /// Size of the unrotated picture, copied only when a new picture is loaded;
        /// GetAbsolutePoint needs it because after 90 or 270 degrees the shown file's width and
        /// height are swapped.
        /// </summary>
        int imageWidth = 1;//原始图片的宽度
        int imageHeight = 1;//原始图片的高度

        /// <summary>
        /// Changed by RotateFlip and reset by SetBackImage for a new picture; GetAbsolutePoint,
        /// GetRotateXY and ShowPartImage branch on it.
        /// </summary>
        private RotateFlipType rotateType = RotateFlipType.RotateNoneFlipNone;//默认图片方向
        /// <summary>
        /// Used by GetPen whenever the requested width is 1 or less.
        /// </summary>
        private int penWidth = 6;//画笔的宽度

        /// <summary>
        /// One entry per stroke number, holding points in unrotated picture coordinates, the pen
        /// and LineType (0 spline, 1 line, 2 dashed line) so RotateFlip can redraw the strokes.
        /// </summary>
        private List<SeriesObj> SeriesBack = new List<SeriesObj>();//缓存画笔

        /// <summary>
        /// Showcase pan offset of chart1, changed by the Move methods and reset to zero when a
        /// showcase picture is shown.
        /// </summary>
        int positionX = 0;
        int positionY = 0;

        /// <summary>
        /// True while a GIF is shown through the WebBrowser; Execute then ignores every flag except
        /// 0.
        /// </summary>
        bool PictureFlag = false;

        /// <summary>
        /// Before a picture is loaded initImageWidth and initImageHeight are 1, so a resize fits a
        /// square chart: a 1920x1080 form gives a 1080x1080 chart.
        /// </summary>
        public PictureForm()
        {
            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;

            // Handlers are attached here; SizeChanged refits and recentres the chart, which also
            // drops any zoom or pan.
            Load += PictureForm_Load;
            FormClosed += PictureForm_FormClosed;
            SizeChanged += PictureForm_SizeChanged;

        }

        /// <summary>
        /// Releases the chart area and chart and forces a collection; chart1 is null afterwards, so
        /// the chart methods here need the form to be open.
        /// </summary>
        void PictureForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            DisposeChartArea();

            chart1.Dispose();
            chart1 = null;
            GC.Collect();
        }

        /// <summary>
        /// Creates the chart area once the form exists; SetBackImage recreates it for every
        /// picture.
        /// </summary>
        void PictureForm_Load(object sender, EventArgs e)
        {
            InitChartArea();
        }

        void PictureForm_SizeChanged(object sender, EventArgs e)
        {
            InitChartSize();
            InitChartPosition();
        }

        private void InitChart()
        {
        }

        //初始化chartArea
        private void InitChartArea()
        {
            // Axis maxima start at the chart's pixel size and are replaced by the image size in
            // InitChartAreaPoint; axes and grid are hidden so only the background image and series
            // show.
            chart1.ChartAreas.Clear();
            ChartArea chartArea = new ChartArea("Default");
            chartArea.AxisX.LineWidth = 0;
            chartArea.AxisX.Minimum = 0;
            chartArea.AxisX.Maximum = chart1.Width;
            chartArea.AxisX.Enabled = AxisEnabled.False;
            chartArea.AxisY.LineWidth = 0;
            chartArea.AxisY.Minimum = 0;
            chartArea.AxisY.Maximum = chart1.Height;
            chartArea.AxisY.Enabled = AxisEnabled.False;
            // Reversed Y puts the origin at the top-left corner, so stroke coordinates grow
            // downward as image pixel coordinates do.
            chartArea.AxisY.IsReversed = true;
            chartArea.AxisX.MajorGrid.LineWidth = 0;
            chartArea.AxisY.MajorGrid.LineWidth = 0;

            // Position is in percent of the chart, so the area fills the whole control and the
            // background image covers chart1 exactly.
            chartArea.Position.Auto = false;
            chartArea.Position.X = 0;
            chartArea.Position.Y = 0;
            chartArea.Position.Width = 100;
            chartArea.Position.Height = 100;

            chart1.ChartAreas.Add(chartArea);
        }

        //根据显示推 设置chart宽高
        private void InitChartSize()
        {
            // Fits the image's aspect ratio into the form using the smaller of the two scale
            // factors. Example: form 1920x1080 and image 4000x3000 give iW 0.48 and iH 0.36, so
            // the height fills 1080 and the width is 4000*0.36 = 1440.
            double iW = (double)Width / initImageWidth;
            double iH = (double)Height / initImageHeight;

            int picWidth = 1;
            int picHeight = 1;

            if (iW > iH)
            {
                picHeight = this.Height;
                picWidth = Convert.ToInt32(initImageWidth * iH);
            }
            else
            {
                picWidth = this.Width;
                picHeight = Convert.ToInt32(initImageHeight * iW);
            }
            chart1.Width = picWidth;
            chart1.Height = picHeight;

            //保存原始宽高
            initChartWidth = picWidth;
            initChartHeight = picHeight;
        }

        //将chart居中
        private void InitChartPosition()
        {
            // Integer division centres the chart; the result is negative on an axis where the
            // chart is larger than the form, as after zooming in.
            int xx = (Width - chart1.Width) / 2;
            int yy = (Height - chart1.Height) / 2;
            chart1.Location = new Point(xx, yy);
        }

        //初始化绘制区域宽高
        private void InitChartAreaPoint()
        {
            // Sets the axis ranges to the shown file's pixel size, so AddXY(x, y) draws at that
            // pixel of the scaled background image.
            var firstArea = chart1.ChartAreas.FirstOrDefault();
            if (firstArea != null)
            {
                firstArea.AxisX.Maximum = initImageWidth;
                firstArea.AxisY.Maximum = initImageHeight;
            }
        }

        // <summary>
        /// //获取图片中的局部（为了显示图片的细节）
        /// </summary>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="endX"></param>
        /// <param name="endY"></param>
        private void ShowPartImage(float startX, float startY, float endX, float endY)
        {
            // Only absolute values of the corners are used, so the part's size is the same
            // whichever corner comes first.
            float partWidth = Math.Abs(Math.Abs(endX) - Math.Abs(startX));//局部图片的宽度
            float partHeight = Math.Abs(Math.Abs(endY) - Math.Abs(startY));//局部图片的高度

            // After a 90 or 270 degree rotation the shown file's axes are swapped relative to the
            // given corners, so width and height are exchanged before clamping to the shown file's
            // size.
            GetRotateXY(ref partWidth, ref partHeight);

            partWidth = partWidth > initImageWidth ? initImageWidth : partWidth;
            partHeight = partHeight > initImageHeight ? initImageHeight : partHeight;
            if (partWidth == 0 || partHeight == 0)
                return;//局部区域没有宽或高，不显示

            // picWidth and picHeight are the part fitted into the form, as in InitChartSize; the
            // chart is then scaled so the part alone has that size. Example: image 4000x3000, part
            // 1000x750, form 1920x1080 give iW 1.92 and iH 1.44, so the part is 1440x1080 and the
            // chart becomes 1440*4000/1000 = 5760 by 1080*3000/750 = 4320.
            double iW = (double)Width / partWidth;
            double iH = (double)Height / partHeight;

            int picWidth = 1;
            int picHeight = 1;

            if (iW > iH)
            {
                picWidth = Convert.ToInt32(partWidth * iH);
                picHeight = this.Height;
            }
            else
            {
                picWidth = this.Width;
                picHeight = Convert.ToInt32(partHeight * iW);
            }

            int cWidth = (int)Math.Round(picWidth * initImageWidth / partWidth, 0);
            int cHeight = (int)Math.Round(picHeight * initImageHeight / partHeight, 0);

            //更改chart的宽高
            chart1.Width = cWidth;
            chart1.Height = cHeight;

            //设置图片显示位置
            if (rotateType == RotateFlipType.RotateNoneFlipNone)
            {
                // Each branch moves the chart so the part's corner sits in the fitted box; a
                // rotateType outside these four leaves the chart resized but not moved.
                SetRotateNoneLocation(picWidth, picHeight, partWidth, partHeight, startX, startY);
            }
            else if (rotateType == RotateFlipType.Rotate90FlipNone)
            {
                // startY and startX are passed in exchanged order, so the helper's startX is the
                // raw Y coordinate; the 270 branch does the same.
                SetRotate90Location(picWidth, picHeight, partWidth, partHeight, startY, startX);
            }
            else if (rotateType == RotateFlipType.Rotate180FlipNone)
            {
                SetRotate180Location(picWidth, picHeight, partWidth, partHeight, startX, startY);
            }
            else if (rotateType == RotateFlipType.Rotate270FlipNone)
            {
                SetRotate270Location(picWidth, picHeight, partWidth, partHeight, startY, startX);
            }
        }

        //设置背景图
        private void SetBackImage(string path, int flag = 0)
        {
            // A missing file, including a null path, returns before anything changes, so the
            // previous picture and strokes stay.
            if (!File.Exists(path))
                return;

            // The old area is disposed and a fresh one built so the new background and axis ranges
            // start from defaults.
            DisposeChartArea();

            InitChartArea();

            // The file is opened only to read its size and is disposed at once; the chart area
            // loads the picture itself from the path.
            Image img = Image.FromFile(path);
            //获取原始图片宽高
            initImageWidth = img.Width;
            initImageHeight = img.Height;

            img.Dispose();
            img = null;

            // Flags 1 and 2 mark a new picture (board and showcase): the unrotated path and size
            // are recorded and rotation reset. Flag 0 comes from RotateFlip and keeps them. Only
            // flag 1 clears strokes, so showcase pictures keep existing strokes.
            if (flag != 0)
            {
                backImagePath = path;//保存后台图片路径（展台照片也是）

                imageWidth = initImageWidth;
                imageHeight = initImageHeight;
                rotateType = RotateFlipType.RotateNoneFlipNone;//新图片不带旧的旋转

                if (flag == 1)
                    RemoSeriesLine(-99);//清除所有画笔
            }

            //保存原始图片的文件路径
            imagePath = path;

            var firstArea = chart1.ChartAreas.FirstOrDefault();
            if (firstArea != null)
            {
                firstArea.BackImage = path;
                // Scaled stretches the image over the whole area; the chart sizes computed here
                // follow the image's aspect ratio.
                firstArea.BackImageWrapMode = ChartImageWrapMode.Scaled;
            }

            // Showcase pictures (flag 2) fill the form width and start at the top-left corner,
            // ready to be panned by the Move methods; others are fitted and centred.
            if (flag != 2)
            {
                InitChartSize();
                InitChartPosition();
            }
            else
            {
                ZoomWidth();
                chart1.Location = new Point(0, 0);
            }

            // Axis ranges are set last, on the area recreated above.
            InitChartAreaPoint();
        }

        //缩放图片
        private void ZoomImage(float scale)
        {
            // Scales from the fitted size, not the current one, so scales do not compound.
            // Example: fitted 1440x1080 with scale 2 gives 2880x2160, centred at (-480, -540) on a
            // 1920x1080 form.
            chart1.Width = Convert.ToInt32(Math.Round(initChartWidth * scale, 0));
            chart1.Height = Convert.ToInt32(Math.Round(initChartHeight * scale, 0));

            InitChartPosition();
        }

        //移动图片
        private void MoveImage(float xDistance, float yDistance)
        {
            // Distances are fractions of the form size, e.g. 0.1 on a 1920-wide form is 192
            // pixels, and are applied to the centred position, not added to the current one.
            xDistance = xDistance * Width;
            yDistance = yDistance * Height;

            //修改图片位置  1 获取图片原始位置 再加上移动的位置

            int orignalX = Convert.ToInt32(Math.Round(((double)Width - chart1.Width) / 2, 0));
            int orignalY = Convert.ToInt32(Math.Round(((double)Height - chart1.Height) / 2, 0));

            int xx = Convert.ToInt32(Math.Round((orignalX + xDistance), 0));
            int yy = Convert.ToInt32(Math.Round((orignalY + yDistance), 0));

            // On an axis where the chart fits inside the form it stays centred and the move is
            // ignored.
            if (orignalX >= 0)
            {
                xx = orignalX;
            }
            if (orignalY >= 0)
            {
                yy = orignalY;
            }

            // A move larger than the overhang pins an edge: positive aligns the left or top edge
            // with the form, negative uses 2*orignal, which aligns the right or bottom edge.
            // Example: a 2880-wide chart on a 1920 form gives orignalX -480; 192 moves it to -288,
            // 576 to 0 and -576 to -960.
            if (orignalX < 0 && Math.Abs(xDistance) > Math.Abs(orignalX))
            {
                xx = xDistance > 0 ? 0 : (2 * orignalX);
            }
            if (orignalY < 0 && Math.Abs(yDistance) > Math.Abs(orignalY))
            {
                yy = yDistance > 0 ? 0 : (2 * orignalY);
            }

            chart1.Location = new Point(xx, yy);
        }

        //获取一个线条的样式
        private Series GetSeriesStyle(int i, Pen pen, SeriesChartType lineType)
        {
            string seriesKey = string.Format("Ch{0}", i);

            // Series are keyed by stroke number; Tag records whether the series is new (0) or
            // already in chart1 (1) so callers add it only once. An existing series is returned
            // unchanged, so a later pen for the same number does not restyle it.
            Series curveLine = chart1.Series.FindByName(seriesKey);
            if (curveLine == null)
            {
                curveLine = new Series(seriesKey);
                curveLine.Tag = 0;
            }
            else
            {
                curveLine.Tag = 1;
                return curveLine;
            }

            curveLine.ChartType = lineType;
            curveLine.BorderWidth = Convert.ToInt32(pen.Width);
            curveLine.IsVisibleInLegend = false;
            curveLine.Color = pen.Color;

            return curveLine;
        }

        //绘制曲线
        private void DrawSeriesCurve(int number, Pen pen, SPoint[] points)
        {
            // Curves grow across calls: points are appended to the series and cache of the same
            // number, so one stroke can arrive in pieces.
            if (points == null || points.Count() < 1)
                return;

            Series curveLine = GetSeriesStyle(number, pen, SeriesChartType.Spline);

            foreach (SPoint point in points)
            {
                float x = point.x;
                float y = point.y;
                // Chart points are mapped to the current rotation, while the cache below keeps the
                // raw points so RotateFlip can map them again.
                GetAbsolutePoint(ref x, ref y);

                curveLine.Points.AddXY(x, y);
            }

            // Logs the stroke number with the series' first and last chart points after mapping.
            LoggerUtil.GetInstance().ShowDebugMessage(string.Format("画笔Id：{0}-画笔起点：{1}-画笔末点：{2}", number, curveLine.Points.First().ToString(), curveLine.Points.Last().ToString()));

            if (Convert.ToInt32(curveLine.Tag) == 0)
                chart1.Series.Add(curveLine);

            // The cached pen and LineType come from the first call for this number.
            SeriesObj series = SeriesBack.Find(p => p.Number == number);
            if (series == null)
            {
                series = new SeriesObj { Number = number, pen = pen, LineType = 0 };
                SeriesBack.Add(series);
            }
            series.Series.AddRange(points);
        }

        //绘制矩形
        private void DrawSeriesRect(int number, Pen pen, SPoint[] points)
        {
            // Uses the first two points as opposite corners and replaces any earlier shape of this
            // number in both the cache and the chart.
            if (points == null || points.Count() < 2)
                return;

            SeriesObj series = SeriesBack.Find(p => p.Number == number);
            if (series == null)
            {
                series = new SeriesObj { Number = number, pen = pen, LineType = 1 };
                SeriesBack.Add(series);
            }
            series.Series = new List<SPoint>();

            Series curveLine = GetSeriesStyle(number, pen, SeriesChartType.Line);
            curveLine.Points.Clear();

            float pointX = 0;
            float pointY = 0;

            float width = 0;
            float height = 0;

            // Corners are sorted so pointX and pointY hold the smaller coordinates and width and
            // height hold the larger ones.
            if (points[0].x < points[1].x)
            {
                pointX = points[0].x;
                width = points[1].x;
            }
            else
            {
                pointX = points[1].x;
                width = points[0].x;
            }

            if (points[0].y < points[1].y)
            {
                pointY = points[0].y;
                height = points[1].y;
            }
            else
            {
                pointY = points[1].y;
                height = points[0].y;
            }

            float cwidth = width - pointX;
            float cheight = height - pointY;

            // Five points trace a closed outline from the top-left corner; example: corners (50,
            // 80) and (10, 20) give (10,20), (50,20), (50,80), (10,80), (10,20). Each is cached
            // raw and drawn mapped.
            float x = pointX;
            float y = pointY;

            series.Series.Add(new SPoint { x = x, y = y });
            GetAbsolutePoint(ref x, ref y);
            curveLine.Points.AddXY(x, y);

            x = pointX + cwidth;
            y = pointY;

            series.Series.Add(new SPoint { x = x, y = y });
            GetAbsolutePoint(ref x, ref y);
            curveLine.Points.AddXY(x, y);

            x = pointX + cwidth;
            y = pointY + cheight;

            series.Series.Add(new SPoint { x = x, y = y });
            GetAbsolutePoint(ref x, ref y);
            curveLine.Points.AddXY(x, y);

            x = pointX;
            y = pointY + cheight;

            series.Series.Add(new SPoint { x = x, y = y });
            GetAbsolutePoint(ref x, ref y);
            curveLine.Points.AddXY(x, y);

            x = pointX;
            y = pointY;
            series.Series.Add(new SPoint { x = x, y = y });
            GetAbsolutePoint(ref x, ref y);
            curveLine.Points.AddXY(x, y);

            LoggerUtil.GetInstance().ShowDebugMessage(string.Format("画笔Id：{0}-画笔顺时针轨迹：{1}-{2}-{3}-{4}", number, curveLine.Points[0].ToString(), curveLine.Points[1].ToString(), curveLine.Points[2].ToString(), curveLine.Points[3].ToString()));

            if (Convert.ToInt32(curveLine.Tag) == 0)
                chart1.Series.Add(curveLine);
        }

        //绘制直线
        private void DrawSeriesLine(int number, Pen pen, SPoint[] points)
        {
            // Draws the points as one polyline closed back to the first point, replacing earlier
            // points of this number; with two points A and B the path is A, B, A.
            if (points == null || points.Count() < 2)
                return;

            SeriesObj series = SeriesBack.Find(p => p.Number == number);
            if (series == null)
            {
                series = new SeriesObj { Number = number, pen = pen, LineType = 1 };
                SeriesBack.Add(series);
            }
            series.Series = points.ToList();
            // The cache gets the same closing point so a redraw after rotation matches.
            series.Series.Add(new SPoint(points[0].x, points[0].y));

            Series curveLine = GetSeriesStyle(number, pen, SeriesChartType.Line);

            curveLine.Points.Clear();
            float x = 0, y = 0;

            foreach (SPoint point in points)
            {
                x = point.x;
                y = point.y;
                GetAbsolutePoint(ref x, ref y);
                curveLine.Points.AddXY(x, y);
            }

            x = points[0].x;
            y = points[0].y;
            GetAbsolutePoint(ref x, ref y);
            curveLine.Points.AddXY(x, y);

            if (Convert.ToInt32(curveLine.Tag) == 0)
                chart1.Series.Add(curveLine);
        }

        private void DrawDashLine(int number, Pen pen, SPoint[] points)
        {
            // Like DrawSeriesLine but open, with no closing point, and dashed; LineType 2 lets
            // RotateFlip restore the dash style.
            if (points == null || points.Count() < 2)
                return;

            SeriesObj series = SeriesBack.Find(p => p.Number == number);
            if (series == null)
            {
                series = new SeriesObj { Number = number, pen = pen, LineType = 2 };
                SeriesBack.Add(series);
            }
            series.Series = points.ToList();

            Series curveLine = GetSeriesStyle(number, pen, SeriesChartType.Line);
            // Dash is set on every call, so an existing series of this number becomes dashed too.
            curveLine.BorderDashStyle = ChartDashStyle.Dash;
            curveLine.Points.Clear();
            float x = 0, y = 0;

            foreach (SPoint point in points)
            {
                x = point.x;
                y = point.y;
                GetAbsolutePoint(ref x, ref y);
                curveLine.Points.AddXY(x, y);
            }

            if (Convert.ToInt32(curveLine.Tag) == 0)
                chart1.Series.Add(curveLine);
        }

        //绘制椭圆
        private void DrawSeriesCircle(int number, Pen pen, SPoint[] points)
        {
            // points[0] and points[1] are the top-left and bottom-right corners of the bounding
            // rectangle, rounded to whole pixels; MathHelper.CircularPoint supplies the outline,
            // and the first two values of each element are used as x and y.
            if (points == null || points.Count() < 2)
                return;

            SeriesObj series = SeriesBack.Find(p => p.Number == number);
            if (series == null)
            {
                series = new SeriesObj { Number = number, pen = pen, LineType = 0 };
                SeriesBack.Add(series);
            }
            // The cache stores the generated outline rather than the two corners, with LineType 0,
            // so RotateFlip redraws it as a spline without recomputing it.
            series.Series = new List<SPoint>();

            Series curveLine = GetSeriesStyle(number, pen, SeriesChartType.Spline);

            curveLine.Points.Clear();
            int x = Convert.ToInt32(points[0].x);
            int y = Convert.ToInt32(points[0].y);
            int width = Convert.ToInt32(points[1].x - x);
            int height = Convert.ToInt32(points[1].y - y);

            List<float[]> circularPoints = MathHelper.CircularPoint(new Rectangle(x, y, width, height));

            float ax = 0, ay = 0;
            foreach (float[] xy in circularPoints)
            {
                ax = xy[0];
                ay = xy[1];
                GetAbsolutePoint(ref ax, ref ay);
                curveLine.Points.AddXY(ax, ay);
                series.Series.Add(new SPoint(xy[0], xy[1]));
            }

            // Repeating the first point closes the outline.
            ax = circularPoints[0][0];
            ay = circularPoints[0][1];
            GetAbsolutePoint(ref ax, ref ay);
            curveLine.Points.AddXY(ax, ay);
            series.Series.Add(new SPoint(circularPoints[0][0], circularPoints[0][1]));

            if (Convert.ToInt32(curveLine.Tag) == 0)
                chart1.Series.Add(curveLine);
        }

        //移除画笔
        private void RemoSeriesLine(int i)
        {
            // -99 means all strokes: chart series and cache are cleared, and the single-number
            // lookup below then finds nothing. Otherwise only the series and cache entry of that
            // number go, and an unknown number is ignored.
            if (i == -99)
            {
                if (chart1.Series != null)
                {
                    chart1.Series.Clear();
                    SeriesBack.Clear();
                }
            }
            var series = chart1.Series.FindByName(string.Format("Ch{0}", i));
            if (series != null)
                chart1.Series.Remove(series);
            int index = SeriesBack.FindIndex(p => p.Number == i);
            if (index >= 0)
                SeriesBack.RemoveAt(index);
        }

        //获取手绘X,Y值
        private void GetAbsolutePoint(ref float x, ref float y)
        {
            // Maps a point from unrotated picture coordinates to the shown rotated file using the
            // unrotated size. Example with a 400x300 picture: (10, 20) becomes (280, 10) at 90
            // degrees, (390, 280) at 180 and (20, 390) at 270; other types leave it unchanged.
            if (rotateType == RotateFlipType.Rotate90FlipNone)
            {
                float temp = x;
                x = imageHeight - y;
                y = temp;
            }
            else if (rotateType == RotateFlipType.Rotate180FlipNone)
            {
                x = imageWidth - x;
                y = imageHeight - y;
            }
            else if (rotateType == RotateFlipType.Rotate270FlipNone)
            {
                float temp = x;
                x = y;
                y = imageWidth - temp;
            }
        }

        private Pen GetPen(int width, string color)
        {
            // Widths of 1 or less fall back to penWidth.
            Pen pen = new Pen(Color.Red, width > 1 ? width : penWidth);

            try
            {
                // color is parsed as an HTML colour such as "#FF0000" or a colour name; if it is
                // null, empty or fails to parse, the pen stays red.
                if (!string.IsNullOrEmpty(color))
                {
                    pen.Color = ColorTranslator.FromHtml(color);
                }
            }
            catch (Exception) { };

            return pen;
        }

        //旋转图片
        private void RotateFlip(RotateFlipType type)
        {
            // Requesting the current rotation does nothing, so the strokes are not redrawn either.
            if (type == rotateType)
                return;

            rotateType = type;

            // Rotated copies are saved next to the shown file, named by the rotation type, "_" and
            // the file name, and reused when already present; the unrotated view uses
            // backImagePath directly.
            string imageName = Path.GetDirectoryName(imagePath) + "//" + type + "_" + Path.GetFileName(imagePath);
            if (type == RotateFlipType.RotateNoneFlipNone)
                imageName = backImagePath;

            if (!File.Exists(imageName))
            {
                // The copy is always made from the unrotated picture, so each rotation is absolute
                // rather than added to the current one.
                Bitmap bit = new Bitmap(backImagePath);
                bit.RotateFlip(type);
                bit.Save(imageName);
                bit.Dispose();
            }

            //先清除所有的画笔
            chart1.Series.Clear();

            //再旋转照片
            SetBackImage(imageName);

            //再把画笔绘制上去
            foreach (SeriesObj series in SeriesBack)
            {
                // SetBackImage with flag 0 kept SeriesBack and refitted the chart, so zoom and pan
                // are reset. rotateType was set above, so GetAbsolutePoint maps each cached raw
                // point for the new rotation; the series were cleared, so each comes back new and
                // styled from its cached pen.
                Series curveLine = GetSeriesStyle(series.Number, series.pen,
                    series.LineType == 0 ? SeriesChartType.Spline : SeriesChartType.Line);
                if (series.LineType == 2)
                {
                    curveLine.BorderDashStyle = ChartDashStyle.Dash;
                }
                foreach (SPoint point in series.Series)
                {
                    float x = point.x;
                    float y = point.y;
                    GetAbsolutePoint(ref x, ref y);

                    curveLine.Points.AddXY(x, y);
                }
                chart1.Series.Add(curveLine);
            }
        }

        //根据旋转角度设置获取原始区域图片的宽高
        private void GetRotateXY(ref float x, ref float y)
        {
            // Used by ShowPartImage; swaps the values for 90 and 270 degrees and leaves them for
            // every other type.
            if (rotateType == RotateFlipType.Rotate90FlipNone || rotateType == RotateFlipType.Rotate270FlipNone)
            {
                float temp = x;
                x = y;
                y = temp;
            }
        }

        /// <summary>
        /// 设置图片不旋转时 局部图片的位置
        /// </summary>
        /// <param name="pWidth">在电子白板上原图宽度</param>
        /// <param name="pHeight">在电子白板上原图高度</param>
        /// <param name="partWidth">截取部分图片的宽</param>
        /// <param name="partHeight">截取部分图片的高</param>
        /// <param name="startX">截取部分图片左上角X坐标</param>
        /// <param name="startY">截取部分图片左上角Y坐标</param>
        private void SetRotateNoneLocation(int pWidth, int pHeight, float partWidth, float partHeight, float startX, float startY)
        {
            int locationX = 0;
            int locationY = 0;

            //程序中没有旋转图片，我这里计算部分图片的位置，是按照图片原始方向计算的。实际中的图片截取位置与原始图片截取位置一样的。
            //计算图片的绝对坐标
            locationX = -(int)Math.Round((pWidth * Math.Abs(startX) / partWidth), 0);
            // pWidth/partWidth is the chart's pixels per picture pixel, so the product moves the
            // part's corner to the chart's left edge, and half the free form width centres the
            // fitted part. Example with the ShowPartImage numbers and startX 2000: -1440*2000/1000
            // + (1920-1440)/2 = -2640.
            locationX += (Width - pWidth) / 2;
            locationY = -(int)Math.Round((pHeight * Math.Abs(startY) / partHeight), 0);
            locationY += (Height - pHeight) / 2;

            // A chart wider than the form is clamped to cover it: a right edge that would fall
            // inside is pinned to the form's right edge and a positive offset becomes 0; a
            // narrower chart is centred. The example's -2640 stays, since 5760 - 2640 = 3120
            // exceeds 1920.
            if (chart1.Width > this.Width)
            {
                locationX = chart1.Width - Math.Abs(locationX) < this.Width ? (this.Width - chart1.Width) : locationX;
                locationX = locationX > 0 ? 0 : locationX;
            }
            else
            {
                locationX = (this.Width - chart1.Width) / 2;
            }
            if (chart1.Height > this.Height)
            {
                locationY = chart1.Height - Math.Abs(locationY) < this.Height ? (this.Height - chart1.Height) : locationY;
                locationY = locationY > 0 ? 0 : locationY;
            }
            else
            {
                locationY = (this.Height - chart1.Height) / 2;
            }

            chart1.Location = new Point(locationX, locationY);
        }

        /// <summary>
        /// 设置图片旋转90度 局部图片的位置
        /// </summary>
        /// <param name="pWidth">在电子白板上原图宽度</param>
        /// <param name="pHeight">在电子白板上原图高度</param>
        /// <param name="partWidth">截取部分图片的宽</param>
        /// <param name="partHeight">截取部分图片的高</param>
        /// <param name="startX">截取部分图片左上角X坐标</param>
        /// <param name="startY">截取部分图片左上角Y坐标</param>
        private void SetRotate90Location(int pWidth, int pHeight, float partWidth, float partHeight, float startX, float startY)
        {
            int locationX = 0;
            int locationY = 0;

            //程序中没有旋转图片，我这里计算部分图片的位置，是按照图片原始方向计算的。实际中的图片截取位置与原始图片截取位置一样的。
            //计算图片的绝对坐标
            locationX = -(int)Math.Round((pWidth * Math.Abs(initImageWidth - startX) / partWidth), 0);
            // Horizontal offset uses initImageWidth minus startX, which here is the raw Y,
            // matching GetAbsolutePoint's x = imageHeight - y since the shown width equals the
            // unrotated height; the vertical offset uses the raw X directly. Clamping follows
            // SetRotateNoneLocation.
            locationX += (Width - pWidth) / 2;
            locationY = -(int)Math.Round((pHeight * Math.Abs(startY) / partHeight), 0);
            locationY += (Height - pHeight) / 2;

            if (chart1.Width > this.Width)
            {
                locationX = chart1.Width - Math.Abs(locationX) < this.Width ? (this.Width - chart1.Width) : locationX;
                locationX = locationX > 0 ? 0 : locationX;
            }
            else
            {
                locationX = (this.Width - chart1.Width) / 2;
            }
            if (chart1.Height > this.Height)
            {
                locationY = chart1.Height - Math.Abs(locationY) < this.Height ? (this.Height - chart1.Height) : locationY;
                locationY = locationY > 0 ? 0 : locationY;
            }
            else
            {
                locationY = (this.Height - chart1.Height) / 2;
            }

            chart1.Location = new Point(locationX, locationY);
        }

        /// <summary>
        /// 设置图片旋转180度 局部图片的位置
        /// </summary>
        /// <param name="pWidth">在电子白板上原图宽度</param>
        /// <param name="pHeight">在电子白板上原图高度</param>
        /// <param name="partWidth">截取部分图片的宽</param>
        /// <param name="partHeight">截取部分图片的高</param>
        /// <param name="startX">截取部分图片左上角X坐标</param>
        /// <param name="startY">截取部分图片左上角Y坐标</param>
        private void SetRotate180Location(int pWidth, int pHeight, float partWidth, float partHeight, float startX, float startY)
        {
            int locationX = 0;
            int locationY = 0;

            //程序中没有旋转图片，我这里计算部分图片的位置，是按照图片原始方向计算的。实际中的图片截取位置与原始图片截取位置一样的。
            //计算图片的绝对坐标
            locationX = -(int)Math.Round((pWidth * Math.Abs(initImageWidth - startX) / partWidth), 0);
            // Both offsets are measured from the far edges, mirroring GetAbsolutePoint's 180
            // degree mapping; clamping follows SetRotateNoneLocation.
            locationX += (Width - pWidth) / 2;
            locationY = -(int)Math.Round((pHeight * Math.Abs(initImageHeight - startY) / partHeight), 0);
            locationY += (Height - pHeight) / 2;

            if (chart1.Width > this.Width)
            {
                locationX = chart1.Width - Math.Abs(locationX) < this.Width ? (this.Width - chart1.Width) : locationX;
                locationX = locationX > 0 ? 0 : locationX;
            }
            else
            {
                locationX = (this.Width - chart1.Width) / 2;
            }
            if (chart1.Height > this.Height)
            {
                locationY = chart1.Height - Math.Abs(locationY) < this.Height ? (this.Height - chart1.Height) : locationY;
                locationY = locationY > 0 ? 0 : locationY;
            }
            else
            {
                locationY = (this.Height - chart1.Height) / 2;
            }

            chart1.Location = new Point(locationX, locationY);
        }

        /// <summary>
        /// 设置图片旋转270度 局部图片的位置
        /// </summary>
        /// <param name="pWidth">在电子白板上原图宽度</param>
        /// <param name="pHeight">在电子白板上原图高度</param>
        /// <param name="partWidth">截取部分图片的宽</param>
        /// <param name="partHeight">截取部分图片的高</param>
        /// <param name="startX">截取部分图片左上角X坐标</param>
        /// <param name="startY">截取部分图片左上角Y坐标</param>
        private void SetRotate270Location(int pWidth, int pHeight, float partWidth, float partHeight, float startX, float startY)
        {
            int locationX = 0;
            int locationY = 0;

            //程序中没有旋转图片，我这里计算部分图片的位置，是按照图片原始方向计算的。实际中的图片截取位置与原始图片截取位置一样的。
            //计算图片的绝对坐标
            locationX = -(int)Math.Round((pWidth * Math.Abs(startX) / partWidth), 0);
            // startX here is the raw Y, used directly, while the vertical offset uses
            // initImageHeight minus the raw X, matching GetAbsolutePoint's y = imageWidth - x
            // since the shown height equals the unrotated width.
            locationX += (Width - pWidth) / 2;
            locationY = -(int)Math.Round((pHeight * Math.Abs(initImageHeight - startY) / partHeight), 0);
            locationY += (Height - pHeight) / 2;

            if (chart1.Width > this.Width)
            {
                locationX = chart1.Width - Math.Abs(locationX) < this.Width ? (this.Width - chart1.Width) : locationX;
                locationX = locationX > 0 ? 0 : locationX;
            }
            else
            {
                locationX = (this.Width - chart1.Width) / 2;
            }
            if (chart1.Height > this.Height)
            {
                locationY = chart1.Height - Math.Abs(locationY) < this.Height ? (this.Height - chart1.Height) : locationY;
                locationY = locationY > 0 ? 0 : locationY;
            }
            else
            {
                locationY = (this.Height - chart1.Height) / 2;
            }

            chart1.Location = new Point(locationX, locationY);
        }

        private void PlayAnimate(string path)
        {
            // Computes the width that fits the picture into the form, then takes 3 percent off;
            // example: a 400x300 GIF on a 1920x1080 form fits at 1440 and is shown 1396.8 wide.
            double width = 0;

            Image imgGif = System.Drawing.Image.FromFile(path);
            double iW = (double)Width / imgGif.Width;
            double iH = (double)Height / imgGif.Height;

            if (iW > iH)
            {
                width = imgGif.Width * iH;
            }
            else
            {
                width = imgGif.Width * iW;
            }
            imgGif.Dispose();

            width = (width - (width * 0.03));

            // Only the width is given, so the browser scales the height to keep the aspect ratio.
            string html = string.Format("<div style='text-align:center'><img src='{0}' width='{1}'></div>", path, width);

            WebBrowser imgBrowser;
            // A single browser named "WebImage" is reused; Execute disposes and removes it when a
            // non-GIF picture follows, uncovering the chart.
            if (!this.Controls.ContainsKey("WebImage"))
            {
                imgBrowser = new WebBrowser();
                imgBrowser.Name = "WebImage";
                imgBrowser.Dock = DockStyle.Fill;
                this.Controls.Add(imgBrowser);
            }
            else
            {
                imgBrowser = this.Controls["WebImage"] as WebBrowser;
            }
            imgBrowser.DocumentText = html;
            imgBrowser.BringToFront();
        }

        /// <summary>
        /// Shows the image passed as sender as pictureBox1's background.
        /// </summary>
        private void Animate_OnFrameChanged(object sender, EventArgs e)
        {
            Image img = (Image)sender;
            pictureBox1.BackgroundImage = img;
        }


        private void MoveUp(int length)
        {
            // positionY is the tracked offset, not read back from the chart; the clamp keeps the
            // chart's bottom edge at or below the form's bottom. Example: a chart 1500 high on a
            // 1080 form stops at -420. A chart shorter than the form is moved down to bottom
            // alignment.
            positionY -= length;

            if (chart1.Height + positionY < this.Height)
            {
                positionY = Height - chart1.Height;
            }

            // The other axis is read from the chart so it keeps its current place.
            positionX = chart1.Location.X;
            chart1.Location = new Point(positionX, positionY);
        }

        private void MoveDown(int length)
        {
            // Clamps at 0 so the chart's top edge never moves below the form's top.
            positionY += length;

            if (positionY > 0)
            {
                positionY = 0;
            }

            positionX = chart1.Location.X;
            chart1.Location = new Point(positionX, positionY);
        }

        private void MoveLeft(int length)
        {
            // Same as MoveUp on the X axis: the right edge stays at or beyond the form's right
            // edge.
            positionX -= length;

            if (chart1.Width + positionX < this.Width)
            {
                positionX = Width - chart1.Width;
            }

            positionY = chart1.Location.Y;
            chart1.Location = new Point(positionX, positionY);
        }

        private void MoveRight(int length)
        {
            // Clamps at 0 so the left edge never moves right of the form's left edge.
            positionX += length;

            if (positionX > 0)
            {
                positionX = 0;
            }

            positionY = chart1.Location.Y;
            chart1.Location = new Point(positionX, positionY);
        }

        //实物展台图片缩放，控制到正好宽度
        private void ZoomWidth()
        {
            // Width fills the form and height follows the aspect ratio, so the chart may overflow
            // vertically; example: a 3000x4000 picture on a 1920x1080 form gives 1920x2560.
            // initChartWidth and initChartHeight are not updated here.
            double iW = (double)Width / initImageWidth;

            int picWidth = Width;
            int picHeight = Convert.ToInt32(initImageHeight * iW);

            chart1.Width = picWidth;
            chart1.Height = picHeight;
        }

        /// <summary>
        /// flag selects a command group and data must be the matching model: a string path,
        /// ZoomInfo, DrawBoardModel or QImageInfo. Unknown flags and cmd values do nothing.
        /// </summary>
        public void Execute(int flag, object data)
        {
            if (flag != 0 && PictureFlag)
                return;
            if (flag == 0)
            {
                #region 切换图片
                string path = data as string;

                string extension = Path.GetExtension(path);
                // GIFs go to the browser and set PictureFlag, so zoom, drawing and showcase
                // commands are ignored until a non-GIF picture arrives.
                if (Path.GetExtension(path).Equals(".gif", StringComparison.CurrentCultureIgnoreCase))
                {
                    PlayAnimate(path);
                    PictureFlag = true;
                    return;
                }

                if (Controls.ContainsKey("WebImage"))
                {
                    Controls["WebImage"].Dispose();
                    Controls.RemoveByKey("WebImage");
                }

                //设置当前显示图片
                SetBackImage(path, 1);

                PictureFlag = false;
                #endregion
            }
            else if (flag == 1)
            {
                #region 电子白板图片缩放/移动/旋转/还原/全屏/局部显示
                var zoom = data as ZoomInfo;
                // cmd 0 zooms from the fitted size and then pans by x and y; a multiple of 1 stays
                // centred.
                if (zoom.cmd == 0)
                {
                    ZoomImage(zoom.multiple);
                    if (zoom.multiple != 1)
                    {
                        MoveImage(zoom.x, zoom.y);
                    }
                }
                else if (zoom.cmd == 1)
                {
                    MoveImage(zoom.x, zoom.y);
                }
                else if (zoom.cmd == 2)
                {
                    // rotate 1 and 3 map to 270 and 90 degrees respectively.
                    if (zoom.rotate == 0)
                        RotateFlip(RotateFlipType.RotateNoneFlipNone);
                    else if (zoom.rotate == 1)
                        RotateFlip(RotateFlipType.Rotate270FlipNone);
                    else if (zoom.rotate == 2)
                        RotateFlip(RotateFlipType.Rotate180FlipNone);
                    else if (zoom.rotate == 3)
                        RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
                else if (zoom.cmd == 3)
                {
                    // ZoomImage(1) comes first because RotateFlip returns early when already
                    // unrotated; when it does rotate, SetBackImage refits the chart anyway. cmd 4
                    // also removes all strokes first.
                    ZoomImage(1);
                    RotateFlip(RotateFlipType.RotateNoneFlipNone);
                }
                else if (zoom.cmd == 4)
                {
                    RemoSeriesLine(-99);
                    ZoomImage(1);
                    RotateFlip(RotateFlipType.RotateNoneFlipNone);
                }
                else if (zoom.cmd == 6)
                {
                    ShowPartImage(zoom.ulX, zoom.ulY, zoom.lrX, zoom.lrY);
                }
                #endregion
            }
            else if (flag == 2)
            {
                #region 画笔相关
                DrawBoardModel board = data as DrawBoardModel;
                // Each draw command builds a new pen from width and Color; cmd 3 and 4 both clear
                // every stroke.
                if (board.cmd == 0)
                {
                    DrawSeriesCurve(board.id, GetPen(board.width, board.Color), board.points);
                }
                else if (board.cmd == 1)
                {
                    DrawSeriesRect(board.id, GetPen(board.width, board.Color), board.points);
                }
                else if (board.cmd == 2)
                {
                    RemoSeriesLine(board.id);
                }
                else if (board.cmd == 3 || board.cmd == 4)
                {
                    RemoSeriesLine(-99);
                }
                else if (board.cmd == 5)
                {
                    DrawSeriesLine(board.id, GetPen(board.width, board.Color), board.points);
                }
                else if (board.cmd == 6)
                {
                    DrawSeriesCircle(board.id, GetPen(board.width, board.Color), board.points);
                }
                else if (board.cmd == 7)
                {
                    DrawDashLine(board.id, GetPen(board.width, board.Color), board.points);
                }
                #endregion
            }
            else if (flag == 3)
            {
                #region 实物展台
                var info = data as QImageInfo;
                if (info.move == 0)
                    info.move = 50;//展台默认移动大小

                if (info.cmd == 0)//显示相应图片
                {
                    positionX = positionY = 0; //每次显示新照片，移动偏移量置为0

                    // A name resolving outside the receive folder gives null, which SetBackImage's
                    // File.Exists check turns into no change of picture; the offsets were reset
                    // either way.
                    string filePath = GetReceiveFilePath(info.name);
                    SetBackImage(filePath, 2);
                }
                else if (info.cmd == 1)
                {
                    MoveUp(info.move);
                }
                else if (info.cmd == 2)
                {
                    MoveDown(info.move);
                }
                else if (info.cmd == 3)
                {
                    MoveLeft(info.move);
                }
                else if (info.cmd == 4)
                {
                    MoveRight(info.move);
                }
                #endregion
            }

        }

        private static string GetReceiveFilePath(string name)
        {
            try
            {
                // The folder is relative to the process's current directory. The trailing
                // separator makes the prefix test match only paths inside the folder, not a
                // sibling such as DownloadReceiveFile2; names like ..\x.jpg resolve outside and
                // give null, as does any name the Path methods reject.
                string baseDir = Path.GetFullPath(Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile") + Path.DirectorySeparatorChar);
                string fullPath = Path.GetFullPath(baseDir + name);
                return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void DisposeChartArea()
        {
            // Disposes the first area without removing it from ChartAreas; SetBackImage follows
            // with InitChartArea, which clears the collection.
            var area = chart1.ChartAreas.FirstOrDefault();
            if (area != null)
            {
                area.Dispose();
                area = null;
            }
        }
    }
}
