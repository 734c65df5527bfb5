using System;
using System.IO;
using System.IO.Compression;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 课件图片打包
    /// </summary>
    public class CourseWareImageToZipHelper
    {
        /// <summary>
        /// 把文件夹的内容压缩为zip（覆盖已有的zip），成功返回true
        /// </summary>
        public static bool ZipDirectory(string folderPath, string zipPath)
        {
            try
            {
                if (!Directory.Exists(folderPath))
                {
                    return false;
                }
                string zipFolder = Path.GetDirectoryName(Path.GetFullPath(zipPath));
                if (!string.IsNullOrEmpty(zipFolder))
                {
                    Directory.CreateDirectory(zipFolder);
                }
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
                ZipFile.CreateFromDirectory(folderPath, zipPath, CompressionLevel.Optimal, false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
