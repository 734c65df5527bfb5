/*
 * Shows a received PDF full screen in a hosted Acrobat control and jumps to a requested page.
 * OpenPDF builds the path in the download folder, turns it into a short path name for the viewer
 * and asks PDFHelper to open it. The page jump is queued on the control's thread. On load the form
 * is maximized, and later resizes keep the viewer 30 pixels smaller than the form in each
 * direction.
 */
using AxAcroPDFLib;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.Utility;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CalvaNex.PlatForm.Service;

namespace CalvaNex.PlatForm
{

    public partial class PdfDocumentView : Form
    {
        /// <summary>
        /// Returns the length of the short form of the path, or 0 when it cannot be made, for
        /// example if the file does not exist.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string lpszLongPath, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszShortPath, uint cchBuffer);

        public PdfDocumentView()
        {
            // An exception from InitializeComponent (the PDF viewer cannot start) reaches the
            // caller, which tells the pad the document did not open.
            try
            {
                InitializeComponent();
            }
            catch (System.Exception)
            {
                throw;
            }

            this.FormBorderStyle = FormBorderStyle.None;
        }

        /// <summary>
        /// 打开PDF文档
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="documentInfo"></param>
        public void OpenPDF(String fileName, DocumentInfo documentInfo)
        {
            try
            {
                string dir = System.IO.Path.Combine(Environment.CurrentDirectory, "DownloadReceiveFile", fileName);
                if (DocumentType.PDF == DocumentChecks.DocumentCheck(fileName))
                {
                    // Buffer for the short path; its capacity is passed as the size limit.
                    StringBuilder ShortPath = new StringBuilder(4089);

                    uint rCode = GetShortPathName(dir, ShortPath, (uint)ShortPath.Capacity);

                    if (rCode != 0)
                    {
                        // The short path gives the viewer a name without spaces or long parts.
                        PDFHelper.OpenPDF(axAcroPDF1, ShortPath.ToString());
                    }
                    else
                    {
                        LoggerUtil.GetInstance().InfoFormat("PDF文件未找到");
                    }
                }

                // Runs even when the name is not a PDF or the file was not found.
                PDFGoToPage(documentInfo.PageChange.NumberPage);
                Activate();
            }
            catch (Exception)
            {
                throw;
            }

        }


        /// <summary>
        /// PDF跳转到指定页
        /// </summary>
        /// <param name="PageNumber"></param>
        public void PDFGoToPage(int PageNumber)
        {
            // Queued on the control's thread, so the jump runs after the current message has been
            // handled, that is after the open request above.
            axAcroPDF1.BeginInvoke(new Action(() => PDFHelper.PDFGoToAppointPage(axAcroPDF1, PageNumber)));
        }

        private void PdfDocumentView_Load(object sender, EventArgs e)
        {
            //修复第一次打开PDF，显示部分窗体的Bug
            WindowState = FormWindowState.Normal;
            // Going through Normal before Maximized makes the form lay out again, so the viewer
            // fills it on the first open.
            WindowState = FormWindowState.Maximized;
            Activate();

            ShowInTaskbar = true;

            // Subscribed only after the first maximize, so the designer layout is not changed
            // before the form is shown.
            this.Resize += PdfDocumentView_Resize;
        }

        private void PdfDocumentView_Resize(object sender, EventArgs e)
        {
            Control formTarget = (Control)sender;

            // Keeps a 30-pixel margin on the right and bottom; the viewer stays at its designer
            // position.
            axAcroPDF1.Height = formTarget.Size.Height - 30;
            axAcroPDF1.Width = formTarget.Size.Width - 30;

            axAcroPDF1.Show();

            Activate();
        }
    }
}
