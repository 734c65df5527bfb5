using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// libvlc 3 调用封装（Windows 下为 libvlc.dll，Linux 下经 .config 的 dllmap 映射到 libvlc.so.5）。
    /// 时间单位为秒：时长为 double 秒，定位为整数秒。
    /// </summary>
    public static class VLCMediaPlayerClass
    {
        private const string LibVlc = "libvlc";
        private const long SeekStepMs = 10000; // 快进快退步长 10 秒

        private static double duration;       // 最近一次播放的媒体时长（秒）
        private static IntPtr durationPlayer; // 时长未知时（网络媒体）由 Duration() 向它询问

        private static bool IsX11 { get { return Environment.OSVersion.Platform == PlatformID.Unix; } }

        // libvlc 的字符串参数为 UTF-8
        private static byte[] Utf8(string s) { return Encoding.UTF8.GetBytes(s + "\0"); }

        public static IntPtr Create_Media_Instance()
        {
            string[] args = IsX11 ? new[] { "--no-video-title-show", "--no-xlib" } : new[] { "--no-video-title-show" };
            return libvlc_new(args.Length, args);
        }

        public static IntPtr Create_MediaPlayer(IntPtr instance, IntPtr hwnd)
        {
            IntPtr player = libvlc_media_player_new(instance);
            // X11 下 Control.Handle 即 X 窗口 id
            if (IsX11) { libvlc_media_player_set_xwindow(player, (uint)hwnd.ToInt64()); }
            else { libvlc_media_player_set_hwnd(player, hwnd); }
            return player;
        }

        public static bool MediaPlayer_IsPlaying(IntPtr player)
        {
            return libvlc_media_player_is_playing(player) != 0;
        }

        public static bool Local_Media_Play(IntPtr instance, IntPtr player, string path)
        {
            return Play(player, libvlc_media_new_path(instance, Utf8(path)), true);
        }

        public static bool NetWork_Media_Play(IntPtr instance, IntPtr player, string url)
        {
            return Play(player, libvlc_media_new_location(instance, Utf8(url)), false);
        }

        // 本地文件在播放前解析出时长；网络媒体不在此解析（会阻塞或抢占端口），时长留待 Duration()
        private static bool Play(IntPtr player, IntPtr media, bool parse)
        {
            if (parse) { libvlc_media_parse(media); }
            long ms = parse ? libvlc_media_get_duration(media) : 0;
            libvlc_media_player_set_media(player, media);
            libvlc_media_release(media);
            if (libvlc_media_player_play(player) != 0) { return false; }
            duration = ms / 1000.0;
            durationPlayer = player;
            return true;
        }

        public static bool MediaPlayer_Stop(IntPtr player)
        {
            libvlc_media_player_stop(player);
            return true;
        }

        public static void MediaPlayer_Pause(IntPtr player)
        {
            libvlc_media_player_set_pause(player, 1);
        }

        // 暂停中则继续，播放已结束则从头再播
        public static void MediaPlayer_Restore(IntPtr player)
        {
            libvlc_media_player_play(player);
        }

        public static double GetMediaDuration(IntPtr instance, IntPtr player)
        {
            return libvlc_media_player_get_length(player) / 1000.0;
        }

        /// <summary>
        /// 最近一次播放的媒体时长（秒）。解析不出时长的（网络媒体）等播放器打开后取其长度，最多约 3 秒。
        /// </summary>
        public static double Duration()
        {
            for (int i = 0; i < 30 && duration <= 0 && durationPlayer != IntPtr.Zero && libvlc_media_player_get_state(durationPlayer) < 5; i++)
            {
                Thread.Sleep(100);
                duration = libvlc_media_player_get_length(durationPlayer) / 1000.0;
            }
            return duration;
        }

        public static void MediaPlayer_Locate(IntPtr player, long seconds)
        {
            libvlc_media_player_set_time(player, seconds * 1000);
        }

        public static void MediaPlayer_Volume(IntPtr player, int volume)
        {
            libvlc_audio_set_volume(player, volume);
        }

        public static void MediaPlayer_Rewind(IntPtr player)
        {
            libvlc_media_player_set_time(player, libvlc_media_player_get_time(player) - SeekStepMs);
        }

        public static void MediaPlayer_FastForward(IntPtr player)
        {
            libvlc_media_player_set_time(player, libvlc_media_player_get_time(player) + SeekStepMs);
        }

        public static void Release_MediaPlayer(IntPtr player)
        {
            if (player == durationPlayer) { durationPlayer = IntPtr.Zero; }
            libvlc_media_player_release(player);
        }

        public static void Release_Media_Instance(IntPtr instance)
        {
            libvlc_release(instance);
        }

        #region libvlc 3
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libvlc_new(int argc, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] argv);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_release(IntPtr instance);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libvlc_media_new_path(IntPtr instance, byte[] path);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libvlc_media_new_location(IntPtr instance, byte[] mrl);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_parse(IntPtr media);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern long libvlc_media_get_duration(IntPtr media);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_release(IntPtr media);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libvlc_media_player_new(IntPtr instance);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_release(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_set_media(IntPtr player, IntPtr media);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_set_xwindow(IntPtr player, uint drawable);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_set_hwnd(IntPtr player, IntPtr drawable);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern int libvlc_media_player_play(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_set_pause(IntPtr player, int doPause);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_stop(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern int libvlc_media_player_is_playing(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern int libvlc_media_player_get_state(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern long libvlc_media_player_get_length(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern long libvlc_media_player_get_time(IntPtr player);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_set_time(IntPtr player, long time);
        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern int libvlc_audio_set_volume(IntPtr player, int volume);
        #endregion
    }
}
