// Stand-in for O2S.Components.PDFRender4NET's PDFFile, over poppler: PageCount comes from
// `pdfinfo`, and GetPageImage renders one page (0-based index) with `pdftoppm` at the asked dpi
// into a temp PNG, read back into a Bitmap that holds no lock on the (deleted) file.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace O2S.Components.PDFRender4NET
{
    public class PDFFile : IDisposable
    {
        private readonly string fileName;

        private PDFFile(string fileName)
        {
            this.fileName = fileName;
            foreach (string line in Run("pdfinfo", Quote(fileName)).Split('\n'))
            {
                if (line.StartsWith("Pages:", StringComparison.Ordinal))
                {
                    PageCount = int.Parse(line.Substring(6).Trim());
                }
            }
        }

        public int PageCount { get; private set; }

        public static PDFFile Open(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("No such PDF file.", fileName);
            }
            return new PDFFile(Path.GetFullPath(fileName));
        }

        public Bitmap GetPageImage(int pageIndex, float dpi)
        {
            if (pageIndex < 0 || pageIndex >= PageCount)
            {
                throw new ArgumentOutOfRangeException("pageIndex", pageIndex, "The PDF has " + PageCount + " pages.");
            }
            string page = (pageIndex + 1).ToString(CultureInfo.InvariantCulture);
            string target = Path.Combine(Path.GetTempPath(), "CalvaNex.pdfpage." + Guid.NewGuid().ToString("N"));
            try
            {
                Run("pdftoppm", "-f " + page + " -l " + page + " -r " + dpi.ToString(CultureInfo.InvariantCulture)
                    + " -png -singlefile " + Quote(fileName) + " " + Quote(target));
                using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(target + ".png")))
                {
                    using (Image image = Image.FromStream(stream))
                    {
                        return new Bitmap(image);
                    }
                }
            }
            finally
            {
                File.Delete(target + ".png");
            }
        }

        public void Dispose()
        {
        }

        private static string Quote(string argument)
        {
            return "\"" + argument + "\"";
        }

        // Runs a poppler tool and returns what it prints; a failure throws with its message.
        private static string Run(string tool, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(tool, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.CreateNoWindow = true;
            using (Process process = Process.Start(info))
            {
                Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(tool + " failed (" + process.ExitCode + "): " + error.Result.Trim());
                }
                return output;
            }
        }
    }
}
