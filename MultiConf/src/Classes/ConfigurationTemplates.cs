using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;

namespace MultiConf.Classes
{
    /// <summary>
    /// Presents four fixed reader templates, numbered 1 to 4, from a single defines file.
    /// </summary>
    public class ConfigurationTemplates : ConfigurationBase
    {
        private RfidScannerConfig.Iwm2Defines defines;

        public ConfigurationTemplates()
        {
            
        }

        public bool LoadFromFile(string fileName, out string ErrorMsg)
        {
            defines = new RfidScannerConfig.Iwm2Defines();
            return defines.LoadFromFile(AppUtils.BaseDirectory + "\\conf\\" + fileName, out ErrorMsg);
        }

        public void PopulateConfigurationTree(TreeNode rootNode, Registers registers)
        {
            for (byte i = 1; i <= 4; i++)
            {
                TreeNode tn = new TreeNode("Template #" + i.ToString());
                tn.ImageIndex = tn.SelectedImageIndex = 6;

                // The byte number is the node data; CreateNodeControls accepts only a Byte.
                tn.Tag = new ProjectFile.Node(this, i);

                rootNode.Nodes.Add(tn);
            }
        }

        public override void CreateNodeControls(TreeNode treeNode, Object nodeData, Panel panel, Registers registers, Dictionary<string, string> options)
        {
            if (nodeData == null)
                return;

            if (!(nodeData is Byte))
                return;

            CreateTemplatePage((Byte)nodeData, panel, registers, options);
        }

        private void CreateTemplatePage(Byte template, Panel panel, Registers registers, Dictionary<string, string> options)
        {
            Logger.Trace("Create page for template " + template.ToString());

            Controls.Iwm2ControlAbstract oCtrl = new Controls.Iwm2ControlTemplateContainer();
            oCtrl.Dock = DockStyle.Fill;
            oCtrl.Name = "templateControl" + template.ToString();
            panel.Controls.Add(oCtrl);
            // Prepare comes after Add so the control is already on the panel when it is filled.
            oCtrl.Prepare(defines, template, registers, options);
            oCtrl.RenderValue();
        }
    }
}
