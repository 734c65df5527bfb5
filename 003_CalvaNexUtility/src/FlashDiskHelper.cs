using CalvaNex.Strings.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalvaNex.Utility
{
    /// <summary>
    /// U盘浏览：盘符、文件夹与文件
    /// </summary>
    public class FlashDiskHelper
    {
        /// <summary>
        /// 已就绪的可移动磁盘（U盘）列表
        /// </summary>
        public static List<DiskFileInfo> GetDrivers()
        {
            var drivers = new List<DiskFileInfo>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                {
                    drivers.Add(new DiskFileInfo { FileName = drive.Name, FilePath = drive.RootDirectory.FullName, IsFolder = true });
                }
            }
            return drivers;
        }

        /// <summary>
        /// 文件夹下的子文件夹（在前）与文件；文件夹不存在时为空
        /// </summary>
        public static List<DiskFileInfo> GetDiskFiles(string path)
        {
            var files = new List<DiskFileInfo>();
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return files;
            }
            var folder = new DirectoryInfo(path);
            foreach (DirectoryInfo dir in folder.GetDirectories().OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase))
            {
                files.Add(new DiskFileInfo { FileName = dir.Name, FilePath = dir.FullName, IsFolder = true });
            }
            foreach (FileInfo file in folder.GetFiles().OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase))
            {
                files.Add(new DiskFileInfo { FileName = file.Name, FilePath = file.FullName, IsFolder = false, FileSize = file.Length });
            }
            return files;
        }

        /// <summary>
        /// 路径是否为盘符根目录（或为空），即其上一级是盘符列表
        /// </summary>
        public static bool CheckPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return true;
            }
            string fullPath = Path.GetFullPath(path);
            string root = Path.GetPathRoot(fullPath);
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            return string.Equals(fullPath.TrimEnd(separators), root.TrimEnd(separators), StringComparison.OrdinalIgnoreCase);
        }
    }
}
