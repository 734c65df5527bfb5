using System;
using System.Collections.Generic;
using System.Drawing;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 数学计算
    /// </summary>
    public class MathHelper
    {
        /// <summary>
        /// 椭圆上的点数
        /// </summary>
        private const int PointCount = 72;

        /// <summary>
        /// 矩形内切椭圆上的点（从右端起按角度依次排列，不含闭合的重复点），每点为 {x, y}
        /// </summary>
        public static List<float[]> CircularPoint(Rectangle rect)
        {
            var points = new List<float[]>(PointCount);
            float radiusX = rect.Width / 2f;
            float radiusY = rect.Height / 2f;
            float centerX = rect.X + radiusX;
            float centerY = rect.Y + radiusY;
            for (int i = 0; i < PointCount; i++)
            {
                double angle = 2 * Math.PI * i / PointCount;
                points.Add(new float[] { centerX + (float)(radiusX * Math.Cos(angle)), centerY + (float)(radiusY * Math.Sin(angle)) });
            }
            return points;
        }
    }
}
