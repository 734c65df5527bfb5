/*
 * Records the desktop to a video file by launching ffmpeg with gdigrab capture and, when an audio
 * device is chosen, DirectShow audio; it also joins or remuxes recordings with ffmpeg's concat
 * demuxer or stream copy. Start launches the shared static process p, and Stop must follow it,
 * because Stop attaches to that process's console and signals it before killing leftover ffmpeg
 * processes. The audioDeice field links GetVideoDevice to Start: the sentinel it may set is what
 * Start compares against to choose video-only arguments. Merging and remuxing run through RunCmd2,
 * which blocks until ffmpeg exits and raises FinishCoventVideoEventHanlder.
 */
using Accord.DirectSound;
using CalvaNex.Strings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalvaNex.Utility
{
    public class ScreenRecordingHelper
    {
        /// <summary>
        /// One process object is reused by every Start and read by Stop through its Id, so only one
        /// recording can be tracked at a time.
        /// </summary>
        static Process p = new Process(); 
        /// <summary>
        /// Both Encoder paths hang off the application base directory, not the working directory,
        /// so that folder must sit next to the executable.
        /// </summary>
        static string ffmpegPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Encoder", "ffmpeg.exe");
        static string ffmpegFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Encoder");
        /// <summary>
        /// Stays empty until GetVideoDevice finds one output device or fewer; while it is empty, an
        /// empty audioDevice passed to Start also selects the video-only arguments.
        /// </summary>
        static string audioDeice = string.Empty;

        /// <summary>
        /// With more than one output device, returns the name of the last one; otherwise stores and
        /// returns the NOUSE sentinel. For example, two devices yield the second one's name, and a
        /// single device yields the sentinel.
        /// </summary>
        public static string GetVideoDevice()
        {
            var audios = new AudioDeviceCollection(AudioDeviceCategory.Output);
            int n = audios.ToList().Count();
            if (n > 1)
            {
                //本地计算机安装了响应USB声卡

                return audios.Last().ToString();
            }
            else
            {
                //本地计算机安装的是独立喇叭，PC内置声卡
                audioDeice = "NOUSE";
                return audioDeice;
            }
        }
        /// <summary>
        /// 获取音频设备列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetVideoDeviceList()
        {
            // Names come in enumeration order; an empty list means no output device was found.
            var deviceNameList = new List<string>();
            foreach (var device in new AudioDeviceCollection(AudioDeviceCategory.Output).ToList())
            {
                deviceNameList.Add(device.ToString());
            }
            return deviceNameList;
        }
        /// <summary>
        /// 录制视频
        /// </summary>
        /// <returns></returns>
        public static void Start(string audioDevice, string outFilePath)
        {
            // An existing output file is deleted first because the arguments carry no overwrite
            // flag, so ffmpeg would otherwise stop at its overwrite prompt in a hidden window.
            if (File.Exists(outFilePath))
            {
                File.Delete(outFilePath);
            }
            ProcessStartInfo startInfo = new ProcessStartInfo(ffmpegPath);
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Matching the sentinel records video only; any other value is passed as a DirectShow
            // audio device name, so it must be a name DirectShow accepts.
            if (audioDevice == audioDeice)
            {
                // Captures the whole desktop, scales it to 1280x720 at 15 frames per second and
                // encodes it with libx264 in yuv420p.
                startInfo.Arguments = "-f gdigrab -i desktop -vcodec libx264 -s 1280x720 -b 200000 -pix_fmt yuv420p -r 15 -q 10 \"" + outFilePath + "\"";
            }
            else
            {
                // Adds a second, DirectShow audio input, encoded as AAC at 22050 Hz with two
                // channels, alongside the same video settings.
                startInfo.Arguments = "-f gdigrab -i desktop -f dshow  -i audio=\"" + audioDevice + "\" -c:v libx264 -s 1280x720 -b:v 200k -pix_fmt yuv420p -c:a aac -strict -2 -r 15 -q 10 -ar 22050 -ac 2 \"" + outFilePath + "\"";
                Console.WriteLine("用音频");
            }
            // Assigning StartInfo to the shared process means a second Start replaces the
            // arguments of the tracked recording.
            p.StartInfo = startInfo;
            p.Start();
            // Subscribers hear of the recording only after Process.Start has returned.
            BeginScreenRecordingEventHanlder?.Invoke();
        }

        public static void Stop()
        {
            Console.WriteLine("关闭cmd窗口");
            // Attaching to ffmpeg's console is needed before a console control event can reach it;
            // AttachConsole succeeds only while this process has no console of its own.
            AttachConsole(p.Id);
            // A null handler with true makes this process ignore Ctrl+C, so the event sent next
            // does not end the application itself.
            SetConsoleCtrlHandler(IntPtr.Zero, true);
            // Sends Ctrl+C to every process on the attached console (group 0), letting ffmpeg stop
            // and finish writing the file instead of being cut off.
            GenerateConsoleCtrlEvent(0, 0);
            FreeConsole();
            // Then kills any ffmpeg still running with no window title, which covers a process
            // that has not yet acted on the signal.
            KillProcessFFMPEG();
        }
        /// <summary>
        /// 创建视频文件
        /// </summary>
        /// <returns></returns>
        public static string CreatVideoFile()
        {
            // Builds BaseDirectory\<MyLessonPack>\K12-yyyy-MM-dd, so all recordings of one day
            // share a folder; the method returns that folder, not a file path.
            string directoyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FilePathConstant.MyLessonPack.ToString(), string.Format("{0}-{1}", "K12", DateTime.Now.ToString("yyyy-MM-dd")));
            DirectoryInfo dicurectoryInfo = new DirectoryInfo(directoyPath.ToString());
            if (!dicurectoryInfo.Exists)
            {
                dicurectoryInfo.Create();
            }
            return directoyPath;
        }
        /// <summary>
        /// 获取录制文件夹下所有文件列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllVideoName(string filePath)
        {
            var filePathNameList = new List<string>();
            DirectoryInfo recordDic = new DirectoryInfo(filePath);
            // Returns only .flv files directly in the folder, without subfolders; a missing folder
            // throws DirectoryNotFoundException.
            foreach (var file in recordDic.GetFiles("*.flv"))
            {
                filePathNameList.Add(file.FullName);
            }
            return filePathNameList;
        }

        /// <summary>
        /// 获取录制文件夹下根据条件过滤的所有文件列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllVideoName(string filePath, List<string> fileNameList)
        {
            var filePathNameList = new List<string>();
            // Joins each name to the folder without checking that the file exists and keeps the
            // caller's order, which later becomes the concat order.
            foreach (string fileName in fileNameList)
            {
                filePathNameList.Add(Path.Combine(filePath, fileName));
            }
            return filePathNameList;
        }
        /// <summary>
        /// 合并视频
        /// </summary>
        /// <param name="videoNameList"></param>
        /// <param name="outputVideoPath"></param>
        public static void CombineMutilVideo(List<String> videoNameList, string outputVideoPath)
        {
            // The list file has a fixed name in the Encoder folder, so each merge overwrites it
            // and two merges running at once would share it.
            string sPath = Path.Combine(ffmpegFilePath, "filevide.txt");
            if (File.Exists(sPath))
            {
                File.Delete(sPath);
            }
            FileStream fileStrem = new FileStream(sPath, FileMode.OpenOrCreate, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fileStrem);
            foreach (var videoName in videoNameList)
            {
                // Each line is a concat-demuxer file directive, with the path inside single
                // quotes.
                string fileCount = string.Format("file '{0}'", videoName.ToString());
                sw.WriteLine(fileCount);
            }
            sw.Flush();
            sw.Close();
            fileStrem.Close();
            // -safe 0 lets the list hold absolute paths, and -c copy joins streams without
            // re-encoding, so all inputs need matching codec parameters.
            string args = "-f concat -safe 0 -i \"" + sPath
                                   + "\" -c copy \"" + outputVideoPath + "\"";
            RunCmd2(ffmpegPath, args);
        }
        /// <summary>
        /// 转码视频
        /// </summary>
        /// <param name="InputVideoPath"></param>
        /// <param name="outputVideoPath"></param>
        public static void ConventVideoToMp4(string InputVideoPath, string outputVideoPath)
        {
            // Stream copy changes only the container, which ffmpeg picks from the output path's
            // extension.
            string args = "-i \"" + InputVideoPath + "\" -c copy \"" + outputVideoPath + "\"";
            RunCmd2(ffmpegPath, args);
        }

        public delegate void FinishCoventVideoDelegate();
        public static event FinishCoventVideoDelegate FinishCoventVideoEventHanlder;
        /// <summary>
        /// Runs a command without a window and blocks until it exits; it returns true whenever the
        /// process starts and exits, whatever its exit code.
        /// </summary>
        private static bool RunCmd2(string cmdExe, string cmdStr)
        {
            bool result = false;
            using (Process myPro = new Process())
            {
                myPro.StartInfo.FileName = cmdExe;
                myPro.StartInfo.Arguments = cmdStr;
                myPro.StartInfo.UseShellExecute = false;
                myPro.StartInfo.RedirectStandardInput = true;
                myPro.StartInfo.RedirectStandardOutput = true;
                myPro.StartInfo.RedirectStandardError = true;
                myPro.StartInfo.CreateNoWindow = true;
                // EnableRaisingEvents must be set for Exited to fire, which is how MyPro_Exited
                // and then FinishCoventVideoEventHanlder get notified.
                myPro.EnableRaisingEvents = true;
                myPro.Exited += MyPro_Exited;
                myPro.Start();
                myPro.StandardInput.AutoFlush = true;
                myPro.WaitForExit();
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Process raises Exited on a thread-pool thread, so subscribers that touch UI controls
        /// must marshal back to the UI thread.
        /// </summary>
        private static void MyPro_Exited(object sender, EventArgs e)
        {
            Console.WriteLine("转换视频完成");
            if (FinishCoventVideoEventHanlder != null)
            {
                FinishCoventVideoEventHanlder();
            }
        }
        /// <summary>
        /// 杀掉ffmpeg进程
        /// </summary>
        public static void KillProcessFFMPEG()
        {
            // Ends every process named ffmpeg that has no main window title, including ones this
            // class did not start; any exception, such as access denied, is swallowed.
            try
            {
                Process[] AllProcess = Process.GetProcesses();
                Process myProcess = new Process();
                //遍历进程组
                foreach (Process thisProcess in Process.GetProcessesByName("ffmpeg"))
                {
                    IntPtr processhwid = thisProcess.MainWindowHandle;
                    if (string.IsNullOrEmpty(thisProcess.MainWindowTitle))
                    {
                        thisProcess.Kill();

                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 监测ffmpeg进程
        /// </summary>
        public static bool MonitorFFMPEGIsNormal()
        {
            // Returns true when no ffmpeg is running; otherwise only the last ffmpeg enumerated
            // decides. For example, a titled one followed by an untitled one gives true.
            bool result = true;
            try
            {
                Process[] AllProcess = Process.GetProcesses();
                Process myProcess = new Process();
                //遍历进程组
                foreach (Process thisProcess in Process.GetProcessesByName("ffmpeg"))
                {
                    IntPtr processhwid = thisProcess.MainWindowHandle;
                    if (string.IsNullOrEmpty(thisProcess.MainWindowTitle))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any enumeration error counts as abnormal.
                result = false;
            }
            return result;
        }
        #region 隐藏cmd
        /// <summary>
        /// These kernel32 console-control functions are what Stop uses to signal ffmpeg.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool GenerateConsoleCtrlEvent(int dwCtrlEvent, int dwProcessGroupId);
        [DllImport("kernel32.dll")]
        private static extern bool SetConsoleCtrlHandler(IntPtr handlerRoutine, bool add);
        /// <summary>
        /// Start raises this right after launching ffmpeg.
        /// </summary>
        public static event Action BeginScreenRecordingEventHanlder;

        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);
        [DllImport("kernel32.dll")]
        private static extern bool FreeConsole();
        #endregion
    }
}
