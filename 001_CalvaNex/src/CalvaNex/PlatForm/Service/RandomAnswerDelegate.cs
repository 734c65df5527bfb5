using CalvaNex.Strings.Models;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 随机答题委托
    /// </summary>
    /// <param name="randomAnswerInfo"></param>
    public delegate void RandomAnswerDelegate(RandomAnswerInfo randomAnswerInfo);
}
