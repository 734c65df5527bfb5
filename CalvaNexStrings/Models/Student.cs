using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace CalvaNex.Strings.Models
{
    /// <summary>
    /// 学生（Pad下发的班级名单，及答题器的绑定、心跳与答题状态）
    /// </summary>
    public class Student
    {
        private byte[] _macAddress;

        public string name { get; set; }

        /// <summary>
        /// 答题器编号（签到时按它匹配）
        /// </summary>
        public string sn { get; set; }

        public string sNumber { get; set; }

        /// <summary>
        /// 批改时被批改学生的学号
        /// </summary>
        public string oNumber { get; set; }

        /// <summary>
        /// 答题器地址：基站帧里的地址即答题器编号的ASCII字节，未设置时由 sn 得出；置 null 后按新 sn 重算
        /// </summary>
        [JsonIgnore]
        public byte[] macAddress
        {
            get
            {
                if (_macAddress == null && !string.IsNullOrEmpty(sn))
                {
                    _macAddress = Encoding.ASCII.GetBytes(sn);
                }
                return _macAddress;
            }
            set
            {
                _macAddress = value;
            }
        }

        public bool IsBind { get; set; }

        public bool IsAnswer { get; set; }

        /// <summary>
        /// 绑定时待逐字下发到答题器的姓名
        /// </summary>
        [JsonIgnore]
        public List<string> NameAry { get; set; } = new List<string>();

        [JsonIgnore]
        public object lockobj { get; } = new object();

        public DateTime? SignTime { get; set; }

        public DateTime? HeartTime { get; set; }

        /// <summary>
        /// 包号 → 该包的答案
        /// </summary>
        [JsonIgnore]
        public Dictionary<int, string[]> MapAnswer { get; set; } = new Dictionary<int, string[]>();

        [JsonIgnore]
        public List<string> AnswerList { get; set; } = new List<string>();
    }

    /// <summary>
    /// 未绑定学生的XML存档
    /// </summary>
    public class StudentXml
    {
        public string Name { get; set; }

        public string SN { get; set; }

        public string sNumber { get; set; }

        public bool IsBind { get; set; }
    }
}
