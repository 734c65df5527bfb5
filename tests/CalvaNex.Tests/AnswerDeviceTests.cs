using System;
using System.Linq;
using System.Text;
using CalvaNex.PlatForm;
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings;
using K12AnswerAdapter;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvaNex.Tests
{
    [Collection("App")]
    public class AnswerDeviceTests
    {
        private readonly App app;

        public AnswerDeviceTests(App app)
        {
            this.app = app;
        }

        /// <summary>The frames sent to the base since the given count, as text.</summary>
        private static string[] SentSince(int count)
        {
            return App.Sent.Skip(count).Select(f => Encoding.UTF8.GetString(f)).ToArray();
        }

        /// <summary>A logged-in pad whose class holds one student with the keypad sn.</summary>
        private Pad PadWithStudent(string sn, string sNumber)
        {
            var pad = app.Login();
            var className = "答题班" + sn;
            pad.Send("03", "{\"cName\":\"" + className + "\",\"students\":[{\"name\":\"赵六\",\"sn\":\"" + sn + "\",\"sNumber\":\"" + sNumber + "\"}]}");
            App.WaitFor(() => Memory.ClassName == className, "the class");
            return pad;
        }

        [Fact]
        public void HomeworkReachesTheBaseAndAKeypadsAnswersReachThePadAndTheBackup()
        {
            using (var pad = PadWithStudent("K101", "21"))
            {
                int before = App.Sent.Count;
                pad.Send("14", "{\"cmd\":2,\"course\":1,\"name\":\"作业一\",\"showTip\":0,\"questions\":[{\"type\":0,\"snum\":1,\"number\":1},{\"type\":2,\"snum\":2,\"number\":2}]}");
                App.WaitFor(() => App.Sent.Count > before, "the homework frame");
                Assert.Equal(new[] { "WKDL|FFFFFFFF|数学作业一|0000|0|0" }, SentSince(before));
                Assert.NotNull(App.Wait(() => app.OpenForm<TipMsgForm>(), "the tip window"));

                var page = new SDWKModel { MacAddress = Encoding.ASCII.GetBytes("K101"), WorkName = "数学作业一", WorkCount = 2, AllPage = 1, Page = 0 };
                page.Answers.AddRange(new[] { "A", "B" });
                BaseManager.GetInstance().Receive(ResponseStatus.SUCCESS, page);
                var answer = JObject.Parse(pad.Read("14").Text);
                Assert.Equal(2, (int)answer["cmd"]);
                Assert.Equal("21", (string)answer["sNumber"]);
                Assert.Equal("作业一", (string)answer["name"]);
                Assert.Equal(new[] { "1:A", "2:N" }, answer["answers"].Select(a => a["number"] + ":" + a["answer"]));
                Assert.True(Memory.StudentList[0].IsAnswer);

                pad.Send("39", "作业一");
                var backup = JArray.Parse(pad.Read("39").Text);
                Assert.Contains(backup, b => (string)b["sNumber"] == "21" && (string)b["name"] == "作业一");

                pad.Send("14", "{\"cmd\":6,\"showTip\":0}");
                App.WaitFor(() => SentSince(before).Last().StartsWith("HOME|"), "the home frame");
                App.WaitFor(() => app.OpenForm<TipMsgForm>() == null, "the tip window to close");

                pad.Send("14", "{\"cmd\":2,\"showTip\":1}");
                App.WaitFor(() => !Memory.StudentList[0].IsAnswer, "a homework without questions to start a new round");
                Memory.StudentList[0].IsAnswer = true;
                pad.Send("14", "{\"cmd\":3,\"showTip\":1}");
                App.WaitFor(() => !Memory.StudentList[0].IsAnswer, "a grading without questions to start a new round");
            }
        }

        [Fact]
        public void AKeypadSigningInRunsTheBindChainUntilTheStudentIsBound()
        {
            using (PadWithStudent("K102", "22"))
            {
                var mac = Encoding.ASCII.GetBytes("K102");
                int before = App.Sent.Count;
                var bases = BaseManager.GetInstance();
                bases.Receive(ResponseStatus.SUCCESS, new CNSGModel { MacAddress = mac, DeviceSN = "K102" });
                bases.Receive(ResponseStatus.ACKNO, new ACKOModel { Cmd = 0x23, MacAddress = mac });
                bases.Receive(ResponseStatus.ACKNO, new ACKOModel { Cmd = 0x0B, MacAddress = mac });
                bases.Receive(ResponseStatus.ACKNO, new ACKOModel { Cmd = 0x0C, MacAddress = mac, Name = "赵" });
                bases.Receive(ResponseStatus.ACKNO, new ACKOModel { Cmd = 0x0C, MacAddress = mac, Name = "六" });
                Assert.False(Memory.StudentList[0].IsBind);
                bases.Receive(ResponseStatus.ACKNO, new ACKOModel { Cmd = 0x24, MacAddress = mac });
                Assert.True(Memory.StudentList[0].IsBind);
                Assert.Equal(new[] { "CSRS|4B313032", "STNO|4B313032|22||赵六", "DLHZ|4B313032|赵", "DLHZ|4B313032|六", "BDOK|4B313032" },
                    SentSince(before).Select(f => f.StartsWith("CSRS") ? f.Substring(0, 13) : f));
            }
        }

        [Fact]
        public void ANewKeypadsSingleGradingIsDecodedFromItsResult()
        {
            using (var pad = PadWithStudent("K103", "23"))
            {
                K12DeviceManager.GetInstance().SetOldOrNewDevice(true);
                try
                {
                    int before = App.Sent.Count;
                    pad.Send("14", "{\"cmd\":1,\"name\":\"判断\",\"showTip\":1,\"questions\":[{\"type\":3,\"snum\":4}]}");
                    App.WaitFor(() => App.Sent.Count > before, "the question frame");
                    BaseManager.GetInstance().Receive(ResponseStatus.SUCCESS, new SDCMModel { MacAddress = Encoding.ASCII.GetBytes("K103"), StudentNum = "05", Result = 2 });
                    var graded = JObject.Parse(pad.Read("14").Text);
                    Assert.Equal("1|23|05|4:N", graded["cmd"] + "|" + graded["sNumber"] + "|" + graded["oNumber"] + "|" + graded["answers"][0]["number"] + ":" + graded["answers"][0]["answer"]);
                }
                finally
                {
                    K12DeviceManager.GetInstance().SetOldOrNewDevice(false);
                }
            }
        }
    }
}
