// Stand-in for AxAcroPDFLib.AxAcroPDF, the Acrobat reader ActiveX control: a plain Control (there is
// no ActiveX here) that shows nothing. It keeps the file it was given, its page count (pdfinfo) and
// the current page, which the page calls move within 1..count.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace AxAcroPDFLib
{
    public class AxAcroPDF : Control, ISupportInitialize
    {
        private string file;
        private int pageCount;
        private int page;

        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public bool LoadFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }
            file = fileName;
            pageCount = CountPages(fileName);
            page = 1;
            return true;
        }

        public void gotoFirstPage()
        {
            setCurrentPage(1);
        }

        public void gotoLastPage()
        {
            setCurrentPage(pageCount);
        }

        public void gotoNextPage()
        {
            setCurrentPage(page + 1);
        }

        public void gotoPreviousPage()
        {
            setCurrentPage(page - 1);
        }

        public void setCurrentPage(int n)
        {
            if (file != null)
            {
                page = Math.Max(1, Math.Min(n, pageCount));
            }
        }

        // The "Pages:" line of pdfinfo; 1 where pdfinfo can't read the file.
        private static int CountPages(string fileName)
        {
            ProcessStartInfo info = new ProcessStartInfo("pdfinfo", "\"" + fileName + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                process.ErrorDataReceived += delegate { };
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                foreach (string line in output.Split('\n'))
                {
                    int count;
                    if (line.StartsWith("Pages:", StringComparison.Ordinal) && int.TryParse(line.Substring(6).Trim(), out count))
                    {
                        return count;
                    }
                }
            }
            return 1;
        }
    }
}
