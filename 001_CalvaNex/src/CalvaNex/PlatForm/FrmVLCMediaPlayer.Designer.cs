namespace CalvaNex.PlatForm
{
    partial class FrmVLCMediaPlayer
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pictreMp3Playing = new System.Windows.Forms.PictureBox();
            this.pnlAudio = new System.Windows.Forms.Panel();
            this.lblAudioName = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictreMp3Playing)).BeginInit();
            this.pnlAudio.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictreMp3Playing
            // 
            this.pictreMp3Playing.BackgroundImage = global::CalvaNex.PlatForm.Properties.Resources.icon_mp3_playing;
            this.pictreMp3Playing.InitialImage = null;
            this.pictreMp3Playing.Location = new System.Drawing.Point(191, 0);
            this.pictreMp3Playing.Name = "pictreMp3Playing";
            this.pictreMp3Playing.Size = new System.Drawing.Size(170, 225);
            this.pictreMp3Playing.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictreMp3Playing.TabIndex = 0;
            this.pictreMp3Playing.TabStop = false;
            // 
            // pnlAudio
            // 
            this.pnlAudio.Controls.Add(this.lblAudioName);
            this.pnlAudio.Controls.Add(this.pictreMp3Playing);
            this.pnlAudio.Location = new System.Drawing.Point(364, 224);
            this.pnlAudio.Name = "pnlAudio";
            this.pnlAudio.Size = new System.Drawing.Size(552, 272);
            this.pnlAudio.TabIndex = 1;
            this.pnlAudio.Visible = false;
            // 
            // lblAudioName
            // 
            this.lblAudioName.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblAudioName.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblAudioName.ForeColor = System.Drawing.Color.White;
            this.lblAudioName.Location = new System.Drawing.Point(0, 249);
            this.lblAudioName.Name = "lblAudioName";
            this.lblAudioName.Size = new System.Drawing.Size(552, 23);
            this.lblAudioName.TabIndex = 1;
            this.lblAudioName.Text = "加载中...";
            this.lblAudioName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FrmVLCMediaPlayer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(1280, 720);
            this.Controls.Add(this.pnlAudio);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmVLCMediaPlayer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FrmVLCMediaPlayer";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmVLCMediaPlayer_FormClosed);
            this.Load += new System.EventHandler(this.FrmVLCMediaPlayer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictreMp3Playing)).EndInit();
            this.pnlAudio.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox pictreMp3Playing;
        private System.Windows.Forms.Panel pnlAudio;
        private System.Windows.Forms.Label lblAudioName;
    }
}
