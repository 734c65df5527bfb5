// Stand-in for AxEDOfficeLib.AxEDOffice, the ActiveX control that hosts Office inside a form: a
// plain Control (there is no ActiveX or Office here) that shows nothing. OpenPowerPoint keeps the
// file (if it exists) and raises DocumentOpened, SlideShowPlay raises SlideShowBegin, IsOpened and
// GetCurrentProgID tell what is open, and ExitOfficeApp closes it.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxEDOfficeLib
{
    public class AxEDOffice : Control, ISupportInitialize
    {
        private string file;
        private string progID = string.Empty;

        public event EventHandler DocumentOpened;

        public event EventHandler SlideShowBegin;

        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void OpenPowerPoint(string fileName, int flag1, int flag2, int flag3)
        {
            if (!File.Exists(fileName))
            {
                return;
            }
            file = fileName;
            progID = "PowerPoint.Application";
            DocumentOpened?.Invoke(this, EventArgs.Empty);
        }

        public void SlideShowPlay(bool flag)
        {
            if (IsOpened())
            {
                SlideShowBegin?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsOpened()
        {
            return file != null;
        }

        // "PowerPoint.Application" while a presentation is open, "" when nothing is.
        public string GetCurrentProgID()
        {
            return progID;
        }

        public void SwitchViewType(int type)
        {
        }

        public void DisableViewRightClickMenu(bool disable)
        {
        }

        public void ExitOfficeApp()
        {
            file = null;
            progID = string.Empty;
        }
    }
}
