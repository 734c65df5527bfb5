using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using CalvaNex.PlatForm.Models;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.Utility;
using Easy.MessageHub;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvaNex.Tests
{
    [Collection("App")]
    public class CommandTests
    {
        private readonly App app;

        public CommandTests(App app)
        {
            this.app = app;
        }

        [Fact]
        public void LoginWithTheRightPasswordIsAnsweredWithTheScreenSize()
        {
            var published = new BlockingCollection<string>();
            MessageHub.Instance.Subscribe<CommandInfo>(c => published.Add(c.Name));
            using (var pad = app.Connect())
            {
                pad.Send("01", "{\"UseName\":\"Admin\",\"Password\":\"123456\",\"TeacherName\":\"李老师\"}");
                var size = JObject.Parse(pad.Read("01").Text);
                Assert.True((int)size["ScreenWidth"] > 0 && (int)size["ScreenHeight"] > 0);
                Assert.Equal("李老师", Memory.TeacherName);
                Assert.True(published.TryTake(out var name, 5000) && name == "01");
            }
        }

        [Fact]
        public void AWrongPasswordLeavesThePadLoggedOut()
        {
            using (var pad = app.Connect())
            {
                pad.Send("01", "{\"UseName\":\"admin\",\"Password\":\"654321\"}");
                pad.Send("04", "");
                Assert.Equal("Not Login", pad.ReadText("Not Login".Length));
            }
        }

        [Fact]
        public void HeartBeatIsAnsweredAfterLogin()
        {
            using (var pad = app.Login())
            {
                pad.Send("04", "");
                Assert.Equal("", pad.Read("04").Text);
            }
        }

        [Fact]
        public void AFileSentInPagesIsAcknowledgedAndWrittenWhole()
        {
            var data = Enumerable.Range(0, 150000).Select(i => (byte)(i * 7)).ToArray();
            var name = "notes-" + Guid.NewGuid().ToString("N") + ".txt";
            var done = new BlockingCollection<string>();
            MessageHub.Instance.Subscribe<CommandInfo>(c => { if (c.Name == "02" && c.LoadingFlag == 0) done.Add(c.Name); });
            using (var pad = app.Login())
            {
                var acks = pad.SendFile(name, "uuid-1", data);
                Assert.Equal(new[] { 1, 2, 3, 4 }, acks.Select(a => (int)a["CurrentPackageNo"]));
                Assert.All(acks, a => Assert.Equal("uuid-1", (string)a["UUID"]));
            }
            var path = Path.Combine(Environment.CurrentDirectory, FilePathConstant.DownloadReceiveFile.ToString(), name);
            Assert.True(done.TryTake(out _, 20000));
            Assert.Equal(data, File.ReadAllBytes(path));
        }

        [Fact]
        public void ReceiveStudentFillsTheClassAndUpdateStudentChangesAKeypad()
        {
            using (var pad = app.Login())
            {
                pad.Send("03", "{\"cName\":\"三年级二班\",\"students\":[{\"name\":\"张三\",\"sn\":\"K001\",\"sNumber\":\"1\"},{\"name\":\"李四\",\"sn\":\"K002\",\"sNumber\":\"2\"}]}");
                App.WaitFor(() => Memory.ClassName == "三年级二班", "the class");
                Assert.Equal(new[] { "张三", "李四" }, Memory.StudentList.Select(s => s.name));
                pad.Send("38", "{\"sNumber\":\"2\",\"sn\":\"K009\"}");
                App.WaitFor(() => Memory.StudentList[1].sn == "K009", "the new keypad");
                Assert.Equal(Encoding.ASCII.GetBytes("K009"), Memory.StudentList[1].macAddress);
            }
        }

        [Fact]
        public void OnlineStudentAnswersTheOfflineNumbers()
        {
            using (var pad = app.Login())
            {
                pad.Send("03", "{\"cName\":\"在线测试班\",\"students\":[{\"name\":\"甲\",\"sn\":\"A1\",\"sNumber\":\"11\"},{\"name\":\"乙\",\"sn\":\"A2\",\"sNumber\":\"12\"}]}");
                App.WaitFor(() => Memory.ClassName == "在线测试班", "the class");
                Memory.StudentList[0].HeartTime = DateTime.Now;
                pad.Send("34", "");
                Assert.Equal("12", pad.Read("34").Text);
                Memory.StudentList[1].HeartTime = DateTime.Now;
                pad.Send("34", "");
                Assert.Equal("", pad.Read("34").Text);
            }
        }

        [Fact]
        public void SoftWareVersionAnswersTheVersionsAndTheLivePort()
        {
            using (var pad = app.Login())
            {
                pad.Send("29", "");
                var versions = JObject.Parse(pad.Read("29").Text);
                Assert.Equal(GlobalConfig.AppSettings.NetworkLive.UDP_Live_Port.ToString(), (string)versions["Lport"]);
                Assert.False(string.IsNullOrEmpty((string)versions["pVers"]));
            }
        }
    }
}
