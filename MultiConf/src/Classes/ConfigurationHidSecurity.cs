/*
 * Builds the HID security page. A security control is created, prepared and rendered in the panel,
 * and then a group action control is docked above it. PopulateConfigurationTree only tags the root
 * node.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using MultiConf.Controls;
using RfidScannerConfig;

namespace MultiConf.Classes
{
    public class ConfigurationHidSecurity: ConfigurationBase
    {
        public ConfigurationHidSecurity()
        {
        }

        public override void CreateNodeControls(TreeNode treeNode, object nodeData, Panel panel, Registers registers, Dictionary<string, string> options)
        {
            CreateHidSecurityPage(panel, registers, options);

            // Create Group action control
            GroupActionControl groupActionControl = new GroupActionControl();
            groupActionControl.Dock = DockStyle.Top;
            panel.Controls.Add(groupActionControl);
            // SendToBack makes this control dock first, so it takes the top edge above the
            // security control added earlier.
            groupActionControl.SendToBack();
            groupActionControl.Prepare(treeNode, panel, registers.Writable);
        }

        private void CreateHidSecurityPage(Panel panel, Registers registers, Dictionary<string, string> options)
        {
            Iwm2ControlAbstract control = new Iwm2ControlHidSecurity();
            control.Dock = DockStyle.Top;
            control.Name = "securityControl";

            panel.Controls.Add(control);
            control.Prepare(null, null, 0, registers, options);
            control.RenderValue();
        }

        public void PopulateConfigurationTree(TreeNode rootNode, Registers registers)
        {
            // The node record holds this object; no child nodes are created.
            rootNode.Tag = new ProjectFile.Node(this, null);
        }
    }
}
