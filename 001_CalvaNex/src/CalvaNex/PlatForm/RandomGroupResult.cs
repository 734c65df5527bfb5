/*
 * Shows randomly formed groups as cards in a borderless, maximized form, and holds the weighted
 * draw helpers used to pick students. The constructor builds a TableLayoutPanel grid from the
 * configured student count. Load then replaces that grid with one sized for the number of entries
 * in Groups and places one RandomGroupControl per group. ShowGroupStudent and BuildTableStudent
 * fill a header-plus-names grid instead. For the draw, each student number starts at weight 100:
 * ControllerRandomExtract scores numbers by random value times weight and keeps the top ones, and
 * UpdataWeight halves the weight of picked numbers so they are less likely to come up again.
 */
namespace CalvaNex.PlatForm
{
    using CalvaNex.PlatForm.Service;
    using CalvaNex.PlatForm.UControl;
    using CalvaNex.Strings;
    using CalvaNex.Strings.Models;
    using static CalvaNex.Utility.GlobalConfig;
    using SuperSocket.Common;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public partial class RandomGroupResult : Form
    {
        private readonly RandomGroupManager _randGroupManager;
        /// <summary>
        /// Number cards 1..N, one per student in Memory.StudentList when the form was constructed;
        /// index i holds i + 1.
        /// </summary>
        private int[] arrayRandom;
        /// <summary>
        /// Weight per card, parallel to arrayRandom: starts at 100 and is only lowered by
        /// UpdataWeight, never below 1.
        /// </summary>
        private int[] weigthRandom;
        /// <summary>
        /// 1-based card numbers that the parameterless UpdataWeight halves; it starts empty.
        /// </summary>
        private List<int> lstRandomNumber = new List<int>();
        //列數固定是6,行數隨著學生數改變(學生數/6+1)
        private int count = AppSettings.App.RandomStudentCounts;
        /// <summary>
        /// Returns ceil(count / columnCount) plus one header row, e.g. 13 → 3 + 1 = 4, 12 → 2 + 1 =
        /// 3, 0 → 1. Once Groups is set, each read overwrites count with the first group's member
        /// count, so Groups must then hold at least one group.
        /// </summary>
        private int rowCount
        {
            get
            {
                if (Groups!=null)
                {
                    count = Groups[0].GroupMembers.Count();
                }
                int ramber = count % columnCount;
                int quotient = 0;
                if (ramber > 0)
                {
                    quotient = count / columnCount + 1;
                }
                else
                {
                    quotient = count / columnCount;
                }
                return quotient + 1;
            }
        }
        /// <summary>
        /// Fixed column count for rowCount and the name grids; Load calls DynamicLayout with its
        /// own column counts.
        /// </summary>
        private int columnCount = 6;
        private TableLayoutPanel layoutPanel;

        /// <summary>
        /// 組別清單
        /// </summary>
        public List<GroupInfo> Groups { get; set; } //輸入每組的組名和組員List

        /// <summary>
        /// Groups is still null while the constructor runs, so the first grid uses the configured
        /// student count, and the weights are sized from the student list as it is now.
        /// InitializeComponent must come first because it creates panelBody.
        /// </summary>
        public RandomGroupResult()
        {
            InitializeComponent();
            _randGroupManager = RandomGroupManager.GetInstance();
            this.FormClosed += RandomGroupResult_FormClosed;
            InitTableLayoutPanel();
            InitSettingRandom();
        }

        /// <summary>
        /// 設定TableLayoutPanel左右和下緣b邊界
        /// </summary>
        private void InitTableLayoutPanel()
        {
            // Both the side padding and the bottom padding are taken from the width; with the
            // designer width of 762 this gives 76 pixels each.
            int padding = Convert.ToInt32(this.Width * 0.1);
            int bottom = Convert.ToInt32(this.Width * 0.1);
            panelBody.Padding = new Padding()
            {
                Left = padding,
                Right = padding,
                Bottom = bottom,
            };

            layoutPanel = new TableLayoutPanel();
            layoutPanel.Dock = DockStyle.Fill;
            layoutPanel.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
            panelBody.Controls.Add(layoutPanel);
            // Initial grid: six columns and rows from rowCount; it stays in place if Load matches
            // none of its group counts.
            DynamicLayout(rowCount, columnCount);
        }
        /// <summary>
        /// 動態切割畫面
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="column">列</param>
        private void DynamicLayout(int row, int column)
        {
            // Styles are replaced, so the call from Load drops the styles made by the constructor.
            // Equal Percent values share the space evenly.
            layoutPanel.RowStyles.Clear();
            layoutPanel.ColumnStyles.Clear();
            for (int i = 0; i < row; i++)
            {
                layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            }
            // RowCount and ColumnCount set the grid size that the Load layouts place cards into by
            // column and row.
            layoutPanel.ColumnCount = column;
            layoutPanel.RowCount = row;
            for (int j = 0; j < column; j++)
            {
                layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            }
        }
        private void RandomGroupResult_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The event is null when no handler is attached, so it is invoked only when one is.
            if (RandomFormClose != null)
            {
                RandomFormClose();
            }
        }
        private void RandomGroupResult_Load(object sender, EventArgs e)
        {
            // Set before the card sizes below are read from this.Width and this.Height. Groups
            // must be set before the form loads; counts of 1 or above 9 match no branch and add no
            // cards.
            this.WindowState = FormWindowState.Maximized;
            if (Groups.Count() == 2)
            {
                DynamicLayout(5, 6);
                // index starts at 2, so 1 + (index - 2) * 2 puts the two cards at columns 1 and 3 of
                // row 1.
                int index = 2;
                foreach (var g in Groups)
                {
                    RandomGroupControl control = new RandomGroupControl();
                    control.GroupName = g.GroupName;
                    control.GroupMembers = g.GroupMembers;
                    control.Width = this.Width / 3;
                    control.Height = this.Height / 2;
                    layoutPanel.Controls.Add(control, 1 + (index - 2) * 2, 1);
                    // With these spans the two cards cover columns 1-2 and 3-4 over rows 1-3, so
                    // column 0, column 5, row 0 and row 4 stay empty as borders.
                    layoutPanel.SetRowSpan(control, 3);
                    layoutPanel.SetColumnSpan(control, 2);
                    index++;
                }
            }
            else if (Groups.Count() == 3 || Groups.Count() == 4)
            {
                // In a 2x2 grid, index 0 and 1 go on row 0. Index 2 moves to row 1, so index 2 and
                // 3 land at columns 0 and 1. With three groups, cell (1,1) stays empty.
                int columns = 2;
                DynamicLayout(2, 2);
                int index = 0;
                int row = 0;
                foreach (var g in Groups)
                {
                    RandomGroupControl control = new RandomGroupControl();
                    control.GroupName = g.GroupName;
                    control.GroupMembers = g.GroupMembers;
                    control.Width = this.Width / 2;
                    control.Height = this.Height / 2;
                    if (index > columns - 1)
                    {
                        if (index == columns)
                        {
                            row++;
                        }
                        layoutPanel.Controls.Add(control, index - columns, row);
                    }
                    else
                    {
                        layoutPanel.Controls.Add(control, index, row);
                    }
                    index++;
                }
            }
            else if (Groups.Count() == 5 || Groups.Count() == 6)
            {
                // In a 2x3 grid, row goes up at index 3 and the column is index - 3 * row, e.g.
                // index 4 → row 1, column 1.
                int columns = 3;
                DynamicLayout(2, 3);
                int index = 0;
                int row = 0;
                foreach (var g in Groups)
                {
                    RandomGroupControl control = new RandomGroupControl();
                    control.GroupName = g.GroupName;
                    control.GroupMembers = g.GroupMembers;
                    control.Width = this.Width / 3;
                    control.Height = this.Height / 2;
                    if (index > columns - 1)
                    {
                        if (index % columns == 0)
                        {
                            row++;
                        }
                        layoutPanel.Controls.Add(control, index - columns * row, row);
                    }
                    else
                    {
                        layoutPanel.Controls.Add(control, index, row);
                    }
                    index++;
                }
            }
            else if (Groups.Count() == 7 || Groups.Count() == 8 || Groups.Count() == 9)
            {
                // In a 3x3 grid, row goes up at index 3 and 6, e.g. index 8 → row 2, column 8 - 6
                // = 2. Seven or eight groups leave the last cells empty.
                int columns = 3;
                DynamicLayout(3, 3);
                int index = 0;
                int row = 0;
                foreach (var g in Groups)
                {
                    RandomGroupControl control = new RandomGroupControl();
                    control.GroupName = g.GroupName;
                    control.GroupMembers = g.GroupMembers;
                    control.Width = this.Width / 3;
                    control.Height = this.Height / 3;
                    if (index > columns - 1)
                    {
                        if (index % columns == 0)
                        {
                            row++;
                        }
                        layoutPanel.Controls.Add(control, index - columns * row, row);
                    }
                    else
                    {
                        layoutPanel.Controls.Add(control, index, row);
                    }
                    index++;
                }
            }
        }
        private void ShowGroupStudent()
        {
            {
                // Header cell showing the first group's name across all six columns of row 0; its
                // font follows its height through Button_SizeChanged.
                Button button = new Button();
                button.Dock = DockStyle.Fill;
                button.Text = Groups[0].GroupName;
                button.FlatStyle = FlatStyle.Flat;
                button.FlatAppearance.BorderSize = 0;
                button.BackColor = Color.FromArgb(255, 240, 240, 240);

                button.Name = "Head";
                button.FlatAppearance.MouseDownBackColor = Color.FromArgb(255, 240, 240, 240);
                button.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 240, 240, 240);
                button.SizeChanged += Button_SizeChanged;
                layoutPanel.Controls.Add(button, 0, 0);
                layoutPanel.SetColumnSpan(button, columnCount);
            }

