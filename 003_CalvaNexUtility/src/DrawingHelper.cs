using System;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 图片尺寸计算
    /// </summary>
    public class DrawingHelper
    {
        /// <summary>
        /// 按原比例缩小到最大宽高之内（不放大），返回 {宽, 高}
        /// </summary>
        public static int[] GetImageSize(int width, int height, int maxWidth, int maxHeight)
        {
            if (width <= 0 || height <= 0 || (width <= maxWidth && height <= maxHeight))
            {
                return new int[] { width, height };
            }
            double scale = Math.Min((double)maxWidth / width, (double)maxHeight / height);
            int newWidth = Math.Max(1, (int)Math.Round(width * scale));
            int newHeight = Math.Max(1, (int)Math.Round(height * scale));
            return new int[] { newWidth, newHeight };
        }
    }
}
