using System.Linq;
using System.Text;
using CalvaNex.Strings;
using CalvaNex.Utility;
using Xunit;

namespace CalvaNex.Tests
{
    [Collection("App")]
    public class ServerTests
    {
        private readonly App app;

        public ServerTests(App app)
        {
            this.app = app;
        }

        [Fact]
        public void ABodyLongerThanAPageReachesTheCommandJoinedFromItsPages()
        {
            var names = Enumerable.Range(1, 500).Select(i => "学生" + i).ToArray();
            var students = names.Select((n, i) => "{\"name\":\"" + n + "\",\"sn\":\"P" + i + "\",\"sNumber\":\"" + (i + 1) + "\"}");
            var json = "{\"cName\":\"五百人班\",\"students\":[" + string.Join(",", students) + "]}";
            Assert.Equal(3, PackageHelper.BuildPackage("03", Encoding.UTF8.GetBytes(json)).Count);
            using (var pad = app.Login())
            {
                pad.Send("03", json);
                App.WaitFor(() => Memory.ClassName == "五百人班", "the class");
                Assert.Equal(names, Memory.StudentList.Select(s => s.name));
            }
        }
    }
}