            int index = 0;
            // rowCount is read again on each pass and recomputed from Groups[0]. Rows
            // 1..rowCount-1 give ceil(members / 6) * 6 cells, e.g. 13 members → 18 cells, of which
            // the last 5 are grey fillers.
            for (int i = 1; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    Button button = new Button();
                    button.Dock = DockStyle.Fill;
                    button.FlatAppearance.BorderSize = 0;
                    button.FlatStyle = FlatStyle.Flat;
                    button.Margin = new Padding(6);
                    button.Padding = new Padding(0);

                    if (index < Groups[0].GroupMembers.Count)
                    {
                        // Group members are student numbers matched against sNumber. The Find
                        // result is used directly, so every member number must exist in
                        // Memory.StudentList.
                        var no = Groups[0].GroupMembers[index];
                        button.Text = Memory.StudentList.Find(o => o.sNumber == no).name;
                        button.BackColor = Color.White;
                        button.FlatAppearance.MouseDownBackColor = Color.White;
                        button.FlatAppearance.MouseOverBackColor = Color.White;
                    }
                    else
                    {
                        button.BackColor = Color.FromArgb(255, 240, 240, 240);
                        button.FlatAppearance.MouseDownBackColor = Color.FromArgb(255, 240, 240, 240);
                        button.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 240, 240, 240);
                    }
                    // Name is the 1-based cell position and counts filler cells too.
                    button.Name = (index + 1).ToString();
                    // This bold 20-point font lasts only until the first size change;
                    // Btn_SizeChanged then sets a size-based font of regular style.
                    button.Font = new Font("Microsoft YaHei UI", 20f, FontStyle.Bold);
                    button.SizeChanged += Btn_SizeChanged;
                    layoutPanel.Controls.Add(button, j, i);
                    index++;
                }
            }
        }
        public delegate void FormClose();
        /// <summary>
        /// Raised by RandomGroupResult_FormClosed when the form closes.
        /// </summary>
        private event FormClose RandomFormClose;
        /// <summary>
        /// 将学生列表根据行列渲染到布局
        /// </summary>
        private void BuildTableStudent()
        {
            {
                Button button = new Button();
                button.Dock = DockStyle.Fill;
                // Same header layout as ShowGroupStudent but with a fixed title, spanning all six
                // columns of row 0.
                button.Text = "随机问答";
                button.FlatStyle = FlatStyle.Flat;
                button.FlatAppearance.BorderSize = 0;
                button.BackColor = Color.FromArgb(255, 240, 240, 240);

                button.Name = "Head";
                button.FlatAppearance.MouseDownBackColor = Color.FromArgb(255, 240, 240, 240);
                button.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 240, 240, 240);
                button.SizeChanged += Button_SizeChanged;
                layoutPanel.Controls.Add(button, 0, 0);
                layoutPanel.SetColumnSpan(button, columnCount);
            }

            // Fills cells from Memory.StudentList in list order. The cell count comes from
            // rowCount: the configured count while Groups is null, otherwise the first group's
            // size. Students beyond the cells are not shown, and unused cells become grey fillers.
            int index = 0;
            for (int i = 1; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    Button button = new Button();
                    button.Dock = DockStyle.Fill;
                    button.FlatAppearance.BorderSize = 0;
                    button.FlatStyle = FlatStyle.Flat;
                    button.Margin = new Padding(6);
                    button.Padding = new Padding(0);

                    if (index < Memory.StudentList.Count())
                    {
                        button.Text = Memory.StudentList[index].name;
                        button.BackColor = Color.White;
                        button.FlatAppearance.MouseDownBackColor = Color.White;
                        button.FlatAppearance.MouseOverBackColor = Color.White;
                    }
                    else
                    {
                        button.BackColor = Color.FromArgb(255, 240, 240, 240);
                        button.FlatAppearance.MouseDownBackColor = Color.FromArgb(255, 240, 240, 240);
                        button.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 240, 240, 240);
                    }
                    button.Name = (index + 1).ToString();
                    button.Font = new Font("Microsoft YaHei UI", 20f, FontStyle.Bold);
                    button.SizeChanged += Btn_SizeChanged;
                    layoutPanel.Controls.Add(button, j, i);
                    index++;
                }
            }
        }
        /// <summary>
        /// button大小改變後,字體大小依格子比例調整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_SizeChanged(object sender, EventArgs e)
        {
            var btn = sender as Button;
            // Font size in points is half the button height, e.g. 80 pixels high → 40.
            btn.Font = new Font("Microsoft YaHei UI", Convert.ToSingle(btn.Height * 0.5));
            btn.FlatAppearance.BorderSize = 0;
        }
        private void Btn_SizeChanged(object sender, EventArgs e)
        {
            var btn = sender as Button;
            // Wide cells scale from a quarter of the width, others from a third of the height. For
            // example, 120x60 → 30 → 15 points, and 60x90 → 30 → 15 points.
            var unit = btn.Width > btn.Height ? btn.Width / 4.0 : btn.Height / 3.0;
            btn.Font = new Font("Microsoft YaHei UI", Convert.ToSingle(unit * 0.5));
            btn.FlatAppearance.BorderSize = 0;
        }
        /// <summary>
        /// 初始使用權重和號碼牌
        /// </summary>
        private void InitSettingRandom()
        {
            // Both arrays have a fixed length taken from the student count at construction.
            arrayRandom = new int[Memory.StudentList.Count()];
            weigthRandom = new int[Memory.StudentList.Count()];
            for (int i = 0; i < Memory.StudentList.Count(); i++)
            {
                arrayRandom[i] = i + 1;
                weigthRandom[i] = 100;
            }
        }
        /// <summary>
        /// 根據權重決定號碼牌
        /// </summary>
        /// <param name="rand">亂數密子</param>
        /// <param name="datas">號碼牌 Ex:0-9</param>
        /// <param name="weights">權重 Ex:各號碼牌權重不同</param>
        /// <param name="count">幾個號碼牌</param>
        /// <returns></returns>
        internal static List<int> ControllerRandomExtract(Random rand, List<int> datas, int[] weights, int count)
        {
            List<int> lstGot = new List<int>();
            // A null Random returns an empty list without drawing.
            if (rand != null)
            {
                Dictionary<int, int> dictTemp = new Dictionary<int, int>(datas.Count);

                // weights must line up with datas by index. Each score is a random value from 0 to
                // 99 times the weight, so at weight 100 the score is at most 9900. Dictionary.Add
                // throws on a repeated number.
                for (int i = datas.Count - 1; i >= 0; i--)
                {
                    dictTemp.Add(datas[i], rand.Next(100) * weights[i]);
                }
                // Takes the count highest scores. GetRange throws if count exceeds the number of
                // entries. Example: datas [1, 2], weights [100, 50], draws 30 for 2 and 70 for 1 →
                // scores 1500 and 7000 → count 1 gives [1]. List.Sort is unstable, so tied scores
                // come out in no fixed order.
                foreach (KeyValuePair<int, int> kvp in SortByValue(dictTemp).GetRange(0, count))
                {
                    lstGot.Add(kvp.Key);
                }
            }
            return lstGot;
        }
        /// <summary>
        /// 字典排序
        /// </summary>
        /// <param name="dict"></param>
        /// <returns></returns>
        private static List<KeyValuePair<int, int>> SortByValue(Dictionary<int, int> dict)
        {
            List<KeyValuePair<int, int>> lstDict = new List<KeyValuePair<int, int>>();
            if (dict != null)
            {
                lstDict.AddRange(dict);
                lstDict.Sort(delegate (KeyValuePair<int, int> kvp1, KeyValuePair<int, int> kvp2)
                {
                    // Subtracting the first value from the second sorts highest value first; the
                    // scores here are small and non-negative, so the subtraction stays in int
                    // range.
                    return kvp2.Value - kvp1.Value;
                });
            }
            return lstDict;
        }
        /// <summary>
        /// 當選中號碼牌,調整該號碼牌權重,調回權重初始的爆率
        /// </summary>
        public void UpdataWeight()
        {
            // Halves the instance weights for the numbers in lstRandomNumber.
            UpdataWeight(weigthRandom, lstRandomNumber);
        }

        /// <summary>
        /// 选中的号码牌(从1起)权重减半，最低为1；随机抽答窗口也用它
        /// </summary>
        internal static void UpdataWeight(int[] weigthRandom, List<int> lstRandomNumber)
        {
            foreach (var item in lstRandomNumber)
            {
                // Halving from 100 goes 100 → 50 → 25 → 12 → 6 → 3 → 1, and 1 / 2 = 0 is raised
                // back to 1. Numbers must be 1..array length, and a number listed twice is halved
                // twice.
                if (weigthRandom[item - 1] / 2 == 0)
                {
                    weigthRandom[item - 1] = 1;
                }
                else
                {
                    weigthRandom[item - 1] = weigthRandom[item - 1] / 2;
                }
            }
        }
    }
}
