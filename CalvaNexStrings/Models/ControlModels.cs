using System.Collections.Generic;

namespace CalvaNex.Strings.Models
{
    /// <summary>
    /// 随机抽答（命令19）：Flag S 开始，P 停止，C 关闭
    /// </summary>
    public class RandomAnswerInfo
    {
        public string Flag { get; set; }

        public int RandomQuantity { get; set; }

        /// <summary>
        /// 指定抽中的学号
        /// </summary>
        public List<string> AssignList { get; set; } = new List<string>();

        /// <summary>
        /// 1 显示窗口，0 隐藏
        /// </summary>
        public int IsShow { get; set; } = -1;
    }

    /// <summary>
    /// 随机分组（命令43）：Flag S 开始，P 停止，C 关闭
    /// </summary>
    public class RandomGroupInfo
    {
        public string Flag { get; set; }

        public int RandomQuantity { get; set; }

        public List<GroupInfo> Groups { get; set; } = new List<GroupInfo>();
    }

    public class GroupInfo
    {
        public string GroupName { get; set; }

        /// <summary>
        /// 组员学号
        /// </summary>
        public List<string> GroupMembers { get; set; } = new List<string>();
    }

    /// <summary>
    /// U盘浏览（命令44）：Operat O 列盘符，N 进入 OperatFilePath，P 返回上一级
    /// </summary>
    public class FlashDiskInfo
    {
        public string Operat { get; set; }

        public string OperatFilePath { get; set; }
    }

    /// <summary>
    /// U盘浏览的回复：Status 0 为盘符列表，1 为文件夹内容
    /// </summary>
    public class RetFlashDiskInfo
    {
        public string FilePath { get; set; }

        public List<DiskFileInfo> Files { get; set; }

        public string Status { get; set; }
    }

    /// <summary>
    /// 盘符、文件夹或文件（只发给Pad）
    /// </summary>
    public class DiskFileInfo
    {
        public string FileName { get; set; }

        public string FilePath { get; set; }

        public bool IsFolder { get; set; }

        public long FileSize { get; set; }
    }

    /// <summary>
    /// 习题网页（命令31）：cmd 7 截图发回，8 关闭
    /// </summary>
    public class HtmlInfo
    {
        public int cmd { get; set; }
    }

    /// <summary>
    /// SWF播放（命令21）：Type 1 打开 COURSE 下的 FileName，2 关闭
    /// </summary>
    public class SWFMediaInfo
    {
        public int Type { get; set; }

        public string FileName { get; set; }
    }

    /// <summary>
    /// 录屏（命令36）
    /// </summary>
    public class ScreenRecordingInfo
    {
        public int Flag { get; set; }
    }

    /// <summary>
    /// 计时器（命令41）
    /// </summary>
    public class TimeControlInfo
    {
        public string Flag { get; set; }
    }

    /// <summary>
    /// 触屏控制（命令40）：Pad当触控板用
    /// </summary>
    public class TouchControlInfo
    {
        /// <summary>
        /// 控制权：0 开启，1 收回
        /// </summary>
        public int Switch { get; set; }

        /// <summary>
        /// 鼠标动作：0 移动，1/2 左键按下/弹起，3/4 右键按下/弹起，5 左键双击，6 滚轮
        /// </summary>
        public int ClickType { get; set; }

        /// <summary>
        /// 移动到的屏幕坐标（登录时回给Pad的屏幕宽高之内）
        /// </summary>
        public int X { get; set; }

        public int Y { get; set; }

        /// <summary>
        /// 滚轮量（120 为一格，正数向上）
        /// </summary>
        public int Delta { get; set; }
    }

    /// <summary>
    /// 关闭软件（命令30）
    /// </summary>
    public class SoftWareCloseInfo
    {
    }
}
