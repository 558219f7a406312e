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
			this.columnAddress = new System.Windows.Forms.ColumnHeader();
			this.columnValue = new System.Windows.Forms.ColumnHeader();
			this.columnDefault = new System.Windows.Forms.ColumnHeader();
			this.columnState = new System.Windows.Forms.ColumnHeader();
			this.columnUpdated = new System.Windows.Forms.ColumnHeader();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageRegisters = new System.Windows.Forms.TabPage();
			this.tabPageSE = new System.Windows.Forms.TabPage();
			this.lvSecureElement = new System.Windows.Forms.ListView();
			this.columnEntry = new System.Windows.Forms.ColumnHeader();
			this.columnEntryValue = new System.Windows.Forms.ColumnHeader();
			this.tabControl1.SuspendLayout();
			this.tabPageRegisters.SuspendLayout();
			this.tabPageSE.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvRegisters
			// 
			this.lvRegisters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.columnAddress,
									this.columnValue,
									this.columnDefault,
									this.columnState,
									this.columnUpdated});
			resources.ApplyResources(this.lvRegisters, "lvRegisters");
			this.lvRegisters.FullRowSelect = true;
			this.lvRegisters.HideSelection = false;
			this.lvRegisters.MultiSelect = false;
			this.lvRegisters.Name = "lvRegisters";
			this.lvRegisters.UseCompatibleStateImageBehavior = false;
			this.lvRegisters.View = System.Windows.Forms.View.Details;
			this.lvRegisters.DoubleClick += new System.EventHandler(this.LvRegistersDoubleClick);
			this.lvRegisters.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LvRegistersKeyDown);
			// 
			// columnAddress
			// 
			resources.ApplyResources(this.columnAddress, "columnAddress");
			// 
			// columnValue
			// 
			resources.ApplyResources(this.columnValue, "columnValue");
			// 
			// columnDefault
			// 
			resources.ApplyResources(this.columnDefault, "columnDefault");
			// 
			// columnState
			// 
			resources.ApplyResources(this.columnState, "columnState");
			// 
			// columnUpdated
			// 
			resources.ApplyResources(this.columnUpdated, "columnUpdated");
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
									this.columnEntry,
									this.columnEntryValue});
			resources.ApplyResources(this.lvSecureElement, "lvSecureElement");
			this.lvSecureElement.FullRowSelect = true;
			this.lvSecureElement.HideSelection = false;
			this.lvSecureElement.MultiSelect = false;
			this.lvSecureElement.Name = "lvSecureElement";
			this.lvSecureElement.UseCompatibleStateImageBehavior = false;
			this.lvSecureElement.View = System.Windows.Forms.View.Details;
			// 
			// columnEntry
			// 
			resources.ApplyResources(this.columnEntry, "columnEntry");
			// 
			// columnEntryValue
			// 
			resources.ApplyResources(this.columnEntryValue, "columnEntryValue");
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "ProjectRawContentForm";
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProjectRawContentFormFormClosing);
			this.tabControl1.ResumeLayout(false);
			this.tabPageRegisters.ResumeLayout(false);
			this.tabPageSE.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		private System.Windows.Forms.ColumnHeader columnState;
		private System.Windows.Forms.ColumnHeader columnDefault;
		private System.Windows.Forms.ColumnHeader columnValue;
		private System.Windows.Forms.ColumnHeader columnAddress;
		private System.Windows.Forms.ListView lvRegisters;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ColumnHeader columnUpdated;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageRegisters;
		private System.Windows.Forms.TabPage tabPageSE;
		private System.Windows.Forms.ListView lvSecureElement;
		private System.Windows.Forms.ColumnHeader columnEntry;
		private System.Windows.Forms.ColumnHeader columnEntryValue;
	}
}
