using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 课件动画（SWF）窗口。本机没有 Flash 播放器：窗口照开，写明给它的文件
    /// </summary>
    public class SWFMediaPlayerForm : Form
    {
        private readonly Label lblFile = new Label();
        private string filePath;

        public SWFMediaPlayerForm()
        {
            Text = "课件动画";
            Size = new Size(800, 600);
            StartPosition = FormStartPosition.CenterScreen;
            lblFile.Dock = DockStyle.Fill;
            lblFile.TextAlign = ContentAlignment.MiddleCenter;
            lblFile.Font = new Font("Microsoft YaHei UI", 14f);
            Controls.Add(lblFile);
        }

        /// <summary>
        /// 要播放的 SWF 文件全路径
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                Text = "课件动画 - " + Path.GetFileName(value);
                lblFile.Text = "本机没有 Flash 播放器，无法播放：\n" + value;
            }
        }
    }
}
