using CalvaNex.PlatForm.Service;
using CalvaNex.Strings;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 应用平板发来的升级文件（已收在 DownloadReceiveFile）：zip 包解压覆盖程序目录，
    /// 其他文件当作安装程序运行；显示进度，完成后自行关闭
    /// </summary>
    public class FrmUpgrading : Form
    {
        private readonly string fileName;
        private readonly Label lblProgress = new Label();

        public FrmUpgrading(string fileName)
        {
            this.fileName = fileName;
            Text = "软件升级";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ClientSize = new Size(400, 90);
            lblProgress.Dock = DockStyle.Fill;
            lblProgress.TextAlign = ContentAlignment.MiddleCenter;
            lblProgress.Font = new Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblProgress.Text = "正在准备升级…";
            Controls.Add(lblProgress);
            Shown += new EventHandler(FrmUpgrading_Shown);
        }

        private void FrmUpgrading_Shown(object sender, EventArgs e)
        {
            Task.Run(new Action(Upgrade));
        }

        private void Upgrade()
        {
            string result;
            try
            {
                string package = Path.Combine(Environment.CurrentDirectory, FilePathConstant.DownloadReceiveFile, Path.GetFileName(fileName));
                if (!File.Exists(package))
                {
                    throw new FileNotFoundException("未找到升级文件", package);
                }
                if (string.Equals(Path.GetExtension(package), ".zip", StringComparison.OrdinalIgnoreCase))
                {
                    ExtractOverProgram(package);
                    result = "升级完成，重新启动软件后生效";
                }
                else
                {
                    Process.Start(package);
                    result = "已启动安装程序";
                }
                LoggerUtil.GetInstance().Info("软件升级：" + result + " " + package);
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("软件升级", ex);
                result = "升级失败：" + ex.Message;
            }
            ShowProgress(result);
            Thread.Sleep(2000);
            BeginInvoke(new Action(Close));
        }

        /// <summary>
        /// 逐项解压到程序目录：先写成 .new，原文件改名为 .old（运行中的文件可改名不可覆盖），再换上新文件
        /// </summary>
        private void ExtractOverProgram(string package)
        {
            string root = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (ZipArchive archive = ZipFile.OpenRead(package))
            {
                int count = archive.Entries.Count;
                for (int i = 0; i < count; i++)
                {
                    ZipArchiveEntry entry = archive.Entries[i];
                    string target = Path.GetFullPath(Path.Combine(root, entry.FullName.Replace('\\', '/')));
                    if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException("升级包内的路径超出程序目录：" + entry.FullName);
                    }
                    ShowProgress(string.Format("正在升级 {0}/{1}：{2}", i + 1, count, entry.FullName));
                    if (entry.Name.Length == 0)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    string newFile = target + ".new";
                    entry.ExtractToFile(newFile, true);
                    if (File.Exists(target))
                    {
                        string oldFile = target + ".old";
                        File.Delete(oldFile);
                        File.Move(target, oldFile);
                    }
                    File.Move(newFile, target);
                }
            }
        }

        private void ShowProgress(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(ShowProgress), text);
                return;
            }
            lblProgress.Text = text;
        }
    }
}
