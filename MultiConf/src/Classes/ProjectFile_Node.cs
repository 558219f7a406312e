/*
 * Node is stored as a TreeNode tag and pairs a configuration object with that node's data.
 * ProjectFile.CreateNodeControls calls it so the configuration object builds the node's controls
 * with the project's registers and options.
 */
#pragma warning disable 1591

using VeldaNix.LibCs;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MultiConf.Classes
{
	public partial class ProjectFile
	{
        public class Node
        {
            ConfigurationBase configurationObject;
            public object nodeData;

            public Node(ConfigurationBase configurationObject, object nodeData)
            {
                this.configurationObject = configurationObject;
                this.nodeData = nodeData;
            }

            public void CreateNodeControls(TreeNode treeNode, Panel controls, Registers registers, Dictionary<string, string> options)
            {
                configurationObject.CreateNodeControls(treeNode, nodeData, controls, registers, options);
            }
        }
    }
}
