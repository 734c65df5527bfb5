// Stand-in for Microsoft.Office.Interop.PowerPoint, beside the interfaces given in
// 001_CalvaNex/src/Microsoft: the Application coclass and the members the program calls, on managed
// classes. There is no PowerPoint here. Presentations.Open reads the slide count from the .pptx
// package (a file that is no zip counts one slide); Slide.Export writes a blank white JPEG of the
// asked size. SaveAs serves only PPTHelper.PPTtoImage, which nothing calls: it throws. No slide show
// runs, so SlideShowWindows is empty and ActiveWindow throws, as PowerPoint does without a window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [Guid("1D379B08-5298-4EA9-8058-CA0AFA5BCA5A")]
    [CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
        Presentations Presentations { get; }

        void Quit();
    }

    [ComImport]
    [Guid("135DE2FD-5235-4548-96F2-4889A8ABAA47")]
    public interface Presentations
    {
        Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow);
    }

    [ComImport]
    [Guid("454190D0-FA4D-4B77-A3A5-F6F18E5696EE")]
    public interface Presentation
    {
        Slides Slides { get; }

        void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts);

        void Close();
    }

    [ComImport]
    [Guid("89B1B3F9-5B07-4C6F-B481-451CA4B35279")]
    public interface Slide : _Slide
    {
    }

    [ComImport]
    [Guid("C7F4B8A3-FF8D-48FD-9D6B-AFAD4E14563F")]
    public interface Collection : IEnumerable
    {
        int Count { get; }
    }

    // Only named by the program (a field's type); none of its members is called.
    [ComImport]
    [Guid("624625BD-1CD4-4ACE-9CDB-CC57AE66D822")]
    public interface SlideShowSettings
    {
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsJPG = 17
    }

    public class ApplicationClass : Application
    {
        private readonly PresentationsClass presentations = new PresentationsClass();

        public Presentations Presentations
        {
            get { return presentations; }
        }

        public Presentation ActivePresentation
        {
            get
            {
                if (presentations.Items.Count == 0)
                {
                    throw new COMException("No presentation is open.");
                }
                return presentations.Items[presentations.Items.Count - 1];
            }
        }

        public DocumentWindow ActiveWindow
        {
            get { throw new COMException("PowerPoint has no document window here."); }
        }

        public SlideShowWindows SlideShowWindows
        {
            get { return new SlideShowWindowsClass(); }
        }

        public string Name
        {
            get { return "Microsoft PowerPoint"; }
        }

        public MsoTriState Visible { get; set; }

        public void Quit()
        {
            while (presentations.Items.Count > 0)
            {
                presentations.Items[0].Close();
            }
        }
    }

    internal class PresentationsClass : Presentations
    {
        public readonly List<Presentation> Items = new List<Presentation>();

        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            if (!File.Exists(FileName))
            {
                throw new COMException("PowerPoint could not open " + FileName + ".");
            }
            Presentation presentation = new PresentationClass(this, FileName);
            Items.Add(presentation);
            return presentation;
        }
    }

    internal class PresentationClass : Presentation
    {
        private readonly PresentationsClass owner;
        private readonly SlidesClass slides = new SlidesClass();

        public PresentationClass(PresentationsClass owner, string fileName)
        {
            this.owner = owner;
            int count = 1;
            try
            {
                using (ZipArchive package = new ZipArchive(File.OpenRead(fileName)))
                {
                    count = 0;
                    foreach (ZipArchiveEntry entry in package.Entries)
                    {
                        if (Regex.IsMatch(entry.FullName, @"^ppt/slides/slide\d+\.xml$"))
                        {
                            count++;
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                // Not a zip (say a binary .ppt): read as one slide.
            }
            for (int index = 1; index <= count; index++)
            {
                slides.Items.Add(new SlideClass(index));
            }
        }

        public Slides Slides
        {
            get { return slides; }
        }

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            throw new COMException("PowerPoint can't save as JPG here.");
        }

        public void Close()
        {
            owner.Items.Remove(this);
        }
    }

    internal class SlidesClass : Slides
    {
        public readonly List<Slide> Items = new List<Slide>();

        public int Count
        {
            get { return Items.Count; }
        }

        public Slide this[object Index]
        {
            get
            {
                int index = Convert.ToInt32(Index);
                if (index < 1 || index > Items.Count)
                {
                    throw new COMException("Slides (index " + index + "): out of range.");
                }
                return Items[index - 1];
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    internal class SlideClass : Slide
    {
        public SlideClass(int index)
        {
            SlideIndex = index;
        }

        public int SlideIndex { get; private set; }

        // Selecting a slide shows it in the normal view, of which there is nothing to show here.
        public void Select()
        {
        }

        // A blank white JPEG of ScaleWidth × ScaleHeight.
        public void Export(string FileName, string FilterName, int ScaleWidth = 0, int ScaleHeight = 0)
        {
            using (Bitmap image = new Bitmap(ScaleWidth, ScaleHeight))
            {
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.White);
                }
                image.Save(FileName, ImageFormat.Jpeg);
            }
        }
    }

    internal class SlideShowWindowsClass : SlideShowWindows
    {
        public int Count
        {
            get { return 0; }
        }

        public SlideShowWindow this[int Index]
        {
            get { throw new COMException("No slide show is running."); }
        }

        public IEnumerator GetEnumerator()
        {
            return new SlideShowWindow[0].GetEnumerator();
        }
    }
}
