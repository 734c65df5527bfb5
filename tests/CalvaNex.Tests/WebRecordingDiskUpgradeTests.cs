using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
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

        [Fact]
        public void HtmlViewSevenSendsTheSnapshotAndShowsItAndEightCloses()
        {
            using (var pad = app.Login())
            {
                pad.Send("31", "{\"cmd\":7}");
                var (info, _, data) = CourseWareTests.ReadFile(pad, "02");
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
                var text = app.Ui(() => App.Texts(screen));
                Assert.Contains("孙八", text);
                Assert.Contains("周九", text);
                Assert.Contains("已答 0 / 2", text);
                pad.Send("20", "{\"cmd\":3}");
                App.WaitFor(() => app.OpenForm<WebAnswerForm>() == null, "the answer window to close");
            }
        }

        [Fact]
        public void ScreenRecordingRecordsIntoTheDaysFolderAndJoinsItsPartsWhenStopped()
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FilePathConstant.MyLessonPack, "K12-" + DateTime.Now.ToString("yyyy-MM-dd"));
            var before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            Func<string[]> parts = () => Directory.Exists(folder) ? Directory.GetFiles(folder, "*.flv").Except(before).OrderBy(f => f).ToArray() : new string[0];
            using (var pad = app.Login())
            {
                pad.Send("36", "{\"Flag\":1}");
                App.Wait(() => app.OpenForm<ScreenRecordingFrm>(), "the recording window");
                App.WaitFor(() => parts().Length == 1, "the recording");
                Thread.Sleep(1500);
                pad.Send("36", "{\"Flag\":2}");
                pad.Send("36", "{\"Flag\":4}");
                App.WaitFor(() => parts().Length == 2, "the second part");
                Assert.NotNull(app.OpenForm<ScreenRecordingFrm>());
                Thread.Sleep(1500);
                var recorded = parts();
                pad.Send("36", "{\"Flag\":3}");
                App.WaitFor(() => app.OpenForm<ScreenRecordingFrm>() == null, "the recording window to be closed");
                var video = App.Wait(() => Directory.GetFiles(folder, "*.mp4").Except(before).FirstOrDefault(), "the saved video", 30);
                var name = Path.GetFileNameWithoutExtension(video);
                Assert.Equal(new[] { name + "_1.flv", name + "_2.flv" }, recorded.Select(Path.GetFileName));
                App.WaitFor(() => recorded.All(f => !File.Exists(f)), "the parts to be joined");
                Assert.True(new FileInfo(video).Length > 0);
                File.Delete(video);
            }
        }

        [Fact]
        public void FlashDiskListsTheDrivesAFolderAndItsParent()
        {
            var root = Path.Combine(Path.GetTempPath(), "Desktop备份-" + Guid.NewGuid().ToString("N"));
            var lesson = Directory.CreateDirectory(Path.Combine(root, "课件")).FullName;
            File.WriteAllText(Path.Combine(root, "b.txt"), "b");
            File.WriteAllText(Path.Combine(lesson, "a.pdf"), "a");
            try
            {
                using (var pad = app.Login())
                {
                    pad.Send("44", "{\"Operat\":\"O\",\"OperatFilePath\":\"\"}");
                    var drives = JObject.Parse(pad.Read("44").Text);
                    Assert.Equal("0", (string)drives["Status"]);
                    Assert.Equal("", (string)drives["FilePath"]);
                    pad.Send("44", new JObject { ["Operat"] = "N", ["OperatFilePath"] = lesson }.ToString());
                    var folder = JObject.Parse(pad.Read("44").Text);
                    Assert.Equal("1", (string)folder["Status"]);
                    Assert.Equal(lesson, (string)folder["FilePath"]);
                    Assert.Equal(new[] { "a.pdf" }, folder["Files"].Select(f => (string)f["FileName"]));
                    pad.Send("44", new JObject { ["Operat"] = "P", ["OperatFilePath"] = lesson }.ToString());
                    var parent = JObject.Parse(pad.Read("44").Text);
                    Assert.Equal("1", (string)parent["Status"]);
                    Assert.Equal(root, (string)parent["FilePath"]);
                    Assert.Equal(new[] { "课件:True", "b.txt:False" }, parent["Files"].Select(f => (string)f["FileName"] + ":" + (bool)f["IsFolder"]));
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void AFileChosenOnTheUsbDiskIsTakenInAsIfThePadHadSentIt()
        {
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "usb-" + Guid.NewGuid().ToString("N"))).FullName;
            var name = "usb-" + Guid.NewGuid().ToString("N") + ".pdf";
            var file = Path.Combine(root, name);
            File.WriteAllBytes(file, CourseWareTests.Pdf(2));
            try
            {
                using (var pad = app.Login())
                {
                    pad.Send("46", new JObject { ["FilePath"] = file, ["UUID"] = "uuid-usb" }.ToString());
                    var told = JObject.Parse(pad.Read("25").Text);
                    Assert.Equal(name, (string)told["FileName"]);
                    Assert.Equal("uuid-usb", (string)told["UUID"]);
                    var zip = CourseWareTests.ReadFile(pad, "02");
                    Assert.Equal(name, (string)zip.Info["FileName"]);
                    Assert.Equal("uuid-usb", (string)zip.Info["UUID"]);
                    using (var archive = new ZipArchive(new MemoryStream(zip.Data)))
                    {
                        Assert.Equal(new[] { "1.jpeg", "2.jpeg" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
                    }
                    Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(Environment.CurrentDirectory, FilePathConstant.DownloadReceiveFile, name)));
                    pad.Send("46", new JObject { ["FilePath"] = file, ["UUID"] = "uuid-usb" }.ToString());
                    Assert.Equal(name, (string)CourseWareTests.ReadFile(pad, "02").Info["FileName"]);
                }
            }
            finally
            {
                Directory.Delete(root, true);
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
                    App.WaitFor(() => app.Ui(() => App.Texts(window)).Contains("升级完成"), "the upgrade to finish");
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
                    App.WaitFor(() => app.Ui(() => App.Texts(debug)).Contains("Key:20-Page:1-PCount:1-Body:{\"cmd\":3}"), "the command in the debug window");
                }
            }
            finally
            {
                app.Ui(() => { debug.Close(); return 0; });
            }
        }
    }
}
