/*
 * Ends presentation and document processes by image name, choosing which ones by whether the
 * process shows a main window title. POWERPNT and wps processes are killed only when their title
 * is empty, while wpp and wpscloudsvr processes are killed only when the title is non-empty. Each
 * method wraps its whole loop in one try block and discards any exception. A failure on one
 * process, such as access being denied, therefore ends that call without killing the processes
 * after it in the list.
 */
using System;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 进程杀死：处理PPT、Word、WPS打开进程杀死不掉
    /// </summary>
    public class ProcessKiller
    {
        /// <summary>
        /// ppt进程杀死
        /// </summary>
        public static void KillProcess()
        {
            try
            {
                System.Diagnostics.Process thisProc = new System.Diagnostics.Process();
                // GetProcessesByName takes the image name without ".exe". A process with no main
                // window reports an empty MainWindowTitle, which is what the test below checks.
                foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcessesByName("POWERPNT"))
                {
                    IntPtr ptr = p.MainWindowHandle;//ppt程序的句柄
                    if (string.IsNullOrEmpty(p.MainWindowTitle))
                    {
                        p.Kill();
                    }

                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// wpppt进程杀死
        /// </summary>
        public static void KillWPSPPTProcess()
        {
            try
            {
                System.Diagnostics.Process thisProc = new System.Diagnostics.Process();
                foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcessesByName("wpp"))
                {
                    IntPtr ptr = p.MainWindowHandle;//ppt程序的句柄
                    // The test is the reverse of KillProcess: only wpp processes that show a
                    // titled window are ended.
                    if (!string.IsNullOrEmpty(p.MainWindowTitle))
                    {
                        p.Kill();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// wpscloudsve进程杀死
        /// </summary>
        public static void KillWPSCloudsve()
        {
            try
            {
                System.Diagnostics.Process thisProc = new System.Diagnostics.Process();
                foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcessesByName("wpscloudsvr"))
                {
                    IntPtr ptr = p.MainWindowHandle;//ppt程序的句柄
                    if (!string.IsNullOrEmpty(p.MainWindowTitle))
                    {
                        p.Kill();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// wps进程杀死
        /// </summary>
        public static void KillWPSWordProcess()
        {
            try
            {
                System.Diagnostics.Process thisProc = new System.Diagnostics.Process();
                // Same rule as KillProcess: only wps processes without a titled window are ended,
                // and any with a visible window are left running.
                foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcessesByName("wps"))
                {
                    IntPtr ptr = p.MainWindowHandle;//ppt程序的句柄
                    if (string.IsNullOrEmpty(p.MainWindowTitle))
                    {
                        p.Kill();
                    }

                }
            }
            catch (Exception ex)
            {
                
            }
        }
    }
}
