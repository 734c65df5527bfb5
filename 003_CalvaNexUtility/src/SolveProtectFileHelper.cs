/*
 * For Word or Excel files only, runs the external streams executable with -d on the downloaded
 * copy and prints what it writes. Other document types are left alone, and any exception is
 * printed to the console instead of being thrown.
 */
using CalvaNex.Strings;
using System;
using System.Diagnostics;

namespace CalvaNex.Utility
{
    /// <summary>
    /// 解决加密文件助手类
    /// </summary>
    public class SolveProtectFileHelper
    {
        /// <summary>
        /// 解决加密文件
        /// </summary>
        /// <param name="fileName"></param>
        public static void SolveProtectFile(string fileName)
        {
            try
            {

                // The type check receives the bare file name, while the tool below receives the
                // file's path inside DownloadReceiveFile.
                var documentType = DocumentChecks.DocumentCheck(fileName);
                if (documentType == DocumentType.DocWord || documentType == DocumentType.Excel)
                {
                    // Both paths hang off Environment.CurrentDirectory, so they depend on the
                    // working directory rather than on the executable's folder.
                    string filePath = (System.Environment.CurrentDirectory + "\\DownloadReceiveFile\\" + fileName);
                    string streamsPath = System.Environment.CurrentDirectory + "\\SolveProtectFile\\streams";
                    string args2 = "-d \"" + filePath + "\" /accepteula";
                    Process process1 = new Process()
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = streamsPath,
                            Arguments = args2,
                            UseShellExecute = false,
                            RedirectStandardInput = true,//重定向输入
                            RedirectStandardOutput = true,//重定向输出
                            RedirectStandardError = true,//重定义错误
                            CreateNoWindow = true//不创建窗口
                        }
                    };
                    // Output is read to the end before WaitForExit so that a full output pipe
                    // cannot stall the tool; the method blocks until the tool finishes.
                    process1.Start();

                    //读取命令行的输出内容
                    Console.WriteLine(process1.StandardOutput.ReadToEnd());
                    process1.WaitForExit();
                    process1.Close();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
