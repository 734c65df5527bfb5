namespace CalvaNex.Strings.Enums
{
    /// <summary>
    /// PPT操作：OpenClose/GOTO/BeginShow 由各处记录，CanClose/CanNotClose 是查询的回答
    /// </summary>
    public enum PPTOperate
    {
        CanClose,
        CanNotClose,
        OpenClose,
        GOTO,
        BeginShow
    }
}
