/*
 * Turns downloaded courseware files into numbered page images on disk. Word documents take one of
 * two routes. The direct route copies each page to the clipboard as an enhanced metafile and
 * rasterises it. The other route has Word or WPS export a PDF, which ConvertPDFtoImage then
 * renders page by page. PowerPoint decks export each slide as a JPEG. Inputs are read from
 * DownloadReceiveFile under the current directory and images land in subfolders of
 * ImageOfDownloadFile; page counts are reported to CachePageCount, and the PDF and WPS routes stop
 * early when a count exceeds the configured MaxPages.
 */
using System;
using System.IO;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Interop.Word;
using O2S.Components.PDFRender4NET;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;
using CalvaNex.Strings;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace CalvaNex.Utility
{
    /// <summary>
    /// Every method is static and the class keeps no fields of its own; state that outlives a call
    /// lives in CachePageCount and DicFilePathAlias.
    /// </summary>
    public class CourseWareToImageHelper
    {

        /// <summary>
        /// Renders a Word file to one JPEG per page under ImageOfDownloadFile\WORD\&lt;name&gt;,
        /// working on a .tmp copy in the application base directory so the downloaded file itself
        /// is never opened by Word; the copy is deleted on every exit path.
        /// </summary>
        public static void ConvertWordtoImage(string fileName)
        {
            string sourcePath = Environment.CurrentDirectory + "\\DownloadReceiveFile\\" + fileName;
            string targetPath = AppDomain.CurrentDomain.BaseDirectory + Path.GetFileName(sourcePath) + ".tmp";
            // Overwrite is allowed so a leftover copy from an earlier run does not make File.Copy
            // throw.
            File.Copy(sourcePath, targetPath, true);
            //图片集合
            List<Bitmap> imageList = new List<Bitmap>();
            Word.Application wordApp = new Word.Application(); //创建Application对象
            wordApp.Visible = false;
            object nothing = System.Reflection.Missing.Value;
            try
            {
                // The third argument false opens the copy writable, which the loop needs because
                // it deletes pages from it.
                Word.Document myword = wordApp.Documents.Open(targetPath, nothing, false, nothing, nothing, nothing, nothing, nothing, nothing, nothing, nothing, nothing, nothing, nothing, nothing, nothing);

                //每页文档存储 ，以便生成图片
                bool IsLastPages = false;
                // Each pass captures what remains of the document, then deletes its current first
                // page, so the next capture begins at the following page; the loop ends after the
                // pass in which the first page is also the last one.
                while (IsLastPages == false)
                {

                    // The whole remaining content goes to the clipboard as a picture; it is read
                    // back below as an enhanced metafile through MetafileHelper rather than from
                    // the data object.
                    myword.Content.CopyAsPicture();

                    IDataObject data = Clipboard.GetDataObject();
                    if (data.GetDataPresent(DataFormats.MetafilePict))
                    {
                        data.GetData(DataFormats.MetafilePict);
                        // IntPtr.Zero as owner makes OpenClipboard associate the clipboard with
                        // the current task instead of a window.
                        System.Drawing.Imaging.Metafile mf = MetafileHelper.GetEnhMetafileOnClipboard(IntPtr.Zero);
                        //创建Bitmap
                        int[] tempsize = DrawingHelper.GetImageSize(mf.Width, mf.Height, 1280, 720);
                        Bitmap bitmap = new Bitmap(tempsize[0], tempsize[1]);
                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                            g.Clear(Color.White);
                            g.CompositingQuality = CompositingQuality.Default;
                            g.DrawImage(mf, 0, 0, bitmap.Width, bitmap.Height);
                        }
                        mf.Dispose();
                        imageList.Add(bitmap);
                        // Clearing after each capture stops the next pass's format check from
                        // finding this page's picture again.
                        Clipboard.Clear();
                    }
                    object item = WdGoToItem.wdGoToPage;
                    object what = WdGoToDirection.wdGoToFirst;
                    object count = "1";
                    // Moves the selection to page 1, which after earlier deletions is the first
                    // remaining page.
                    myword.ActiveWindow.Selection.GoTo(ref item, ref what, ref nothing, ref count);
                    Word.Range pageRange = myword.ActiveWindow.Selection.Paragraphs[1].Range;
                    // The code treats an unchanged start after GoToNext as meaning there is no
                    // later page; the deletion end is then stretched to the document end so the
                    // final page is removed too.
                    Word.Range nextPageRange = pageRange.GoToNext(Word.WdGoToItem.wdGoToPage);
                    IsLastPages = pageRange.Start == nextPageRange.Start;
                    if (IsLastPages)
                        nextPageRange.Start = myword.Content.End;
                    //删除此页
                    object begin = pageRange.Start;
                    object end = nextPageRange.Start;
                    // Deleting from one page start to the next removes exactly one page, e.g. with
                    // three pages left the first pass removes page 1 and the old page 2 becomes
                    // page 1.
                    myword.Range(ref begin, ref end).Delete(ref nothing, ref nothing);

                }
                //关闭，不保存
                myword.Close(ref nothing, ref nothing, ref nothing);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(myword);

                string filetype = fileName.Substring(fileName.LastIndexOf(".") + 1, fileName.Length - fileName.LastIndexOf(".") - 1).ToUpper();
                string tempFileName = Path.GetFileNameWithoutExtension(fileName);
                // Images go under the current directory, while the temporary copy sits in the
                // application base directory; the two can differ.
                string savePath = Environment.CurrentDirectory + "\\ImageOfDownloadFile\\WORD\\" + tempFileName;

                DirectoryInfo imgDir = new DirectoryInfo(savePath);
                if (!imgDir.Exists)
                {
                    imgDir.Create();
                }
                // u numbers the files from 1 in capture order, giving 文档1.jpeg, 文档2.jpeg and so
                // on; each bitmap is disposed right after it is saved.
                int u = 0;

                foreach (Bitmap bm in imageList)
                {
                    u++;
                    bm.Save(savePath + "\\" + "文档" + u + ".jpeg", ImageFormat.Jpeg);
                    bm.Dispose();
                }
            }
            catch (Exception e)
            {
                // The copy is deleted here and again in finally; File.Delete does not throw when
                // the file is already gone.
                File.Delete(targetPath);
                throw e;
            }
            finally
            {
                // Word is quit and its COM object released whether or not conversion succeeded, so
                // no hidden Word instance stays running.
                wordApp.Quit(ref nothing, ref nothing, ref nothing);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApp);
                File.Delete(targetPath);
            }



        }

        /// <summary>
        /// Converts a Word-format file with WPS instead of Microsoft Word: WPS exports a PDF beside
        /// the source in DownloadReceiveFile, then ConvertPDFtoImage renders it at the given
        /// quality. Nothing is produced when the page count exceeds MaxPages, though the count is
        /// still cached.
        /// </summary>
        public static void WPSWordToImageByPDF(string fileName, int imageQuality)
        {
            try
            {
                //Parse input file name
                string sourceFilePath = Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile", fileName);

                //Parse output file name
                object outputFilePath = Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile", Path.GetFileNameWithoutExtension(fileName));

                string inputFile = sourceFilePath;
                //Create instance of Word Application 创建Application对象
                dynamic wordApplication = Activator.CreateInstance(Type.GetTypeFromProgID("KWPS.Application")); ;
                // Marking the normal template saved keeps the session from trying to write
                // template changes when it quits.
                wordApplication.NormalTemplate.Saved = true; //不保存NormalTemplate的改变即可:
                wordApplication.Visible = false;

                object nothing = System.Reflection.Missing.Value;

                //Open Word document
                dynamic document = wordApplication.Documents.Open(@inputFile, ref nothing, false, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing);

                // The page count is cached before the limit check, so it is recorded even for
                // documents that are rejected.
                int count = document.ComputeStatistics(WdStatistic.wdStatisticPages, ref nothing);
                Strings.CachePageCount.CatcheCount(fileName, count);
                if (count > GlobalConfig.AppSettings.App.MaxPages)
                {
                    document.Close(ref nothing, ref nothing, ref nothing);
                    wordApplication.Quit();
                    // After Quit, the WPS process is also killed through ProcessKiller, on this
                    // early return, on the normal path and on the error path alike.
                    ProcessKiller.KillWPSWordProcess();
                    return;
                }
                // outputFilePath has no extension, so for lesson.docx the PDF becomes
                // DownloadReceiveFile\lesson.pdf, the name rebuilt below for ConvertPDFtoImage.
                document.ExportAsFixedFormat(outputFilePath + ".pdf", WdExportFormat.wdExportFormatPDF);
                //Close
                document.Close(ref nothing, ref nothing, ref nothing);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(document);
                wordApplication.Quit();
                ProcessKiller.KillWPSWordProcess();

                string tempFileName = Path.GetFileNameWithoutExtension(fileName) + ".pdf";
                ConvertPDFtoImage(tempFileName, ImageFormat.Jpeg, imageQuality);
            }
            catch (Exception e)
            {
                ProcessKiller.KillWPSWordProcess();
                // A bare throw keeps the original stack trace after the process clean-up.
                throw;
            }
        }

        /// <summary>
        /// Same PDF route as the WPS variant but with Microsoft Word, working on a .tmp copy in
        /// DownloadReceiveFile; because Quit and the copy's deletion sit in finally, they also run
        /// after the MaxPages early return.
        /// </summary>
        public static void WordToImageByPDF(string fileName, int imageQuality)
        {
            object nothing = System.Reflection.Missing.Value;

            string sourcePath = Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile", fileName);
            string targetPath = Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile", Path.GetFileName(sourcePath) + ".tmp");
            File.Copy(sourcePath, targetPath, true);

            Word.Application wordApp = new Word.Application(); //创建Application对象
            wordApp.NormalTemplate.Saved = true; //不保存NormalTemplate的改变即可:
            wordApp.Visible = false;
            nothing = System.Reflection.Missing.Value;
            try
            {
                object readOnly = false;

                object fileFormat = targetPath;

                Word.Document wordDoc = wordApp.Documents.Open(ref fileFormat, ref nothing, ref readOnly, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing);
                //Parse output file name

                object outputFilePath = Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile", Path.GetFileNameWithoutExtension(fileName));

                // This creates a directory named after the document, while the PDF itself is
                // written beside it as a file with the same name plus .pdf.
                DirectoryInfo a = new DirectoryInfo(outputFilePath.ToString());

                if (!a.Exists)
                {
                    a.Create();
                }

                //Parse the Word format enum
                WdSaveFormat wdFormatEnum = (WdSaveFormat)Enum.Parse(typeof(WdSaveFormat), "wdFormatPDF");
                int count = wordDoc.ComputeStatistics(WdStatistic.wdStatisticPages, ref nothing);
                Strings.CachePageCount.CatcheCount(fileName, count);
                if (count > GlobalConfig.AppSettings.App.MaxPages)
                {
                    wordDoc.Close(ref nothing, ref nothing, ref nothing);
                    return;
                }
                // The third argument false is OpenAfterExport, so no viewer is launched for the
                // new PDF.
                wordDoc.ExportAsFixedFormat(outputFilePath + ".pdf", WdExportFormat.wdExportFormatPDF, false);
                //Close
                wordDoc.Close(ref nothing, ref nothing, ref nothing);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(wordDoc);





                string tempFileName = Path.GetFileNameWithoutExtension(fileName) + ".pdf";
                // The PDF is rendered while Word is still open and Word is quit only afterwards in
                // finally, so a rendering failure also goes through the catch and finally.
                ConvertPDFtoImage(tempFileName, ImageFormat.Jpeg, imageQuality);
            }
            catch (Exception e)
            {
                File.Delete(targetPath);
                throw e;
            }
            finally
            {
                wordApp.Quit(ref nothing, ref nothing, ref nothing);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApp);
                File.Delete(targetPath);
            }
        }

        /// <summary>
        /// Exports each slide of a PowerPoint file as &lt;number&gt;.jpg under the folder named by
        /// FilePathConstant.ImageofDownloadFile, then PPT, then imageDicName, and records which
        /// folder holds the images for fileName.
        /// </summary>
        public static void ConvertPPTtoImage(string fileName, string imageDicName, string uuid)
        {
            System.Console.WriteLine("{0} = >{1} 转换图片", fileName, DateTime.Now);
            string sourcePath = Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile", fileName);
            string filetype = fileName.Substring(fileName.LastIndexOf(".") + 1, fileName.Length - fileName.LastIndexOf(".") - 1).ToUpper(); //文件类型


            string tempFileName = Path.GetFileNameWithoutExtension(fileName);

            string savePath = Path.Combine(Environment.CurrentDirectory, FilePathConstant.ImageofDownloadFile.ToString(), "PPT", imageDicName);
            DirectoryInfo imgDir = new DirectoryInfo(savePath);
            if (!imgDir.Exists)
            {
                imgDir.Create();
            }
            Microsoft.Office.Interop.PowerPoint.Application pptApplication = null;
            Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation = null;
            object missing = System.Reflection.Missing.Value;
            try
            {
                //打开Power Point
                pptApplication = new Microsoft.Office.Interop.PowerPoint.Application(); ;
                // Opened read-only, as a titled presentation and without a window, so the deck is
                // not changed and nothing is shown.
                pptPresentation = pptApplication.Presentations.Open(sourcePath,
                    MsoTriState.msoCTrue,
                    MsoTriState.msoFalse,
                    MsoTriState.msoFalse);

                Slides slds = pptPresentation.Slides;
                if (pptPresentation != null)
                {
                    //设置图片清晰度
                    for (int m = 1; m <= slds.Count; m++)
                    {
                        // PowerPoint slides are numbered from 1, and each is exported at 706 by
                        // 536 pixels, e.g. slide 3 becomes 3.jpg.
                        slds[m].Export(Path.Combine(savePath, string.Format("{0}.jpg", m.ToString())), "jpg", 706, 536);
                    }
                }
                // Adding or overwriting keeps one entry per file name, with the latest folder
                // winning when the same file is converted again.
                if (!DicFilePathAlias.DicFileNames.ContainsKey(fileName))
                {

                    DicFilePathAlias.DicFileNames.Add(fileName, imageDicName);
                }
                else
                {
                    DicFilePathAlias.DicFileNames[fileName] = imageDicName;
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Close and Quit run in finally, so PowerPoint is shut down after a failed export
                // as well.
                if (pptPresentation != null)
                {
                    pptPresentation.Close();
                    pptPresentation = null;
                }
                if (pptApplication != null)
                {
                    pptApplication.Quit();
                    pptApplication = null;
                }
            }
        }



        /// <summary>
        /// 把PDF文件转换成Image(图片)
        /// </summary>
        /// <param name="pdfName">pdf文件名</param>
        /// <param name="imageFormat">要转换成图片的格式</param>
        /// <param name="imageQuality">图片的清晰度</param>
        public static void ConvertPDFtoImage(string pdfName, ImageFormat imageFormat, int imageQuality)
        {


            // The PDF is always looked up in DownloadReceiveFile, which is where both Word routes
            // export it.
            string pdfFileName = Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile", pdfName);
            //解析pdf文件流，找到pdf总页数
            var reader = new System.IO.StreamReader(new FileStream(pdfFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read));
            string content = reader.ReadToEnd();
            reader.Close();
            System.Text.RegularExpressions.Regex regSearch = new System.Text.RegularExpressions.Regex(@"/Type\s*/Page[^s]");
            System.Text.RegularExpressions.MatchCollection matchCollection = regSearch.Matches(content);

            //起始页
            int startPageNum = 1;
            //声明pdffile
            PDFFile pdffile = PDFFile.Open(pdfFileName);
            //总页数
            int pageNum = pdffile.PageCount;
            // The count is cached under the PDF's own name, so a Word file converted through PDF
            // gets entries under both its own name and the .pdf name.
            CachePageCount.CatcheCount(pdfName, pageNum);
            if (pageNum > GlobalConfig.AppSettings.App.MaxPages)
            {
                pdffile.Dispose();
                return;
            }
            //如果起始页为0,则设置为1
            if (startPageNum <= 0)
            {
                startPageNum = 1;
            }
            //如果结尾页大于总页数,则把总页数设为结尾页
            if (pageNum > pdffile.PageCount)
            {
                pageNum = pdffile.PageCount;
            }
            //交换起始页和结尾页
            if (startPageNum > pageNum)
            {
                int index = startPageNum;
                startPageNum = pageNum;
                pageNum = index;
            }
            //文件类型
            string filetype = pdfName.Substring(pdfName.LastIndexOf(".") + 1, pdfName.Length - pdfName.LastIndexOf(".") - 1).ToUpper();
            string tempFileName = Path.GetFileNameWithoutExtension(pdfName);



            // The folder is built from the upper-cased extension and the base name, so lesson.pdf
            // saves to ImageOfDownloadFile\PDF\lesson\ and Word files converted through PDF also
            // end up under PDF, not WORD; the trailing separator lets page file names be appended
            // directly.
            string savePath = Path.Combine(Environment.CurrentDirectory, "ImageOfDownloadFile", filetype, tempFileName) + Path.DirectorySeparatorChar;

            DirectoryInfo a = new DirectoryInfo(savePath);
            if (!a.Exists)
            {
                a.Create();
            }
            //循环开始:
            for (int i = startPageNum; i <= pageNum; i++)
            {

                // GetPageImage takes a zero-based index while i is a page number, hence i - 1; the
                // second argument scales with imageQuality, e.g. quality 4 gives 200.
                System.Drawing.Bitmap bitmap = pdffile.GetPageImage(i - 1, 50 * imageQuality);

                // Pages are saved as 1.jpeg, 2.jpeg and so on, and each bitmap is disposed at once
                // so only one page image is held at a time.
                bitmap.Save(savePath + i + ".jpeg", ImageFormat.Jpeg);
                bitmap.Dispose();
            }
            // The PDFFile is disposed here on the normal path and before the early return above.
            pdffile.Dispose();
        }


        /// <summary>
        /// Thin wrappers over user32 clipboard and gdi32 enhanced-metafile functions; in this class
        /// ConvertWordtoImage calls only GetEnhMetafileOnClipboard.
        /// </summary>
        internal class MetafileHelper
        {
            [DllImport("user32.dll")]
            static extern bool OpenClipboard(IntPtr hWndNewOwner);

            [DllImport("user32.dll")]
            static extern bool EmptyClipboard();

            [DllImport("user32.dll")]
            static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

            [DllImport("user32.dll")]
            static extern IntPtr GetClipboardData(uint uFormat);

            [DllImport("user32.dll")]
            static extern bool IsClipboardFormatAvailable(uint uFormat);

            [DllImport("user32.dll")]
            static extern bool CloseClipboard();

            [DllImport("gdi32.dll")]
            static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

            [DllImport("gdi32.dll")]
            static extern IntPtr CopyEnhMetaFileA(IntPtr hemfSrc, string filename);

            [DllImport("gdi32.dll")]
            static extern bool DeleteEnhMetaFile(IntPtr hemf);

            /// <summary>
            /// 将metafile 放至剪贴板
            /// </summary>
            /// <param name="hWnd"></param>
            /// <param name="mf"></param>
            /// <returns></returns>
            public static bool PutEnhMetafileOnClipboard(IntPtr hWnd, Metafile mf)
            {
                bool bResult = false;
                IntPtr hEMF, hEMF2;

                hEMF = mf.GetHenhmetafile(); // invalidates mf

                if (!hEMF.Equals(new IntPtr(0)))
                {
                    // A copy is handed to SetClipboardData, and the handle taken from mf is
                    // deleted afterwards whether or not the clipboard step worked.
                    hEMF2 = CopyEnhMetaFile(hEMF, new IntPtr(0));
                    if (!hEMF2.Equals(new IntPtr(0)))
                    {
                        if (OpenClipboard(hWnd))
                        {
                            if (EmptyClipboard())
                            {
                                IntPtr hRes = SetClipboardData(14 /*CF_ENHMETAFILE*/, hEMF2);
                                // Success is reported only when SetClipboardData returns the
                                // handle it was given; false also covers a clipboard that could
                                // not be opened or emptied.
                                bResult = hRes.Equals(hEMF2);
                                CloseClipboard();
                            }
                        }
                    }
                    DeleteEnhMetaFile(hEMF);
                }
                return bResult;
            }
            /// <summary>
            /// 从剪贴板获取 metafile 
            /// </summary>
            /// <param name="hWnd"></param>
            /// <returns></returns>
            public static Metafile GetEnhMetafileOnClipboard(IntPtr hWnd)
            {
                // Returns null when the clipboard cannot be opened, holds no enhanced metafile or
                // yields a zero handle, closing the clipboard again in those cases if it was
                // opened.
                if (OpenClipboard(hWnd))
                {
                    uint uFormat = 14;// CF_ENHMETAFILE
                    if (IsClipboardFormatAvailable(uFormat))
                    {
                        IntPtr hEMF, hEMF2;
                        hEMF = GetClipboardData(uFormat);
                        if (!hEMF.Equals(new IntPtr(0)))
                        {
                            // The clipboard still owns hEMF, so a private copy is made for the
                            // Metafile.
                            hEMF2 = CopyEnhMetaFile(hEMF, new IntPtr(0));
                            // The clipboard is closed once the copy is made: until then another
                            // process could empty it and free the handle.
                            CloseClipboard();
                            // Passing true makes the Metafile delete hEMF2 when it is disposed, so
                            // the caller owns the result and should dispose it, as
                            // ConvertWordtoImage does.
                            Metafile mf = new Metafile(hEMF2, true);

                            return mf;
                        }
                    }
                    CloseClipboard();
                }
                return null;
            }

            public static bool IsClipboardFormatAvailableENHMETAFILE(IntPtr hWnd)
            {
                // A false result means either that the format is absent or that the clipboard
                // could not be opened; callers cannot tell the two apart.
                if (OpenClipboard(hWnd))
                {
                    uint uFormat = 14;// CF_ENHMETAFILE
                    bool ret = IsClipboardFormatAvailable(uFormat);
                    CloseClipboard();
                    return ret;
                }
                return false;
            }
            /// <summary>
            /// 将metafile保存至文件
            /// </summary>
            /// <param name="mf"></param>
            /// <param name="filename"></param>
            /// <returns></returns>
            public static bool SaveMetafile(Metafile mf, string filename)
            {
                IntPtr hEMF;
                hEMF = mf.GetHenhmetafile(); // invalidates mf
                if (!hEMF.Equals(new IntPtr(0)))
                {

                    // Given a file name, CopyEnhMetaFileA writes the metafile to that file and
                    // returns a handle to the copy; deleting the handle frees it without removing
                    // the file, and the result depends only on whether that handle was non-zero.
                    IntPtr hOut = CopyEnhMetaFileA(hEMF, filename);
                    DeleteEnhMetaFile(hOut);
                    DeleteEnhMetaFile(hEMF);
                    if (hOut != IntPtr.Zero)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }

        }
    }
}
