using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 直播画面：记下最近一次收到数据的时间和当前帧的时间；换帧时释放上一帧。
    /// </summary>
    public class LiveImage : PictureBox
    {
        public DateTime LiveLoadTime { get; set; }

        public DateTime LiveTime { get; set; }

        public new Image Image
        {
            get { return base.Image; }
            set
            {
                Image old = base.Image;
                base.Image = value;
                if (old != null && old != value) { old.Dispose(); }
            }
        }
    }
}
