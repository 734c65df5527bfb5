using CalvaNex.Strings.Models;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// U盘浏览（命令44）：把Pad的指令交给主窗口，由它列出盘符或文件夹并回44
    /// </summary>
    public class FlashDiskManager
    {
        private static volatile FlashDiskManager _instance = null;
        private static readonly object lockHelper = new object();

        public event FlashDiskDelegate FlashDiskEvent;

        private FlashDiskManager() { }

        public static FlashDiskManager GetInstance()
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new FlashDiskManager();
                }
            }
            return _instance;
        }

        public void Execute(FlashDiskInfo flashDiskInfo)
        {
            if (flashDiskInfo == null)
            {
                return;
            }
            FlashDiskEvent?.Invoke(flashDiskInfo);
        }
    }
}
