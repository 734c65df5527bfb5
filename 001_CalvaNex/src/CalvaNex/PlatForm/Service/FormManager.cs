using System;
using System.Collections.Generic;
using System.Linq;
using CalvaNex.PlatForm;
using CalvaNex.Strings.Models;
using CalvaNex.Utility;
using CalvaNex.Strings;

using CalvaNex.TransferServer;
using CalvaNex.PlatForm.ProgrssBar;

namespace CalvaNex.PlatForm.Service
{
    public class FormManager
    {
        private static volatile FormManager _instance = null;
        private static readonly object lockHelper = new object();
        private PictureForm _pictureForm;
        private SImageListForm _sImageListForm;
        private WebForm _webForm;
        private TipMsgForm _tipMsgForm;
        private ProgressBarForm _progressForm;
        private DebugForm _debugForm;
        private MutilAnswerAccuracyForm _mutilAnswerAccuracyForm;//简单的答题器窗口

        private MutilMoreAnswerAccuracyForm _mutilMoreAnswerAccuracyForm; //复杂的答题器窗口
        public DrawingBoard _drawBoard;
        public WebAnswerForm _webAnswer;
        public ScreenRecordingFrm _screenRecordFrm;
        //课件动画弹窗
        private SWFMediaPlayerForm _swfMediaPlayerForm;
        /// <summary>
        /// The private constructor means GetInstance is the only way to get the manager, so every
        /// window reference is shared process-wide.
        /// </summary>
        private FormManager() { }

