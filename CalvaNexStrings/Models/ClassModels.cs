namespace CalvaNex.Strings.Models
{
    /// <summary>
    /// 登录（命令01）
    /// </summary>
    public class LoginInfo
    {
        public string UseName { get; set; }

        public string Password { get; set; }

        public string TeacherName { get; set; }
    }

    /// <summary>
    /// 班级名单（命令03）
    /// </summary>
    public class ClassInfo
    {
        public string cName { get; set; }

        public Student[] students { get; set; }
    }
}
