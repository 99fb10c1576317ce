/*
 * A bordered control with a caption label whose colors show whether it is active. Entering the
 * control switches to the active caption colors, and SetWindowFocus(false) restores the inactive
 * ones. Clicking the caption focuses the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    public partial class InnerWindow : UserControl
    {
        public InnerWindow()
        {
            InitializeComponent();
        }
       
        /// <summary>
        /// The designer shows this as a localizable Appearance property, and its value is stored in
        /// the caption label's text.
        /// </summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Localizable(true)]
        [Category("Appearance")]
        public String Title
        {
            get
            {
                return CaptionLabel.Text;
            }
            set
            {
                CaptionLabel.Text = value;
            }
        }

        private void InnerWindow_Enter(Object sender, EventArgs e)
        {
            CaptionLabel.BackColor = SystemColors.ActiveCaption;
            CaptionLabel.ForeColor = SystemColors.ActiveCaptionText;
        }

        public void SetWindowFocus(bool flag)
        {
            // Passing true changes nothing, because activation is painted by the Enter handler.
            if (!flag)
            {
                CaptionLabel.BackColor =  SystemColors.InactiveCaption;
                CaptionLabel.ForeColor =  SystemColors.InactiveCaptionText;
            }
        }

        private void CaptionLabel_MouseDown(Object sender, MouseEventArgs e)
        {
            this.Focus();
        }
    }
}
