using CalvaNex.Strings;
using System;
using System.IO;
using System.Linq;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 清除缓存资源
    /// </summary>
    public class ClearResource
    {
        /// <summary>
        /// 清除课件图片缓存（幻灯片、Word/PDF页图片）
        /// </summary>
        public static void ClearCacheResourceOfImage()
        {
            ClearFolders(FilePathConstant.ImagesOfDownLoadFilePath, FilePathConstant.ImageofDownloadFile, FilePathConstant.Temp, FilePathConstant.TEMP);
        }

        /// <summary>
        /// 清除接收的文件
        /// </summary>
        public static void ClearCacheResourceOfReceiveFile()
        {
            ClearFolders(FilePathConstant.DownloadReceiveFile, FilePathConstant.PPTTEMP);
        }

        /// <summary>
        /// 删除程序目录下这些文件夹中的文件与子文件夹（保留文件夹本身），占用中的跳过
        /// </summary>
        private static void ClearFolders(params string[] names)
        {
            foreach (string name in names.Distinct())
            {
                ClearFolder(new DirectoryInfo(Path.Combine(Environment.CurrentDirectory, name)));
            }
        }

        private static void ClearFolder(DirectoryInfo folder)
        {
            if (!folder.Exists)
            {
                return;
            }
            foreach (FileInfo file in folder.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception)
                {
                }
            }
            foreach (DirectoryInfo dir in folder.GetDirectories())
            {
                try
                {
                    dir.Delete(true);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
