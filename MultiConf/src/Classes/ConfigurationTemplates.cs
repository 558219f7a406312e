/*
 * Template pages are built from one shared Iwm2Defines object. LoadFromFile must run before any
 * page is built. PopulateConfigurationTree tags nodes with template numbers, and
 * CreateNodeControls later turns a selected number into a container control that fills the panel.
 */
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
        /// <summary>
        /// Null until LoadFromFile runs; every template page reads this one instance.
        /// </summary>
        private RfidScannerConfig.Iwm2Defines defines;

        public ConfigurationTemplates()
        {
            
        }

        public bool LoadFromFile(string fileName, out string ErrorMsg)
        {
            defines = new RfidScannerConfig.Iwm2Defines();
            // The name is resolved under conf in the base directory; success and ErrorMsg come
            // from Iwm2Defines.
            return defines.LoadFromFile(AppUtils.BaseDirectory + "\\conf\\" + fileName, out ErrorMsg);
        }

        public void PopulateConfigurationTree(TreeNode rootNode, Registers registers)
        {
            // i is a byte so the boxed Tag holds a Byte, which CreateNodeControls checks for; a
            // boxed int would fail that test.
            for (byte i = 1; i <= 4; i++)
            {
                TreeNode templateNode = new TreeNode("Template #" + i.ToString());
                templateNode.ImageIndex = templateNode.SelectedImageIndex = 6;

                // The byte number is the node data; CreateNodeControls accepts only a Byte.
                templateNode.Tag = new ProjectFile.Node(this, i);

                rootNode.Nodes.Add(templateNode);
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

            Controls.Iwm2ControlAbstract control = new Controls.Iwm2ControlTemplateContainer();
            // Fill docking lets the single container take the whole panel.
            control.Dock = DockStyle.Fill;
            control.Name = "templateControl" + template.ToString();
            panel.Controls.Add(control);
            // Prepare comes after Add so the control is already on the panel when it is filled.
            control.Prepare(defines, template, registers, options);
            // RenderValue follows Prepare, which gives the control the defines, template number,
            // registers and options it uses.
            control.RenderValue();
        }
    }
}
