using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CalvaNex.PlatForm;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvaNex.Tests
{
    public class ExitTests
    {
        /// <summary>30 ends the program: it runs in a process of its own, from a copy of its folder on ports of its own.</summary>
        [Fact]
        public void SoftWareCloseEndsTheProgram()
        {
            var folder = Path.Combine(Path.GetTempPath(), "calvanex-" + Guid.NewGuid().ToString("N"));
            var program = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(program))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(folder, "AppSettings.json")));
            int port = Pad.FreePort();
            settings["SuperSocket"]["Port"] = port;
            settings["SuperSocket"]["BroadcastPort"] = Pad.FreePort();
            File.WriteAllText(Path.Combine(folder, "AppSettings.json"), settings.ToString());
            var start = new ProcessStartInfo("mono", "CalvaNex.PlatForm.exe") { WorkingDirectory = folder, UseShellExecute = false };
            using (var process = Process.Start(start))
            {
                try
                {
                    var pad = App.Wait(() => { try { return new Pad(port); } catch (System.Net.Sockets.SocketException) { return null; } }, "the program's server");
                    using (pad)
                    {
                        pad.Read("00");
                        pad.Send("01", "{\"UseName\":\"admin\",\"Password\":\"123456\"}");
                        pad.Read("01");
                        pad.Send("30", "{}");
                        Assert.True(process.WaitForExit(20000));
                    }
                }
                finally
                {
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
