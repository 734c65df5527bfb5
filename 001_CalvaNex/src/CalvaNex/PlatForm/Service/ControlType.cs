namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 控制端指令
    /// </summary>
    public enum ControlType
    {
        /// <summary>
        /// 开始
        /// </summary>
        S=1,
        /// <summary>
        /// 暂停
        /// </summary>
        P=2,
        /// <summary>
        /// 结束
        /// </summary>
        R=3,
        /// <summary>
        /// 继续
        /// </summary>
        C=4
    }
}
