using System;
using System.IO;

namespace CalvaNex.Strings
{
    /// <summary>
    /// 文档类型（Word/DocWord、Pdf/PDF 为同一种）
    /// </summary>
    public enum DocumentType
    {
        Unknown = 0,
        PPT = 1,
        Word = 2,
        DocWord = Word,
        Excel = 3,
        Pdf = 4,
        PDF = Pdf,
        COMP = 5,
        ZIP = 6,
        APPLICATION_JSON_Z = 7
    }

    /// <summary>
    /// 按扩展名判断文档类型
    /// </summary>
    public static class DocumentChecks
    {
        public static DocumentType DocumentCheck(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return DocumentType.Unknown;
            }
            if (fileName.EndsWith(".json.z", StringComparison.OrdinalIgnoreCase))
            {
                return DocumentType.APPLICATION_JSON_Z;
            }
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".ppt":
                case ".pptx":
                    return DocumentType.PPT;
                case ".doc":
                case ".docx":
                    return DocumentType.Word;
                case ".xls":
                case ".xlsx":
                    return DocumentType.Excel;
                case ".pdf":
                    return DocumentType.Pdf;
                case ".zip":
                    return DocumentType.ZIP;
                case ".comp":
                    return DocumentType.COMP;
                default:
                    return DocumentType.Unknown;
            }
        }
    }
}
