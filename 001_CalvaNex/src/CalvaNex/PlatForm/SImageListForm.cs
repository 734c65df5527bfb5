using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 多张收到的图片：缩略图排列
    /// </summary>
    public class SImageListForm : Form
    {
        private readonly FlowLayoutPanel flowPanel = new FlowLayoutPanel();

        public SImageListForm()
        {
            Text = "图片";
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.WorkingArea;
            flowPanel.Dock = DockStyle.Fill;
            flowPanel.AutoScroll = true;
            flowPanel.Padding = new Padding(20);
            flowPanel.BackColor = Color.FromArgb(64, 64, 64);
            Controls.Add(flowPanel);
            FormClosed += (s, e) => ClearImages();
        }

        /// <summary>
        /// 换成这些图片（全路径），读不出的跳过
        /// </summary>
        public void ShowImage(string[] fileNames)
        {
            ClearImages();
            foreach (string fileName in fileNames ?? new string[0])
            {
                Image image = LoadImage(fileName);
                if (image != null)
                {
                    flowPanel.Controls.Add(new PictureBox { Image = image, Size = new Size(320, 240), SizeMode = PictureBoxSizeMode.Zoom, Margin = new Padding(10), BackColor = Color.White });
                }
            }
        }

        /// <summary>
        /// 读入内存，不占着文件
        /// </summary>
        private static Image LoadImage(string fileName)
        {
            try
            {
                using (var stream = new MemoryStream(File.ReadAllBytes(fileName)))
                using (var image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void ClearImages()
        {
            var boxes = flowPanel.Controls.OfType<PictureBox>().ToArray();
            flowPanel.Controls.Clear();
            foreach (var box in boxes)
            {
                box.Image.Dispose();
                box.Dispose();
            }
        }
    }
}
