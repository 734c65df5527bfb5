namespace CalvaNex.Strings.Models
{
    /// <summary>
    /// 文档控制（命令05）：OnOff 1 打开，-1 关闭
    /// </summary>
    public class DocumentInfo
    {
        public string FileName { get; set; }

        public int OnOff { get; set; }

        /// <summary>
        /// 1 时重新导出并发送幻灯片图片
        /// </summary>
        public int IsSendImage { get; set; }

        public PageChange PageChange { get; set; }
    }

    /// <summary>
    /// 翻页：上一页/下一页为 1 时生效，NumberPage 大于 0 时跳到该页
    /// </summary>
    public class PageChange
    {
        public int NumberPage { get; set; }

        public int PptPreviousPage { get; set; }

        public int PptNextPage { get; set; }
    }

    /// <summary>
    /// 文档页图片显示（命令06）
    /// </summary>
    public class DocumentImageInfo
    {
        public int OnOff { get; set; }

        public string FileName { get; set; }

        public int NumImage { get; set; }
    }

    /// <summary>
    /// 单张PPT幻灯片图片（发给Pad）
    /// </summary>
    public class PPTSingleImageInfo
    {
        public string GuidName { get; set; }

        public string UUID { get; set; }

        public string ImageName { get; set; }

        public int PPTTotalCount { get; set; }

        public int PPTCurrentPage { get; set; }
    }

    /// <summary>
    /// PPT当前页及该页已播放的动画步数
    /// </summary>
    public class PPTSlideInfo
    {
        public int PPTSlideIndex { get; set; }

        public int PPTSlideCount { get; set; }
    }
}
