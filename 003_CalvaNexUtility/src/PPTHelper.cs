/*
 * Drives PowerPoint through COM in two separate ways. The navigation methods move between slides
 * of a presentation held in instance fields. Each first tries to select the target slide in the
 * slides collection; if that throws, it falls back to the first slide-show window's view and reads
 * the shown slide back into the slide field, so the next call starts from there. PPTClose quits
 * the application held in objApp. PPTtoImage uses its own local application and presentation
 * objects to export a downloaded presentation's slides as JPEG images, and closes and quits them
 * in its finally block.
 */
using CalvaNex.Strings;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;

namespace CalvaNex.Utility
{
    public class PPTHelper
    {
        private Microsoft.Office.Interop.PowerPoint.Application objApp;
        private Microsoft.Office.Interop.PowerPoint.Presentation objPresSet;
        private Microsoft.Office.Interop.PowerPoint.SlideShowSettings objSSS;
        /// <summary>
        /// slides, slide and slidescount must be set before any navigation call. slide in
        /// particular is dereferenced at the start of NextSlide and PreviousSlide.
        /// </summary>
        private Slides slides;
        private Slide slide;
        private int slidescount;
        /// <summary>
        /// Holds the last target index computed by NextSlide or PreviousSlide, and is updated even
        /// when the move is refused.
        /// </summary>
        private int slideIndex;
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string lpszLongPath,
        [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszShortPath,
        uint cchBuffer);


        private void ObjApp_SlideShowNextBuild(SlideShowWindow Wn)
        {

        }

        /// <summary>
        /// 播放下一页
        /// </summary>
        public void NextSlide()
        {
            // With slidescount 10 and slide 10 current, the target 11 is past the end, so only a
            // message is shown and slide stays unchanged.
            slideIndex = slide.SlideIndex + 1;
            if (slideIndex > slidescount)
            {
                MessageBox.Show("已经是最后一页了");
                return;
            }
            // slide is reassigned before Select runs, so if Select throws, the catch still
            // overwrites slide with what the show window reports.
            try
            {
                slide = slides[slideIndex];
                slides[slideIndex].Select();
            }
            catch (Exception)
            {
                // This fallback handles a failed Select, for example while a slide show is
                // running: it advances the first slide-show window and reads back the slide now
                // shown.
                objApp.SlideShowWindows[1].View.Next();
                slide = objApp.SlideShowWindows[1].View.Slide;
            }
        }
        /// <summary>
        /// 上一页
        /// </summary>
        public void PreviousSlide()
        {
            slideIndex = slide.SlideIndex - 1;
            // Slide indexes start at 1. From slide 1 the target 0 fails this test, and only a
            // message is shown.
            if (slideIndex >= 1)
            {
                try
                {
                    slide = slides[slideIndex];
                    slides[slideIndex].Select();
                }
                catch (Exception)
                {
                    objApp.SlideShowWindows[1].View.Previous();
                    slide = objApp.SlideShowWindows[1].View.Slide;
                }
            }
            else
            {
                MessageBox.Show("已经是第一页了");
            }
        }

        /// <summary>
        /// 首页显示
        /// </summary>
        public void FristSlide()
        {
            try
            {
                // Select runs before the assignment here, so a failing Select leaves slide to be
                // set from the slide-show view instead.
                slides[1].Select();
                slide = slides[1];
            }
            catch (Exception)
            {
                objApp.SlideShowWindows[1].View.First();
                slide = objApp.SlideShowWindows[1].View.Slide;
            }

        }
        /// <summary>
        /// 尾页显示
        /// </summary>
        public void EndSlide()
        {
            try
            {
                // slidescount is used as the index of the last slide, so it has to equal the
                // number of slides in the collection.
                slides[slidescount].Select();
                slide = slides[slidescount];
            }
            catch (Exception)
            {
                objApp.SlideShowWindows[1].View.Last();
                slide = objApp.SlideShowWindows[1].View.Slide;
            }
        }
        /// <summary>
        /// 指定页数跳转
        /// </summary>
        /// <param name="number">页数</param>
        public void GoToSlide(int number)
        {
            // Out-of-range numbers such as 0 or slidescount + 1 are ignored with no message,
            // unlike NextSlide and PreviousSlide.
            if (number > 0 && number <= slidescount)
            {
                slide = slides[number];
                try
                {
                    slides[number].Select();
                    slide = slides[number];
                }
                catch (Exception)
                {
                    // The second argument tells the show to reset the slide's animations when
                    // jumping to it.
                    objApp.SlideShowWindows[1].View.GotoSlide(number, MsoTriState.msoTrue);
                    slide = objApp.SlideShowWindows[1].View.Slide;
                }

            }
        }

