using CalvaNex.Strings.Models;

namespace CalvaNex.PlatForm.Models
{
    /// <summary>
    /// 软件升级（命令35）：升级包文件名
    /// </summary>
    public class UpgradingModel
    {
        public string FileName { get; set; }
    }

    /// <summary>
    /// 计时器（命令41）
    /// </summary>
    public class TimeControlModel
    {
        public string Name { get; set; }

        public TimeControlInfo TimeControlInfo { get; set; }
    }

    /// <summary>
    /// 下课：断开Pad并停止录屏
    /// </summary>
    public class ClassOverModel
    {
    }
}
