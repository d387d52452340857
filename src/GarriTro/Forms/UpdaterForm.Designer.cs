namespace GarriTro.Forms
{
    partial class UpdaterForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdaterForm));
            this.CurrentProgressBar = new MaterialSkin.Controls.MaterialProgressBar();
            this.TotalProgressBar = new MaterialSkin.Controls.MaterialProgressBar();
            this.CurrentInfoLabel = new MaterialSkin.Controls.MaterialLabel();
            this.TotalInfoLabel = new MaterialSkin.Controls.MaterialLabel();
            this.SuspendLayout();
            // 
            // CurrentProgressBar
            // 
            this.CurrentProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CurrentProgressBar.Depth = 0;
            this.CurrentProgressBar.Location = new System.Drawing.Point(19, 147);
            this.CurrentProgressBar.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.CurrentProgressBar.MouseState = MaterialSkin.MouseState.HOVER;
            this.CurrentProgressBar.Name = "CurrentProgressBar";
            this.CurrentProgressBar.Size = new System.Drawing.Size(345, 5);
            this.CurrentProgressBar.TabIndex = 0;
            // 
            // TotalProgressBar
            // 
            this.TotalProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TotalProgressBar.Depth = 0;
            this.TotalProgressBar.Location = new System.Drawing.Point(19, 220);
            this.TotalProgressBar.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.TotalProgressBar.MouseState = MaterialSkin.MouseState.HOVER;
            this.TotalProgressBar.Name = "TotalProgressBar";
            this.TotalProgressBar.Size = new System.Drawing.Size(345, 5);
            this.TotalProgressBar.TabIndex = 0;
            // 
            // CurrentInfoLabel
            // 
            this.CurrentInfoLabel.Depth = 0;
            this.CurrentInfoLabel.Font = new System.Drawing.Font("Roboto", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.CurrentInfoLabel.Location = new System.Drawing.Point(19, 109);
            this.CurrentInfoLabel.MouseState = MaterialSkin.MouseState.HOVER;
            this.CurrentInfoLabel.Name = "CurrentInfoLabel";
            this.CurrentInfoLabel.Size = new System.Drawing.Size(345, 35);
            this.CurrentInfoLabel.TabIndex = 1;
            // 
            // TotalInfoLabel
            // 
            this.TotalInfoLabel.Depth = 0;
            this.TotalInfoLabel.Font = new System.Drawing.Font("Roboto", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.TotalInfoLabel.Location = new System.Drawing.Point(19, 183);
            this.TotalInfoLabel.MouseState = MaterialSkin.MouseState.HOVER;
            this.TotalInfoLabel.Name = "TotalInfoLabel";
            this.TotalInfoLabel.Size = new System.Drawing.Size(345, 35);
            this.TotalInfoLabel.TabIndex = 1;
            // 
            // UpdaterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(391, 280);
            this.Controls.Add(this.TotalInfoLabel);
            this.Controls.Add(this.CurrentInfoLabel);
            this.Controls.Add(this.TotalProgressBar);
            this.Controls.Add(this.CurrentProgressBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdaterForm";
            this.Padding = new System.Windows.Forms.Padding(3, 85, 3, 4);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Updater";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdaterForm_FormClosing);
            this.Load += new System.EventHandler(this.UpdaterForm_Load);
            this.ResumeLayout(false);
        }

        private MaterialSkin.Controls.MaterialProgressBar CurrentProgressBar;
        private MaterialSkin.Controls.MaterialProgressBar TotalProgressBar;
        private MaterialSkin.Controls.MaterialLabel CurrentInfoLabel;
        private MaterialSkin.Controls.MaterialLabel TotalInfoLabel;
    }
}
