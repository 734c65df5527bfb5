using CalvaNex.Strings.Models;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 随机分组（命令43）：把Pad的指令交给主窗口（S
    /// </summary>
    public class RandomGroupManager
    {
        private static volatile RandomGroupManager _instance = null;
        private static readonly object lockHelper = new object();

        public event RandomGroupDelegate RandomGroupEvent;

        private RandomGroupManager() { }

        public static RandomGroupManager GetInstance()
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new RandomGroupManager();
                }
            }
            return _instance;
        }

        public void Execute(RandomGroupInfo randomGroupInfo)
        {
            if (randomGroupInfo == null)
            {
                return;
            }
            RandomGroupEvent?.Invoke(randomGroupInfo);
        }
    }
}
