namespace CalvaNex.PlatForm.Models
{
    /// <summary>
    /// 影音播放控制
    /// </summary>
    public enum MediaActionCommand
    {
        /// <summary>
        /// 播放
        /// </summary>
        Play=1,
        /// <summary>
        /// 停止
        /// </summary>
        Stop=2,
        /// <summary>
        /// 暂停
        /// </summary>
        Pause=3,
        /// <summary>
        /// 恢复
        /// </summary>
        Restore=4,
        /// <summary>
        /// 定位
        /// </summary>
        Locate=5,
        /// <summary>
        /// 音量加减
        /// </summary>
        Volume=6
    }
}
