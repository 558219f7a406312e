/*
 * A blank user control with the system window background, whose size and layout come from its
 * embedded resources; it adds nothing beyond designer setup and disposing its components
 * container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows.Forms;

namespace MultiConf.Controls
{
	[DesignerCategory("Code")]
	public class EmptySeparatorControl : UserControl
	{
		public EmptySeparatorControl()
		{
			InitializeComponent();
		}
		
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmptySeparatorControl));
			this.SuspendLayout();
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Name = "EmptySeparatorControl";
			this.ResumeLayout(false);
		}
	}
}
