/*
 * A Windows Forms control that hosts a libvlc player. The constructor creates a libvlc instance
 * and then a media player from that instance and this control's window handle, and keeps both
 * handles in read-only fields. Each playback method passes one or both handles, plus FullName for
 * Play, to VLCMediaPlayerClass. OnPaint fills the control black, and Dispose stops the player and
 * then releases the player before the instance.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    public class VLCMediaPlayer : Control
    {
        /// <summary>
        /// Container built by InitializeComponent and disposed only when Dispose runs with
        /// disposing true.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// VLC media player 版本号
        /// </summary>
        [Category("VLC media player 参数"), Description("VLC media player 版本号")]
        public string VLCVersion { get { return "2.2.4"; } }

        /// <summary>
        /// VLC media player 本地媒体文件完全限定名（文件路径 + 文件名 + 后缀名）
        /// </summary>
        [Category("VLC media player 参数"), Description("VLC media player 本地媒体文件完全限定名")]
        public string FullName { get; set; }

        // libvlc 实例指针
        private readonly nint libvlc_instance = System.IntPtr.Zero;
        // libvlc 播放器指针
        private readonly nint libvlc_media_player = System.IntPtr.Zero;

        /// <summary>
        /// InitializeComponent runs first so that components exists before any native handle is
        /// created.
        /// </summary>
        public VLCMediaPlayer()
        {
            // Reading this.Handle below makes Windows Forms create the window handle if it does
            // not exist yet, so the player always gets a real window.
            this.InitializeComponent();

            // 创建 libvlc 实例
            libvlc_instance = this.libvlc_instance = VLCMediaPlayerClass.Create_Media_Instance();
            // 创建媒体播放器实例
            libvlc_media_player = VLCMediaPlayerClass.Create_MediaPlayer(libvlc_instance, this.Handle);
        }

        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool IsPlaying { get { return VLCMediaPlayerClass.MediaPlayer_IsPlaying(libvlc_media_player); } }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            // A call made while IsPlaying is true does nothing, so a second Play does not restart
            // the media or load a changed FullName; FullName is read only at the moment playback
            // starts.
            if (!this.IsPlaying) { VLCMediaPlayerClass.Local_Media_Play(libvlc_instance, libvlc_media_player, this.FullName); }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            VLCMediaPlayerClass.MediaPlayer_Stop(libvlc_media_player);
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            VLCMediaPlayerClass.MediaPlayer_Pause(libvlc_media_player);
        }

        /// <summary>
        /// 恢复
        /// </summary>
        public void Restore()
        {
            VLCMediaPlayerClass.MediaPlayer_Restore(libvlc_media_player);
        }

        /// <summary>
        /// 获取媒体时长
        /// </summary>
        /// <returns>媒体时长</returns>
        public double GetDuration() { return VLCMediaPlayerClass.GetMediaDuration(libvlc_instance, libvlc_media_player); }

        /// <summary>
        /// 定位进度
        /// </summary>
        /// <param name="time">需要定位的时间</param>
        public void SetLocate(long time)
        {
            // The time value is passed through unchanged with no range check.
            VLCMediaPlayerClass.MediaPlayer_Locate(libvlc_media_player, time);
        }

        /// <summary>
        /// 设置音量大小
        /// </summary>
        /// <param name="volume">音量大小</param>
        public void SetVolume(int volume)
        {
            VLCMediaPlayerClass.MediaPlayer_Volume(libvlc_media_player, volume);
        }

        /// <summary>
        /// 快退
        /// </summary>
        public void FastRewind()
        {
            VLCMediaPlayerClass.MediaPlayer_Rewind(libvlc_media_player);
        }

        /// <summary>
        /// 快进
        /// </summary>
        public void FastForward()
        {
            VLCMediaPlayerClass.MediaPlayer_FastForward(libvlc_media_player);
        }

        /// <summary>
        /// 绘制背景矩形
        /// </summary>
        /// <param name="pe">绘制事件</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Copies the integer client rectangle into a RectangleF. For example, a 640 by 480
            // control gives the rectangle (0, 0, 640, 480).
            System.Drawing.RectangleF r = new System.Drawing.RectangleF(this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width, this.ClientRectangle.Height);
            // Paints the whole client area black.
            pe.Graphics.FillRectangle(System.Drawing.Brushes.Black, r);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing">是否释放资源</param>
        protected override void Dispose(bool disposing)
        {
            // The native stop and release calls below run on both the disposing and the finalizer
            // path.
            if (disposing && (components != null)) { components.Dispose(); }
            // 停止并释放构造时创建的播放器和 libvlc 实例
            VLCMediaPlayerClass.MediaPlayer_Stop(libvlc_media_player);
            // The player is released before the libvlc instance it was created from.
            VLCMediaPlayerClass.Release_MediaPlayer(libvlc_media_player);
            VLCMediaPlayerClass.Release_Media_Instance(libvlc_instance);
            // The base Control is disposed last, after both native handles have been released.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Only creates the container that Dispose frees.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }

        #endregion

    }
}
