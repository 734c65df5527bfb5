using System.Collections.Generic;

namespace CalvaNex.Strings.Models
{
    /// <summary>
    /// 下发答题（命令14）
    /// </summary>
    public class SendQuestion
    {
        public int cmd { get; set; }

        public int course { get; set; }

        public int cType { get; set; }

        public int mark { get; set; }

        public int showTip { get; set; }

        public string name { get; set; }

        public Question[] questions { get; set; }
    }

    /// <summary>
    /// 题目：bnum 大题号，snum/number 小题号，nType 按题组解码答案所用的类型
    /// </summary>
    public class Question
    {
        public int type { get; set; }

        public int nType { get; set; }

        public int bnum { get; set; }

        public int snum { get; set; }

        public int number { get; set; }
    }

    /// <summary>
    /// 学生答案（发给Pad的命令14，及备份命令39）
    /// </summary>
    public class ReceiveAnswer
    {
        public int cmd { get; set; }

        public string sNumber { get; set; }

        public string oNumber { get; set; }

        public string name { get; set; }

        public Answer[] answers { get; set; }
    }

    public class Answer
    {
        public string answer { get; set; }

        public string number { get; set; }

        public int type { get; set; }
    }

    /// <summary>
    /// 最近一次成功下发给基站的命令，供重发
    /// </summary>
    public class BackCommond
    {
        public byte[] Commond { get; set; }

        public bool IsRepeate { get; set; }

        public int Number { get; set; }
    }

    /// <summary>
    /// 发往Pad失败待重发的消息
    /// </summary>
    public class BackSendClientMsg
    {
        public List<byte[]> DataList { get; set; }

        public string JsonData { get; set; }
    }

    /// <summary>
    /// 多题正确率（命令26）：Flag 1 展示，0 关闭
    /// </summary>
    public class MutilAswerAccuracyInfo
    {
        public int Flag { get; set; }

        public double[] questionAccuracy { get; set; }
    }

    /// <summary>
    /// 学生答题器网页（命令20）：cmd 3 关闭
    /// </summary>
    public class AnswerScreenInfo
    {
        public int cmd { get; set; }
    }
}
