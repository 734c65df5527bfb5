using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 习题窗口（命令31）。原是网页控件，Mono 下没有，这里是自绘的面板；cmd 7 把面板截图存进
    /// DownloadReceiveFile 并记在 Memory.HtmlImagePath，由 FormManager 发给 Pad
    /// </summary>
    public class WebForm : Form
    {
        private readonly Panel viewPanel = new Panel();
        private string state = "习题";

        public WebForm()
        {
            Text = "习题";
            Size = new Size(1024, 768);
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("Microsoft YaHei UI", 24f);
            viewPanel.Dock = DockStyle.Fill;
            viewPanel.BackColor = Color.White;
            //内容画在面板自身上：DrawToBitmap 在 Mono 下不画子控件
            viewPanel.Paint += (s, e) => TextRenderer.DrawText(e.Graphics, state, Font, viewPanel.ClientRectangle, Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            Controls.Add(viewPanel);
        }

        public void Execute(HtmlInfo htmlInfo)
        {
            state = "习题（操作 " + htmlInfo.cmd + "）";
            viewPanel.Invalidate();
            if (htmlInfo.cmd == 7)
            {
                SaveSnapshot();
            }
        }

        private void SaveSnapshot()
        {
            string folder = Path.Combine(Environment.CurrentDirectory, FilePathConstant.DownloadReceiveFile);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "HtmlImage" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg");
            using (var bitmap = new Bitmap(Math.Max(1, viewPanel.Width), Math.Max(1, viewPanel.Height)))
            {
                viewPanel.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            Memory.HtmlImagePath = path;
        }
    }
}
