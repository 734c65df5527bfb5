public enum ControlName
{
    /// <summary>
    /// 二维码
    /// </summary>
    QRCode = 0,
    /// <summary>
    /// 连接成功学生界面
    /// </summary>
    Succ = 1,
    /// <summary>
    /// 连接信息异常
    /// </summary>
    Error = 2,
    /// <summary>
    /// Values run 0 to 4 without gaps. New entries should take the next number.
    /// </summary>
    Class = 3,
    ServerNotStart=4
}

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 向前端返回信息
    /// </summary>
    /// <param name="message"></param>
    /// <param name="command"></param>
    public delegate void MessageSendBackDelegate(string message, string command);

}
