/*
 * Wraps an AxAcroPDF ActiveX viewer control so a PDF can be opened and moved through page by page,
 * and separately renders every page of a downloaded PDF to JPEG files. OpenPDF must load a
 * document into the control before the navigation methods have anything to act on.
 * ConvertPDF2Image does not use the control: it reads from DownloadReceiveFile under the current
 * directory and writes images under ImageOfDownloadFile.
 */
using AxAcroPDFLib;
using O2S.Components.PDFRender4NET;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
namespace CalvaNex.Utility
{
    /// <summary>
    /// PDF格式
    /// </summary>
    public class PDFHelper
    {
        /// <summary>
        /// PDF 读取使用的类
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string lpszLongPath,
                   [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszShortPath,
                   uint cchBuffer);




        /// <summary>
        /// 打开PDF
        /// </summary>
        public static void OpenPDF(AxAcroPDF axAcroPDF, string FilePath)
        {
            // GetShortPathName returns 0 when it fails, for example when the path does not exist.
            // Only that return value is used here, so the short path written into this buffer is
            // never read, and the control is given the original long path.
            StringBuilder strbuf = new StringBuilder(4089);
            uint retVal = (uint)strbuf.Capacity;
            if (GetShortPathName(FilePath, strbuf, retVal) != 0)
            {
                axAcroPDF.LoadFile(FilePath);
            }
            else
            {
                // A missing file is reported only through this message box; no exception reaches
                // the caller.
                MessageBox.Show("未找到文件");
            }
        }
        /// <summary>
        /// PDF跳转至上一页
        /// </summary>
        public void PDFGoToPriview(AxAcroPDF axAcroPDF)
        {
            // Like the other page moves below, this acts on whatever document was last loaded into
            // the control through OpenPDF.
            axAcroPDF.gotoPreviousPage();
        }
        /// <summary>
        /// PDF跳转至下一页
        /// </summary>
        public void PDFGoToNextPage(AxAcroPDF axAcroPDF)
        {
            axAcroPDF.gotoNextPage();
        }
        /// <summary>
        /// PDF跳转至第一页
        /// </summary>
        public void PDFGoToFristPage(AxAcroPDF axAcroPDF)
        {
            axAcroPDF.gotoFirstPage();
        }
        /// <summary>
        /// PDF跳转至末尾一页
        /// </summary>
        public void PDFGoToEndPage(AxAcroPDF axAcroPDF)
        {
            axAcroPDF.gotoLastPage();
        }
        /// <summary>
        /// PDF制定跳转
        /// </summary>
        public static void PDFGoToAppointPage(AxAcroPDF axAcroPDF, int PageNumber)
        {
            // PageNumber is passed straight to the control with no range check here.
            axAcroPDF.setCurrentPage(PageNumber);
        }

        /// <summary>
        /// 清晰度类
        /// </summary>
        public enum Definition
        {
            /// <summary>
            /// Ten levels numbered 1 to 10. If a level is passed as DeNumber to ConvertPDF2Image,
            /// the render resolution argument is 56 times the level, so Five gives 280.
            /// </summary>
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5,
            Six = 6,
            Seven = 7,
            Eight = 8,
            Nine = 9,
            Ten = 10
        }
        /// <summary>
        /// 将PDF文档转换为图片的方法 
        /// </summary>
        /// <param name="pdfInputPath">PDF文件名</param>
        public void ConvertPDF2Image(string pdfInputPath, ImageFormat imageFormat, int DeNumber)
        {
            // pdfInputPath is a name relative to DownloadReceiveFile, so "a.pdf" becomes <current
            // dir>\DownloadReceiveFile\a.pdf.
            string pdfPath = Environment.CurrentDirectory + "\\DownloadReceiveFile\\" + pdfInputPath;

            Stream s = new FileStream(pdfPath, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(s);
            string txt = sr.ReadToEnd();
            sr.Close();
            // Counts page objects by matching "/Type /Page" followed by any character except 's'.
            // This excludes the "/Pages" tree nodes.
            Regex regx = new Regex(@"/Type\s*/Page[^s]");
            MatchCollection matches = regx.Matches(txt);//获取匹配集合
            int startPageNum = 1;
            int endPageNum = matches.Count;
            PDFFile pdfFile = PDFFile.Open(pdfPath);
            if (startPageNum <= 0)
                startPageNum = 1;
            // The renderer's PageCount replaces the regex count whenever the two differ, so the
            // loop ends at PageCount.
            if (endPageNum != pdfFile.PageCount)
                endPageNum = pdfFile.PageCount;
            if (startPageNum > endPageNum)
            { startPageNum = endPageNum; endPageNum = startPageNum; }
            // This is the upper-cased text after the last dot, so "Report.v2.pdf" gives "PDF". A
            // name without a dot gives the whole name upper-cased, because LastIndexOf returns -1.
            var suffixName = pdfInputPath.Substring(pdfInputPath.LastIndexOf(".") + 1, pdfInputPath.Length - pdfInputPath.LastIndexOf(".") - 1).ToUpper();
            string pictureName = Path.GetFileNameWithoutExtension(pdfInputPath);
            // Images go to ImageOfDownloadFile\<EXT>\<name>\. The trailing backslash lets page
            // file names be appended to the folder directly.
            DirectoryInfo folder = new DirectoryInfo(Environment.CurrentDirectory + "\\ImageOfDownloadFile\\" + suffixName + "\\" + pictureName + "\\");
            if (!folder.Exists)
                folder.Create();
            for (int i = startPageNum; i <= endPageNum; i++)
            {
                // Page numbers run from 1 here, but the renderer's page index starts at 0.
                // DeNumber 5 gives a resolution argument of 280.
                Bitmap pageImage = pdfFile.GetPageImage(i - 1, 56 * DeNumber);
                pageImage.Save(folder + pictureName + "(" + i + ")" + ".Jpeg", System.Drawing.Imaging.ImageFormat.Jpeg);
                pageImage.Dispose();
            }
            // Releases the renderer's hold on the PDF once every page image has been saved and
            // disposed.
            pdfFile.Dispose();
        }
    }
}
