/*
 * Handles command "27", where the joined body is a file name. The file of that name in the
 * DownloadReceiveFile folder under the current directory is copied to the user's desktop,
 * overwriting any file already there, and is then deleted from the download folder. CombineWithin
 * builds both paths and refuses names that resolve outside their folder. Any failure is logged,
 * and the command sends no reply.
 */
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Service;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SuperSocket.SocketBase.Command;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class SaveImage : CommandBase<K12SocketSession, K12RequestInfo>
    {
        /// <summary>
        /// Bytes of the file name in progress, kept between calls; block 1 replaces them.
        /// </summary>
        private List<byte> dicData;
        public override string Name
        {
            get { return "27"; }
        }
        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            LoggerUtil.GetInstance().ShowDebugMessage(string.Format("Key:{0}-Page:{1}-PCount:{2}-Body:{3}", this.Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, System.Text.Encoding.UTF8.GetString(requestInfo.Body)));
            if (requestInfo.CurrentBlockNo == 1)
            {
                dicData = new List<byte>();
                dicData.AddRange(requestInfo.Body);
            }
            else
            {
                dicData.AddRange(requestInfo.Body);
            }
            if (requestInfo.CurrentBlockNo == requestInfo.TotalBlockCount)
            {
                var fileName = System.Text.Encoding.UTF8.GetString(dicData.ToArray());
                try
                {
                    string curPath = CombineWithin(Path.Combine(Environment.CurrentDirectory,"DownloadReceiveFile"),fileName);
                    //桌面路径
                    string deskPath = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    string desPath = CombineWithin(deskPath,fileName);
                    // The file is copied and then deleted rather than moved, so an existing
                    // desktop file is overwritten, and if the copy fails the source file stays in
                    // place.
                    File.Copy(curPath, desPath, true);
                    File.Delete(curPath);
                }
                catch (Exception ex) 
                {
                    LoggerUtil.GetInstance().Error("保存标注文件错误",ex);
                }
            }
        }

        /// <summary>
        /// Resolves fileName under baseDir and returns the full path, throwing
        /// UnauthorizedAccessException when the result lands outside baseDir. The trailing
        /// separator stops a sibling folder with a longer name from passing the prefix test: base
        /// C:\a\ is not a prefix of C:\ab\x, whereas C:\a would be. A name such as ..\x resolves
        /// above the base and is refused, and the comparison ignores case.
        /// </summary>
        private static string CombineWithin(string baseDir, string fileName)
        {
            string basePath = Path.GetFullPath(baseDir);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("File path is outside the target folder: " + fileName);
            }
            return fullPath;
        }
    }
}
