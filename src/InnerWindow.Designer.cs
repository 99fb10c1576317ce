namespace torneTec.FlexRayMM.GUI.CommonControls
{
    partial class InnerWindow
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label CaptionLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InnerWindow));
            this.CaptionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // CaptionLabel
            // 
            this.CaptionLabel.AutoEllipsis = true;
            this.CaptionLabel.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.CaptionLabel, "CaptionLabel");
            this.CaptionLabel.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.CaptionLabel.Name = "CaptionLabel";
            this.CaptionLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CaptionLabel_MouseDown);
            // 
            // InnerWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.CaptionLabel);
            this.Name = "InnerWindow";
            this.Enter += new System.EventHandler(this.InnerWindow_Enter);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
