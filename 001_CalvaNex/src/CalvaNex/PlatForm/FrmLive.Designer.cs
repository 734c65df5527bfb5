namespace CalvaNex.PlatForm
{
    partial class FrmLive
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
            this.liveImage = new LiveImage();
            ((System.ComponentModel.ISupportInitialize)(this.liveImage)).BeginInit();
            this.SuspendLayout();
            // 
            // liveImage
            // 
            this.liveImage.BackColor = System.Drawing.Color.Black;
            this.liveImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.liveImage.LiveLoadTime = new System.DateTime(((long)(0)));
            this.liveImage.LiveTime = new System.DateTime(((long)(0)));
            this.liveImage.Location = new System.Drawing.Point(0, 0);
            this.liveImage.Name = "liveImage";
            this.liveImage.Size = new System.Drawing.Size(1280, 800);
            this.liveImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.liveImage.TabIndex = 0;
            this.liveImage.TabStop = false;
            // 
            // FrmLive
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(1280, 800);
            this.Controls.Add(this.liveImage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmLive";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "互动课堂-直播";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmLive_FormClosed);
            this.Load += new System.EventHandler(this.FrmLive_Load);
            ((System.ComponentModel.ISupportInitialize)(this.liveImage)).EndInit();
            this.ResumeLayout(false);
        }

        private LiveImage liveImage;
    }
}
