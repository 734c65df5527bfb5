namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// Move is 0, so an unset ClickType reads as Move.
    /// </summary>
    public enum ClickType
    {
        /// <summary>
        /// 鼠标移动
        /// </summary>
        Move = 0,
        /// <summary>
        /// 左键按下
        /// </summary>
        LeftDown = 1,
        /// <summary>
        /// 左键弹起
        /// </summary>
        LeftUp = 2,
        /// <summary>
        /// 右键按下
        /// </summary>
        RightDown = 3,
        /// <summary>
        /// 右键弹起
        /// </summary>
        RightUp = 4,
        /// <summary>
        /// 左键双击
        /// </summary>
        LeftDouble = 5,
        /// <summary>
        /// 滚轮
        /// </summary>
        Wheel = 6
    }
}
