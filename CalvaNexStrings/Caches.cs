using System.Collections.Concurrent;
using System.Collections.Generic;
using CalvaNex.Strings.Enums;
using CalvaNex.Strings.Models;

namespace CalvaNex.Strings
{
    /// <summary>
    /// 文档页数缓存：count 为 0 时读取（未知为 0），否则记下并返回
    /// </summary>
    public static class CachePageCount
    {
        private static readonly ConcurrentDictionary<string, int> _counts = new ConcurrentDictionary<string, int>();

        public static int CatcheCount(string fileName, int count)
        {
            if (fileName == null)
            {
                return 0;
            }
            if (count == 0)
            {
                int value;
                return _counts.TryGetValue(fileName, out value) ? value : 0;
            }
            _counts[fileName] = count;
            return count;
        }
    }

    /// <summary>
    /// PPT关闭时所在页及动画步数，下次打开时恢复
    /// </summary>
    public static class CacheSlideFrameCount
    {
        private static readonly ConcurrentDictionary<string, PPTSlideInfo> _frames = new ConcurrentDictionary<string, PPTSlideInfo>();

        public static void CatcheCount(string fileName, PPTSlideInfo slideInfo)
        {
            if (fileName == null || slideInfo == null)
            {
                return;
            }
            _frames[fileName] = new PPTSlideInfo { PPTSlideIndex = slideInfo.PPTSlideIndex, PPTSlideCount = slideInfo.PPTSlideCount };
        }

        public static PPTSlideInfo CatcheCount(string fileName)
        {
            PPTSlideInfo value;
            return fileName != null && _frames.TryGetValue(fileName, out value) ? value : null;
        }
    }

    /// <summary>
    /// 文件名对应的UUID：uuid 为 null 时读取（未知为 null），否则记下并返回
    /// </summary>
    public static class FlyweightUUID
    {
        private static readonly ConcurrentDictionary<string, string> _uuids = new ConcurrentDictionary<string, string>();

        public static string CatchUUID(string fileName, string uuid)
        {
            if (fileName == null)
            {
                return null;
            }
            if (uuid == null)
            {
                string value;
                return _uuids.TryGetValue(fileName, out value) ? value : null;
            }
            _uuids[fileName] = uuid;
            return uuid;
        }
    }

    /// <summary>
    /// PPT最近一次操作。写入 OpenClose/GOTO/BeginShow；查询与写入都回答 CanClose 或 CanNotClose：
    /// 放映已开始（BeginShow）而打开尚未完成（OpenClose 在打开返回后才记下）时不可关闭，其余可关闭。
    /// </summary>
    public static class FlyweightPPTOperate
    {
        private static readonly ConcurrentDictionary<string, string> _operates = new ConcurrentDictionary<string, string>();

        public static string CatchPPTOperate(string fileName, string operate = null)
        {
            if (fileName == null)
            {
                return PPTOperate.CanClose.ToString();
            }
            if (operate != null)
            {
                _operates[fileName] = operate;
                return Answer(operate);
            }
            string last;
            return Answer(_operates.TryGetValue(fileName, out last) ? last : null);
        }

        private static string Answer(string operate)
        {
            if (operate == PPTOperate.BeginShow.ToString() || operate == PPTOperate.CanNotClose.ToString())
            {
                return PPTOperate.CanNotClose.ToString();
            }
            return PPTOperate.CanClose.ToString();
        }
    }

    /// <summary>
    /// 文件名 → PPT图片文件夹名
    /// </summary>
    public static class DicFilePathAlias
    {
        public static Dictionary<string, string> DicFileNames { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// 本机Office版本（0 为未安装）及是否安装WPS，由启动时检测填入
    /// </summary>
    public static class CacheOfficeOrWpsVersion
    {
        public static int IntOfficeVersion { get; set; }

        public static bool IsInstallWPS { get; set; }
    }

    /// <summary>
    /// 正在接收/转换文件（此时不按心跳判断断线）
    /// </summary>
    public static class CacheScreenRecordStatus
    {
        public static bool ScrRecordStatu { get; set; }
    }

    /// <summary>
    /// Pad指定的FTP媒体路径，空为本地播放
    /// </summary>
    public static class CacheFtpPath
    {
        public static string FtpPath { get; set; } = string.Empty;
    }

    /// <summary>
    /// 是否正在录屏
    /// </summary>
    public static class ScreenRecordSemaphore
    {
        public static bool IsRecording { get; set; }
    }
}
