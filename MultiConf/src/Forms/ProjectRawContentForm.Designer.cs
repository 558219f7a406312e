using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MultiConf.Forms
{
	public partial class ProjectRawContentForm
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ProjectRawContentForm));
			this.lvRegisters = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageRegisters = new System.Windows.Forms.TabPage();
			this.tabPageSE = new System.Windows.Forms.TabPage();
			this.lvSecureElement = new System.Windows.Forms.ListView();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.tabControl1.SuspendLayout();
			this.tabPageRegisters.SuspendLayout();
			this.tabPageSE.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvRegisters
			// 
			this.lvRegisters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.columnHeader1,
									this.columnHeader2,
									this.columnHeader3,
									this.columnHeader4,
									this.columnHeader5});
			resources.ApplyResources(this.lvRegisters, "lvRegisters");
			this.lvRegisters.FullRowSelect = true;
			this.lvRegisters.HideSelection = false;
			this.lvRegisters.MultiSelect = false;
			this.lvRegisters.Name = "lvRegisters";
			this.lvRegisters.UseCompatibleStateImageBehavior = false;
			this.lvRegisters.View = System.Windows.Forms.View.Details;
			this.lvRegisters.DoubleClick += new System.EventHandler(this.ListView1DoubleClick);
			this.lvRegisters.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListView1KeyDown);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// columnHeader5
			// 
			resources.ApplyResources(this.columnHeader5, "columnHeader5");
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageRegisters);
			this.tabControl1.Controls.Add(this.tabPageSE);
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPageRegisters
			// 
			this.tabPageRegisters.Controls.Add(this.lvRegisters);
			resources.ApplyResources(this.tabPageRegisters, "tabPageRegisters");
			this.tabPageRegisters.Name = "tabPageRegisters";
			this.tabPageRegisters.UseVisualStyleBackColor = true;
			// 
			// tabPageSE
			// 
			this.tabPageSE.Controls.Add(this.lvSecureElement);
			resources.ApplyResources(this.tabPageSE, "tabPageSE");
			this.tabPageSE.Name = "tabPageSE";
			this.tabPageSE.UseVisualStyleBackColor = true;
			// 
			// lvSecureElement
			// 
			this.lvSecureElement.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.columnHeader6,
									this.columnHeader7});
			resources.ApplyResources(this.lvSecureElement, "lvSecureElement");
			this.lvSecureElement.FullRowSelect = true;
			this.lvSecureElement.HideSelection = false;
			this.lvSecureElement.MultiSelect = false;
			this.lvSecureElement.Name = "lvSecureElement";
			this.lvSecureElement.UseCompatibleStateImageBehavior = false;
			this.lvSecureElement.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader6
			// 
			resources.ApplyResources(this.columnHeader6, "columnHeader6");
			// 
			// columnHeader7
			// 
			resources.ApplyResources(this.columnHeader7, "columnHeader7");
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "ProjectRawContentForm";
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ShowRegistersFormFormClosing);
			this.tabControl1.ResumeLayout(false);
			this.tabPageRegisters.ResumeLayout(false);
			this.tabPageSE.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ListView lvRegisters;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageRegisters;
		private System.Windows.Forms.TabPage tabPageSE;
		private System.Windows.Forms.ListView lvSecureElement;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
	}
}
