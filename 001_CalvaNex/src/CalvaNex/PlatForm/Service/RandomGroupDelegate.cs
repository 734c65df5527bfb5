using CalvaNex.Strings.Models;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// 随机分组委托
    /// </summary>
    /// <param name="randomGroupInfo"></param>
    public delegate void RandomGroupDelegate(RandomGroupInfo randomGroupInfo);
}
