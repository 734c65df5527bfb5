// Stand-in for Microsoft.Office.Interop.Word: the Application coclass and the members the program
// calls, on managed classes. There is no Word here: LibreOffice does its work. ComputeStatistics and
// ExportAsFixedFormat convert the document once with `soffice --headless --convert-to pdf` into a
// temp folder; pdfinfo gives the page count and ExportAsFixedFormat copies that PDF to the asked
// path. Content, Range and ActiveWindow serve only CourseWareToImageHelper.ConvertWordtoImage, which
// nothing calls: they throw.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    [ComImport]
    [Guid("F259F58B-64E2-4304-8480-052F34D28E16")]
    [CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
        bool Visible { get; set; }

        Documents Documents { get; }

        Template NormalTemplate { get; }

        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    [ComImport]
    [Guid("F8B5E33E-3E08-4842-AB8B-3BE4221365AD")]
    public interface Documents
    {
        Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform);
    }

    [ComImport]
    [Guid("88384388-9244-4D8E-8867-C89075DA6950")]
    public interface Document
    {
        Range Content { get; }

        Window ActiveWindow { get; }

        Range Range(ref object Start, ref object End);

        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);

        int ComputeStatistics(WdStatistic Statistic, ref object IncludeFootnotesAndEndnotes);

        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport = false);
    }

    [ComImport]
    [Guid("5C421086-EB6A-4146-894F-D0ECF0ECDCCE")]
    public interface Window
    {
        Selection Selection { get; }
    }

    [ComImport]
    [Guid("A1F5180C-C65B-417D-A16D-A27F8264C7E5")]
    public interface Selection
    {
        Paragraphs Paragraphs { get; }

        Range GoTo(ref object What, ref object Which, ref object Count, ref object Name);
    }

    [ComImport]
    [Guid("039DE3C4-4E49-45C9-BB25-07921693CFAA")]
    public interface Paragraphs
    {
        Paragraph this[int Index] { get; }
    }

    [ComImport]
    [Guid("88DCBD6E-C141-4696-B026-10D25C80EE6B")]
    public interface Paragraph
    {
        Range Range { get; }
    }

    [ComImport]
    [Guid("479C3396-5AAC-4F88-B202-17797EA988C2")]
    public interface Range
    {
        int Start { get; set; }

        int End { get; }

        void CopyAsPicture();

        Range GoToNext(WdGoToItem What);

        int Delete(ref object Unit, ref object Count);
    }

    [ComImport]
    [Guid("9E99F579-BC2A-40A5-A579-4EF435DED07D")]
    public interface Template
    {
        bool Saved { get; set; }
    }

    public enum WdGoToItem
    {
        wdGoToPage = 1
    }

    public enum WdGoToDirection
    {
        wdGoToFirst = 1
    }

    public enum WdStatistic
    {
        wdStatisticPages = 2
    }

    public enum WdExportFormat
    {
        wdExportFormatPDF = 17
    }

    public enum WdSaveFormat
    {
        wdFormatPDF = 17
    }

    public class ApplicationClass : Application
    {
        private readonly DocumentsClass documents = new DocumentsClass();
        private readonly TemplateClass normalTemplate = new TemplateClass();

        public string Name
        {
            get { return "Microsoft Word"; }
        }

        public bool Visible { get; set; }

        public Documents Documents
        {
            get { return documents; }
        }

        public Template NormalTemplate
        {
            get { return normalTemplate; }
        }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            while (documents.Items.Count > 0)
            {
                documents.Items[0].Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
            }
        }
    }

    internal class TemplateClass : Template
    {
        public bool Saved { get; set; }
    }

    internal class DocumentsClass : Documents
    {
        public readonly List<Document> Items = new List<Document>();

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string fileName = Convert.ToString(FileName);
            if (!File.Exists(fileName))
            {
                throw new COMException("Word could not open " + fileName + ".");
            }
            Document document = new DocumentClass(this, Path.GetFullPath(fileName));
            Items.Add(document);
            return document;
        }
    }

    internal class DocumentClass : Document
    {
        private readonly DocumentsClass owner;
        private readonly string fileName;
        private string pdfFolder;
        private string pdfFile;

        public DocumentClass(DocumentsClass owner, string fileName)
        {
            this.owner = owner;
            this.fileName = fileName;
        }

        public Range Content
        {
            get { throw new COMException("Word has no document content here."); }
        }

        public Window ActiveWindow
        {
            get { throw new COMException("Word has no document window here."); }
        }

        public Range Range(ref object Start, ref object End)
        {
            throw new COMException("Word has no document content here.");
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (pdfFolder != null && Directory.Exists(pdfFolder))
            {
                Directory.Delete(pdfFolder, true);
            }
            pdfFolder = null;
            pdfFile = null;
            owner.Items.Remove(this);
        }

        public int ComputeStatistics(WdStatistic Statistic, ref object IncludeFootnotesAndEndnotes)
        {
            return Tool.PdfPageCount(Pdf());
        }

        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport = false)
        {
            File.Copy(Pdf(), OutputFileName, true);
        }

        // The document as PDF, converted by LibreOffice on first use.
        private string Pdf()
        {
            if (pdfFile == null)
            {
                pdfFolder = Path.Combine(Path.GetTempPath(), "CalvaNex.Word." + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(pdfFolder);
                // A profile of its own, so a LibreOffice the user has open doesn't take the job.
                string profile = new Uri(Path.Combine(Path.GetTempPath(), "CalvaNex.soffice")).AbsoluteUri;
                Tool.Run("soffice", "-env:UserInstallation=" + profile + " --headless --convert-to pdf --outdir "
                    + Tool.Quote(pdfFolder) + " " + Tool.Quote(fileName));
                string[] made = Directory.GetFiles(pdfFolder, "*.pdf");
                if (made.Length == 0)
                {
                    throw new COMException("LibreOffice could not convert " + fileName + " to PDF.");
                }
                pdfFile = made[0];
            }
            return pdfFile;
        }
    }
}