        public void PPTClose()
        {
            if (objApp != null)
            {
                objApp.Quit();
            }
            // Collecting after Quit lets the runtime release COM wrappers that are no longer
            // referenced.
            GC.Collect();
        }

        /// <summary>
        /// Converts a file in DownloadReceiveFile into JPEG images under ImageOfDownloadFile\PPT\,
        /// named after the file without its extension.
        /// </summary>
        public void PPTtoImage(string filePath)
        {
            string filePathName = System.Environment.CurrentDirectory + "\\DownloadReceiveFile\\" + filePath;

            var suffixName = filePath.Substring(filePath.LastIndexOf(".") + 1, filePath.Length - filePath.LastIndexOf(".") - 1).ToUpper();
            string pictureName = Path.GetFileNameWithoutExtension(filePath);
            DirectoryInfo folder = new DirectoryInfo(Environment.CurrentDirectory + "\\ImageOfDownloadFile\\PPT\\");
            if (!folder.Exists)
                folder.Create();
            // These locals shadow the fields of the same name, so a conversion leaves the
            // navigation state of the instance untouched.
            Microsoft.Office.Interop.PowerPoint.Application objApp = null;
            Microsoft.Office.Interop.PowerPoint.Presentation objPresSet = null;
            object omissing = System.Reflection.Missing.Value;
            try
            {
                Type COMtype = null;

                 // Creates the COM object from a fixed class id and casts it to the PowerPoint
                 // Application interface.
                 COMtype = Type.GetTypeFromCLSID(new Guid("91493441-5A91-11CF-8700-00AA0060263B"));
                objApp = (Microsoft.Office.Interop.PowerPoint.Application)Activator.CreateInstance(COMtype);
                // The presentation is opened read-only, as a titled document, without a window.
                objPresSet = objApp.Presentations.Open(filePathName, MsoTriState.msoTrue,
               MsoTriState.msoFalse, MsoTriState.msoFalse);
                // SaveAs, with the JPG file type resolved by its enum name, exports the slides as
                // images under folder + pictureName.
                if (objPresSet != null)
                {
                    //ppSaveAsJPG
                    objPresSet.SaveAs(folder + pictureName, (Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType)(Enum.Parse(typeof(Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType), "ppSaveAsJPG")), Microsoft.Office.Core.MsoTriState.msoTrue);
                  
                }
            }
            catch (Exception ex)
            {
                // Any failure in creating the application, opening the file or exporting is
                // reported only by this message; the caller gets no exception.
                MessageBox.Show("转换出错");


            }
            finally
            {
                //GC是由系统管理的，但由于ppt是第三方插件需要手动关闭
                if (objPresSet != null)
                {
                    // The presentation is closed before the application quits, and both references
                    // are set to null, so no live COM reference is left to keep PowerPoint
                    // running.
                    objPresSet.Close();
                    objPresSet = null;
                }
                if (objApp != null)
                {
                    objApp.Quit();
                    objApp = null;
                }
                // Collect, wait for finalizers, then repeat. This way, wrappers freed by the first
                // round of finalizers are also collected and release their COM objects.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
          
        }
    }
}
