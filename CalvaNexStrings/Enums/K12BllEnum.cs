namespace CalvaNex.Strings.Enums
{
    /// <summary>
    /// 业务编号，以两位数字作命令名（文件转换 = "02"）
    /// </summary>
    public enum K12BllEnum
    {
        文件转换 = 2
    }
}
