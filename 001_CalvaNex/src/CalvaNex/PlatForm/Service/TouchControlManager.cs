using System;
using System.Runtime.InteropServices;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 触屏控制（命令40）：Pad当触控板用，操作本机鼠标。
    /// Switch 为 Close 时收回控制权，不动鼠标；否则按 ClickType 移动（到屏幕坐标 X,Y，
    /// 即登录时回给Pad的屏幕宽高之内）、按下/弹起左右键、左键双击或滚动（Delta）。
    /// </summary>
    public class TouchControlManager
    {
        private const int MOUSEEVENTF_LEFTDOWN = 0x0002;
        private const int MOUSEEVENTF_LEFTUP = 0x0004;
        private const int MOUSEEVENTF_RIGHTDOWN = 0x0008;
        private const int MOUSEEVENTF_RIGHTUP = 0x0010;
        private const int MOUSEEVENTF_WHEEL = 0x0800;

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        private static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);

        private static volatile TouchControlManager _instance = null;
        private static readonly object lockHelper = new object();

        /// <summary>
        /// 控制本机的Pad
        /// </summary>
        public K12SocketSession SocketSession;

        private TouchControlManager() { }

        public static TouchControlManager GetInstance()
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new TouchControlManager();
                }
            }
            return _instance;
        }

        public void Excute(TouchControlInfo touchControlInfo)
        {
            if (touchControlInfo == null || (Switch)touchControlInfo.Switch == Switch.Close)
            {
                return;
            }
            try
            {
                switch ((ClickType)touchControlInfo.ClickType)
                {
                    case ClickType.Move:
                        SetCursorPos(touchControlInfo.X, touchControlInfo.Y);
                        break;
                    case ClickType.LeftDown:
                        mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
                        break;
                    case ClickType.LeftUp:
                        mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
                        break;
                    case ClickType.RightDown:
                        mouse_event(MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, 0);
                        break;
                    case ClickType.RightUp:
                        mouse_event(MOUSEEVENTF_RIGHTUP, 0, 0, 0, 0);
                        break;
                    case ClickType.LeftDouble:
                        mouse_event(MOUSEEVENTF_LEFTDOWN | MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
                        mouse_event(MOUSEEVENTF_LEFTDOWN | MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
                        break;
                    case ClickType.Wheel:
                        mouse_event(MOUSEEVENTF_WHEEL, 0, 0, touchControlInfo.Delta, 0);
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("触屏控制失败", ex);
            }
        }
    }
}
