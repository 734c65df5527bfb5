using System.Collections.Generic;
using System.Drawing;

namespace CalvaNex.Strings.Models
{
    /// <summary>
    /// 画笔点（图片坐标）
    /// </summary>
    public class SPoint
    {
        public SPoint()
        {
        }

        public SPoint(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float x { get; set; }

        public float y { get; set; }
    }

    /// <summary>
    /// 板书（命令24）：cmd 0 曲线，1 矩形，2 橡皮，3/4 清空，5 直线，6 椭圆，7 虚线；flag 选择画在哪个窗口
    /// </summary>
    public class DrawBoardModel
    {
        public int cmd { get; set; }

        public int id { get; set; }

        public int width { get; set; }

        public int flag { get; set; }

        public string Color { get; set; }

        public SPoint[] points { get; set; }
    }

    /// <summary>
    /// 图片窗口上已画的一笔（旋转后重画用）；LineType 0 曲线，1 直线，2 虚线
    /// </summary>
    public class SeriesObj
    {
        public int Number { get; set; }

        public Pen pen { get; set; }

        public int LineType { get; set; }

        public List<SPoint> Series { get; set; } = new List<SPoint>();
    }

    /// <summary>
    /// 画板上的一笔（屏幕坐标）
    /// </summary>
    public class CurveObject
    {
        public int Id { get; set; }

        public int PenWidth { get; set; }

        public int DrawFlag { get; set; }

        public List<Point> StylusPointList { get; set; } = new List<Point>();
    }

    /// <summary>
    /// 图片缩放/移动/旋转/局部显示（命令17）
    /// </summary>
    public class ZoomInfo
    {
        public int cmd { get; set; }

        public int rotate { get; set; }

        public float multiple { get; set; }

        public float x { get; set; }

        public float y { get; set; }

        public float ulX { get; set; }

        public float ulY { get; set; }

        public float lrX { get; set; }

        public float lrY { get; set; }
    }

    /// <summary>
    /// 实物展台（命令18）：cmd 0 显示图片 name，1-4 上下左右移动 move
    /// </summary>
    public class QImageInfo
    {
        public int cmd { get; set; }

        public int move { get; set; }

        public string name { get; set; }
    }
}
