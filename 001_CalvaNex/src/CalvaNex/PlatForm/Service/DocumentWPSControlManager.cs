using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using CalvaNex.Strings;
using CalvaNex.Strings.Enums;
using CalvaNex.Utility;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using System.Drawing;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 文档WPS控制管理器
    /// </summary>
    public class DocumentWPSControlManager
    {
        private TaskFactory taskFactory = new TaskFactory();

        public K12SocketSession SocketSession;

        #region 单例模式

        private static volatile DocumentWPSControlManager _instance = null;

        private static readonly object _object = new object();

        private static readonly object _pptObject = new object();

        private static readonly object _pptOpenObject = new object();

        /// <summary>
        /// 获得单利对象
        /// </summary>
        /// <returns></returns>
        public static DocumentWPSControlManager GetInstance()
        {
            if (_instance == null)
            {
                lock (_object)
                {
                    if (_instance == null)
                    {
                        _instance = new DocumentWPSControlManager();
                    }
                }
            }
            return _instance;
        }

        #endregion

        /// <summary>
        /// 文件名称
        /// </summary>
        private string _fileName = string.Empty;

        /// <summary>
        /// 执行操作（WPS）
        /// </summary>
        /// <param name="documentInfo"></param>
        public void Execute(CalvaNex.Strings.Models.DocumentInfo documentInfo)
        {
            _fileName = documentInfo.FileName;
            // Open and close are serialized on _pptOpenObject, while paging uses _pptObject, so a
            // page turn can run concurrently with an open or close.
            if (documentInfo.OnOff == 1 || documentInfo.OnOff == -1)
            {
                lock (_pptOpenObject)
                {
                    if (documentInfo.OnOff == 1)
                    {
                        OpenWPSPPT(documentInfo.FileName,documentInfo.IsSendImage,documentInfo.PageChange.NumberPage);
                    }
                    if (documentInfo.OnOff == -1)
                    {
                        CloseWPSPPT();
                    }
                }
            }
            // OnOff == -1 also falls through to here, so a close request that carries PageChange
            // runs a page command after the close; OnOff == 1 is excluded because opening already
            // goes to NumberPage.
            if (documentInfo.OnOff != 1 && documentInfo.PageChange != null)
            {
                lock (_pptObject)
                {
                    if (documentInfo.OnOff != 1 && documentInfo.PageChange != null)
                    {
                        // Previous wins over next, and next wins over a page number, when a
                        // request sets more than one.
                        if (documentInfo.PageChange.PptPreviousPage == 1)
                        {
                            WPSPPTPreviewSlide();
                        }
                        else if (documentInfo.PageChange.PptNextPage == 1)
                        {
                            WPSPPTNextSlide();
                        }
                        else if (documentInfo.PageChange.NumberPage != 0 && documentInfo.PageChange.NumberPage > 0 && documentInfo.PageChange.NumberPage <= slidescount)
                        {
                            WPSPPTGotoPage(documentInfo.PageChange.NumberPage);
                        }
                    }
                }
            }

        }

        #region WPSPPT

        /// <summary>
        /// wps转换对象
        /// </summary>
        dynamic ppApp;       //PPT对象
        dynamic objPres;     //演示文档集对象
        dynamic slides;      //Slide集对象
        int slideIndex;     //当前页号
        int slidescount;    //总页数

        dynamic slide;       //当前页Slide对象

        private int ImageHight = 960;
        private int ImageWith = 720;


        private bool _CanOperateSemaphore = true;

        /// <summary>
        /// 使用WPS打开PPT
        /// </summary>
        /// <param name="fileName"></param>
        private void OpenWPSPPT(string fileName, int isSendImage, int pageNumber)
        {
            try
            {
                // Closing first leaves at most one WPS instance held by this manager; CloseWPSPPT
                // also clears _CanOperateSemaphore, which is set back to true once the new
                // instance exists.
                CloseWPSPPT();//先关闭，再打开

                LoggerUtil.GetInstance().Info("使用WPS打开PPT");

                //设置打开文件路径
                var openFileFolder = Path.Combine(Environment.CurrentDirectory, FilePathConstant.PPTTEMP.ToString());
                var openFilePath = Path.Combine(openFileFolder, fileName);
                // Path.GetFullPath resolves ".." segments in the client-supplied file name, so a
                // name that climbs out of the PPT temp folder fails this check and nothing is
                // opened.
                if (!IsInsideFolder(openFileFolder, openFilePath))
                {
                    LoggerUtil.GetInstance().Error(string.Format("文件路径不在PPT目录内：{0}", fileName));
                    return;
                }
                //实例化WPS
                ppApp = Activator.CreateInstance(Type.GetTypeFromProgID("KWPP.Application"));

                //标识状态
                _CanOperateSemaphore = true;

                LoggerUtil.GetInstance().Info("获取WPS：Appliction成功");

                if (ppApp == null)
                {
                    LoggerUtil.GetInstance().Error("获取WPS：Appliction失败");
                    return;
                }
                //设置为true 可见
                ppApp.Visible = true;
                objPres = ppApp.Presentations.Open(openFilePath, -1, 0, 0);
                if (objPres == null)
                {
                    LoggerUtil.GetInstance().Error("获取WPS:Presents失败");
                    return;
                }
                LoggerUtil.GetInstance().Info("获取WPS：Presents成功");

                //WPS 没有开启，SlideShowWindows 无法读取，导致WPSPPTCurrentPageSend无法获取
                var pptSetting = objPres.SlideShowSettings;
                // -1 is the COM true value, so the show loops instead of ending after the last
                // slide.
                objPres.SlideShowSettings.LoopUntilStopped = -1;
                pptSetting.Run();

                slides = objPres.Slides;
                slidescount = slides.Count;


                LoggerUtil.GetInstance().InfoFormat("获取WPS：Slide成功:Slides Count:{0}", slidescount);
                // ActiveWindow.Selection is not always available once the show runs; the show
                // window's current slide is used when reading it throws.
                try
                {
                    slide = slides[ppApp.ActiveWindow.Selection.SlideRange.SlideNumber];
                }
                catch
                {
                    slide = ppApp.SlideShowWindows[1].View.Slide;
                }

                // "BeginShow" is sent before the export, so the client learns the show started
                // before any images arrive.
                WPSPPTMessageSendBack("BeginShow", "05");

                ConventWPSPPTToImage(fileName, isSendImage);
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("打开wps文件失败", ex);
                WPSPPTMessageSendBack("Fail", "95");
            }
        }

        /// <summary>
        /// 判断路径是否位于指定目录内
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            // The trailing separator is appended so a sibling folder whose name merely starts with
            // the same text (e.g. "PPTTEMP2" against "PPTTEMP") does not pass the prefix test.
            var basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 关闭WPS-PPT
        /// </summary>
        private async Task AsyncCloseWPSPPT()
        {
            await Task.Run(() =>
            {
                try
                {
                    //查看当前pp
                    if (ppApp != null)
                    {
                        try
                        {
                            objPres.Save();
                            objPres.Close();
                        }
                        catch
                        {

                        }

                        ppApp.Quit();
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(ppApp);
                        objPres = null;
                        ppApp = null;
                        LoggerUtil.GetInstance().Info("关闭WPS：PPT成功");
                    }
                }
                catch (Exception ex)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ppApp);
                    LoggerUtil.GetInstance().Error("关闭wps文件失败", ex);
                }
            });
        }

        private void CloseWPSPPT()
        {
            // CloseWPSPPT and image export both consult _CanOperateSemaphore; clearing it here
            // stops an export loop in progress from exporting further slides.
            lock (_LockObject)
            {
                try
                {
                    //设置为不可操作
                    _CanOperateSemaphore = false;

                    //查看当前pp
                    if (ppApp != null)
                    {
                        try
                        {
                            objPres.Save();
                            objPres.Close();
                        }
                        catch
                        {

                        }

                        ppApp.Quit();
                        // Only ppApp is released; objPres, slides and slide keep their references
                        // until the next open replaces them.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(ppApp);
                        ppApp = null;
                        LoggerUtil.GetInstance().Info("关闭WPS：PPT成功");
                    }
                }
                catch (Exception ex)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ppApp);
                    LoggerUtil.GetInstance().Error("关闭wps文件失败", ex);
                }
            }
        }

        /// <summary>
        /// PPT下一页
        /// </summary>
        private void WPSPPTNextSlide()
        {
            try
            {
                LoggerUtil.GetInstance().Info("进入WPS：PPT换页");

                if (ppApp != null)
                {
                    // SlideIndex is read from the tracked slide before moving, so the logged page
                    // number is the one before the step.
                    slideIndex = (int)slide.SlideIndex;
                    if (slideIndex > slidescount)
                    {
                        ppApp.SlideShowWindows[1].View.Next();//播放下一步
                        LoggerUtil.GetInstance().Info("最后一页");
                    }
                    else if (slideIndex == slidescount)
                    {
                        objPres.Save();
                        ppApp.SlideShowWindows[1].View.Next();//播放下一步
                        slide = ppApp.SlideShowWindows[1].View.Slide;
                    }
                    else
                    {
                        ppApp.SlideShowWindows[1].View.Next();//播放下一步
                        slide = ppApp.SlideShowWindows[1].View.Slide;
                    }
                }
                LoggerUtil.GetInstance().InfoFormat("WPS:PPT换页 成功 : 页号码{0}", slideIndex.ToString());

                //回接返回当前页
                WPSPPTCurrentPageSend(slide.SlideIndex);

            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("WPS:PPT换页失败", ex);
            }
        }

        /// <summary>
        /// WPSPPT上一页
        /// </summary>
        private void WPSPPTPreviewSlide()
        {
            try
            {
                LoggerUtil.GetInstance().Info("进入WPS：PPT换页");
                if (ppApp != null)
                {
                    // slideIndex here is the target page; on slide 1 it becomes 0 and no step is
                    // taken, but the current page is still sent back.
                    slideIndex = slide.SlideIndex - 1;
                    if (slideIndex >= 1)
                    {
                        ppApp.SlideShowWindows[1].View.Previous();//播放上一步
                        slide = ppApp.SlideShowWindows[1].View.Slide;
                        LoggerUtil.GetInstance().InfoFormat("WPS:PPT换页 成功 : 页号码{0}", slideIndex.ToString());
                    }
                    //回接返回当前页
                    WPSPPTCurrentPageSend(slide.SlideIndex);
                }

            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("WPS:PPT换页失败", ex);
            }
        }

        /// <summary>
        /// WPSPPT去某一页
        /// </summary>
        /// <param name="number"></param>
        private void WPSPPTGotoPage(int number)
        {
            try
            {
                LoggerUtil.GetInstance().Info("进入WPS：PPT指定页");

                // Unlike next and previous, going to a page also requires _CanOperateSemaphore, so
                // it is refused while a close is in progress.
                var canRun = ppApp !=null && _CanOperateSemaphore ;
                if (canRun)
                {
                    if (number > 0 && number <= slidescount)
                    {
                        //当前页
                        slide = slides[number];
                        ppApp.SlideShowWindows[1].View.GotoSlide(number);
                        slide = ppApp.SlideShowWindows[1].View.Slide;
                    }

                    LoggerUtil.GetInstance().Info(string.Format("WPS：PPT指定页 成功"));
                    //回接返回当前页
                    WPSPPTCurrentPageSend(slide.SlideIndex);

                    // The GOTO operation is recorded against the file name stored by Execute,
                    // which may be newer than the open deck if a later request changed it.
                    FlyweightPPTOperate.CatchPPTOperate(_fileName, PPTOperate.GOTO.ToString());
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("WPS:PPT指定页失败", ex);
            }
        }

        /// <summary>
        /// 操作对象
        /// </summary>
        private static readonly object _LockObject = new object();

        /// <summary>
        /// 转换PPT为图片
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="isSendImage"></param>
        private void ConventWPSPPTToImage(string fileName, int isSendImage)
        {
            try
            {
                LoggerUtil.GetInstance().Info("进入WPS:PPT转换图片");

                string outDirPath = Path.Combine(Environment.CurrentDirectory, FilePathConstant.TEMP.ToString(), "PPT", Path.GetFileNameWithoutExtension(fileName));

                DirectoryInfo outDir = new DirectoryInfo(outDirPath);
                // Images are exported when the output folder is new, or always when the client
                // asks with isSendImage == 1; otherwise the images on disk are reused and only the
                // size is recomputed.
                if (!outDir.Exists || isSendImage == 1)
                {
                    if (!outDir.Exists)
                    {
                        outDir.Create();
                    }
                    PPTSingleImageInfo pptSingleImageInfo = new PPTSingleImageInfo();//单挑PPT信息
                    // The same PPTSingleImageInfo object is reused for every slide; only
                    // PPTCurrentPage and ImageName change per send.
                    pptSingleImageInfo.PPTTotalCount = slides.Count;//总页数
                    pptSingleImageInfo.GuidName = fileName;
                    pptSingleImageInfo.UUID = FlyweightUUID.CatchUUID(fileName, null);

                    int pptTotalPagesInt32 = slides.Count;
                    // Slides are 1-based in the COM collection, and file names follow the same
                    // numbering: 1.jpg … N.jpg.
                    for (int index = 1; index <= pptTotalPagesInt32; index++)
                    {
                        // When a close clears the flag mid-loop, the remaining slides are skipped
                        // silently and the success line is still logged.
                        if (_CanOperateSemaphore)
                        {
                            slides[index].Export(Path.Combine(outDirPath, string.Format("{0}.jpg", index.ToString())), "jpg");
                            pptSingleImageInfo.PPTCurrentPage = index;
                            pptSingleImageInfo.ImageName = string.Format("{0}.jpg", index.ToString());
                            SendWPSPPTSingleImage(pptSingleImageInfo);
                        }
                    }
                    LoggerUtil.GetInstance().Info("WPS:PPT转换图片成功");
                }
                GetPPTIamgeSize(fileName);
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("PPT转换图片出错", ex);
            }
        }

        #endregion

        #region 回接

        /// <summary>
        /// WPSPPT当前页回传
        /// </summary>
        /// <param name="number"></param>
        private void WPSPPTCurrentPageSend(int number)
        {
            LoggerUtil.GetInstance().InfoFormat("WPS:PPT:回传当前页：{0}", number);
            // The doubled braces produce literal JSON braces: page 3 yields
            // {"CurrentPageNumber":3} under command "05".
            var buffer = PackageHelper.MessageToBytes(string.Format("{{\"CurrentPageNumber\":{0}}}", number), "05");
            SocketSession.Send(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// WPSPPT播放开始发送请求
        /// </summary>
        /// <param name="message"></param>
        private void WPSPPTMessageSendBack(string message, string command)
        {
            var buffer = PackageHelper.MessageToBytes(message, command);
            SocketSession.Send(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// 发送单张PPT图片
        /// </summary>
        /// <param name="imageInfo"></param>
        private void SendWPSPPTSingleImage(PPTSingleImageInfo imageInfo)
        {
            LoggerUtil.GetInstance().Info("WPS:PPT回传图片");
            var sendData = PackageHelper.SingleImageListByte(imageInfo, "08");

            foreach (var item in sendData)
            {
                // SingleImageListByte can return several packets for one image; they are sent in
                // order on the same session.
                SocketSession.Send(item, 0, item.Length);
            }
        }



        #endregion

        /// <summary>
        /// 获取PPT图片的宽高
        /// </summary>
        /// <param name="fileName"></param>
        private void GetPPTIamgeSize(string fileName)
        {
            try
            {
                string folderPath = Path.Combine(Environment.CurrentDirectory, FilePathConstant.TEMP.ToString(), "PPT", Path.GetFileNameWithoutExtension(fileName));

                DirectoryInfo folder = new DirectoryInfo(folderPath);
                FileInfo[] files = folder.GetFiles();
                LoggerUtil.GetInstance().Info(string.Format("获取PPT图片尺寸：当前目录{0} 下共有 {1} 个文件", folderPath, files.Length));
                // Only the first .jpg found sets the size, on the assumption that all exported
                // slides share one size; with no .jpg the previous or default 960×720-named values
                // stay.
                foreach (FileInfo file in files)
                {
                    if (file.Extension == ".jpg")
                    {
                        // The using block disposes the image so the file lock is released before
                        // later exports overwrite it.
                        using (System.Drawing.Image image = System.Drawing.Image.FromFile(file.FullName))
                        {
                            ImageHight = image.Height;
                            ImageWith = image.Width;
                        }
                        LoggerUtil.GetInstance().Info(string.Format("获取到图片尺寸：Width:{0},Height:{1}", ImageWith, ImageHight));
                        break;
                    }
                }
                ZoomScale();
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("图片计算出错", ex);
            }
        }

        private void ZoomScale()
        {
            try
            {
                Memory.FormWidth = Screen.PrimaryScreen.WorkingArea.Width;//获取显示器工作区大小  
                Memory.FormHeight = Screen.PrimaryScreen.WorkingArea.Height;

                // This overwrites the working-area values above, so the full screen resolution is
                // what is used.
                Memory.FormWidth = Screen.PrimaryScreen.Bounds.Width;// 获取显示器分辨率大小    
                Memory.FormHeight = Screen.PrimaryScreen.Bounds.Height;

                if (ImageHight != 0 && ImageWith != 0)
                {
                    Memory.LImageWidth = ImageWith;
                    Memory.LImageHeight = ImageHight;
                    // Fit inside the screen keeping aspect ratio: a 1920×1080 screen and 720×960
                    // image give 2.67 > 1.125, so height becomes 1080 and width
                    // round(720×1.125)=810.
                    if ((double)Memory.FormWidth / (double)Memory.LImageWidth > (double)Memory.FormHeight / (double)Memory.LImageHeight)
                    {
                        Memory.ZImageHeight = Memory.FormHeight;
                        double ds = (double)Memory.ZImageHeight / (double)Memory.LImageHeight;
                        Memory.ZImageWidth = Convert.ToInt32(Math.Round(Memory.LImageWidth * ds));
                    }
                    else
                    {
                        Memory.ZImageWidth = Memory.FormWidth;
                        double ds = (double)Memory.ZImageWidth / (double)Memory.LImageWidth;
                        Memory.ZImageHeight = Convert.ToInt32(Math.Round(Memory.LImageHeight * ds));
                    }
                }
                // The draw board is rebuilt even when the image size was zero and the Z sizes were
                // left unchanged.
                FormManager.GetInstance().InitDrawBoard();
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("ZoomScale计算出错", ex);
            }
        }
    }
}
