using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// 平板登录后的主界面：教师名与断开连接按钮
    /// </summary>
    public class SuccControl : UserControl
    {
        public event EventHandler Disconnection;

        private readonly Label lblSucc = new Label();
        private readonly Label lblTeacherName = new Label();
        private readonly Button btnDisconnect = new Button();

        public SuccControl()
        {
            Name = "SuccControl";
            Size = new Size(220, 296);
            BackColor = Color.Transparent;
            lblSucc.Location = new Point(0, 60);
            lblSucc.Size = new Size(220, 40);
            lblSucc.TextAlign = ContentAlignment.MiddleCenter;
            lblSucc.Font = new Font("微软雅黑", 24F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblSucc.ForeColor = Color.FromArgb(46, 160, 67);
            lblSucc.Text = "连接成功";
            lblTeacherName.Location = new Point(0, 110);
            lblTeacherName.Size = new Size(220, 30);
            lblTeacherName.TextAlign = ContentAlignment.MiddleCenter;
            lblTeacherName.Font = new Font("微软雅黑", 16F, FontStyle.Regular, GraphicsUnit.Pixel);
            lblTeacherName.ForeColor = Color.FromArgb(74, 74, 74);
            btnDisconnect.Location = new Point(50, 200);
            btnDisconnect.Size = new Size(120, 36);
            btnDisconnect.Font = new Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            btnDisconnect.Text = "断开连接";
            btnDisconnect.Click += new EventHandler(btnDisconnect_Click);
            Controls.Add(lblSucc);
            Controls.Add(lblTeacherName);
            Controls.Add(btnDisconnect);
        }

        public void SetTeacherName(string teacherName)
        {
            lblTeacherName.Text = string.IsNullOrEmpty(teacherName) ? string.Empty : teacherName + " 老师";
        }

        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            if (Disconnection != null)
            {
                Disconnection(this, e);
            }
        }
    }
}
