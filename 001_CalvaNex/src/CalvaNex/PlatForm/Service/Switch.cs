namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// Open is 0, so an unset Switch reads as Open.
    /// </summary>
    public enum Switch
    {
        /// <summary>
        /// 开启控制权
        /// </summary>
        Open = 0,
        /// <summary>
        /// 收回控制权
        /// </summary>
        Close = 1
    }
}
