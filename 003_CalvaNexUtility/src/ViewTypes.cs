namespace CalvaNex.Utility
{
    /// <summary>
    /// 文档视图类型（EDOffice 的 SwitchViewType）
    /// </summary>
    public enum ViewTypes
    {
        /// <summary>
        /// 分页视图
        /// </summary>
        validPaging,

        /// <summary>
        /// 连续视图
        /// </summary>
        pageContinuity
    }
}
