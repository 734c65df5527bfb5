// Stand-in for AxAcroPDFLib.AxAcroPDF, the Acrobat reader ActiveX control: a plain Control (there is
// no ActiveX here) that shows nothing, so it has no page to move to.
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxAcroPDFLib
{
    public class AxAcroPDF : Control, ISupportInitialize
    {
        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public bool LoadFile(string fileName)
        {
            return File.Exists(fileName);
        }

        public void gotoFirstPage()
        {
        }

        public void gotoLastPage()
        {
        }

        public void gotoNextPage()
        {
        }

        public void gotoPreviousPage()
        {
        }

        public void setCurrentPage(int n)
        {
        }
    }
}
