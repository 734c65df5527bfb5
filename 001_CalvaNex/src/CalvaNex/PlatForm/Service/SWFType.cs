/*
 * Two-value enumeration: Open is 1 and Close is 2.
 */
namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// SWF文件控制类型
    /// </summary>
    public enum SWFType
    {
        Open = 1,
        Close = 2
    }
}
