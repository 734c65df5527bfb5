/*
 * Gives a WinForms or WPF process a console window through AllocConsole and detaches it through
 * FreeConsole; it also maps message prefixes to console colours. The formatted WriteLine overload
 * formats its arguments and passes the result on to the plain overload.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace CalvaNex.Utility
{
    /// <summary>
    /// Shell辅助类，用于打开CMD并输入命令操作文件
    /// </summary>
    public class ShellHelper
    {
        [DllImport("kernel32.dll")]
        public static extern bool AllocConsole();                            //调用ref

        [DllImport("kernel32.dll")]
        public static extern bool FreeConsole();                             //调用ref
        /// <summary>
        /// 在WPF或是WFORM中能打开CMD
        /// </summary>
        /// <returns></returns>
        public static bool OpenConsole()
        {
            // Returns false when the process already has a console, since a process can own only
            // one.
            return AllocConsole();
        }

        /// <summary>
        /// 关闭CMD
        /// </summary>
        /// <returns></returns>
        public static bool CloseConsole()
        {
            // After detaching, Console output from this process no longer reaches that window.
            return FreeConsole();
        }
        /// <summary>
        /// 用当前颜色输出
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void WriteLine(string format, params object[] args)
        {
            // string.Format throws FormatException when format refers to more arguments than were
            // passed.
            WriteLine(string.Format(format, args));
        }
        /// <summary>
        /// 换行输出
        /// </summary>
        /// <param name="output"></param>
        public static void WriteLine(string output)
        {
        }
        /// <summary>
        /// 获取不同信息的颜色
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        private static ConsoleColor GetConsoleColor(string output)
        {
            // Prefixes are checked in order and the first match wins; anything unmatched is Gray,
            // and a null output throws.
            if (output.StartsWith("警告"))
            {
                return ConsoleColor.Yellow;
            }
            else if (output.StartsWith("错误"))
            {
                return ConsoleColor.Red;
            }
            else if (output.StartsWith("注意"))
            {
                return ConsoleColor.Green;
            }
            return ConsoleColor.Gray;
        }
    }
}
