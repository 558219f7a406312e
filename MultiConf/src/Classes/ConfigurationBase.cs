/*
 * Declares the one contract that each configuration page type implements: given a tree node, its
 * data, a host panel, registers and options, it fills the panel with controls.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using MultiConf.Controls;
using RfidScannerConfig;

namespace MultiConf.Classes
{
    public abstract class ConfigurationBase
    {
        protected ConfigurationBase()
        {
        }

        public abstract void CreateNodeControls(TreeNode treeNode, object nodeData, Panel panel, Registers registers, Dictionary<string, string> options);
    }
}
