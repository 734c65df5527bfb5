namespace CalvaNex.Strings.Enums
{
    /// <summary>
    /// 进度窗口标识：1 显示进度，其余关闭进度窗口
    /// </summary>
    public enum Loadingflag
    {
        开始上传 = 0,
        文件上传的中 = 1
    }

    /// <summary>
    /// 进度百分比：接收占 0-20，转换开始 30，转换完成 80，再加发送的 0-20
    /// </summary>
    public enum LoadingPercentageEnum
    {
        文件格式转换完成百分比 = 30,
        文件转换完成百分比 = 80
    }
}
