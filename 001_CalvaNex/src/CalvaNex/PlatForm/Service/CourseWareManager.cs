using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Easy.MessageHub;
using CalvaNex.PlatForm.Models;
using CalvaNex.Strings;
using CalvaNex.Strings.Enums;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using static CalvaNex.Utility.GlobalConfig;
using SuperSocket.SocketBase.Logging;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 文件传输管理类
    /// </summary>
    public class CourseWareManager
    {
        /// <summary>
        /// 锁工具类
        /// </summary>
        private static readonly object lockHelper = new object();

        /// <summary>
        /// 单例
        /// </summary>
        private static volatile CourseWareManager _instance = null;

        /// <summary>
        /// 文件服务端点
        /// </summary>
        public K12SocketSession SocketSession;

        /// <summary>
        /// 保存压缩包路径
        /// </summary>
        private readonly string saveZipFilePath = Path.Combine(System.Environment.CurrentDirectory, "zipFilePath");

        /// <summary>
        /// 压缩图文件包字节组
        /// </summary>
        private List<byte[]> ZipPackListBytes;

        /// <summary>
        /// 日志
        /// </summary>
        private ILog Logger;

        private readonly MessageHub hub = MessageHub.Instance;

        /// <summary>
        /// 构造
        /// </summary>
        private CourseWareManager()
        {
            // The zip folder sits under the current directory as read when this object was
            // created, and is made here if it does not exist.
            ZipPackListBytes=new List<byte[]>();
            //初始化Zip包保存目录
            var info = new DirectoryInfo(saveZipFilePath);
            if (!info.Exists)
            {
                info.Create();
            }

            var log4NetFactory = new Log4NetLogFactory();
            Logger = log4NetFactory.GetLog("documentLogger");

        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static CourseWareManager GetInstance()
        {
            // Double-checked locking: the volatile field lets callers outside the lock see the
            // instance only after it is fully built.
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                    {
                        _instance = new CourseWareManager();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// 发送PPT单页面图片
        /// </summary>
        /// <param name="imageInfo"></param>
        private void SendPPTSingleImage(PPTSingleImageInfo imageInfo)
        {
            List<byte[]> imgs = PackageHelper.SingleImageListByte(imageInfo, "08");
            if (SocketSession == null)
            {
                LoggerUtil.GetInstance().Error("客户端已断开");
                return;
            }
            foreach (var item in imgs)
            {
                SocketSession.Send(item, 0, item.Length);
            }

        }

        /// <summary>
        /// 发送文件Zip包
        /// </summary>
        /// <param name="fileInfo"></param>
        public void SendZipPackage(ReceiveFileInfo fileInfo)
        {
            try
            {
                //向客户端推送文件名
                var Message =
                    string.Format(
                        "{{\"FileName\":\"{0}\",\"UUID\":\"{1}\"}}", fileInfo.FileName, fileInfo.UUID);

                // The file name and UUID go out under "25" before any conversion starts.
                var packageList = PackageHelper.MessageToBytes(Message, "25");
                SocketSession.Send(packageList, 0, packageList.Length);

                if (DocumentType.PPT == DocumentChecks.DocumentCheck(fileInfo.FileName))
                {
                    hub.Publish(
                            new CommandInfo
                            {
                                Name = ((int)K12BllEnum.文件转换).ToString("00"),
                                LoadingFlag = Loadingflag.开始上传.GetHashCode(),
                            });

                    // The UUID is cached under the file name for PPT files only.
                    FlyweightUUID.CatchUUID(fileInfo.FileName, fileInfo.UUID);
                }

                // Only Word and PDF files produce a zip. For PPT, GetZipPackage returns false, so
                // a PPT file gets only the file-name message, the start notice and the cached
                // UUID.
                if (GetZipPackage(fileInfo.FileName, fileInfo.FileSize,fileInfo.Name))
                {
                    hub.Publish(
                        new CommandInfo
                        {
                            Name = ((int)K12BllEnum.文件转换).ToString("00"),
                            LoadingFlag = Loadingflag.文件上传的中.GetHashCode(),
                            LoadingValue = (int)LoadingPercentageEnum.文件转换完成百分比,
                            FileName = fileInfo.FileName,
                            FileSize = fileInfo.FileSize,
                            ChineseName = fileInfo.Name
                        });

                    string k12bllNo = ((int)K12BllEnum.文件转换).ToString("00");

                    List<byte[]> fileList = PackageHelper.FileToListBytes(fileInfo, k12bllNo);

                    if (SocketSession == null)
                    {
                        LoggerUtil.GetInstance().Error("客户端已断开");
                        return;
                    }
                    foreach (var item in fileList)
                    {
                        // The heartbeat time is refreshed on every chunk so it stays current while
                        // a long transfer runs.
                        SocketSession.HeartBeatTime = DateTime.Now;
                        SocketSession.Send(item, 0, item.Length);

                        //发布消息
                        var packageTotal =
                            BitConverter.ToInt32(new[] { item[6], item[7], item[8], item[9] },
                                0);
                        // Bytes 6-9 of each chunk hold the chunk total and bytes 10-13 the chunk
                        // number, read in the machine's byte order.
                        var packageNo =
                            BitConverter.ToInt32(new[] { item[10], item[11], item[12], item[13] },
                                0);
                        // Progress is the conversion-done base plus the sent share of 20, so a
                        // full transfer adds 20. With 100 chunks, chunk 50 adds 10.
                        hub.Publish(
                            new CommandInfo
                            {
                                Name = ((int)K12BllEnum.文件转换).ToString("00"),
                                LoadingFlag = Loadingflag.文件上传的中.GetHashCode(),
                                LoadingValue =
                                    packageNo*20/packageTotal + (int)LoadingPercentageEnum.文件转换完成百分比,
                                FileName = fileInfo.FileName,
                                FileSize = fileInfo.FileSize,
                                ChineseName = fileInfo.Name
                            });
                    }
                }
            }
            catch (Exception ee)
            {
                // Any exception in the sequence ends it here. Only the message is logged, and only
                // when error logging is enabled.
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error(ee.Message);
                }
            }
        }


        /// <summary>
        /// 发送ppt image
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="newFileName"></param>
        /// <param name="uuid"></param>
        /// <returns></returns>
        private async Task SendPptImage(string fileName, string newFileName, string uuid)
        {
            // The PPT conversion runs on a pool thread, off the caller's thread.
            await Task.Factory.StartNew(() => {
                CourseWareToImageHelper.ConvertPPTtoImage(fileName, newFileName, uuid);
            });
        }

        /// <summary>
        /// 获取文件压缩包
        /// </summary>
        public bool GetZipPackage(string fileName,float fileSize, string fName)
        {
            bool result = false;
            // The quality is read once and passed to whichever converter runs.
            int imageQuality = GlobalConfig.AppSettings.App.DocumentImageQualityValue;
            //判断文件类型
            if (DocumentType.Word == DocumentChecks.DocumentCheck(fileName))
            {
                hub.Publish(
                    new CommandInfo
                    {
                        Name = ((int)K12BllEnum.文件转换).ToString("00"),
                        LoadingFlag = Loadingflag.文件上传的中.GetHashCode(),
                        LoadingValue = (int)LoadingPercentageEnum.文件格式转换完成百分比,
                        FileName = fileName,
                        FileSize = fileSize,
                        ChineseName = fName,
                    });

                try
                {
                    // Office with a version above 1 takes precedence over WPS. With neither, no
                    // conversion runs, and the count and zip use whatever the image folder already
                    // holds.
                    if (CacheOfficeOrWpsVersion.IntOfficeVersion > 1)
                    {
                        CourseWareToImageHelper.WordToImageByPDF(fileName, imageQuality);
                    }
                    else if (CacheOfficeOrWpsVersion.IsInstallWPS)
                    {
                        CourseWareToImageHelper.WPSWordToImageByPDF(fileName, imageQuality);
                    }
                }
                catch (Exception ee)
                {
                    // Conversion errors are logged and swallowed, so the page-count check and
                    // zipping still run.
                    LoggerUtil.GetInstance().Error("WORD转换出错", ee);
                }

                // Images are found by file name without extension, so "a.docx" and "a.pdf" share
                // one folder and one zip name.
                var pictureGroup = Path.Combine(System.Environment.CurrentDirectory, "ImageOfDownloadFile", "PDF",
                                   Path.GetFileNameWithoutExtension(fileName));
                int count = CachePageCount.CatcheCount(fileName, 0);
                // Over MaxPages, the client gets the count under "11" and nothing is zipped. The
                // false return stops SendZipPackage from sending the file.
                if (count > GlobalConfig.AppSettings.App.MaxPages)
                {
                    SendMaxPageCount(fileName, count);
                    result = false;
                }
                else
                {
                    //开始压缩图片成zip   
                    VerifyFileToImageStatu(fileName);
                    var zipPackName = Path.Combine(saveZipFilePath, System.IO.Path.GetFileNameWithoutExtension(fileName) +
                                      ".zip");
                    // For example, "lesson.docx" is zipped to zipFilePath\lesson.zip.
                    result = CourseWareImageToZipHelper.ZipDirectory(pictureGroup, zipPackName);
                }
                
                return result;
            }

            if (DocumentType.Pdf == DocumentChecks.DocumentCheck(fileName))
            {
                hub.Publish(
                    new CommandInfo
                    {
                        Name = ((int)K12BllEnum.文件转换).ToString("00"),
                        LoadingFlag = Loadingflag.文件上传的中.GetHashCode(),
                        LoadingValue = (int)LoadingPercentageEnum.文件格式转换完成百分比,
                        FileName = fileName,
                        FileSize = fileSize,
                        ChineseName = fName,
                    });

                try
                {
                    CourseWareToImageHelper.ConvertPDFtoImage(fileName, ImageFormat.Jpeg,imageQuality);
                }
                catch (Exception ee)
                {
                    LoggerUtil.GetInstance().Error("PDF转换出错", ee);
                }

                var pictureGroup = Path.Combine(System.Environment.CurrentDirectory, "ImageOfDownloadFile", "PDF",
                                   Path.GetFileNameWithoutExtension(fileName));
                int count = CachePageCount.CatcheCount(fileName, 0);
                if (count > GlobalConfig.AppSettings.App.MaxPages)
                {
                    SendMaxPageCount(fileName, count);
                    result = false;
                }
                else
                {
                    //开始压缩图片成zip   
                    VerifyFileToImageStatu(fileName);
                    var zipPackName = Path.Combine(saveZipFilePath, System.IO.Path.GetFileNameWithoutExtension(fileName) +
                                      ".zip");
                    result = CourseWareImageToZipHelper.ZipDirectory(pictureGroup, zipPackName);
                }

                return result;
            }

            // Any other document type yields no zip.
            return false;
        }

        /// <summary>
        /// 给客户端发送word最大页码
        /// </summary>
        private void SendMaxPageCount(string fileName, int count)
        {
            if (SocketSession == null)
            {
                LoggerUtil.GetInstance().Error("客户端已断开");
                return;
            }
            byte[] info = PackageHelper.MessageToBytes(string.Format("{{\"FileName\":\"{0}\",\"PageCount\":{1}}}", fileName, count), "11");
            SocketSession.Send(info, 0, info.Length);

            LoggerUtil.GetInstance().Info(string.Format("word超出最大页码:{0}页", count));
        }

        /// <summary>
        /// 判断文件转换成图片完成时会否成功，不成功则告诉客户端
        /// </summary>
        /// <param name="fileName"></param>
        private void VerifyFileToImageStatu(string fileName)
        {
            // This must match the folder GetZipPackage zips from.
            var path = Path.Combine(System.Environment.CurrentDirectory, "ImageOfDownloadFile", "PDF", Path.GetFileNameWithoutExtension(fileName));

            var dic = new DirectoryInfo(path);
            //图片目录不存在,或没有图片文件则认为转换失败
            if (!dic.Exists || dic.GetFiles().Count()==0)
            {
                if (SocketSession == null)
                {
                    LoggerUtil.GetInstance().Error("客户端已断开");
                    return;
                }
                byte[] info = PackageHelper.MessageToBytes("Fail", "95");
                SocketSession.Send(info, 0, info.Length);
            }
        }
    }
}
