/*
 * A Windows Forms user control with no child controls; its constructor runs the designer method,
 * which only sets font-based auto scaling and the control name.
 */
using LearningCenterApp.Commons;
using LearningCenterApp.InAppRegistration;
using LearningCenterApp.Properties;
using LearningCenterApp.Utils;
using LearningCenterApp.Utils.Log;
using LearningCenterApp.ViewModels;
using mshtml;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows;
using System.Windows.Forms;

namespace LearningCenterApp.Controls
{
    public class InFrameRegistrationControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;

        public InFrameRegistrationControl()
        {
            InitializeComponent();
        }

        #region release resource

        /// <summary>
        /// Disposes the designer component container when one exists, then lets the base
        /// UserControl release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // InFrameRegistrationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "InFrameRegistrationControl";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
