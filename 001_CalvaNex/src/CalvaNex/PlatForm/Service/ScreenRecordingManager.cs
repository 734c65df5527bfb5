using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 录屏（命令36）：Flag 按 ControlType，1 开始，2 暂停，3 结束，4 继续。
    /// 每段（开始或继续，到暂停或结束）由 ffmpeg 录成一个 flv，放在 MyLessonPack\K12-yyyy-MM-dd 下，
    /// 名如 K12-HHmmss_1.flv；结束时 isCombine 为 true 则把各段接成 K12-HHmmss.mp4 并删去各段。
    /// </summary>
    public class ScreenRecordingManager
    {
        private static volatile ScreenRecordingManager _instance = null;
        private static readonly object lockHelper = new object();
        private readonly object _recordLock = new object();

        /// <summary>
        /// 发起录屏的Pad
        /// </summary>
        public K12SocketSession SocketSession;

        private string _folder;
        private string _name;
        private readonly List<string> _segments = new List<string>();
        private bool _isRecording;
        private bool _segmentRunning;

        private ScreenRecordingManager() { }

        public static ScreenRecordingManager GetInstance()
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new ScreenRecordingManager();
                }
            }
            return _instance;
        }

        public void Execute(ScreenRecordingInfo screenRecordingInfo, bool isCombine)
        {
            if (screenRecordingInfo == null)
            {
                return;
            }
            lock (_recordLock)
            {
                try
                {
                    switch ((ControlType)screenRecordingInfo.Flag)
                    {
                        case ControlType.S:
                            if (_isRecording)
                            {
                                return;
                            }
                            _folder = ScreenRecordingHelper.CreatVideoFile();
                            _name = "K12-" + DateTime.Now.ToString("HHmmss");
                            _segments.Clear();
                            StartSegment();
                            break;
                        case ControlType.P:
                            StopSegment();
                            break;
                        case ControlType.C:
                            if (_isRecording && !_segmentRunning)
                            {
                                StartSegment();
                            }
                            break;
                        case ControlType.R:
                            if (!_isRecording)
                            {
                                return;
                            }
                            StopSegment();
                            _isRecording = false;
                            ScreenRecordSemaphore.IsRecording = false;
                            if (isCombine)
                            {
                                CombineSegments();
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    LoggerUtil.GetInstance().Error("录屏出错", ex);
                }
            }
        }

        private void StartSegment()
        {
            string file = Path.Combine(_folder, _name + "_" + (_segments.Count + 1) + ".flv");
            ScreenRecordingHelper.Start(ScreenRecordingHelper.GetVideoDevice(), file);
            _segments.Add(Path.GetFileName(file));
            _segmentRunning = true;
            _isRecording = true;
            ScreenRecordSemaphore.IsRecording = true;
            LoggerUtil.GetInstance().Info("开始录屏:" + file);
        }

        private void StopSegment()
        {
            if (!_segmentRunning)
            {
                return;
            }
            _segmentRunning = false;
            try
            {
                ScreenRecordingHelper.Stop();
            }
            catch (Exception ex)
            {
                // Stop sends ffmpeg Ctrl+C through kernel32. Where kernel32 is missing, the ffmpeg that
                // writes this segment is asked to close (off Windows that is SIGTERM, on which it finishes
                // the file), else killed.
                LoggerUtil.GetInstance().Info("录屏改以关闭进程结束:" + ex.Message);
                string segment = Path.Combine(_folder, _segments.Last());
                foreach (Process ffmpeg in Process.GetProcesses().Where(p => Writes(p, segment)))
                {
                    ffmpeg.CloseMainWindow();
                    if (!ffmpeg.WaitForExit(10000))
                    {
                        ffmpeg.Kill();
                    }
                }
            }
        }

        /// <summary>
        /// 命令行中写着该文件的进程（读 /proc/pid/cmdline）
        /// </summary>
        private static bool Writes(Process process, string file)
        {
            try
            {
                return File.ReadAllText("/proc/" + process.Id + "/cmdline").Contains(file);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void CombineSegments()
        {
            List<string> files = ScreenRecordingHelper.GetAllVideoName(_folder, _segments).Where(File.Exists).ToList();
            if (files.Count == 0)
            {
                return;
            }
            string output = Path.Combine(_folder, _name + ".mp4");
            string joined = Path.Combine(_folder, _name + ".flv");
            CacheScreenRecordStatus.ScrRecordStatu = true;
            try
            {
                File.Delete(output);
                if (files.Count == 1)
                {
                    ScreenRecordingHelper.ConventVideoToMp4(files[0], output);
                }
                else
                {
                    File.Delete(joined);
                    ScreenRecordingHelper.CombineMutilVideo(files, joined);
                    ScreenRecordingHelper.ConventVideoToMp4(joined, output);
                    File.Delete(joined);
                }
                if (File.Exists(output))
                {
                    files.ForEach(File.Delete);
                    LoggerUtil.GetInstance().Info("录屏已保存:" + output);
                }
            }
            finally
            {
                CacheScreenRecordStatus.ScrRecordStatu = false;
                if (SocketSession != null)
                {
                    SocketSession.HeartBeatTime = DateTime.Now;
                }
            }
        }
    }
}
