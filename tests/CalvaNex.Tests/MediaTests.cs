using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CalvaNex.PlatForm;
using CalvaNex.Strings;
using CalvaNex.Utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvaNex.Tests
{
    [Collection("App")]
    public class MediaTests
    {
        private readonly App app;
        private readonly int livePort = GlobalConfig.AppSettings.NetworkLive.UDP_Live_Port;
        private readonly string liveAddress = GlobalConfig.AppSettings.NetworkLive.UDP_Live_IPv4Address;
        /// <summary>This machine's address in the settings: the pad's FTP server runs here in the tests.</summary>
        private static readonly IPAddress pcAddress = IPAddress.Parse(GlobalConfig.AppSettings.SuperSocket.IPv4Address);

        public MediaTests(App app)
        {
            this.app = app;
        }

        // Debian's libvlc, to read the state of the player the program made: 3 playing, 4 paused.
        [DllImport("libvlc.so.5")] private static extern int libvlc_media_player_get_state(IntPtr player);
        [DllImport("libvlc.so.5")] private static extern long libvlc_media_player_get_time(IntPtr player);
        [DllImport("libvlc.so.5")] private static extern int libvlc_audio_get_volume(IntPtr player);

        private static Process Ffmpeg(string args)
        {
            return Process.Start(new ProcessStartInfo("ffmpeg", "-hide_banner -loglevel error -y " + args) { UseShellExecute = false });
        }

        /// <summary>A 20-second clip of one colour, as the pad would have sent it, in the download folder.</summary>
        private static string Clip(string colour)
        {
            var path = Path.Combine(Environment.CurrentDirectory, FilePathConstant.DownloadReceiveFile.ToString(), colour + "-" + Guid.NewGuid().ToString("N") + ".avi");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var ffmpeg = Ffmpeg("-f lavfi -i color=c=" + colour + ":size=160x120:rate=10 -t 20 -c:v mjpeg \"" + path + "\""))
            {
                ffmpeg.WaitForExit();
            }
            return path;
        }

        private static string Media(string id, string path, string items)
        {
            return new JObject { ["MediaID"] = id, ["MediaName"] = Path.GetFileName(path), ["MediaPath"] = Path.GetDirectoryName(path), ["KVPItems"] = JObject.Parse("{" + items + "}") }.ToString();
        }

        /// <summary>Whether the middle of what the window shows on the screen is near the colour.</summary>
        private bool Shows(Form form, Color colour)
        {
            var rect = app.Ui(() => Rectangle.Intersect(form.RectangleToScreen(form.ClientRectangle), Screen.PrimaryScreen.Bounds));
            using (var pixel = new Bitmap(1, 1))
            {
                using (var g = Graphics.FromImage(pixel))
                {
                    g.CopyFromScreen(rect.X + rect.Width / 2, rect.Y + rect.Height / 2, 0, 0, new Size(1, 1));
                }
                var c = pixel.GetPixel(0, 0);
                return Math.Abs(c.R - colour.R) < 60 && Math.Abs(c.G - colour.G) < 60 && Math.Abs(c.B - colour.B) < 60;
            }
        }

        private FrmVLCMediaPlayer Player()
        {
            return App.Wait(() => app.OpenForm<FrmVLCMediaPlayer>(), "the player");
        }

        [Fact]
        public void MediaPlaysPausesSeeksSetsTheVolumeAndStopsAndAMissingFileClosesItsPlayer()
        {
            var clip = Clip("red");
            var missing = Path.Combine(Path.GetDirectoryName(clip), "missing.avi");
            var id = Guid.NewGuid().ToString("N");
            using (var pad = app.Login())
            {
                // A missing file's player never shows, and its id plays the clip afterwards.
                pad.Send("10", Media(id, missing, "\"Play\":1"));
                pad.Send("10", Media(id, clip, "\"Play\":1"));
                var started = JObject.Parse(pad.Read("10").Text);
                Assert.Equal(20, (double)started["VideoAllTimes"]);
                Assert.Equal(id, (string)started["UUID"]);
                var form = Player();
                Assert.Equal(Path.GetFileName(clip), app.Ui(() => form.Text));
                App.WaitFor(() => Shows(form, Color.Red), "the clip on the screen");
                var player = app.Ui(() => (IntPtr)typeof(FrmVLCMediaPlayer).GetField("libvlc_media_player", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                pad.Send("10", Media(id, clip, "\"Pause\":1"));
                App.WaitFor(() => libvlc_media_player_get_state(player) == 4, "the pause");
                pad.Send("10", Media(id, clip, "\"Locate\":12,\"Volume\":30,\"Restore\":1"));
                App.WaitFor(() => libvlc_media_player_get_state(player) == 3 && libvlc_media_player_get_time(player) >= 12000 && libvlc_audio_get_volume(player) == 30, "the seek, the volume and the restore");

                // A missing file closes a shown player; neither it nor one the teacher closed is played again.
                pad.Send("10", Media(id, missing, "\"Play\":1"));
                App.WaitFor(() => form.IsDisposed && app.OpenForm<FrmVLCMediaPlayer>() == null, "the player to close");
                pad.Send("10", Media(id, clip, "\"Play\":1"));
                Assert.Equal(id, (string)JObject.Parse(pad.Read("10").Text)["UUID"]);
                form = Player();
                app.Ui(() => { form.Close(); return 0; });
                pad.Send("10", Media(id, clip, "\"Play\":1"));
                Assert.Equal(id, (string)JObject.Parse(pad.Read("10").Text)["UUID"]);
                form = Player();
                pad.Send("10", Media(id, clip, "\"Stop\":1"));
                App.WaitFor(() => form.IsDisposed && app.OpenForm<FrmVLCMediaPlayer>() == null, "the player to stop");
            }
        }

        /// <summary>The pad's FTP server, as far as libvlc asks of it: one file, sent in extended passive mode from where REST says.</summary>
        private static TcpListener Ftp(byte[] file)
        {
            var listener = new TcpListener(pcAddress, 0);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client, file)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(TcpClient client, byte[] file)
        {
            TcpListener data = null;
            int offset = 0;
            using (client)
            using (var reader = new StreamReader(client.GetStream()))
            using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
            {
                try
                {
                    writer.WriteLine("220 ready");
                    for (string line; (line = reader.ReadLine()) != null;)
                    {
                        if (line.StartsWith("USER")) writer.WriteLine("230 logged in");
                        else if (line.StartsWith("TYPE") || line == "EPSV ALL") writer.WriteLine("200 binary, extended passive");
                        else if (line.StartsWith("SIZE")) writer.WriteLine("213 " + file.Length);
                        else if (line == "EPSV")
                        {
                            data = new TcpListener(pcAddress, 0);
                            data.Start();
                            writer.WriteLine("229 passive (|||" + ((IPEndPoint)data.LocalEndpoint).Port + "|)");
                        }
                        else if (line.StartsWith("REST"))
                        {
                            offset = int.Parse(line.Substring(5));
                            writer.WriteLine("350 restarting");
                        }
                        else if (line.StartsWith("RETR"))
                        {
                            writer.WriteLine("150 sending");
                            using (var transfer = data.AcceptTcpClient())
                            {
                                try
                                {
                                    transfer.GetStream().Write(file, offset, file.Length - offset);
                                }
                                catch (IOException)
                                {
                                }
                            }
                            offset = 0;
                            data.Stop();
                            writer.WriteLine("226 sent");
                        }
                        else writer.WriteLine("502 not here");
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        [Fact]
        public void FtpMediaPlaySetsTheAddressTheNextPlayUses()
        {
            var clip = Clip("blue");
            var ftp = Ftp(File.ReadAllBytes(clip));
            File.Delete(clip);
            var id = Guid.NewGuid().ToString("N");
            try
            {
                using (var pad = app.Login())
                {
                    pad.Send("42", "{\"Path\":\"ftp://" + ftp.LocalEndpoint + "/lesson.avi\",\"Name\":\"lesson.avi\"}");
                    pad.Send("10", Media(id, clip, "\"Play\":1"));
                    Assert.Equal(20, (double)JObject.Parse(pad.Read("10").Text)["VideoAllTimes"]);
                    var form = Player();
                    App.WaitFor(() => Shows(form, Color.Blue), "the clip on the screen");
                    pad.Send("10", Media(id, clip, "\"Stop\":1"));
                    App.WaitFor(() => form.IsDisposed && app.OpenForm<FrmVLCMediaPlayer>() == null, "the player to stop");
                }
            }
            finally
            {
                ftp.Stop();
            }
        }

        [Fact]
        public void LivePlaysTheUdpStreamOnTheLivePortAndStops()
        {
            using (var pad = app.Login())
            {
                pad.Send("23", "O");
                var form = App.Wait(() => app.OpenForm<FrmLiveVLC>(), "the live window");
                using (var stream = Ffmpeg("-re -f lavfi -i color=c=lime:size=160x120:rate=10 -t 30 -c:v mpeg2video -f mpegts udp://" + liveAddress + ":" + livePort))
                {
                    App.WaitFor(() => Shows(form, Color.Lime), "the stream on the screen");
                    pad.Send("23", "C");
                    App.WaitFor(() => form.IsDisposed && app.OpenForm<FrmLiveVLC>() == null, "the live window to close");
                    stream.Kill();
                }
            }
        }

        [Fact]
        public void LiveUdpShowsTheFramesSentToTheLivePortAndCloses()
        {
            using (var pad = app.Login())
            using (var udp = new UdpClient())
            {
                pad.Send("22", "{\"Flag\":1}");
                var form = App.Wait(() => app.OpenForm<FrmLive>(), "the live view");
                foreach (var colour in new[] { Color.Red, Color.Blue })
                {
                    using (var image = new Bitmap(64, 48))
                    using (var jpeg = new MemoryStream())
                    {
                        using (var g = Graphics.FromImage(image))
                        {
                            g.Clear(colour);
                        }
                        image.Save(jpeg, ImageFormat.Jpeg);
                        udp.Send(jpeg.ToArray(), (int)jpeg.Length, liveAddress, livePort);
                    }
                    App.WaitFor(() => Shows(form, colour), "the frame on the screen");
                }
                pad.Send("22", "{\"Flag\":2}");
                App.WaitFor(() => form.IsDisposed && app.OpenForm<FrmLive>() == null, "the live view to close");
            }
        }

        [Fact]
        public void SwfMediaOpensAWindowNamingTheCourseFileAndClosesIt()
        {
            using (var pad = app.Login())
            {
                pad.Send("21", "{\"Type\":1,\"FileName\":\"animation.swf\"}");
                var form = App.Wait(() => app.OpenForm<SWFMediaPlayerForm>(), "the SWF window");
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FilePathConstant.COURSE.ToString(), "animation.swf");
                Assert.Contains(path, app.Ui(() => form.Controls.OfType<Label>().Single().Text));
                pad.Send("21", "{\"Type\":2}");
                App.WaitFor(() => form.IsDisposed && app.OpenForm<SWFMediaPlayerForm>() == null, "the SWF window to close");
            }
        }
    }
}
