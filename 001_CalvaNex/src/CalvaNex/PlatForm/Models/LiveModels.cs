namespace CalvaNex.PlatForm.Models
{
    /// <summary>
    /// VLC直播（命令23）：Body 为 'O'/'o' 打开，'C'/'c' 关闭
    /// </summary>
    public class LiveCommandInfo
    {
        public string Name { get; set; }

        public byte Body { get; set; }
    }

    /// <summary>
    /// UDP直播（命令22）：Flag 1 打开，2 关闭
    /// </summary>
    public class LiveUdpModel
    {
        public string Name { get; set; }

        public int Flag { get; set; }
    }
}
