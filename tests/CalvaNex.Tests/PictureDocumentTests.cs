using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using CalvaNex.PlatForm;
using CalvaNex.Strings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalvaNex.Tests
{
    [Collection("App")]
    public class PictureDocumentTests
    {
        private readonly App app;

        public PictureDocumentTests(App app)
        {
            this.app = app;
        }

        private static string NewName(string extension)
        {
            return "pic-" + Guid.NewGuid().ToString("N") + extension;
        }

        private static string Received(string name)
        {
            return Path.Combine(Environment.CurrentDirectory, FilePathConstant.DownloadReceiveFile, name);
        }

        private static byte[] Picture(int width, int height, ImageFormat format)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.SteelBlue);
                }
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        /// <summary>An image the pad sends as a file (02); "25" comes once it is written.</summary>
        private static byte[] SendImage(Pad pad, string name, int width, int height)
        {
            var data = Picture(width, height, ImageFormat.Png);
            pad.SendFile(name, "uuid-" + name, data);
            pad.Read("25");
            return data;
        }

        private static Chart ChartOf(Form form)
        {
            return form.Controls.OfType<Chart>().Single();
        }

        private string BackImage(Form form)
        {
            return app.Ui(() => ChartOf(form).ChartAreas[0].BackImage);
        }

        private Rectangle ChartBounds(Form form)
        {
            return app.Ui(() => ChartOf(form).Bounds);
        }

        [Fact]
        public void OpenImageShowsOnePictureOrTheImageListAndCloseImageClosesThem()
        {
            var one = NewName(".png");
            var two = NewName(".png");
            var three = NewName(".png");
            using (var pad = app.Login())
            {
                SendImage(pad, one, 40, 30);
                SendImage(pad, two, 20, 40);
                SendImage(pad, three, 60, 20);
                pad.Send("15", one);
                var picture = App.Wait(() => app.OpenForm<PictureForm>(), "the picture window");
                Assert.Equal(Received(one), BackImage(picture));
                pad.Send("15", two + "|" + three);
                var list = App.Wait(() => app.OpenForm<SImageListForm>(), "the image list");
                var sizes = app.Ui(() => list.Controls[0].Controls.OfType<PictureBox>().Select(p => p.Image.Size).ToArray());
                Assert.Equal(new[] { new Size(20, 40), new Size(60, 20) }, sizes);
                pad.Send("16", two + "|" + three);
                App.WaitFor(() => app.OpenForm<SImageListForm>() == null, "the image list to close");
                Assert.Same(picture, app.OpenForm<PictureForm>());
                pad.Send("16", one);
                App.WaitFor(() => app.OpenForm<PictureForm>() == null, "the picture window to close");
            }
        }

        [Fact]
        public void ZoomImageZoomsMovesAndRotatesThePictureAndANewPictureStartsUpright()
        {
            var first = NewName(".png");
            var second = NewName(".png");
            using (var pad = app.Login())
            {
                SendImage(pad, first, 40, 30);
                SendImage(pad, second, 40, 30);
                pad.Send("15", first);
                var picture = App.Wait(() => app.OpenForm<PictureForm>(), "the picture window");
                var fitted = ChartBounds(picture);
                int width = app.Ui(() => picture.Width);
                Assert.Equal(new Size(width, (int)Math.Round(width * 30 / 40.0)), fitted.Size);

                pad.Send("17", "{\"cmd\":0,\"multiple\":2,\"x\":0,\"y\":0}");
                App.WaitFor(() => ChartBounds(picture).Size == new Size(fitted.Width * 2, fitted.Height * 2), "the picture zoomed twice");
                var zoomed = ChartBounds(picture);
                Assert.True(Math.Abs(zoomed.Left - (width - zoomed.Width) / 2) <= 1);
                pad.Send("17", "{\"cmd\":1,\"x\":0.1,\"y\":0}");
                App.WaitFor(() => Math.Abs(ChartBounds(picture).Left - (zoomed.Left + width / 10)) <= 1, "the picture moved right");

                pad.Send("17", "{\"cmd\":2,\"rotate\":1}");
                App.WaitFor(() => Path.GetFileName(BackImage(picture)) == RotateFlipType.Rotate270FlipNone + "_" + first, "the rotated picture");
                using (var rotated = Image.FromFile(BackImage(picture)))
                {
                    Assert.Equal(new Size(30, 40), rotated.Size);
                }
                Assert.True(ChartBounds(picture).Height > ChartBounds(picture).Width);
                pad.Send("17", "{\"cmd\":3}");
                App.WaitFor(() => BackImage(picture) == Received(first) && ChartBounds(picture) == fitted, "the picture restored");
                // A picture that fits the width exactly holds still.
                pad.Send("17", "{\"cmd\":1,\"x\":0.1,\"y\":0}");
                pad.Send("04", "");
                pad.Read("04");
                Assert.Equal(fitted, ChartBounds(picture));

                pad.Send("17", "{\"cmd\":2,\"rotate\":1}");
                App.WaitFor(() => Path.GetFileName(BackImage(picture)) == RotateFlipType.Rotate270FlipNone + "_" + first, "the rotated picture");
                pad.Send("15", second);
                App.WaitFor(() => BackImage(picture) == Received(second), "the new picture");
                pad.Send("17", "{\"cmd\":2,\"rotate\":1}");
                App.WaitFor(() => Path.GetFileName(BackImage(picture)) == RotateFlipType.Rotate270FlipNone + "_" + second, "the new picture rotated");
                pad.Send("16", second);
                App.WaitFor(() => app.OpenForm<PictureForm>() == null, "the picture window to close");
            }
        }

        [Fact]
        public void QuestionImageShowsTheBoothPhotoAcrossTheWidthAndMovesItUpAndDown()
        {
            var photo = NewName(".png");
            using (var pad = app.Login())
            {
                SendImage(pad, photo, 30, 60);
                pad.Send("18", "{\"cmd\":0,\"name\":\"" + photo + "\"}");
                var picture = App.Wait(() => app.OpenForm<PictureForm>(), "the picture window");
                App.WaitFor(() => BackImage(picture) == Received(photo), "the photo");
                int width = app.Ui(() => picture.Width);
                Assert.Equal(new Rectangle(0, 0, width, width * 2), ChartBounds(picture));
                pad.Send("18", "{\"cmd\":1,\"move\":100}");
                App.WaitFor(() => ChartBounds(picture).Top == -100, "the photo moved up");
                pad.Send("18", "{\"cmd\":2}");
                App.WaitFor(() => ChartBounds(picture).Top == -50, "the photo moved down by the default step");
                pad.Send("18", "{\"cmd\":2,\"move\":100}");
                App.WaitFor(() => ChartBounds(picture).Top == 0, "the photo held at its top");
                pad.Send("18", "{\"cmd\":1,\"move\":10000}");
                App.WaitFor(() => ChartBounds(picture).Bottom == app.Ui(() => picture.Height), "the photo held at its bottom");
                pad.Send("16", photo);
                App.WaitFor(() => app.OpenForm<PictureForm>() == null, "the picture window to close");
            }
        }

        private static string Stroke(int cmd, int id, int flag, int width = 0, string color = null, params float[] xy)
        {
            var points = string.Join(",", Enumerable.Range(0, xy.Length / 2).Select(i => "{\"x\":" + xy[2 * i] + ",\"y\":" + xy[2 * i + 1] + "}"));
            return "{\"cmd\":" + cmd + ",\"id\":" + id + ",\"width\":" + width + ",\"flag\":" + flag
                + (color == null ? "" : ",\"Color\":\"" + color + "\"") + ",\"points\":[" + points + "]}";
        }

        private Series[] SeriesOf(Form form)
        {
            return app.Ui(() => ChartOf(form).Series.ToArray());
        }

        [Fact]
        public void DrawCurveDrawsThePadsStrokesOnThePictureOrOnTheDrawingBoard()
        {
            var sheet = NewName(".png");
            using (var pad = app.Login())
            {
                SendImage(pad, sheet, 40, 30);
                pad.Send("15", sheet);
                var picture = App.Wait(() => app.OpenForm<PictureForm>(), "the picture window");
                pad.Send("24", Stroke(0, 1, 0, 4, "#00FF00", 1, 1, 5, 5));
                pad.Send("24", Stroke(0, 1, 0, 4, "#00FF00", 9, 2));
                pad.Send("24", Stroke(1, 2, 0, 3, "#0000FF", 2, 2, 10, 8));
                pad.Send("24", Stroke(6, 3, 0, 0, null, 5, 5, 25, 15));
                pad.Send("24", Stroke(5, 4, 0, 2, "#000000", 1, 20, 30, 20));
                pad.Send("24", Stroke(7, 5, 0, 2, "#000000", 1, 25, 30, 25));
                App.WaitFor(() => SeriesOf(picture).Length == 5, "five strokes on the picture");
                var strokes = SeriesOf(picture).ToDictionary(s => s.Name);
                Assert.Equal(new[] { 1.0, 5, 9 }, strokes["Ch1"].Points.Select(p => p.XValue));
                Assert.Equal(SeriesChartType.Spline, strokes["Ch1"].ChartType);
                Assert.Equal(4, strokes["Ch1"].BorderWidth);
                Assert.Equal(Color.Lime.ToArgb(), strokes["Ch1"].Color.ToArgb());
                Assert.Equal(new[] { "2,2", "10,2", "10,8", "2,8", "2,2" }, strokes["Ch2"].Points.Select(p => p.XValue + "," + p.YValues[0]));
                Assert.Equal(3, strokes["Ch2"].BorderWidth);
                Assert.Equal(SeriesChartType.Spline, strokes["Ch3"].ChartType);
                Assert.Equal(Color.Red.ToArgb(), strokes["Ch3"].Color.ToArgb());
                Assert.Equal(6, strokes["Ch3"].BorderWidth);
                Assert.True(strokes["Ch3"].Points.Count > 4);
                Assert.All(strokes["Ch3"].Points, p => Assert.InRange(p.XValue, 4.5, 25.5));
                Assert.Equal(new[] { 1.0, 30, 1 }, strokes["Ch4"].Points.Select(p => p.XValue));
                Assert.Equal(ChartDashStyle.Dash, strokes["Ch5"].BorderDashStyle);
                pad.Send("24", Stroke(2, 2, 0));
                App.WaitFor(() => SeriesOf(picture).Length == 4 && SeriesOf(picture).All(s => s.Name != "Ch2"), "the rectangle erased");
                pad.Send("24", Stroke(3, 0, 0));
                App.WaitFor(() => SeriesOf(picture).Length == 0, "the picture cleared");

                // A show of another size: the board takes its size and axes.
                Memory.LImageWidth = 1600;
                Memory.LImageHeight = 900;
                Memory.ZImageWidth = 800;
                Memory.ZImageHeight = 450;
                pad.Send("24", Stroke(0, 7, 1, 5, "#FF0000", 10, 10, 20, 20));
                var board = App.Wait(() => app.Ui(() => Application.OpenForms.OfType<DrawingBoard>().FirstOrDefault()), "the drawing board");
                pad.Send("24", Stroke(1, 8, 1, 0, null, 30, 30, 60, 50));
                App.WaitFor(() => SeriesOf(board).Select(s => s.Name).OrderBy(n => n).SequenceEqual(new[] { "Ch7", "Ch8" }), "two strokes on the board");
                Assert.Equal("800x450 1600x900", app.Ui(() => ChartOf(board).Width + "x" + ChartOf(board).Height + " " + ChartOf(board).ChartAreas[0].AxisX.Maximum + "x" + ChartOf(board).ChartAreas[0].AxisY.Maximum));
                Assert.Equal(5, SeriesOf(board).Single(s => s.Name == "Ch7").BorderWidth);
                Assert.Empty(SeriesOf(picture));
                pad.Send("24", Stroke(2, 7, 1));
                App.WaitFor(() => SeriesOf(board).Select(s => s.Name).SequenceEqual(new[] { "Ch8" }), "the curve erased from the board");
                pad.Send("24", Stroke(3, 0, 1));
                App.WaitFor(() => SeriesOf(board).Length == 0, "the board cleared");
                pad.Send("16", sheet);
                App.WaitFor(() => app.OpenForm<PictureForm>() == null, "the picture window to close");
            }
        }

        /// <summary>Sends a PDF as courseware (02) and reads the zip of its page images that comes back.</summary>
        private static void SendCourseWarePdf(Pad pad, string name, int pages)
        {
            pad.SendFile(name, "uuid-" + name, CourseWareTests.Pdf(pages));
            pad.Read("25");
            Packet page;
            do
            {
                page = pad.Read("02");
            }
            while (page.PageNumber < page.PageCount);
        }

        [Fact]
        public void DocumentImageControlShowsAPageOfConvertedCourseWareAndClosesIt()
        {
            var pdf = NewName(".pdf");
            var ppt = NewName(".ppt");
            var images = Path.Combine(Environment.CurrentDirectory, FilePathConstant.ImageofDownloadFile);
            // PowerPoint doesn't run here: the slides are written where its export puts them (N.jpg).
            var slides = Path.Combine(images, "PPT", Path.GetFileNameWithoutExtension(ppt));
            Directory.CreateDirectory(slides);
            for (int n = 1; n <= 2; n++)
            {
                File.WriteAllBytes(Path.Combine(slides, n + ".jpg"), Picture(96, 72, ImageFormat.Jpeg));
            }
            using (var pad = app.Login())
            {
                SendCourseWarePdf(pad, pdf, 2);
                pad.Send("06", "{\"OnOff\":1,\"FileName\":\"" + pdf + "\",\"NumImage\":2}");
                var picture = App.Wait(() => app.OpenForm<PictureForm>(), "the picture window");
                App.WaitFor(() => BackImage(picture) == Path.Combine(images, "PDF", Path.GetFileNameWithoutExtension(pdf), "2.jpeg"), "the PDF's second page");
                Assert.True(ChartBounds(picture).Height > ChartBounds(picture).Width);
                pad.Send("06", "{\"OnOff\":1,\"FileName\":\"" + ppt + "\",\"NumImage\":2}");
                App.WaitFor(() => BackImage(picture) == Path.Combine(slides, "2.jpg"), "the second slide");
                Assert.True(ChartBounds(picture).Width > ChartBounds(picture).Height);
                pad.Send("06", "{\"OnOff\":-1,\"FileName\":\"" + ppt + "\"}");
                App.WaitFor(() => app.OpenForm<PictureForm>() == null, "the picture window to close");
            }
        }

        [Fact]
        public void SaveImageMovesAReceivedImageToTheDesktop()
        {
            var name = NewName(".png");
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            bool made = !Directory.Exists(desktop);
            Directory.CreateDirectory(desktop);
            try
            {
                using (var pad = app.Login())
                {
                    var data = SendImage(pad, name, 40, 30);
                    pad.Send("27", name);
                    App.WaitFor(() => File.Exists(Path.Combine(desktop, name)) && !File.Exists(Received(name)), "the image on the Desktop");
                    Assert.Equal(data, File.ReadAllBytes(Path.Combine(desktop, name)));
                }
            }
            finally
            {
                File.Delete(Path.Combine(desktop, name));
                if (made)
                {
                    Directory.Delete(desktop);
                }
            }
        }

        private static string Document(string name, int onOff, int page = 1)
        {
            return "{\"FileName\":\"" + name + "\",\"OnOff\":" + onOff + ",\"IsSendImage\":0,\"PageChange\":{\"NumberPage\":" + page + "}}";
        }

        [Fact]
        public void APptShowThatCannotStartTellsThePadFailWithOfficeOrWpsAndIsCanClosePptAnswers()
        {
            var ppt = NewName(".ppt");
            using (var pad = app.Login())
            {
                pad.SendFile(ppt, "uuid-" + ppt, new byte[] { 0xD0, 0xCF, 0x11, 0xE0 });
                pad.Read("25");
                CacheOfficeOrWpsVersion.IntOfficeVersion = 16;
                try
                {
                    pad.Send("05", Document(ppt, 1));
                    Assert.Equal("BeginShow", pad.Read("05").Text);
                    Assert.Equal("Fail", pad.Read("95").Text);
                    App.WaitFor(() => app.Ui(() => Application.OpenForms.OfType<OfficeDocementView>().All(v => (string)v.Tag != ppt)), "the document window to close");
                    // The open stores OpenClose (after BeginShow) once it has told the pad.
                    App.WaitFor(() =>
                    {
                        pad.Send("12", "{\"FileName\":\"" + ppt + "\"}");
                        var answer = JObject.Parse(pad.Read("12").Text);
                        Assert.Equal(ppt, (string)answer["FileName"]);
                        return (string)answer["IsCanClose"] == "true";
                    }, "the show to be closable");

                    CacheOfficeOrWpsVersion.IntOfficeVersion = 0;
                    CacheOfficeOrWpsVersion.IsInstallWPS = true;
                    pad.Send("05", Document(ppt, 1));
                    Assert.Equal("Fail", pad.Read("95").Text);
                }
                finally
                {
                    CacheOfficeOrWpsVersion.IntOfficeVersion = 0;
                    CacheOfficeOrWpsVersion.IsInstallWPS = false;
                }
            }
        }

        [Fact]
        public void DocumentControlOpensPagesAndClosesAPdf()
        {
            var pdf = NewName(".pdf");
            using (var pad = app.Login())
            {
                SendCourseWarePdf(pad, pdf, 3);
                CacheOfficeOrWpsVersion.IntOfficeVersion = 16;
                try
                {
                    pad.Send("05", Document(pdf, 1));
                    var view = App.Wait(() => app.Ui(() => Application.OpenForms.OfType<PdfDocumentView>().FirstOrDefault(v => (string)v.Tag == pdf && v.Visible)), "the PDF window");
                    Assert.Equal(pdf, app.Ui(() => view.Text));
                    pad.Send("05", Document(pdf, 0, 2));
                    pad.Send("05", Document(pdf, -1));
                    App.WaitFor(() => app.Ui(() => view.IsDisposed), "the PDF window to close");
                    Assert.Empty(app.Ui(() => Application.OpenForms.OfType<PdfDocumentView>().ToArray()));
                }
                finally
                {
                    CacheOfficeOrWpsVersion.IntOfficeVersion = 0;
                }
            }
        }

        [Fact]
        public void CleanAllFormClosesAnUnfinishedTransfersProgressAndThePictures()
        {
            var one = NewName(".png");
            var two = NewName(".png");
            using (var pad = app.Login())
            {
                SendImage(pad, one, 40, 30);
                SendImage(pad, two, 30, 40);
                pad.Send("15", one);
                pad.Send("15", one + "|" + two);
                App.Wait(() => app.OpenForm<PictureForm>(), "the picture window");
                App.Wait(() => app.OpenForm<SImageListForm>(), "the image list");
                // The first of five pages of a file: its info; the rest never comes.
                var info = Encoding.UTF8.GetBytes("{\"FileName\":\"" + NewName(".pdf") + "\",\"UUID\":\"uuid-cut\",\"Name\":\"cut\",\"FileSize\":250000}00000000");
                pad.SendRaw(Encoding.UTF8.GetBytes("02").Concat(BitConverter.GetBytes(info.Length)).Concat(BitConverter.GetBytes(5)).Concat(BitConverter.GetBytes(1)).Concat(info).ToArray());
                pad.Read("09");
                App.Wait(() => app.OpenForm<ProgressBarForm>(), "the progress window");
                pad.Send("96", "");
                App.WaitFor(() => app.OpenForm<ProgressBarForm>() == null && app.OpenForm<PictureForm>() == null && app.OpenForm<SImageListForm>() == null, "the windows to close");
            }
        }
    }
}
