namespace CalvaNex.Strings.Enums
{
    /// <summary>
    /// 文档开关状态（DocumentInfo.OnOff）
    /// </summary>
    public enum OnOffStatus
    {
        FileControl = 1,
        CLoseFile = -1
    }
}
