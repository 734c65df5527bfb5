using System;
using System.IO;
using CalvaNex.PlatForm.UControl;
using CalvaNex.TransferServer;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using CalvaNex.PlatForm;
using CalvaNex.PlatForm.Models;
using CalvaNex.Strings;
using CalvaNex.Utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvaNex.Tests
{
    [Collection("App")]
    public class StartTests
    {
        private readonly App app;

        public StartTests(App app)
        {
            this.app = app;
        }

        private string Screen()
        {
            return app.Ui(() => App.Texts(app.Form));
        }

        private Control Shown()
        {
            return App.Wait(() => app.Ui(() => app.Field<Panel>("pnlContainer").Controls.Cast<Control>().FirstOrDefault()), "the screen");
        }

        [Fact]
        public void TheProgramStartsOnItsQRCodeAndBroadcastsItsPorts()
        {
            Assert.IsType<QRCodeControl>(app.FirstScreen);
            Assert.NotNull(app.FirstPicture);
            Assert.Contains("版本", Screen());
            Assert.Contains("基站", Screen());
            var settings = GlobalConfig.AppSettings;
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Parse(settings.SuperSocket.BroadcastAddress), settings.SuperSocket.BroadcastPort)))
            {
                udp.Client.ReceiveTimeout = 5000;
                IPEndPoint from = null;
                var message = JObject.Parse(Encoding.UTF8.GetString(udp.Receive(ref from)));
                Assert.Equal(settings.SuperSocket.Port, (int)message["TPort"]);
                Assert.Equal(settings.NetworkLive.UDP_Live_Port, (int)message["UPort"]);
                Assert.Equal(Dns.GetHostName(), (string)message["HostName"]);
            }
        }

        [Fact]
        public void APadIsToldWhichOfficeIsInstalled()
        {
            CacheOfficeOrWpsVersion.IntOfficeVersion = 16;
            try
            {
                using (var pad = app.Connect())
                {
                    Assert.Equal(0, (int)JObject.Parse(pad.Read("13").Text)["VersionType"]);
                }
            }
            finally
            {
                CacheOfficeOrWpsVersion.IntOfficeVersion = 0;
            }
        }

        [Fact]
        public void LoginShowsTheTeacherAndAClassOpensTheClassWindow()
        {
            using (var pad = app.Login("赵老师"))
            {
                App.WaitFor(() => Shown() is SuccControl, "the success screen");
                App.WaitFor(() => Screen().Contains("赵老师"), "the teacher's name");
                pad.Send("03", "{\"cName\":\"五年级一班\",\"students\":[{\"name\":\"王五\",\"sn\":\"S5\",\"sNumber\":\"5\"}]}");
                var attend = App.Wait(() => app.OpenForm<AttendClassForm>(), "the class window");
                Assert.Contains("五年级一班", app.Ui(() => App.Texts(attend)));
                pad.Send("03", "{\"cName\":\"五年级二班\",\"students\":[{\"name\":\"王五\",\"sn\":\"S5\",\"sNumber\":\"5\"}]}");
                App.WaitFor(() => app.Ui(() => App.Texts(attend)).Contains("五年级二班"), "the second class's name");
            }
        }

        [Fact]
        public void DisconnectTellsThePadAndShowsTheQRCodeAgain()
        {
            var log = Path.Combine(Environment.CurrentDirectory, "logs", "CalvaNex.log");
            int logged = File.ReadAllBytes(log).Length;
            using (var pad = app.Login())
            {
                pad.Send("03", "{\"cName\":\"断开测试班\",\"students\":[{\"name\":\"赵六\",\"sn\":\"S6\",\"sNumber\":\"6\"}]}");
                App.Wait(() => app.OpenForm<AttendClassForm>(), "the class window");
                var succ = (SuccControl)App.Wait(() => Shown() as SuccControl, "the success screen");
                app.Ui(() => { succ.Controls.OfType<Button>().First().PerformClick(); return 0; });
                Assert.Equal("98", pad.Read().Key);
                App.WaitFor(() => Shown() is QRCodeControl, "the QR code");
                Assert.Null(app.OpenForm<AttendClassForm>());
                Assert.Empty(Memory.StudentList);
                Assert.DoesNotContain("DisconnectionClient", Encoding.UTF8.GetString(File.ReadAllBytes(log).Skip(logged).ToArray()));
            }
            using (var pad = app.Login())
            {
                App.WaitFor(() => Shown() is SuccControl, "the success screen");
            }
        }

        [Fact]
        public void WithoutAnAddressTheNetworkFailureScreenShowsUntilItIsBack()
        {
            var settings = GlobalConfig.AppSettings.SuperSocket;
            var address = settings.IPv4Address;
            settings.IPv4Address = null;
            try
            {
                App.WaitFor(() => Shown().Name == "NetworkFailControl", "the network failure screen");
            }
            finally
            {
                settings.IPv4Address = address;
            }
            App.WaitFor(() => Shown() is QRCodeControl, "the QR code");
        }

        [Fact]
        public void CleanAllFormClosesTheWindowsAndClearsTheClass()
        {
            using (var pad = app.Login())
            {
                pad.Send("03", "{\"cName\":\"清理测试班\",\"students\":[{\"name\":\"钱七\",\"sn\":\"S7\",\"sNumber\":\"7\"}]}");
                App.Wait(() => app.OpenForm<AttendClassForm>(), "the class window");
                pad.Send("96", "");
                App.WaitFor(() => app.OpenForm<AttendClassForm>() == null && Memory.StudentList.Count == 0, "the class to close");
            }
        }

        [Fact]
        public void ClosingSavesTheUnboundStudentsAndTheClassReadsThemBack()
        {
            var className = "存档班" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var students = "[{\"name\":\"孙八\",\"sn\":\"S8\",\"sNumber\":\"8\",\"IsBind\":true}]";
            using (var pad = app.Login())
            {
                pad.Send("03", "{\"cName\":\"" + className + "\",\"students\":" + students.Replace("true", "false") + "}");
                App.WaitFor(() => Memory.ClassName == className, "the class");
                app.Ui(() => { BoxControl.CloseSofeWareHandler(app.Form, EventArgs.Empty); return 0; });
                Assert.Equal("98", pad.Read().Key);
            }
            var saved = File.ReadAllText(Path.Combine(Environment.CurrentDirectory, "xml", className + ".xml"));
            Assert.Contains("<SN>S8</SN>", saved);
            app.Ui(() => { app.Field<K12SocketServer>("_appServer").Start(); app.Field<Timer>("tmrCheckNetworkIsFail").Start(); return 0; });
            using (var pad = app.Login())
            {
                pad.Send("03", "{\"cName\":\"过渡班\",\"students\":[]}");
                App.WaitFor(() => Memory.ClassName == "过渡班", "another class");
                pad.Send("03", "{\"cName\":\"" + className + "\",\"students\":" + students + "}");
                App.WaitFor(() => Memory.ClassName == className && !Memory.StudentList.Single().IsBind, "the saved students read back");
            }
        }
    }
}
