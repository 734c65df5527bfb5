using System;
using System.IO;
using System.Xml.Serialization;

namespace CalvaNex.Utility
{
    /// <summary>
    /// XML序列化读写
    /// </summary>
    public class XmlSerializerHelper
    {
        /// <summary>
        /// 对象序列化保存为XML文件（文件夹不存在时创建）
        /// </summary>
        public static void SaveToXml(string filePath, object sourceObj)
        {
            if (string.IsNullOrEmpty(filePath) || sourceObj == null)
            {
                return;
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            using (var writer = new StreamWriter(filePath, false))
            {
                new XmlSerializer(sourceObj.GetType()).Serialize(writer, sourceObj);
            }
        }

        /// <summary>
        /// 从XML文件反序列化，文件不存在时返回null
        /// </summary>
        public static object LoadFromXml(string filePath, Type type)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return null;
            }
            using (var reader = new StreamReader(filePath))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
