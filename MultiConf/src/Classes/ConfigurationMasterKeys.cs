/*
 * Builds the master-keys part of the configuration tree and its page: populating tags the root
 * node with a node referring back to this object, and selecting it fills the panel with one
 * master-key control that is given the project, registers and options, then rendered.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using MultiConf.Controls;
using RfidScannerConfig;

namespace MultiConf.Classes
{
    public class ConfigurationMasterKeys: ConfigurationBase
    {
        /// <summary>
        /// Read when the control is created, so it should be set before CreateNodeControls runs.
        /// </summary>
        public ProjectFile Project;

        public ConfigurationMasterKeys()
        {
        }

        public override void CreateNodeControls(TreeNode treeNode, object nodeData, Panel panel, Registers registers, Dictionary<string, string> options)
        {
            CreateMasterKeyPage(panel, registers, options);
        }

        private void CreateMasterKeyPage(Panel panel, Registers registers, Dictionary<string, string> options)
        {
            Iwm2ControlAbstract control = new Iwm2ControlMasterKeys() { Project = Project };
            // Fill docking lets the master key page use the whole panel; no group action control
            // is added here.
            control.Dock = DockStyle.Fill;
            control.Name = "masterkeyControl";

            panel.Controls.Add(control);
            // The control is already on the panel when Prepare and RenderValue run.
            control.Prepare(null, null, 0, registers, options);
            control.RenderValue();
        }

        public void PopulateConfigurationTree(TreeNode rootNode, Registers registers)
        {
            rootNode.Tag = new ProjectFile.Node(this, null);
        }
    }
}
