using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 直播（VLC）：全屏播放 Pad 推来的流，如 udp://@:61313。Stop 停止播放并关闭窗体。
    /// </summary>
    public class FrmLiveVLC : Form
    {
        // VLC 播放器实例指针，窗体加载后才有（要绑定本窗体的句柄）
        private IntPtr libvlc_instance = IntPtr.Zero;
        private IntPtr libvlc_media_player = IntPtr.Zero;

        public FrmLiveVLC()
        {
            this.BackColor = Color.Black;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.WindowState = FormWindowState.Maximized;
            this.Text = "互动课堂-直播";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.libvlc_instance = VLCMediaPlayerClass.Create_Media_Instance();
            this.libvlc_media_player = VLCMediaPlayerClass.Create_MediaPlayer(libvlc_instance, this.Handle);
        }

        public void Play(string url)
        {
            VLCMediaPlayerClass.NetWork_Media_Play(this.libvlc_instance, this.libvlc_media_player, url);
        }

        public void Stop()
        {
            this.Close();
        }

        // 先停播再释放，窗口销毁前做完
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            VLCMediaPlayerClass.MediaPlayer_Stop(this.libvlc_media_player);
            VLCMediaPlayerClass.Release_MediaPlayer(this.libvlc_media_player);
            VLCMediaPlayerClass.Release_Media_Instance(this.libvlc_instance);
            base.OnFormClosed(e);
        }
    }
}
