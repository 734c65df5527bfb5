namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 网络不可用的提示（MainForm 按 Name 认出它）
    /// </summary>
    public class NetworkFailControl : MessageControl
    {
        public NetworkFailControl()
            : base("NetworkFailControl", "网络不可用\n请检查网络连接")
        {
        }
    }
}
