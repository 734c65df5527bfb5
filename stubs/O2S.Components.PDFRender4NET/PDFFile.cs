// Stand-in for O2S.Components.PDFRender4NET's PDFFile, over poppler: PageCount comes from
// `pdfinfo`, and GetPageImage renders one page (0-based index) with `pdftoppm` at the asked dpi
// into a temp PNG, read back into a Bitmap that holds no lock on the (deleted) file. The tools run
// through the Office stand-in's Tool, compiled in here.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using Microsoft.Office;

namespace O2S.Components.PDFRender4NET
{
    public class PDFFile : IDisposable
    {
        private readonly string fileName;

        private PDFFile(string fileName)
        {
            this.fileName = fileName;
            PageCount = Tool.PdfPageCount(fileName);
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
            string page = (pageIndex + 1).ToString(CultureInfo.InvariantCulture);
            string target = Path.Combine(Path.GetTempPath(), "CalvaNex.pdfpage." + Guid.NewGuid().ToString("N"));
            try
            {
                Tool.Run("pdftoppm", "-f " + page + " -l " + page + " -r " + dpi.ToString(CultureInfo.InvariantCulture)
                    + " -png -singlefile " + Tool.Quote(fileName) + " " + Tool.Quote(target));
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
    }
}
