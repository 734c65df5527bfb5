using CalvaNex.Strings;
using CalvaNex.Strings.Enums;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 文件操作管理
    /// </summary>
    public class DocumentControlManager
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static volatile DocumentControlManager _instance = null;

        /// <summary>
        /// 单例锁资源
        /// </summary>
        private static readonly object _object = new object();
        
        /// <summary>
        /// PPt锁资源
        /// </summary>
        private static readonly object _pptObject = new object();

        /// <summary>
        /// PPT打开锁资源
        /// </summary>
        private static readonly object _pptOpenObject = new object();
        
        /// <summary>
        /// 文件服务端点
        /// </summary>
        public K12SocketSession SocketSession;

        /// <summary>
        /// 打开事件
        /// </summary>
        public event DocumentControlDelegate OpenDocumentEvent;

        /// <summary>
        /// 关闭事件
        /// </summary>
        public event DocumentControlDelegate CloseDocumentEvent;

        /// <summary>
        /// 页码修改事件
        /// </summary>
        public event DocumentControlDelegate PageChangeEvent;

        /// <summary>
        /// 构造函数
        /// </summary>
        private DocumentControlManager()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static DocumentControlManager GetInstance()
        {
            // Double-checked locking over a volatile field, as in the other managers.
            if (_instance == null)
            {
                lock (_object)
                {
                    if (_instance == null)
                    {
                        _instance = new DocumentControlManager();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// 执行文件操作
        /// </summary>
        /// <param name="documentInfo"></param>
        public void Execute(DocumentInfo documentInfo)
        {
            // Open and close share one lock and page changes use another, so a page change can run
            // while a document is opening or closing.
            if (documentInfo.OnOff == (int)OnOffStatus.FileControl || documentInfo.OnOff == (int)OnOffStatus.CLoseFile)
            {
                lock (_pptOpenObject)
                {
                    //打开文档
                    if (documentInfo.OnOff == ((int)OnOffStatus.FileControl).GetHashCode())
                    {
                        if (OpenDocumentEvent != null)
                        {
                            OpenDocumentEvent(documentInfo.FileName, documentInfo);
                            // The PPT operation is recorded only when an open handler is attached.
                            FlyweightPPTOperate.CatchPPTOperate(documentInfo.FileName, PPTOperate.OpenClose.ToString());
                        }
                    }
                    //关闭文档
                    else if (documentInfo.OnOff == ((int)OnOffStatus.CLoseFile).GetHashCode())
                    {
                        if (CloseDocumentEvent != null)
                        {
                            CloseDocumentEvent(documentInfo.FileName, documentInfo);
                        }
                    }
                }
            }
            // A page change is ignored on an open command. A close command carrying PageChange
            // runs the close first, then the page change. GetHashCode on an int returns the value
            // itself, so these checks compare the enum values.
            if (documentInfo.PageChange != null && documentInfo.OnOff!= ((int)OnOffStatus.FileControl).GetHashCode())
            {
                lock (_pptObject)
                {
                    if (PageChangeEvent != null)
                    {
                        PageChangeEvent(documentInfo.FileName, documentInfo);
                    }
                }
            }
        }
    }
}
