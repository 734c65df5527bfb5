/*
 * Shows a received slide deck inside a hosted Office control as a full-screen slide show, drives
 * it page by page from remote commands, and reports the current page back through
 * MessageSendBackEvent. OpenDocument starts the show, takes hold of the running PowerPoint
 * instance, exports every slide to JPG files in a temp folder, and sizes the shared draw board
 * from the first exported image. Navigation methods move the show and keep _pptSlideInfo in step:
 * the current slide and how many animation steps were played on it. CloseDocument caches that pair
 * under the file name, and a later OpenDocument for the same page replays the steps. The control's
 * Word and Excel documents only get a view type set.
 */
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.Utility;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CalvaNex.PlatForm.Service;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// Office文件显示界面
    /// </summary>
    public partial class OfficeDocementView : Form
    {
        /// <summary>
        /// Called once per exported slide image. The same PPTSingleImageInfo instance is passed
        /// each time with its page and image name changed, so a handler that keeps the object sees
        /// only the last values.
        /// </summary>
        public static Action<PPTSingleImageInfo> PPTNewSingleImageHandler;

       /// <summary>
       /// PowerPoint视图
       /// </summary>
        private Microsoft.Office.Interop.PowerPoint.Application pptApplication = null;
        
        /// <summary>
        /// WORD视图
        /// </summary>
        Microsoft.Office.Interop.Word.Application wordApplication = null;
        Microsoft.Office.Interop.Word.Document wordDocument = null;

        /// <summary>
        /// WORD行数
        /// </summary>
        int wordLineNumbers;

        /// <summary>
        /// WORD当前行数
        /// </summary>
        int wordCurrent;

        /// <summary>
        /// Start values until GetPPTIamgeSize reads the real size of the first exported JPG;
        /// ZoomScale skips its scaling if either is 0.
        /// </summary>
        int ImageHight = 960;
        int ImageWith = 720;

        /// <summary>
        /// Current slide number plus the count of forward animation steps played on it since the
        /// slide was reached; StoreSlidexInfo maintains it and CloseDocument caches it.
        /// </summary>
        private PPTSlideInfo _pptSlideInfo;

        /// <summary>
        /// Set while OpenDocument runs and then read by every navigation method, so those methods
        /// expect OpenDocument to have reached the PowerPoint branch first.
        /// </summary>
        Microsoft.Office.Interop.PowerPoint.Presentation presentation = null;
        Microsoft.Office.Interop.PowerPoint.Slides slides = null;
        Microsoft.Office.Interop.PowerPoint.Slide slide = null;
        /// <summary>
        /// Slide total read when the deck opens; bounds the page numbers accepted for a jump.
        /// </summary>
        int slidescount = 0;
        /// <summary>
        /// Scratch value for the previous and next moves: the 1-based slide index they try to
        /// select.
        /// </summary>
        int slideIndex = 0;

        private event OfficeFormClose OfficeFormCloseEvent;
        /// <summary>
        /// Receives (message, code): "Fail" with "95" when the deck cannot be used or no images
        /// exist, and "BeginShow" or a page JSON with "05".
        /// </summary>
        public event MessageSendBackDelegate MessageSendBackEvent;

      
        /// <summary>
        /// 初始化
        /// </summary>
        public OfficeDocementView()
        {      
            InitializeComponent();
            CheckForIllegalCrossThreadCalls = false;
            Activated += OfficeDocementView_Activated;
            this.FormBorderStyle = FormBorderStyle.None;
            this.FormClosed += OfficeDocementView_FormClosed;
            // Reports the start of the show to the sender as soon as the control begins playing
            // it.
            axEDOffice1.SlideShowBegin += AxEDOffice1_SlideShowBegin;

            #region 2018-12-17 小黑板断开自动关闭文件窗口功能

            // Static event, so the main form's disconnect signal closes the document shown here
            // (until this form closes).
            MainForm.DisconCloseDocumentViewEventHandler += CloseDocumentView;

            #endregion
        }

        /// <summary>
        /// Name of the received file, relative to the download folder. It is the key for the step
        /// cache and the UUID cache, and its name without extension is the image folder name.
        /// </summary>
        private String _fileName;


        /// <summary>
        /// 设置打开文档
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="documentInfo"></param>
        public void OpenDocument(String fileName, DocumentInfo documentInfo)
        {
            // Full path of the received file under the download folder inside the current working
            // directory.
            string dir = Path.Combine(Environment.CurrentDirectory, FilePathConstant.DownloadReceiveFile.ToString(), fileName);
            _fileName = fileName;
            // A fresh record per open, so steps from an earlier deck are never counted here.
            _pptSlideInfo = new PPTSlideInfo();
            if (DocumentType.PPT == DocumentChecks.DocumentCheck(fileName))
            {
                // Only decks are opened by this method; other document types leave the form empty.
                axEDOffice1.OpenPowerPoint(dir, 1, 0, 0);

                axEDOffice1.SlideShowPlay(true);
                pptApplication = new Microsoft.Office.Interop.PowerPoint.Application();

                if (axEDOffice1 == null || axEDOffice1.IsOpened() == false)
                    return;
                
                //获取PPT应用对象
                object runningObject = null;
                // Takes the PowerPoint instance running in this session, which is assumed to be
                // the one the control just started, so slides and windows can be driven directly.
                runningObject = Marshal.GetActiveObject("PowerPoint.Application");
                pptApplication = runningObject as Microsoft.Office.Interop.PowerPoint.Application;
                if (pptApplication == null)
                {
                    //上课发送结束确认失败信号
                    MessageSendBackEvent("Fail", "95");

                    LoggerUtil.GetInstance().Error("获取PPT应用失败");
                    return;
                }

                //显示窗口
                pptApplication.Visible = Microsoft.Office.Core.MsoTriState.msoTrue;

                //当前打开的演示文稿
                presentation = pptApplication.ActivePresentation;
                //当前总共的幻灯片数量
                slides = presentation.Slides;
                slidescount = slides.Count;
                //获取当前幻灯片
                try
                {
                    // The normal view's selection gives the current slide; when no such selection
                    // exists, the slide showing in the first slide show window is used.
                    slide = slides[pptApplication.ActiveWindow.Selection.SlideRange.SlideNumber];
                }
                catch
                {
                    slide = pptApplication.SlideShowWindows[1].View.Slide;
                }
                _pptSlideInfo.PPTSlideIndex = slide.SlideIndex;//打开时所在的幻灯片

                if (axEDOffice1 == null || axEDOffice1.IsOpened() == false)
                    return;

                // Order matters: jump to the requested page (when it is one of the slides), export
                // images (which also sizes the draw board), replay cached animation steps, then
                // report failure if no images exist.
                if (documentInfo.PageChange.NumberPage > 0 && documentInfo.PageChange.NumberPage <= slidescount)
                {
                    PptSpecificView(documentInfo.PageChange.NumberPage);
                }
                ConventPPTToImage(documentInfo);
                // Replays cached animation steps only when the requested page equals the page
                // stored at the last close; requesting page 0 matches only a cache whose stored
                // slide is 0.
                GoToSlideIndex(fileName, documentInfo.PageChange.NumberPage);
                VerifyFileToImageStatu();
            }
        }

        /// <summary>
        /// 验证文件生成图片状态
        /// </summary>
        private void VerifyFileToImageStatu()
        {
            var DicImagePath = Path.Combine(Environment.CurrentDirectory, FilePathConstant.Temp.ToString(), "PPT", Path.GetFileNameWithoutExtension(_fileName));
            var directory = new DirectoryInfo(DicImagePath);
            if (!directory.Exists || directory.GetFiles().Count() == 0)
            {

                //上课发送结束确认失败信号
                MessageSendBackEvent("Fail", "95");
            }

        }

        /// <summary>
        /// PPT转换为Image
        /// </summary> 
        public void ConventPPTToImage(DocumentInfo documentInfo)
        {
            // Any export or sizing error is only logged; VerifyFileToImageStatu then reports
            // failure if no image got written.
            try
            {
                var DicImagePath = Path.Combine(Environment.CurrentDirectory, FilePathConstant.Temp.ToString(), "PPT", Path.GetFileNameWithoutExtension(_fileName));
                var directory = new DirectoryInfo(DicImagePath);

                // Slides are exported when the image folder is missing, or always when the request
                // sets IsSendImage to 1; otherwise the existing images are reused.
                if (!directory.Exists || documentInfo.IsSendImage == 1)
                {
                    if (!directory.Exists)
                    {
                        directory.Create();
                    }
                    var pptImageInfo = new PPTSingleImageInfo();
                    pptImageInfo.PPTTotalCount = slides.Count;
                    pptImageInfo.GuidName = _fileName;
                    pptImageInfo.UUID = FlyweightUUID.CatchUUID(_fileName, null);
                    for (int index = 1; index <= slides.Count; index++)
                    {
                        // Slide n is written as "n.jpg", so image names match 1-based page
                        // numbers; width and height are passed as 0.
                        slides[index].Export(Path.Combine(DicImagePath, string.Format("{0}.jpg", index.ToString())), "jpg", 0, 0);

                        if (PPTNewSingleImageHandler != null)
                        {
                            pptImageInfo.PPTCurrentPage = index;
                            pptImageInfo.ImageName = string.Format("{0}.jpg", index.ToString());
                            PPTNewSingleImageHandler(pptImageInfo);
                        }

                    }

                }
                // Runs even when nothing was exported, so reused images still set the draw board
                // size.
                GetPPTIamgeSize(_fileName);
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("PPT转换图片出错", ex);
            }

        }



        /// <summary>
        /// 文档视图改变管理器
        /// </summary>  
        /// <param name="fileName"></param>
        /// <param name="documentInfo"></param>
        public void DocumentViewChangeManager(String fileName, DocumentInfo documentInfo)
        {
            //如果当前是PPT操作
            if (DocumentType.PPT == DocumentChecks.DocumentCheck(fileName))
            {
                //PPT上一页
                if (documentInfo.PageChange.PptPreviousPage == 1)
                {
                    // Previous, next and a numbered jump can all appear in one request and are
                    // applied in that order, each starting from the slide the one before left.
                    PptPreviouView();
                }

                //PtT下一页
                if (documentInfo.PageChange.PptNextPage == 1)
                {
                    PptNextView();
                }
                //frame_date.NumberPage,是请求的页面信号
                if (documentInfo.PageChange.NumberPage != 0 && documentInfo.PageChange.NumberPage > 0 && documentInfo.PageChange.NumberPage <= slidescount)
                {
                    // A jump is taken only for pages 1 to slidescount; 0 means no jump and larger
                    // numbers are ignored.
                    PptSpecificView(documentInfo.PageChange.NumberPage);
                }

                // Reports the slide now showing; a next-page request has already sent one report
                // from PptNextView, so the sender gets it twice.
                SendChangePageMessage(slide.SlideIndex);
            }
        }

        /// <summary>
        /// 关闭当前文档
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="documentInfo"></param>
        public void CloseDocument(String fileName, DocumentInfo documentInfo)
        {
            // Stores the slide and step count under the file name so that reopening at the same
            // page can replay the steps.
            CacheSlideFrameCount.CatcheCount(_fileName, _pptSlideInfo);
            Console.WriteLine($"记录PPT上一帧动画数据filename:{_fileName}slide:{_pptSlideInfo.PPTSlideIndex}count:{_pptSlideInfo.PPTSlideCount}");
            LoggerUtil.GetInstance().InfoFormat("记录PPT上一帧动画数据filename:{0}slide:{1}count:{2}",_fileName,_pptSlideInfo.PPTSlideIndex,_pptSlideInfo.PPTSlideCount);
            // Stops Office and its process; the cached state above must be taken before this.
            CloseDocumentView();
        }

        /// <summary>
        /// 文档关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OfficeDocementView_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The event is static, so without this the main form would keep calling into a closed
            // form.
            MainForm.DisconCloseDocumentViewEventHandler -= CloseDocumentView;
            if (OfficeFormCloseEvent != null)
                OfficeFormCloseEvent();
        }

        /// <summary>
        /// 激活时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OfficeDocementView_Activated(object sender, EventArgs e)
        {
            // Recomputes the fitted image size and rebuilds the draw board each time the form is
            // activated, following any size change of the control.
            ZoomScale();

        }

        /// <summary>
        /// 加载窗体时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OfficeDocementView_Load(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Maximized;
            ShowInTaskbar = true;
            // Subscribed on Load, so only documents opened after the form loads are adjusted.
            axEDOffice1.DocumentOpened += axEDOffice1_DocumentOpened;
        }

        private void axEDOffice1_DocumentOpened(object sender, EventArgs e)
        {
            string id = axEDOffice1.GetCurrentProgID();
            // The view type depends on the hosting application: Word gets one paging mode, Excel
            // gets another, and other applications keep the control's default.
            if (id.Equals("Word.Application"))
            {
                axEDOffice1.SwitchViewType((int)CalvaNex.Utility.ViewTypes.validPaging);
            }
            else if (id.Equals("Excel.Application"))
            {
                axEDOffice1.SwitchViewType((int)CalvaNex.Utility.ViewTypes.pageContinuity);
            }


            // Applies to every document type opened in the control.
            axEDOffice1.DisableViewRightClickMenu(true);
        }

        /// <summary>
        /// 开始幻灯片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AxEDOffice1_SlideShowBegin(object sender, EventArgs e)
        {
            if (MessageSendBackEvent != null)
            {
                MessageSendBackEvent("BeginShow", "05");
                // Records the show start for this file, but only when someone listens to
                // MessageSendBackEvent.
                FlyweightPPTOperate.CatchPPTOperate(_fileName, CalvaNex.Strings.Enums.PPTOperate.BeginShow.ToString());
            }

        }

        /// <summary>
        /// 下一页幻灯片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AxEDOffice1_SlideShowNextSlide(object sender, EventArgs e)
        {
            if (MessageSendBackEvent != null)
            {
                // Only logs a timestamped page change; nothing is sent.
                LoggerUtil.GetInstance().InfoFormat("{0}:=>{1}", DateTime.Now, "PageChange");
            }
        }

        /// <summary>
        /// PPT上一页
        /// </summary>                                                                                 
        private void PptPreviouView()
        {
            // On slide 1 slideIndex becomes 0: nothing moves and no step is recorded.
            slideIndex = slide.SlideIndex - 1;
            if (slideIndex >= 1)
            {
                try
                {
                    // Selecting slide n in the deck moves the normal view; if this fails, the
                    // slide show is stepped back one step instead and the slide it then shows is
                    // read.
                    slide = slides[slideIndex];
                    slides[slideIndex].Select();
                }
                catch
                {

                    pptApplication.SlideShowWindows[1].View.Previous();
                    slide = pptApplication.SlideShowWindows[1].View.Slide;

                }
            }
            // Type 0 takes one off the step count when the slide is unchanged and resets it to 0
            // on a new slide.
            if (slideIndex >= 1)
                StoreSlidexInfo(slide.SlideIndex, 0);
            LoggerUtil.GetInstance().ShowDebugMessage("documentInfo.PageChange.PptPreviousPage == 1:" + slide.SlideIndex.ToString());
        }

        /// <summary>
        /// PPT下一页
        /// </summary>
        private void PptNextView()
        {
            // slideIndex is the current slide, not the next one; the selection below keeps the
            // same slide in the normal view.
            slideIndex = slide.SlideIndex;
            if (slideIndex > slidescount)
            {
                try
                {
                    slide = slides[slideIndex];
                    slides[slideIndex].Select();



                }
                catch
                {

                    // slideIndex never exceeds slidescount in normal use, and unlike the other
                    // branch this one leaves slide as it was.
                    pptApplication.SlideShowWindows[1].View.Next();


                }
            }
            else
            {
                try
                {
                    slide = slides[slideIndex];
                    slides[slideIndex].Select();


                }
                catch
                {

                    // In a slide show one Next either plays the next animation or moves to the
                    // next slide, so the slide is read back to learn which happened.
                    pptApplication.SlideShowWindows[1].View.Next();
                    slide = pptApplication.SlideShowWindows[1].View.Slide;


                }

            }

            // Example: on slide 3 with count 0, a Next that plays an animation leaves slide 3, so
            // the count becomes 1; a Next that reaches slide 4 resets the count to 0.
            StoreSlidexInfo(slide.SlideIndex, 1);
            LoggerUtil.GetInstance().ShowDebugMessage("documentInfo.PageChange.PptNextPage == 1:" + slide.SlideIndex.ToString());
            SendChangePageMessage(slide.SlideIndex);
        }

        /// <summary>
        /// PPT指定页
        /// </summary>
        /// <param name="number"></param>
        private void PptSpecificView(int number)
        {

            Console.WriteLine("PageChanged Event:" + number);
            LoggerUtil.GetInstance().ShowDebugMessage("PageChanged Event:" + number);
            slide = slides[number];
            // The show itself is moved, and msoTrue asks PowerPoint to restart the slide's
            // animations, which is why the step count is set to 0 below.
            pptApplication.SlideShowWindows[1].View.GotoSlide(number, Microsoft.Office.Core.MsoTriState.msoTrue);

            slide = pptApplication.SlideShowWindows[1].View.Slide;
            // The slide is reached with no animation step played.
            _pptSlideInfo.PPTSlideIndex = slide.SlideIndex;
            _pptSlideInfo.PPTSlideCount = 0;
            LoggerUtil.GetInstance().ShowDebugMessage("catch:" + slide.SlideIndex.ToString());

        }

        private void GoToSlideIndex(String fileName, int count)
        {
            // Takes the cached state from the last close of this file, if any, and reads it each
            // time from the cache.
            if (CacheSlideFrameCount.CatcheCount(fileName) != null)
            {
                if (count == CacheSlideFrameCount.CatcheCount(fileName).PPTSlideIndex)
                {
                    LoggerUtil.GetInstance().ShowDebugMessage($"再次打开count {count}");
                    var pptSlideInfo = CacheSlideFrameCount.CatcheCount(fileName);
                    LoggerUtil.GetInstance().ShowDebugMessage($"slide{pptSlideInfo.PPTSlideIndex},count{pptSlideInfo.PPTSlideCount}");
                    // Each PptNextView plays one step and also sends a page report, so replaying 2
                    // steps sends two reports.
                    for (int index = 0; index < pptSlideInfo.PPTSlideCount; index++)
                    {
                        PptNextView();
                        LoggerUtil.GetInstance().ShowDebugMessage($"再次打开执行数{index}");
                    }
                }
            }
        }
        /// <summary>
        /// Keeps _pptSlideInfo in step with the show: type 1 adds a step and any other type removes
        /// one while the slide stays the same; a slide change resets the count. The new index is
        /// always recorded.
        /// </summary>
        private void StoreSlidexInfo(int slideInex, int type)
        {
            if (_pptSlideInfo.PPTSlideIndex == slideInex)
            {
                if (type == 1)
                {
                    _pptSlideInfo.PPTSlideCount += 1;
                }
                else
                {
                    _pptSlideInfo.PPTSlideCount -= 1;
                }

            }
            else
            {
                _pptSlideInfo.PPTSlideCount = 0;
            }
            _pptSlideInfo.PPTSlideIndex = slideInex;
        }
        /// <summary>
        ///  发送PPT页面状态的方法
        /// </summary>
        /// <param name="number"></param>
        private void SendChangePageMessage(int number)
        {
            // Nothing is sent once the control has closed its document or when no one listens.
            if (MessageSendBackEvent != null && axEDOffice1 != null && axEDOffice1.IsOpened())
            {
                // Example: slide 4 gives {"CurrentPageNumber":4}, sent with code "05".
                var value = string.Format("{{\"CurrentPageNumber\":{0}}}", number);
                LoggerUtil.GetInstance().ShowDebugMessage(value);
                MessageSendBackEvent(value, "05");
            }
        }

        /// <summary>
        /// 获取PPT图片尺寸的方法
        /// </summary>
        /// <param name="imageDicPath"></param>
        private void GetPPTIamgeSize(String imageDicPath)
        {
            // The alias lookup result is not used for the path below, which comes from _fileName.
            string guidName = string.Empty;
            if (DicFilePathAlias.DicFileNames.ContainsKey(imageDicPath))
            {
                guidName = DicFilePathAlias.DicFileNames.FirstOrDefault(p => p.Key == imageDicPath).Value;
            }
            var filpath = Path.Combine(Environment.CurrentDirectory, FilePathConstant.Temp.ToString(), "PPT", Path.GetFileNameWithoutExtension(_fileName));
            var imageFile = new DirectoryInfo(filpath);
            // Throws if the folder does not exist; from ConventPPTToImage that error is only
            // logged, and the size stays unchanged.
            FileInfo[] files = imageFile.GetFiles();
            LoggerUtil.GetInstance().Info(string.Format("获取PPT图片尺寸：当前目录{0} 下共有 {1} 个文件", filpath, files.Length));
            foreach (var tempGetImageSize in files)
            {
                // Only the first JPG in the directory listing sets the size; all slides are taken
                // to share it.
                if (tempGetImageSize.Extension == ".jpg")
                {
                    using (var image = Image.FromFile(tempGetImageSize.FullName))
                    {
                        ImageHight = image.Height;
                        ImageWith = image.Width;
                    }
                    LoggerUtil.GetInstance().Info(string.Format("获取到图片尺寸：Width:{0},Height:{1}", ImageWith, ImageHight));
                    break;
                }



            }

            // Rescales with the new image size right away, not waiting for the next activation.
            ZoomScale();

        }
    


    /// <summary>
    /// Fits the slide image into the control keeping its aspect ratio and stores both sizes in
    /// Memory for the draw board. Example: a 1280x720 image in a 933x623 control gives 933/1280 =
    /// 0.73 and 623/720 = 0.87; the width ratio is smaller, so the width is 933 and the height is
    /// round(720 × 0.729) = 525.
    /// </summary>
    private void ZoomScale()
        {
            Memory.FormWidth = axEDOffice1.Width;
            Memory.FormHeight = axEDOffice1.Height;

            if (ImageHight != 0 && ImageWith != 0)
            {
                Memory.LImageWidth = ImageWith;
                Memory.LImageHeight = ImageHight;

                    // The smaller of the two ratios decides: when width has room to spare, height
                    // fills the control and width is scaled with it.
                    if ((double)Memory.FormWidth / Memory.LImageWidth > (double)Memory.FormHeight / Memory.LImageHeight) //宽比大于高比
                    {
                        //按高比计算
                        Memory.ZImageHeight = Memory.FormHeight;
                        var hPercent = Memory.ZImageHeight / (double)Memory.LImageHeight;
                        Memory.ZImageWidth = Convert.ToInt32(Math.Round(Memory.LImageWidth * hPercent));
                    }
                    else
                    {
                        //按宽度计算
                        Memory.ZImageWidth = Memory.FormWidth;
                        var wPercent = Memory.ZImageWidth / (double)Memory.LImageWidth;
                        Memory.ZImageHeight = Convert.ToInt32(Math.Round(Memory.LImageHeight * wPercent));
                    }
                
               

            }

            // Rebuilds the draw board even when the sizes were not updated.
            FormManager.GetInstance().InitDrawBoard();
        }
        #region 2018-12-17 断开自动关闭文档方法

        /// <summary>
        /// 关闭当前文档的方法
        /// </summary>
        private void CloseDocumentView()
        {
            // Also called from the main form's disconnect event, so it must tolerate an already
            // closed document; any error is only logged.
            try
            {
                if (axEDOffice1 != null && axEDOffice1.IsOpened())
                {
                    axEDOffice1.ExitOfficeApp();
                    // Runs after asking the control to exit, so an Office process that stays
                    // behind is also ended.
                    ProcessKiller.KillProcess();
                }
            }
            catch (Exception)
            {
                LoggerUtil.GetInstance().Error("DisconnectionCloseDocumentView中，ppt释放资源失败");
            }
        }

        #endregion



    }
}
