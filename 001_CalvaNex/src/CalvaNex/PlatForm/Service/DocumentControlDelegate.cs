using CalvaNex.Strings.Models;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 文档控制
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="documentInfo"></param>
    public delegate void DocumentControlDelegate(string fileName, DocumentInfo documentInfo);
}
