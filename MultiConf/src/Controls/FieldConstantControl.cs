using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MultiConf.Classes;
using VeldaNix.LibCs;

namespace MultiConf.Controls
{
	/// <summary>
	/// Field without an editor: Prepare reads the fixed value (the field's value attribute), and rendering only stores it.
	/// </summary>
	[DesignerCategory("Code")]
	public class FieldConstantControl : FieldBaseControl
	{
		public FieldConstantControl()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
		
		private System.ComponentModel.IContainer components = null;
		uint initialValue;
		
		protected override void Prepare()
		{
			initialValue = BinConvert.ParseDW(xmlNodeField.Attributes["value"].Value);
		}
		
		protected override void RenderValue()
		{
			// Each render writes the same initialValue into the bits of the register selected by
			// bitmap.
			register.DoWriteValueMask(bitmap, initialValue);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
	}
}
