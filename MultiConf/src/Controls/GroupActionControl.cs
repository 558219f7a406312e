/*
 * Lets the user switch a group of field controls between three write modes, keeping the group's
 * tree icon, its radio buttons and each child FieldBaseControl in step. Prepare must run first: it
 * stores the node and panel, derives the mode from the children, lets a non-empty "preserved"
 * attribute force Protect, then pushes the mode down and shows it. Later radio clicks set
 * ControlState and call ModeChanged, which redraws and updates every child.
 */
using System;
using System.Windows.Forms;
using MultiConf.Classes;

namespace MultiConf.Controls
{
	public partial class GroupActionControl : UserControl
	{
		TreeNode treeNode = null;
		Panel panel = null;
		bool writable;
		/// <summary>
		/// Group mode shared by the handlers and the mode methods; this value is copied into each
		/// child field.
		/// </summary>
		FieldBaseControl.FieldControlState ControlState;
		
		public GroupActionControl()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Acts only for the button that became checked, so the uncheck events raised by ShowMode
		/// change nothing.
		/// </summary>
		void RbDefineCheckedChanged(object sender, EventArgs e)
		{
			if (rbDefine.Checked) {
				ControlState = FieldBaseControl.FieldControlState.WriteUser;
				ModeChanged();
			}
		}
		
		void RbDefaultsCheckedChanged(object sender, EventArgs e)
		{
			if (rbDefaults.Checked) {
				ControlState = FieldBaseControl.FieldControlState.WriteDefault;
				ModeChanged();
			}
		}
		
		void RbKeepCheckedChanged(object sender, EventArgs e)
		{
			if (rbKeep.Checked) {
				ControlState = FieldBaseControl.FieldControlState.Protect;
				ModeChanged();
			}
		}
		
		public void Prepare(TreeNode treeNode, Panel panel, bool writable)
		{
			this.treeNode = treeNode;
			this.panel = panel;
			this.writable = writable;
			
			GuessMode();

            // Check if group is in preserved mode
            ProjectFile.Node node = (ProjectFile.Node)treeNode.Tag;
            System.Xml.XmlElement params_node = (System.Xml.XmlElement)(node.nodeData);
            try
            {
                // A missing attribute makes the indexer return null, so the call throws and the
                // empty catch keeps the guessed mode. The attribute is removed once read, so it
                // forces Protect only on the first Prepare for this node.
                if (!params_node.Attributes["preserved"].Value.Trim().Equals("")) // We don't need to care about content, as it is enumeration
                {
                    params_node.RemoveAttribute("preserved");
                    node.nodeData = params_node;
                    treeNode.Tag = node;

                    ControlState = FieldBaseControl.FieldControlState.Protect;
                }
            }
            catch (Exception) { }
            

			foreach (Control c in panel.Controls) {
				if (c is FieldBaseControl) {
					((FieldBaseControl)c).Writable = writable;
					((FieldBaseControl)c).ControlState = ControlState;
				}
			}

			
			ShowMode();
		}
		
		void ModeChanged()
		{
			ShowMode();
			
			foreach (Control c in panel.Controls) {
				if (c is FieldBaseControl) {
					((FieldBaseControl)c).ControlState = ControlState;
				}
			}
		}
		
		void ShowMode()
		{
			if (panel != null && treeNode != null) {
				if (ControlState == FieldBaseControl.FieldControlState.Protect) {
					treeNode.SelectedImageIndex = treeNode.ImageIndex = (int)ProjectFile.TreeImages.GroupPreserved;
					// rbKeep sits in panel1 while the other two sit on this control, so they are
					// not one radio group and must be cleared by hand.
					rbDefine.Checked = false;
					rbDefaults.Checked = false;
					rbKeep.Checked = true;
				}
				
				else if (ControlState == FieldBaseControl.FieldControlState.WriteDefault) {
					treeNode.SelectedImageIndex = treeNode.ImageIndex = (int)ProjectFile.TreeImages.GroupDefault;
					rbDefine.Checked = false;
					rbKeep.Checked = false;
					rbDefaults.Checked = true;
				}
				
				else if (ControlState == FieldBaseControl.FieldControlState.WriteUser) {
					treeNode.SelectedImageIndex = treeNode.ImageIndex = (int)ProjectFile.TreeImages.GroupUser;
					rbDefaults.Checked = false;
					rbKeep.Checked = false;
					rbDefine.Checked = true;
				}
				
				rbDefaults.Enabled = writable;
				rbKeep.Enabled = writable;
				rbDefine.Enabled = writable;
			}
		}
		
		/// <summary>
		/// Children Protect and WriteDefault give WriteUser; all WriteDefault give WriteDefault.
		/// With no panel or no field children both flags stay true, giving Protect.
		/// </summary>
		void GuessMode()
		{
			bool allProtected = true;
			bool allDefaults = true;
			
			if (panel != null) {
				foreach (Control c in panel.Controls) {
					if (c is FieldBaseControl) {
						if (((FieldBaseControl)c).ControlState != FieldBaseControl.FieldControlState.Protect)
							allProtected = false;
						if (((FieldBaseControl)c).ControlState != FieldBaseControl.FieldControlState.WriteDefault)
							allDefaults = false;
					}
				}
			}
			
			if (allProtected)
				ControlState = FieldBaseControl.FieldControlState.Protect;
			else if (allDefaults)
				ControlState = FieldBaseControl.FieldControlState.WriteDefault;
			else
				ControlState = FieldBaseControl.FieldControlState.WriteUser;
		}
	}
}
