/*
 * Hosts libvlc playback inside this borderless form. Load creates the libvlc instance and a media
 * player bound to the form's window handle, so Play, Pause, Restore, SetLocate and Volume only
 * work after Load has run. The two Play overloads differ only in playing a local file or a URL.
 * Both show a centred audio panel for ".mp3" files and a maximised window otherwise, and record
 * duration and media only when playback starts. Stop releases both native handles and closes the
 * form, and FormClosed handles the other ways the form can close.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CalvaNex.PlatForm.Models;

namespace CalvaNex.PlatForm
{
    public partial class FrmVLCMediaPlayer : Form
    {
        public MainForm MainInstance { get; set; }

        public MediaInfo CurrentMediaInfo { get; private set; } // 当前播放的视频信息

        /// <summary>
        /// Set from VLCMediaPlayerClass.Duration() after each successful Play.
        /// </summary>
        public double VideoAllTimes = 0;

        // VLC 播放器实例指针
        private nint libvlc_instance = IntPtr.Zero;
        /// <summary>
        /// Both pointers are zero before Load and after Stop, and FormClosed tests the player
        /// pointer to decide whether a release is still owed.
        /// </summary>
        private nint libvlc_media_player = IntPtr.Zero;

        public FrmVLCMediaPlayer()
        {
            InitializeComponent();
            // Centres the panel on the primary screen rather than the form; on a 1920x1080 screen
            // the 552x272 panel gets Left 684 and Top 404.
            this.pnlAudio.Left = Screen.PrimaryScreen.Bounds.Width / 2 - this.pnlAudio.Width / 2;
            this.pnlAudio.Top = Screen.PrimaryScreen.Bounds.Height / 2 - this.pnlAudio.Height / 2;
        }

        private void FrmVLCMediaPlayer_Load(object sender, EventArgs e)
        {
            this.libvlc_instance = VLCMediaPlayerClass.Create_Media_Instance();
            this.libvlc_media_player = VLCMediaPlayerClass.Create_MediaPlayer(libvlc_instance, this.Handle);
        }

        // 播放视频
        public void Play(MediaInfo mediaInfo)
        {
            // The extension check is exact and case-sensitive, so ".MP3" takes the video branch.
            if (mediaInfo.MediaExtensionName == ".mp3")
            {
                this.pnlAudio.Visible = true;
                this.lblAudioName.Text = mediaInfo.MediaName;
                this.WindowState = FormWindowState.Minimized;
            }
            else
            {
                this.pnlAudio.Visible = false;
                this.WindowState = FormWindowState.Maximized;
            }

            // On failure, VideoAllTimes and CurrentMediaInfo keep their previous values.
            if (VLCMediaPlayerClass.Local_Media_Play(this.libvlc_instance, this.libvlc_media_player, mediaInfo.MediaFullName))
            {                
                this.VideoAllTimes = VLCMediaPlayerClass.Duration();
                this.CurrentMediaInfo = mediaInfo;
            }
        }

        // 播放视频
        public void Play(MediaInfo mediaInfo, string url)
        {
            if (mediaInfo.MediaExtensionName == ".mp3")
            {
                this.pnlAudio.Visible = true;
                this.lblAudioName.Text = mediaInfo.MediaName;
                this.WindowState = FormWindowState.Minimized;
            }
            else
            {
                this.pnlAudio.Visible = false;
                this.WindowState = FormWindowState.Maximized;
            }

            if (VLCMediaPlayerClass.NetWork_Media_Play(this.libvlc_instance, this.libvlc_media_player, url))
            {
                this.VideoAllTimes = VLCMediaPlayerClass.Duration();
                this.CurrentMediaInfo = mediaInfo;
            }
        }

        // 停止视频播放
        public void Stop()
        {
            // If stopping fails, nothing is released and the form stays open.
            if (VLCMediaPlayerClass.MediaPlayer_Stop(this.libvlc_media_player))
            {
                this.CurrentMediaInfo = null;

                VLCMediaPlayerClass.Release_MediaPlayer(this.libvlc_media_player);
                VLCMediaPlayerClass.Release_Media_Instance(libvlc_instance);
                // Zeroing both pointers before Close makes FormClosed skip a second release.
                this.libvlc_media_player = this.libvlc_instance = IntPtr.Zero;
                this.Close();
            }
        }

        // 暂停视频播放
        public void Pause()
        {
            // These calls pass the current player pointer as it stands, which is zero after Stop.
            VLCMediaPlayerClass.MediaPlayer_Pause(this.libvlc_media_player);
        }

        // 恢复视频播放
        public void Restore()
        {
            VLCMediaPlayerClass.MediaPlayer_Restore(this.libvlc_media_player);
        }

        // 定位视频播放位置
        public void SetLocate(long time)
        {
            VLCMediaPlayerClass.MediaPlayer_Locate(this.libvlc_media_player, time);
        }

        public void Volume(int volume)
        {
            VLCMediaPlayerClass.MediaPlayer_Volume(this.libvlc_media_player, volume);
        }

        private void FrmVLCMediaPlayer_FormClosed(object sender, FormClosedEventArgs e)
        {
            // MainInstance must be set before the form closes. The entry is keyed by the media ID.
            // Stop() clears CurrentMediaInfo first: when MainForm stops the player it drops the entry
            // itself (CleanAllForm while it enumerates the dictionary), so only a form closed
            // otherwise removes its own entry, and releases the player that Stop() did not.
            if (this.CurrentMediaInfo != null) { MainInstance.ActivedForms.Remove(this.CurrentMediaInfo.MediaID); }
            if (this.libvlc_media_player != IntPtr.Zero)
            {
                VLCMediaPlayerClass.MediaPlayer_Stop(this.libvlc_media_player);
                VLCMediaPlayerClass.Release_MediaPlayer(this.libvlc_media_player);
                VLCMediaPlayerClass.Release_Media_Instance(libvlc_instance);
            }
        }

    }
}
