using CalvaNex.PlatForm.UControl;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 随机分组窗口：timer1 每跳把全班学生随机分进各组（RandomNumber 大于 0 时每组至多这么多人，
    /// 否则分完全班），停表时的分法即结果
    /// </summary>
    public class RandomGroup : RandomRollForm
    {
        private readonly Random rand = new Random();
        private readonly object sync = new object();
        private List<GroupInfo> groups = new List<GroupInfo>();
        private List<GroupInfo> returnGroups = new List<GroupInfo>();

        public RandomGroup() : base("随机分组")
        {
            timer1.Tick += timer1_Tick;
        }

        /// <summary>
        /// 每组人数，0 为分完全班
        /// </summary>
        public int RandomNumber { get; set; }

        /// <summary>
        /// Pad 给的组（取组名），每组一张卡片；没有组时为一组
        /// </summary>
        public List<GroupInfo> Groups
        {
            get { return groups; }
            set
            {
                groups = value != null && value.Count > 0 ? value : new List<GroupInfo> { new GroupInfo { GroupName = "第1组" } };
                lock (sync)
                {
                    returnGroups = groups.Select(g => new GroupInfo { GroupName = g.GroupName }).ToList();
                }
                ResetCells(groups.Count == 1 ? 1 : groups.Count <= 4 ? 2 : 3, returnGroups.Select(g => new RandomGroupControl { GroupName = g.GroupName, GroupMembers = g.GroupMembers, Dock = DockStyle.Fill }));
            }
        }

        /// <summary>
        /// 分组结果：组名与组员学号
        /// </summary>
        public List<GroupInfo> ReturnGroups
        {
            get { lock (sync) { return returnGroups; } }
        }

        /// <summary>
        /// 回复 Pad 的分组结果（命令43）
        /// </summary>
        public string ReturnJson()
        {
            lock (sync)
            {
                return JsonConvert.SerializeObject(new RandomGroupInfo { Flag = "P", RandomQuantity = RandomNumber, Groups = returnGroups });
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            //停表可能来自别的线程：锁内确认仍在滚动，ReturnJson 拿到的即最后显示的
            lock (sync)
            {
                if (!timer1.Enabled)
                {
                    return;
                }
                //每个学号插到随机位置，即全班的一个随机排列
                List<string> order = new List<string>();
                foreach (Student student in Memory.StudentList)
                {
                    order.Insert(rand.Next(order.Count + 1), student.sNumber);
                }
                //每组 RandomNumber 人时按顺序切段（余下的不入组），否则轮流分
                returnGroups = new List<GroupInfo>();
                for (int i = 0; i < groups.Count; i++)
                {
                    List<string> members = new List<string>();
                    for (int k = 0; k < order.Count; k++)
                    {
                        if (RandomNumber > 0 ? k / RandomNumber == i : k % groups.Count == i)
                        {
                            members.Add(order[k]);
                        }
                    }
                    returnGroups.Add(new GroupInfo { GroupName = groups[i].GroupName, GroupMembers = members });
                    ((RandomGroupControl)layoutPanel.Controls[i]).GroupMembers = members;
                }
            }
        }
    }
}
