namespace CalvaNex.PlatForm
{
    partial class OfficeDocementView
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private AxEDOfficeLib.AxEDOffice axEDOffice1;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing"></param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OfficeDocementView));
            this.axEDOffice1 = new AxEDOfficeLib.AxEDOffice();
            ((System.ComponentModel.ISupportInitialize)(this.axEDOffice1)).BeginInit();
            this.SuspendLayout();
            // 
            // axEDOffice1
            // 
            this.axEDOffice1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axEDOffice1.Enabled = true;
            this.axEDOffice1.Location = new System.Drawing.Point(0, 0);
            this.axEDOffice1.Name = "axEDOffice1";
            this.axEDOffice1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axEDOffice1.OcxState")));
            this.axEDOffice1.Size = new System.Drawing.Size(933, 623);
            this.axEDOffice1.TabIndex = 0;
            // 
            // OfficeDocementView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(933, 623);
            this.Controls.Add(this.axEDOffice1);
            this.Name = "OfficeDocementView";
            this.Text = "OfficeDocementView";
            this.Load += new System.EventHandler(this.OfficeDocementView_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axEDOffice1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
