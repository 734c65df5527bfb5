using System.Collections.Generic;
using CalvaNex.Strings.Models;

namespace CalvaNex.Strings
{
    /// <summary>
    /// 当前课堂的内存数据
    /// </summary>
    public static class Memory
    {
        public static List<Student> StudentList { get; set; } = new List<Student>();

        public static string ClassName { get; set; } = string.Empty;

        public static string TeacherName { get; set; } = string.Empty;

        /// <summary>
        /// 答题器心跳超过此毫秒数即算离线
        /// </summary>
        public static int OnlineTime { get; set; } = 30000;

        public static BaseStationInfo BaseInfo { get; set; } = new BaseStationInfo();

        /// <summary>
        /// 习题窗口截图的路径
        /// </summary>
        public static string HtmlImagePath { get; set; } = string.Empty;

        // 文档图片原始宽高（L）、按窗口缩放后的宽高（Z）、窗口宽高与画板偏移
        public static int LImageWidth { get; set; }

        public static int LImageHeight { get; set; }

        public static int ZImageWidth { get; set; }

        public static int ZImageHeight { get; set; }

        public static int FormWidth { get; set; }

        public static int FormHeight { get; set; }

        public static int OffsetX { get; set; }

        public static int OffsetY { get; set; }
    }
}
