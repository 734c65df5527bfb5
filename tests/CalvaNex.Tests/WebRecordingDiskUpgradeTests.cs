using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using CalvaNex.PlatForm;
using CalvaNex.Strings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvaNex.Tests
{
    /// <summary>The web and answer windows, screen recording, the USB disk, upgrading and the debug window, driven by the pad.</summary>
    [Collection("App")]
    public class WebRecordingDiskUpgradeTests
    {
        private readonly App app;

        public WebRecordingDiskUpgradeTests(App app)
        {
            this.app = app;
        }

        private static string Texts(Control control)
        {
            return control.Text + " " + string.Join(" ", control.Controls.Cast<Control>().Select(Texts));
        }

        [Fact]
        public void HtmlViewSevenSendsTheSnapshotAndShowsItAndEightCloses()
        {
            using (var pad = app.Login())
            {
                pad.Send("31", "{\"cmd\":7}");
                var (info, crc, data) = CourseWareTests.ReadFile(pad, "02");
                Assert.Equal("HtmlImage", (string)info["UUID"]);
                var snapshot = Path.Combine(Environment.CurrentDirectory, FilePathConstant.DownloadReceiveFile, (string)info["FileName"]);
                Assert.Equal(File.ReadAllBytes(snapshot), data);
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, data.Take(2));
                Assert.NotNull(app.OpenForm<WebForm>());
                var picture = App.Wait(() => app.OpenForm<PictureForm>(), "the picture window");
                App.WaitFor(() => app.Ui(() => picture.Controls.Find("chart1", true).OfType<Chart>().First().ChartAreas.First().BackImage) == snapshot, "the snapshot in the picture window");
                pad.Send("31", "{\"cmd\":8}");
                App.WaitFor(() => app.OpenForm<WebForm>() == null, "the web window to close");
                app.Ui(() => { picture.Close(); return 0; });
            }
        }

        [Fact]
        public void AnswerScreenShowsTheClassAndThreeClosesIt()
        {
            using (var pad = app.Login())
            {
                pad.Send("03", "{\"cName\":\"答题屏测试班\",\"students\":[{\"name\":\"孙八\",\"sn\":\"S8\",\"sNumber\":\"8\"},{\"name\":\"周九\",\"sn\":\"S9\",\"sNumber\":\"9\"}]}");
                App.WaitFor(() => Memory.ClassName == "答题屏测试班", "the class");
                pad.Send("20", "{\"cmd\":1}");
                var screen = App.Wait(() => app.OpenForm<WebAnswerForm>(), "the answer window");
                var text = app.Ui(() => Texts(screen));
                Assert.Contains("孙八", text);
                Assert.Contains("周九", text);
                Assert.Contains("已答 0 / 2", text);
                pad.Send("20", "{\"cmd\":3}");
                App.WaitFor(() => app.OpenForm<WebAnswerForm>() == null, "the answer window to close");
            }
        }

        [Fact]
        public void UpgradingAppliesTheSentPackageInItsWindow()
        {
            var name = "upgrade-" + Guid.NewGuid().ToString("N") + ".zip";
            var entry = "upgraded-" + Guid.NewGuid().ToString("N") + ".txt";
            var stream = new MemoryStream();
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry(entry).Open()))
            {
                writer.Write("新版本");
            }
            var target = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, entry);
            try
            {
                using (var pad = app.Login())
                {
                    pad.SendFile(name, "uuid-upgrade", stream.ToArray());
                    pad.Read("25");
                    pad.Send("35", "{\"FileName\":\"" + name + "\"}");
                    var window = App.Wait(() => app.OpenForm<FrmUpgrading>(), "the upgrade window");
                    App.WaitFor(() => app.Ui(() => Texts(window)).Contains("升级完成"), "the upgrade to finish");
                    Assert.Equal("新版本", File.ReadAllText(target));
                    App.WaitFor(() => app.OpenForm<FrmUpgrading>() == null, "the upgrade window to close");
                }
            }
            finally
            {
                File.Delete(target);
            }
        }

        [Fact]
        public void TheHiddenMenuOpensTheDebugWindowWhichShowsThePadsCommands()
        {
            var label = app.Field<Label>("lbBsaeState");
            var doubleClick = typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic);
            app.Ui(() => doubleClick.Invoke(label, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) }));
            Assert.Null(app.OpenForm<HidMenuForm>());
            app.Ui(() => doubleClick.Invoke(label, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) }));
            var menu = App.Wait(() => app.OpenForm<HidMenuForm>(), "the hidden menu");
            app.Ui(() => { menu.Controls.OfType<Button>().Single().PerformClick(); return 0; });
            var debug = App.Wait(() => app.OpenForm<DebugForm>(), "the debug window");
            Assert.Null(app.OpenForm<HidMenuForm>());
            try
            {
                using (var pad = app.Login())
                {
                    pad.Send("20", "{\"cmd\":3}");
                    App.WaitFor(() => app.Ui(() => Texts(debug)).Contains("Key:20-Page:1-PCount:1-Body:{\"cmd\":3}"), "the command in the debug window");
                }
            }
            finally
            {
                app.Ui(() => { debug.Close(); return 0; });
            }
        }
    }
}
