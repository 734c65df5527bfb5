using CalvaNex.Strings.Models;
using Newtonsoft.Json;
using System.Text;

namespace CalvaNex.PlatForm.Models
{
    /// <summary>
    /// 命令消息：命令收到Pad的数据后发布到 MessageHub，由主窗口按 Name 处理
    /// </summary>
    public class CommandInfo
    {
        /// <summary>
        /// 命令名（两位数字）
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 答题类型（命令14的 cmd）
        /// </summary>
        public int DType { get; set; }

        /// <summary>
        /// 作业名（科目+名称）
        /// </summary>
        public string WorkName { get; set; }

        public Question[] questions { get; set; }

        /// <summary>
        /// 命令数据（ZoomInfo、DrawBoardModel、QImageInfo、HtmlInfo、AnswerScreenInfo）
        /// </summary>
        public object ObjectData { get; set; }

        /// <summary>
        /// 0 画在图片上，1 画在画板上
        /// </summary>
        public int DrawObjFlag { get; set; }

        public string[] FileNames { get; set; }

        public DocumentImageInfo documentImageInfo { get; set; }

        public MutilAswerAccuracyInfo mutilAswerAccuracyInfo { get; set; }

        public SWFMediaInfo SWFMediaInfo { get; set; }

        /// <summary>
        /// 1 显示进度，0 关闭进度窗口
        /// </summary>
        public int LoadingFlag { get; set; }

        /// <summary>
        /// 进度值
        /// </summary>
        public int LoadingValue { get; set; }

        public string FileName { get; set; }

        public float FileSize { get; set; }

        /// <summary>
        /// 文件的中文名（进度窗口显示）
        /// </summary>
        public string ChineseName { get; set; }

        /// <summary>
        /// 录屏操作（命令36）
        /// </summary>
        public int Flag { get; set; }
    }

    /// <summary>
    /// 带类型数据的命令消息：数据体为 JSON
    /// </summary>
    public class CommandInfo<T>
    {
        public CommandInfo(byte[] body, Encoding encoding)
        {
            Body = JsonConvert.DeserializeObject<T>(encoding.GetString(body));
        }

        public string CommandName { get; set; }

        public T Body { get; set; }
    }
}
