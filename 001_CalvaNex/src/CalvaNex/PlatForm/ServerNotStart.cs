namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 服务未能启动的提示
    /// </summary>
    public class ServerNotStart : MessageControl
    {
        public ServerNotStart()
            : base("ServerNotStart", "服务未启动\n请检查端口是否被占用")
        {
        }
    }
}
