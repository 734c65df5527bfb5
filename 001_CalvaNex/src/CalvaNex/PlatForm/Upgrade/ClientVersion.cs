namespace CalvaNex.PlatForm.Upgrade
{
    /// <summary>
    /// 与本程序配套的Pad客户端版本（命令29回给Pad）
    /// </summary>
    public static class ClientVersion
    {
        public const string AndroidVersion = "1.0.0";

        public const string IOSVersion = "1.0.0";
    }
}