        /// <summary>
        /// 拼接目录与文件名，结果必须位于该目录之内
        /// </summary>
        private static string CombineWithinBase(string baseDir, string fileName)
        {
            // The trailing separator keeps a sibling such as "DownloadReceiveFile2" from passing
            // the prefix test against "DownloadReceiveFile". Without it, that folder would count
            // as inside the base.
            string basePath = System.IO.Path.GetFullPath(baseDir).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments before the check. A rooted fileName makes Combine
            // drop basePath, so the check then fails and this method throws. A null or empty name
            // resolves to the base directory itself.
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, fileName ?? string.Empty));
            // The comparison ignores case because Windows paths are case-insensitive. The same
            // folder in different case must still pass.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("文件路径超出目录范围: " + fileName);
            }
            return fullPath;
        }

        public static FormManager GetInstance()
        {

            // The lock-free first check skips locking once the instance exists. The volatile field
            // keeps other threads from seeing a partly built object.
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new FormManager();
                }
            }

            return _instance;
        }


        /// <summary>
        /// 打开图片显示窗口
        /// </summary>
        /// <param name="fileNames"></param>
        public void OpenImageList(string[] fileNames)
        {
            try
            {
                if (fileNames == null || fileNames.Count() == 0)
                {
                    return;
                }
                // Downloads resolve against the current working directory, while SWF files resolve
                // against the application base directory. Changing the working directory moves
                // only the former.
                string DownPath = System.IO.Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile");
                for (int i = 0; i < fileNames.Count(); i++)
                {
                    // This rewrites the caller's array in place. If a later name fails the check,
                    // the earlier entries stay rewritten, nothing is shown, and the error is only
                    // logged.
                    fileNames[i] = CombineWithinBase(DownPath, fileNames[i]);
                }
                if (_sImageListForm != null && !_sImageListForm.IsDisposed)
                {
                    _sImageListForm.ShowImage(fileNames);
                    _sImageListForm.Activate();
                }
                else
                {
                    _sImageListForm = new SImageListForm();
                    // A new window is shown before it gets images, while an existing one gets the
                    // images first and then is activated.
                    _sImageListForm.Show();
                    _sImageListForm.ShowImage(fileNames);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("打开图片窗口失败", ex);
            }
        }

        /// <summary>
        /// 执行图片操作
        /// </summary>
        public void PictureExecute(int flag, object data)
        {
            try
            {
                if (_pictureForm == null || _pictureForm.IsDisposed)
                {
                    _pictureForm = new PictureForm();
                    _pictureForm.Show();
                }
                _pictureForm.Activate();
                if (flag == 0)
                {
                    // Only flag 0 carries a file name and is confined to DownloadReceiveFile.
                    // Every other flag passes data through unchanged.
                    data = CombineWithinBase(System.IO.Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile"), Convert.ToString(data));
                }
                _pictureForm.Execute(flag, data);
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("图片窗口执行失败", ex);
            }
        }


        /// <summary>
        /// 执行画板操作
        /// </summary>
        public void DrawBoardExecute(object data)
        {
            try
            {
                if (_drawBoard == null || _drawBoard.IsDisposed)
                {
                    _drawBoard = new DrawingBoard();
                    _drawBoard.Show();
                }
                // TopMost is set on every call, so the board stays above the other lesson windows
                // after another window is activated.
                _drawBoard.TopMost = true;
                // A payload that is not a DrawBoardModel is passed on as null.
                _drawBoard.Execute(data as DrawBoardModel);
            }
            catch (Exception ex)
            {

                LoggerUtil.GetInstance().Error("画板标注失败", ex);
            }
        }

        /// <summary>
        /// 程序开始刷新画板
        /// </summary>
        public void InitDrawBoard()
        {
            try
            {
                if (_drawBoard == null || _drawBoard.IsDisposed)
                {
                    _drawBoard = new DrawingBoard();
                    _drawBoard.Show();
                }
                _drawBoard.InitChart();
            }
            catch (Exception ex)
            {

                LoggerUtil.GetInstance().Error("初始画板失败", ex);
            }
        }

        /// <summary>
        /// 清除画板痕迹
        /// </summary>
        public void ClearDrawBoard()
        {
            try
            {
                // Clearing never creates a board. If none was ever opened, this is a no-op.
                if (_drawBoard != null)
                {
                    _drawBoard.RemoSeriesLine(0);
                }
            }
            catch (Exception ex)
            {

                LoggerUtil.GetInstance().Error("初始画板失败", ex);
            }
        }


        /// <summary>
        /// 执行习题操作
        /// </summary>
        /// <param name="data"></param>
        public void HtmlExecute(K12SocketSession session, object data)
        {
            try
            {
                HtmlInfo htmlInfo = data as HtmlInfo;
                // A null or non-HtmlInfo payload throws here, and the catch below logs it. Command
                // 8 only closes the window and never creates one.
                if (htmlInfo.cmd == 8)
                {
                    this.CloseForm("WebForm");
                    return;
                }
                if (_webForm == null || _webForm.IsDisposed)
                {
                    _webForm = new WebForm();
                    _webForm.Show();
                }
                _webForm.Activate();
                _webForm.Execute(htmlInfo);

                if (htmlInfo.cmd == 7)
                {
                    // The package is built after Execute has run for this command. If the send
                    // fails, nothing is retried.
                    List<byte[]> lstData = PackageHelper.BuildFilePackge("02", Memory.HtmlImagePath);
                    //是否发送成功
                    bool isSend = MessageManager.SendMessage(session, lstData);
                    if (isSend)
                    {
                        LoggerUtil.GetInstance().ShowDebugMessage("发送Html图片成功");
                        // This path is resolved against DownloadReceiveFile as a file name, like
                        // any flag 0 request. If it resolves outside that folder, it is rejected
                        // and logged. The local image is shown only after the send reports
                        // success.
                        PictureExecute(0, Memory.HtmlImagePath);
                    }
                    else
                    {
                        LoggerUtil.GetInstance().ShowDebugMessage("发送Html图片失败");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("操作习题窗口失败", ex);
            }
        }

        /// <summary>
        /// 教师机请求显示提示信息
        /// </summary>
        public void ShowTipMsgForm(int flag, string workName, Question[] questions)
        {
            try
            {
                if (_tipMsgForm != null && !_tipMsgForm.IsDisposed)
                {
                    _tipMsgForm.SetTipMsg(flag, questions, workName);
                    _tipMsgForm.Activate();

                }
                else
                {
                    _tipMsgForm = new TipMsgForm();
                    _tipMsgForm.Show();
                    _tipMsgForm.SetTipMsg(flag, questions, workName);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("打开信息提示窗口失败", ex);
            }
        }


        /// <summary>
        /// 显示进度条
        /// </summary>
        /// <param name="fName">文件名</param>
        /// <param name="fileSize">文件大小</param>
        /// <param name="value">当前值</param>
        public void ShowProgressFormForm(string fName, float fileSize, int value)
        {
            try
            {
                if (_progressForm != null && !_progressForm.IsDisposed)
                {
                    _progressForm.Activate();
                    _progressForm.workder_ValueChanged(fName, fileSize, value);
                }
                else
                {
                    _progressForm = new ProgressBarForm();
                    _progressForm.Show();
                    _progressForm.workder_ValueChanged(fName, fileSize, value);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("打开进度条窗口失败", ex);
            }
        }

        /// <summary>
        /// 关闭进度条
        /// </summary>
        public void CloseProgressForm()
        {
            try
            {
                _progressForm.Close();
                _progressForm.Dispose();
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("关闭进度条窗口失败", ex);
            }
        }

        /// <summary>
        /// 显示Debug窗口
        /// </summary>
        public void ShowDebugForm()
        {
            try
            {
                if (_debugForm != null && !_debugForm.IsDisposed)
                {
                    _debugForm.Activate();
                }
                else
                {
                    _debugForm = new DebugForm();
                    _debugForm.Show();
                }
                _debugForm.TopMost = true;
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("打开Debug窗口失败", ex);
            }

        }

        /// <summary>
        /// 输出消息日志
        /// </summary>
        /// <param name="msg"></param>
        public void ShowDebugMsg(string msg)
        {
            try
            {
                // Messages are dropped while the debug window is closed. The empty catch keeps
                // debug output from ever raising an error into its callers.
                if (_debugForm != null && !_debugForm.IsDisposed)
                {
                    _debugForm.ShowMessage(msg);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// 学生答题器
        /// </summary>
        public void InWebAnswer(object data)
        {
            try
            {
                AnswerScreenInfo answerScreenInfo = data as AnswerScreenInfo;
                // Command 3 only closes the answer window and never opens one.
                if (answerScreenInfo.cmd == 3)
                {
                    this.CloseForm("WebAnswer");
                    return;
                }
                if (_webAnswer == null || _webAnswer.IsDisposed)
                {
                    _webAnswer = new WebAnswerForm();
                    _webAnswer.Show();
                }
                _webAnswer.Activate();
                _webAnswer.Execute(answerScreenInfo);
            }
            catch (Exception ex)
            {

                LoggerUtil.GetInstance().Error("图片窗口执行失败", ex);
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="name"></param>
        public void CloseForm(string name)
        {
            try
            {
                // Names are matched exactly and case-sensitively. An unknown name, or a form never
                // opened, does nothing.
                if ((name.Equals("PictureForm") || name.Equals("SImageForm")) && _pictureForm != null)
                {
                    _pictureForm.Close();
                    _pictureForm.Dispose();
                }
                else if (name.Equals("SImageListForm") && _sImageListForm != null)
                {
                    _sImageListForm.Close();
                    _sImageListForm.Dispose();
                }
                else if (name.Equals("ProgressBarForm") && _progressForm != null)
                {
                    _progressForm.Close();
                    _progressForm.Dispose();
                }
                else if (name.Equals("WebForm") && _webForm != null)
                {
                    _webForm.Close();
                    _webForm.Dispose();
                }
                else if (name.Equals("TipMsgForm") && _tipMsgForm != null)
                {
                    _tipMsgForm.Close();
                    _tipMsgForm.Dispose();
                }
                else if (name.Equals("DebugForm") && _debugForm != null)
                {
                    _debugForm.Close();
                    _debugForm.Dispose();
                }
                else if (name.Equals("DrawingBoard") && _drawBoard != null)
                {
                    _drawBoard.Close();
                    _drawBoard.Dispose();
                }
                else if (name.Equals("MutilAnswerAccuracyForm") && _mutilAnswerAccuracyForm != null)
                {
                    _mutilAnswerAccuracyForm.Close();
                    // This branch and the WebAnswer and SWF branches drop the reference. The other
                    // branches keep a disposed form, so every opener must test IsDisposed as well
                    // as null.
                    _mutilAnswerAccuracyForm = null;
                }
                else if (name.Equals("WebAnswer") && _webAnswer != null)
                {
                    _webAnswer.Close();
                    _webAnswer = null;
                }
                //swf播放窗体
                else if (name.Equals("SWFMediaPlayer") && _swfMediaPlayerForm != null)
                {
                    _swfMediaPlayerForm.Close();
                    _swfMediaPlayerForm = null;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().ShowDebugMessage("关闭[" + name + "]窗口失败-" + ex.ToString());
            }
        }

        /// <summary>
        /// 展示课件窗口
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="NumImage"></param>
        public void OpenDocImage(string fileName, int NumImage)
        {
            try
            {
                string fPath = string.Empty;
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }
                if ((DocumentType)DocumentChecks.DocumentCheck(fileName) == DocumentType.PPT)
                {
                    // Only the base name is used, so any folder in fileName is dropped. For
                    // example, "lesson.ppt" with NumImage 3 gives
                    // CurrentDirectory\ImageOfDownloadFile\PPT\lesson\3.jpg (slides are exported as
                    // N.jpg, PDF pages as N.jpeg). Every type other than PPT goes to the PDF folder.
                    fPath = System.IO.Path.Combine(Environment.CurrentDirectory, "ImageOfDownloadFile", "PPT", System.IO.Path.GetFileNameWithoutExtension(fileName));
                }
                else
                {
                    fPath = System.IO.Path.Combine(Environment.CurrentDirectory, "ImageOfDownloadFile", "PDF", System.IO.Path.GetFileNameWithoutExtension(fileName));
                }
                fileName = System.IO.Path.Combine(fPath, NumImage + ((DocumentType)DocumentChecks.DocumentCheck(fileName) == DocumentType.PPT ? ".jpg" : ".jpeg"));
                if (_pictureForm == null || _pictureForm.IsDisposed)
                {
                    _pictureForm = new PictureForm();
                    _pictureForm.Show();
                }
                _pictureForm.Activate();
                _pictureForm.Execute(0, fileName);

            }
            catch (Exception ex)
            {

                LoggerUtil.GetInstance().Error("打开课件图片窗口失败", ex);
            }
        }

        public void CloseDocImage(string fileName)
        {
            try
            {
                CloseForm("PictureForm");
            }
            catch (Exception ex)
            {

                LoggerUtil.GetInstance().Error("关闭图片窗口失败", ex);
            }
        }

        /// <summary>
        /// 多题统计
        /// </summary>
        /// <param name="mutilAnswerAccuracyInfo"></param>
        public void MutilAnsAccurExecute(MutilAswerAccuracyInfo mutilAnswerAccuracyInfo)
        {
            try
            {
                if (mutilAnswerAccuracyInfo.Flag.Equals(1))  //展示统计
                {
                    // A null accuracy array shows nothing. Flag values other than 0 and 1 are
                    // ignored.
                    if (mutilAnswerAccuracyInfo.questionAccuracy != null)
                    {
                        // Up to 20 questions use the chart window and 21 or more use the table
                        // window. Either window gets data only when it is created, so a second
                        // Flag 1 message leaves an open window unchanged.
                        if (mutilAnswerAccuracyInfo.questionAccuracy.Length <= 20)
                        {
                            if (_mutilAnswerAccuracyForm == null || _mutilAnswerAccuracyForm.IsDisposed)
                            {
                                _mutilAnswerAccuracyForm = new MutilAnswerAccuracyForm();
                                _mutilAnswerAccuracyForm.Show();
                                _mutilAnswerAccuracyForm.MutilAnswerAccuracyChart(mutilAnswerAccuracyInfo);
                            }
                        }
                        else if (mutilAnswerAccuracyInfo.questionAccuracy.Length > 20)
                        {
                            if (_mutilMoreAnswerAccuracyForm == null || _mutilMoreAnswerAccuracyForm.IsDisposed)
                            {
                                _mutilMoreAnswerAccuracyForm = new MutilMoreAnswerAccuracyForm();
                                _mutilMoreAnswerAccuracyForm.Show();
                                _mutilMoreAnswerAccuracyForm.MutilAnswerAccuracyTable(mutilAnswerAccuracyInfo);
                            }
                        }
                    }
                }
                else if (mutilAnswerAccuracyInfo.Flag.Equals(0))  //终止统计
                {
                    // Both windows are closed, whichever one is open. Their fields keep the
                    // disposed forms.
                    if (_mutilAnswerAccuracyForm != null)
                    {
                        _mutilAnswerAccuracyForm.Close();
                        _mutilAnswerAccuracyForm.Dispose();
                    }
                    if (_mutilMoreAnswerAccuracyForm != null)
                    {
                        _mutilMoreAnswerAccuracyForm.Close();
                        _mutilMoreAnswerAccuracyForm.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("多题正确率窗口出错", ex);
            }
        }
        public void ScreenRecordingExecute(int operate)
        {
            try
            {
                // Operate 1 opens the window, and 3 closes it. Any other value does nothing. A
                // repeated 1 keeps the existing window.
                if (operate == 1)
                {
                    if (_screenRecordFrm == null || _screenRecordFrm.IsDisposed)
                    {
                        _screenRecordFrm = new ScreenRecordingFrm();
                        _screenRecordFrm.Show();
                    }
                }
                if(_screenRecordFrm!=null)
                {
                     if (operate == 3)
                    {
                        _screenRecordFrm.Close();
                         _screenRecordFrm.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {

                LoggerUtil.GetInstance().Error("开启录屏窗口失败，此bug可忽略", ex);
            }
        }

        public void SWFMediaPlayerExecute(SWFMediaInfo swfMediaInfo)
        {
            if (swfMediaInfo.Type == 1)
            {
                try
                {
                    // The name is checked even when the window is already open. In that case the
                    // open window is only activated and keeps its earlier FilePath.
                    string filePath = CombineWithinBase(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FilePathConstant.COURSE.ToString()), swfMediaInfo.FileName);
                    if (_swfMediaPlayerForm != null && !_swfMediaPlayerForm.IsDisposed)
                    {
                        _swfMediaPlayerForm.Activate();
                    }
                    else
                    {
                        _swfMediaPlayerForm = new SWFMediaPlayerForm();
                        // FilePath is set before Show so the form has the file when it first
                        // loads.
                        _swfMediaPlayerForm.FilePath = filePath;
                        _swfMediaPlayerForm.Show();
                    }
                }
                catch (Exception ex)
                {

                    LoggerUtil.GetInstance().Error("打开SWF窗口失败", ex);
                }

            }
            // Type 2 is tested separately, not as an else. Each type has its own try, so a failed
            // open is logged without touching the close path.
            if (swfMediaInfo.Type == 2)
            {
                try
                {
                    if (_swfMediaPlayerForm != null)
                    {
                        _swfMediaPlayerForm.Close();
                        _swfMediaPlayerForm.Dispose();
                        // Clearing the field lets the next Type 1 request create a fresh form.
                        _swfMediaPlayerForm = null;
                    }
                }
                catch (Exception ex)
                {
                    LoggerUtil.GetInstance().Error("关闭SWF窗口失败", ex);
                }
            }
        }

    }
}
