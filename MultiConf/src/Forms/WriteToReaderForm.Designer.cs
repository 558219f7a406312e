using System;
using System.Drawing;
using System.Windows.Forms;

namespace MultiConf.Forms
{
	public partial class WriteToReaderForm
	{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WriteToReaderForm));
			this.pTop = new System.Windows.Forms.Panel();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.lbReaderName = new System.Windows.Forms.Label();
			this.lbInfo = new System.Windows.Forms.Label();
			this.lbReaderChannel = new System.Windows.Forms.Label();
			this.lbReaderNameCaption = new System.Windows.Forms.Label();
			this.lbReaderChannelCaption = new System.Windows.Forms.Label();
			this.pBottom = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pTop.SuspendLayout();
			this.pBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// pTop
			// 
			resources.ApplyResources(this.pTop, "pTop");
			this.pTop.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
			this.pTop.Controls.Add(this.progressBar);
			this.pTop.Controls.Add(this.lbReaderName);
			this.pTop.Controls.Add(this.lbInfo);
			this.pTop.Controls.Add(this.lbReaderChannel);
			this.pTop.Controls.Add(this.lbReaderNameCaption);
			this.pTop.Controls.Add(this.lbReaderChannelCaption);
			this.pTop.Name = "pTop";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.ForeColor = System.Drawing.Color.FromArgb(243, 179, 185);
			this.progressBar.Name = "progressBar";
			this.progressBar.Step = 1;
			// 
			// lbReaderName
			// 
			resources.ApplyResources(this.lbReaderName, "lbReaderName");
			this.lbReaderName.ForeColor = System.Drawing.Color.Black;
			this.lbReaderName.Name = "lbReaderName";
			// 
			// lbInfo
			// 
			resources.ApplyResources(this.lbInfo, "lbInfo");
			this.lbInfo.ForeColor = System.Drawing.Color.Black;
			this.lbInfo.Name = "lbInfo";
			// 
			// lbReaderChannel
			// 
			resources.ApplyResources(this.lbReaderChannel, "lbReaderChannel");
			this.lbReaderChannel.ForeColor = System.Drawing.Color.Black;
			this.lbReaderChannel.Name = "lbReaderChannel";
			// 
			// lbReaderNameCaption
			// 
			resources.ApplyResources(this.lbReaderNameCaption, "lbReaderNameCaption");
			this.lbReaderNameCaption.ForeColor = System.Drawing.Color.Black;
			this.lbReaderNameCaption.Name = "lbReaderNameCaption";
			// 
			// lbReaderChannelCaption
			// 
			resources.ApplyResources(this.lbReaderChannelCaption, "lbReaderChannelCaption");
			this.lbReaderChannelCaption.ForeColor = System.Drawing.Color.Black;
			this.lbReaderChannelCaption.Name = "lbReaderChannelCaption";
			// 
			// pBottom
			// 
			resources.ApplyResources(this.pBottom, "pBottom");
			this.pBottom.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.pBottom.Controls.Add(this.btnCancel);
			this.pBottom.Name = "pBottom";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.ForeColor = System.Drawing.Color.Black;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.BtnCancelClick);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ControlBox = false;
			this.Controls.Add(this.pBottom);
			this.Controls.Add(this.pTop);
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WriteToReaderForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Shown += new System.EventHandler(this.WriteToReaderFormShown);
			this.pTop.ResumeLayout(false);
			this.pTop.PerformLayout();
			this.pBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label lbInfo;
		private System.Windows.Forms.Panel pBottom;
		private System.Windows.Forms.Label lbReaderChannelCaption;
		private System.Windows.Forms.Label lbReaderNameCaption;
		private System.Windows.Forms.Label lbReaderName;
		private System.Windows.Forms.Label lbReaderChannel;
		private System.Windows.Forms.Panel pTop;
	}
}
