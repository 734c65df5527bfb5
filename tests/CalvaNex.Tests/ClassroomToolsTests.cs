using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using CalvaNex.PlatForm;
using CalvaNex.PlatForm.UControl;
using CalvaNex.Strings;
using K12AnswerAdapter;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvaNex.Tests
{
    [Collection("App")]
    public class ClassroomToolsTests
    {
        private readonly App app;

        public ClassroomToolsTests(App app)
        {
            this.app = app;
        }

        /// <summary>A logged-in pad whose class holds these students, numbered 1, 2, … with keypads C1, C2, ….</summary>
        private Pad PadWithClass(string className, params string[] names)
        {
            var pad = app.Login();
            var students = names.Select((n, i) => "{\"name\":\"" + n + "\",\"sn\":\"C" + (i + 1) + "\",\"sNumber\":\"" + (i + 1) + "\"}");
            pad.Send("03", "{\"cName\":\"" + className + "\",\"students\":[" + string.Join(",", students) + "]}");
            App.WaitFor(() => Memory.ClassName == className, "the class");
            return pad;
        }

        /// <summary>The pad's heartbeat answered: the commands sent before it have run.</summary>
        private static void Done(Pad pad)
        {
            pad.Send("04", "");
            pad.Read("04");
        }

        private static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private string[] Picked(Form form)
        {
            return app.Ui(() => All(form).OfType<TableLayoutPanel>().Single().Controls.Cast<Control>().Where(c => c.BackColor == Color.Orange).Select(c => c.Text).ToArray());
        }

        private string[] Cards(Form form)
        {
            return app.Ui(() => All(form).OfType<RandomGroupControl>().Select(c => c.GroupName + ":" + string.Join(",", All(c).OfType<FlowLayoutPanel>().Single().Controls.Cast<Control>().Select(l => l.Text))).ToArray());
        }

        /// <summary>Each card lies in the table and shows its members' names whole.</summary>
        private bool CardsFit(Form form)
        {
            return app.Ui(() => All(form).OfType<RandomGroupControl>().All(c => c.Parent.ClientRectangle.Contains(c.Bounds)
                && All(c).OfType<Label>().All(l => l.Parent.ClientRectangle.Contains(l.Bounds) && l.PreferredWidth <= l.Width)));
        }

        [Fact]
        public void RandomAnswerRollsOverTheClassStopsOnThePickAndHides()
        {
            using (var pad = PadWithClass("抽答班", "甲", "乙", "丙", "丁"))
            {
                // A hide before any pick window (the class closed the last one) is taken quietly, with no "99".
                App.WaitFor(() => app.Field<RandomAnswer>("randAnswerForm") == null, "no pick window");
                pad.Send("19", "{\"IsShow\":0}");
                pad.Send("04", "");
                Assert.Equal("04", pad.Read().Key);

                pad.Send("19", "{\"Flag\":\"S\",\"RandomQuantity\":1}");
                var form = App.Wait(() => app.OpenForm<RandomAnswer>(), "the random-pick window");
                Assert.Equal(new[] { "甲", "乙", "丙", "丁" }, app.Ui(() => All(form).OfType<TableLayoutPanel>().Single().Controls.Cast<Control>().Select(c => c.Text).ToArray()));
                var seen = new HashSet<string>();
                App.WaitFor(() => { var p = Picked(form); if (p.Length == 1) seen.Add(p[0]); return seen.Count > 1; }, "the pick to roll");

                pad.Send("19", "{\"Flag\":\"P\"}");
                Done(pad);
                var pick = Picked(form);
                Thread.Sleep(500);
                Assert.Single(pick);
                Assert.Equal(pick, Picked(form));

                pad.Send("19", "{\"Flag\":\"S\",\"RandomQuantity\":1}");
                pad.Send("19", "{\"Flag\":\"P\",\"AssignList\":[\"3\"]}");
                Done(pad);
                Assert.Equal(new[] { "丙" }, Picked(form));

                pad.Send("19", "{\"Flag\":\"C\"}");
                App.WaitFor(() => app.OpenForm<RandomAnswer>() == null, "the window to hide");
                pad.Send("19", "{\"IsShow\":1}");
                App.Wait(() => app.OpenForm<RandomAnswer>(), "the window to show again");
                pad.Send("19", "{\"IsShow\":0}");
                App.WaitFor(() => app.OpenForm<RandomAnswer>() == null, "the window to hide again");
            }
        }

        [Fact]
        public void RandomGroupAnswersTheGroupsAndShowsACardPerGroup()
        {
            using (var pad = PadWithClass("分组班", "甲", "乙", "丙", "丁", "戊", "己"))
            {
                var groups = "[{\"GroupName\":\"红队\"},{\"GroupName\":\"蓝队\"}]";
                pad.Send("43", "{\"Flag\":\"S\",\"RandomQuantity\":0,\"Groups\":" + groups + "}");
                var form = App.Wait(() => app.OpenForm<RandomGroup>(), "the grouping window");
                App.WaitFor(() => Cards(form).Length == 2 && Cards(form).All(c => c.Length > 3), "the groups to roll");

                pad.Send("43", "{\"Flag\":\"P\",\"RandomQuantity\":0,\"Groups\":" + groups + "}");
                var reply = JObject.Parse(pad.Read("43").Text);
                var names = new[] { "甲", "乙", "丙", "丁", "戊", "己" };
                var answered = reply["Groups"].Select(g => g["GroupName"] + ":" + string.Join(",", g["GroupMembers"].Select(no => names[(int)no - 1]))).ToArray();
                Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, reply["Groups"].SelectMany(g => g["GroupMembers"]).Select(no => (string)no).OrderBy(no => no));
                Assert.Equal(new[] { 3, 3 }, reply["Groups"].Select(g => g["GroupMembers"].Count()));
                var result = App.Wait(() => app.OpenForm<RandomGroupResult>(), "the result window");
                Assert.Equal(answered, Cards(result));
                var bounds = app.Ui(() => All(result).OfType<RandomGroupControl>().Select(c => c.Bounds).ToArray());
                Assert.False(bounds[0].IntersectsWith(bounds[1]));
                Assert.True(CardsFit(result));
                App.WaitFor(() => app.OpenForm<RandomGroup>() == null, "the grouping window to hide");

                pad.Send("43", "{\"Flag\":\"C\"}");
                App.WaitFor(() => app.OpenForm<RandomGroupResult>() == null, "the result window to close");

                groups = "[{\"GroupName\":\"第一小组\"},{\"GroupName\":\"第二小组\"},{\"GroupName\":\"第三小组\"}]";
                pad.Send("43", "{\"Flag\":\"S\",\"Groups\":" + groups + "}");
                pad.Send("43", "{\"Flag\":\"P\",\"Groups\":" + groups + "}");
                pad.Read("43");
                result = App.Wait(() => app.OpenForm<RandomGroupResult>(), "the result window");
                Assert.True(CardsFit(result));
                pad.Send("43", "{\"Flag\":\"C\"}");
                App.WaitFor(() => app.OpenForm<RandomGroupResult>() == null, "the result window to close");

                pad.Send("43", "{\"Flag\":\"S\",\"Groups\":[{\"GroupName\":\"全班\"}]}");
                form = App.Wait(() => app.OpenForm<RandomGroup>(), "the grouping window");
                App.WaitFor(() => Cards(form).Length == 1 && Cards(form)[0].Length > 3, "the group to roll");
                pad.Send("43", "{\"Flag\":\"P\",\"Groups\":[{\"GroupName\":\"全班\"}]}");
                Assert.Equal(6, JObject.Parse(pad.Read("43").Text)["Groups"][0]["GroupMembers"].Count());
                Assert.Null(app.OpenForm<RandomGroupResult>());
                pad.Send("43", "{\"Flag\":\"C\"}");
                App.WaitFor(() => app.OpenForm<RandomGroup>() == null, "the grouping window to close");
            }
        }

        [Fact]
        public void AccuracyShowsAChartUpToTwentyQuestionsAndATableBeyond()
        {
            using (var pad = app.Login())
            {
                pad.Send("26", "{\"Flag\":1,\"questionAccuracy\":[0.5,0.75,1]}");
                var chartForm = App.Wait(() => app.OpenForm<MutilAnswerAccuracyForm>(), "the accuracy chart");
                var points = app.Ui(() => All(chartForm).OfType<Chart>().Single().Series.Single().Points.Select(p => p.AxisLabel + "=" + p.YValues[0]).ToArray());
                Assert.Equal(new[] { "第1题=0.5", "第2题=0.75", "第3题=1" }, points);
                pad.Send("26", "{\"Flag\":0}");
                App.WaitFor(() => app.OpenForm<MutilAnswerAccuracyForm>() == null, "the chart to close");

                var many = string.Join(",", Enumerable.Range(1, 25).Select(i => (i / 25.0).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                pad.Send("26", "{\"Flag\":1,\"questionAccuracy\":[" + many + "]}");
                var tableForm = App.Wait(() => app.OpenForm<MutilMoreAnswerAccuracyForm>(), "the accuracy table");
                var rows = app.Ui(() => All(tableForm).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToArray());
                Assert.Equal(25, rows.Length);
                Assert.Equal("第25题=1", rows.Last());
                Assert.Null(app.OpenForm<MutilAnswerAccuracyForm>());
                pad.Send("26", "{\"Flag\":0}");
                App.WaitFor(() => app.OpenForm<MutilMoreAnswerAccuracyForm>() == null, "the table to close");
            }
        }

        [Fact]
        public void GradingShowsItsQuestionsReachesTheBaseAndAKeypadsGradesReachThePad()
        {
            using (var pad = PadWithClass("批改班", "孙八"))
            {
                int before = App.Sent.Count;
                pad.Send("14", "{\"cmd\":3,\"course\":1,\"name\":\"批改一\",\"showTip\":0,\"questions\":[{\"type\":0,\"bnum\":1,\"snum\":1,\"number\":1},{\"type\":3,\"bnum\":1,\"snum\":2,\"number\":2}]}");
                var tip = App.Wait(() => app.OpenForm<TipMsgForm>(), "the tip window");
                Assert.Equal("GDDL|FFFFFFFF|数学批改一|0000|0|0", App.Wait(() => App.Sent.Skip(before).Select(f => Encoding.UTF8.GetString(f)).FirstOrDefault(), "the grading frame"));
                var texts = app.Ui(() => All(tip).Select(c => c is ListBox ? string.Join("/", ((ListBox)c).Items.Cast<object>()) : c.Text).ToArray());
                Assert.Contains("数学批改一\n请用答题器批改", texts);
                Assert.Contains("第1大题 第1小题  单选题/第1大题 第2小题  判断题", texts);

                var page = new SDGDModel { MacAddress = Encoding.ASCII.GetBytes("C1"), WorkName = "数学批改一", WorkCount = 2, AllPage = 1, Page = 0, StudentNum = "7" };
                page.CorrectResult.AddRange(new[] { "1", "0" });
                BaseManager.GetInstance().Receive(ResponseStatus.SUCCESS, page);
                var graded = JObject.Parse(pad.Read("14").Text);
                Assert.Equal("3|1|07|批改一", graded["cmd"] + "|" + graded["sNumber"] + "|" + graded["oNumber"] + "|" + graded["name"]);
                Assert.Equal(new[] { "1.1:1", "1.2:0" }, graded["answers"].Select(a => a["number"] + ":" + a["answer"]));

                pad.Send("14", "{\"cmd\":6,\"showTip\":0}");
                App.WaitFor(() => app.OpenForm<TipMsgForm>() == null, "the tip window to close");
            }
        }

        [Fact]
        public void OnlineStudentCountsTheKeypadsWhoseHeartbeatReachedTheBase()
        {
            using (var pad = PadWithClass("心跳班", "吴一", "郑二", "王三"))
            {
                BaseManager.GetInstance().Receive(ResponseStatus.SUCCESS, new BaseModel { Cmd = 0x26, MacAddress = Encoding.ASCII.GetBytes("C2") });
                pad.Send("34", "");
                Assert.Equal("1,3", pad.Read("34").Text);
            }
        }

        [Fact]
        public void TheBaseStationLabelShowsTheBasesChannel()
        {
            BaseManager.GetInstance().Receive(ResponseStatus.SUCCESS, new SDBIModel { BaseSN = "B1", BaseName = "一号基站", Channel = 7, MacAddress = new byte[] { 1, 2, 3, 4 } });
            App.WaitFor(() => app.Field<Label>("lbBsaeState").Text == "基站已连接 频道：7", "the base's channel");
        }

        private string TimerText()
        {
            return app.Ui(() => Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Text == "计时器").Select(f => f.Controls[0].Text).FirstOrDefault());
        }

        [Fact]
        public void TimeControlStartsPausesContinuesAndEndsTheTimer()
        {
            using (var pad = app.Login())
            {
                pad.Send("41", "{\"Flag\":\"S\"}");
                App.WaitFor(() => TimerText() == "00:00:01", "the timer to count");
                pad.Send("41", "{\"Flag\":\"P\"}");
                Done(pad);
                var paused = TimerText();
                Thread.Sleep(1200);
                Assert.Equal(paused, TimerText());
                pad.Send("41", "{\"Flag\":\"C\"}");
                App.WaitFor(() => TimerText() != null && TimerText() != paused, "the timer to go on");
                pad.Send("41", "{\"Flag\":\"R\"}");
                App.WaitFor(() => TimerText() == null, "the timer to close");
            }
        }

        [Fact]
        public void ClassOverDisconnectsThePadAndCleansUp()
        {
            using (var pad = PadWithClass("下课班", "周九"))
            {
                App.Wait(() => app.OpenForm<AttendClassForm>(), "the class window");
                pad.Send("19", "{\"Flag\":\"S\",\"RandomQuantity\":1}");
                App.Wait(() => app.OpenForm<RandomAnswer>(), "the random-pick window");
                pad.Send("41", "{\"Flag\":\"S\"}");
                App.Wait(() => TimerText(), "the timer");
                App.UiThreadOnly(() =>
                {
                    pad.Send("98", "");
                    Assert.Equal("98", pad.Read("98").Key);
                    Assert.Throws<EndOfStreamException>(() => pad.Read());
                });
                App.WaitFor(() => app.Field<Panel>("pnlContainer").Controls.Cast<Control>().FirstOrDefault() is QRCodeControl, "the QR code");
                Assert.Null(app.OpenForm<AttendClassForm>());
                Assert.Null(app.OpenForm<RandomAnswer>());
                Assert.Null(TimerText());
                Assert.Empty(Memory.StudentList);
            }
        }
    }
}
