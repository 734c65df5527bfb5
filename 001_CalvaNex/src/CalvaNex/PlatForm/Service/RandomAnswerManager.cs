using CalvaNex.Strings.Models;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 随机抽答（命令19）：把Pad的指令交给主窗口（S
    /// </summary>
    public class RandomAnswerManager
    {
        private static volatile RandomAnswerManager _instance = null;
        private static readonly object lockHelper = new object();

        public event RandomAnswerDelegate RandomAnswerEvent;

        private RandomAnswerManager() { }

        public static RandomAnswerManager GetInstance()
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new RandomAnswerManager();
                }
            }
            return _instance;
        }

        public void Execute(RandomAnswerInfo randomAnswerInfo)
        {
            if (randomAnswerInfo == null)
            {
                return;
            }
            RandomAnswerEvent?.Invoke(randomAnswerInfo);
        }
    }
}
