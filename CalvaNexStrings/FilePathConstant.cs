namespace CalvaNex.Strings
{
    /// <summary>
    /// 程序目录下的文件夹名。调用处只用 ToString()，故为字符串常量：
    /// 写入与读取同一批文件的名字指向同一个文件夹（Linux 下文件夹名区分大小写）。
    /// </summary>
    public static class FilePathConstant
    {
        // 课件图片：PPT 幻灯片（Temp/TEMP 写，ImagesOfDownLoadFilePath 读）与 Word/PDF 页（字面 "ImageOfDownloadFile"）同在此
        private const string ImageFolder = "ImageOfDownloadFile";
        // 收到的文件由 FileProcess 写在此；WPS 从 PPTTEMP 打开同一文件
        private const string ReceiveFolder = "DownloadReceiveFile";

        public const string DownloadReceiveFile = ReceiveFolder;
        public const string PPTTEMP = ReceiveFolder;
        public const string Temp = ImageFolder;
        public const string TEMP = ImageFolder;
        public const string ImagesOfDownLoadFilePath = ImageFolder;
        public const string ImageofDownloadFile = ImageFolder;
        public const string COURSE = "COURSE";
        public const string MyLessonPack = "MyLessonPack";
        public const string Resource = "Resource";
    }
}
