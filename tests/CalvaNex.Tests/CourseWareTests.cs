using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using CalvaNex.Strings;
using CalvaNex.Utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvaNex.Tests
{
    [Collection("App")]
    public class CourseWareTests
    {
        private readonly App app;

        public CourseWareTests(App app)
        {
            this.app = app;
        }

        /// <summary>A minimal valid PDF of blank pages, with its cross-reference table.</summary>
        internal static byte[] Pdf(int pages)
        {
            var objects = new[] { "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Count " + pages + " /Kids [" + string.Join(" ", Enumerable.Range(3, pages).Select(i => i + " 0 R")) + "] >>" }
                .Concat(Enumerable.Range(0, pages).Select(_ => "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 120 160] /Resources << >> >>")).ToArray();
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = objects.Select((o, i) => { int at = pdf.Length; pdf.Append(i + 1).Append(" 0 obj\n").Append(o).Append("\nendobj\n"); return at; }).ToArray();
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int at in offsets)
            {
                pdf.Append(at.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>A file the PC sends in pages: page 1 its info JSON + CRC, then the data pages, each + CRC.</summary>
        internal static (JObject Info, string Crc, byte[] Data) ReadFile(Pad pad, string key)
        {
            var first = pad.Read(key);
            Assert.Equal(1, first.PageNumber);
            var crc = first.Text.Substring(first.Text.Length - 8);
            var tail = Encoding.UTF8.GetByteCount(crc + Pad.Trailer);
            var data = Enumerable.Range(2, first.PageCount - 1).SelectMany(n =>
            {
                var page = pad.Read(key);
                Assert.Equal(n, page.PageNumber);
                return page.Body.Take(page.Body.Length - tail);
            }).ToArray();
            return (JObject.Parse(first.Text.Substring(0, first.Text.Length - 8)), crc, data);
        }

        [Fact]
        public void APdfIsSentBackAsAZipOfItsPageImages()
        {
            var name = "lesson-" + Guid.NewGuid().ToString("N") + ".pdf";
            using (var pad = app.Login())
            {
                pad.SendFile(name, "uuid-pdf", Pdf(3));
                var told = JObject.Parse(pad.Read("25").Text);
                Assert.Equal(name, (string)told["FileName"]);
                Assert.Equal("uuid-pdf", (string)told["UUID"]);
                var zip = ReadFile(pad, "02");
                Assert.Equal(name, (string)zip.Info["FileName"]);
                Assert.Equal(zip.Data.Length, (long)zip.Info["FileSize"]);
                var temp = Path.GetTempFileName();
                File.WriteAllBytes(temp, zip.Data);
                Assert.Equal(HashHelper.ComputeCRC32(temp), zip.Crc);
                File.Delete(temp);
                using (var archive = new ZipArchive(new MemoryStream(zip.Data)))
                {
                    Assert.Equal(new[] { "1.jpeg", "2.jpeg", "3.jpeg" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
                    Assert.All(archive.Entries, e => Assert.Equal(0xFF, e.Open().ReadByte()));
                }
                // The same file again: the first conversion let go of it.
                pad.SendFile(name, "uuid-pdf", Pdf(3));
                Assert.Equal(name, (string)ReadFile(pad, "02").Info["FileName"]);
            }
        }

        [Fact]
        public void APdfOverMaxPagesGetsItsPageCountAndABrokenOneGetsFail()
        {
            var tooLong = "long-" + Guid.NewGuid().ToString("N") + ".pdf";
            var broken = "broken-" + Guid.NewGuid().ToString("N") + ".pdf";
            int maxPages = GlobalConfig.AppSettings.App.MaxPages;
            GlobalConfig.AppSettings.App.MaxPages = 2;
            try
            {
                using (var pad = app.Login())
                {
                    pad.SendFile(tooLong, "uuid-long", Pdf(3));
                    Assert.Equal("25", pad.Read().Key);
                    var count = JObject.Parse(pad.Read("11").Text);
                    Assert.Equal(tooLong, (string)count["FileName"]);
                    Assert.Equal(3, (int)count["PageCount"]);
                    pad.SendFile(broken, "uuid-broken", Encoding.ASCII.GetBytes("%PDF-1.4\nnot a pdf at all\n"));
                    Assert.Equal("25", pad.Read().Key);
                    Assert.Equal("Fail", pad.Read("95").Text);
                }
            }
            finally
            {
                GlobalConfig.AppSettings.App.MaxPages = maxPages;
            }
        }

        [Fact]
        public void AWordFileThatWpsCannotConvertIsLoggedAndGetsFail()
        {
            var name = "wps-" + Guid.NewGuid().ToString("N") + ".docx";
            var log = Path.Combine(Environment.CurrentDirectory, "logs", "CalvaNex.log");
            int logged = File.ReadAllBytes(log).Length;
            CacheOfficeOrWpsVersion.IsInstallWPS = true;
            try
            {
                using (var pad = app.Login())
                {
                    pad.SendFile(name, "uuid-wps", new byte[] { 0x50, 0x4B, 3, 4 });
                    Assert.Equal("25", pad.Read().Key);
                    Assert.Equal("Fail", pad.Read("95").Text);
                    Assert.Contains("WORD转换出错", Encoding.UTF8.GetString(File.ReadAllBytes(log).Skip(logged).ToArray()));
                }
            }
            finally
            {
                CacheOfficeOrWpsVersion.IsInstallWPS = false;
            }
        }
    }
}
