/*
 * Takes tree nodes out of a view by title and later puts them back where they were. HideNode
 * searches a node collection depth-first, records the matching node with its parent and index, and
 * detaches it. ShowHiddenNode reinserts a recorded node at that index, either under its parent or,
 * for a top-level node, into the view passed to the last HideNode call. Title lookups over the
 * recorded nodes ignore case and surrounding spaces.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using VeldaNix.LibCs;

namespace MultiConf.Classes
{
    /// <summary>
    /// One detached node and the place it came from. IndexInList is the list count when the node
    /// was added and is not renumbered after later removals.
    /// </summary>
    public class HiddenNode
    {
        public TreeNode Node { get; set; }
        public TreeNode Parent { get; set; }
        public int Index { get; set; }
        public string NodeTitle { get; set; }
        public int IndexInList { get; set; }
    }
    public class HiddenNodes
    {
        List<HiddenNode> hiddenNodes = new List<HiddenNode>();
        // The view of the last HideNode; top-level nodes go back into its Nodes
        TreeView treeView;

        public HiddenNodes()
        {
        }

        public void Add(TreeNode node, TreeNode parent, int index, string title)
        {
            HiddenNode hiddenNode = new HiddenNode()
            {
                Node = node,
                Parent = parent,
                Index = index,
                NodeTitle = title
            };
            hiddenNode.IndexInList = hiddenNodes.Count;
            hiddenNodes.Add(hiddenNode);
            return;
        }

        public void Remove(HiddenNode node)
        {
            hiddenNodes.Remove(node);
        }

        public bool HasNode(string title)
        {
            title = title.Trim().ToLower();
            foreach (HiddenNode hiddenNode in hiddenNodes)
            {
                if (hiddenNode.NodeTitle.Trim().ToLower().Equals(title))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first recorded node whose trimmed title matches, ignoring case. When none
        /// matches it returns a new HiddenNode whose Node is null, so callers should test HasNode
        /// first.
        /// </summary>
        public HiddenNode getNodeFromTitle(string title)
        {
            title = title.Trim().ToLower();
            foreach (HiddenNode hiddenNode in hiddenNodes)
            {
                if (hiddenNode.NodeTitle.Trim().ToLower().Equals(title))
                {
                    return hiddenNode;
                }
            }
            return new HiddenNode();
        }

        public void ShowHiddenNode(HiddenNode hiddenNode)
        {
            // HideNode stores a null Parent for top-level nodes, which go back into the view.
            (hiddenNode.Parent != null ? hiddenNode.Parent.Nodes : treeView.Nodes).Insert(hiddenNode.Index, hiddenNode.Node);
            Remove(hiddenNode);
            return;
        }

        /// <summary>
        /// The title match here is exact and case-sensitive, unlike HasNode. The return ends only
        /// the current level: a match inside an earlier sibling's subtree does not stop the outer
        /// loop, so a later node with the same title at an outer level is hidden too.
        /// </summary>
        public void HideNode(string nodeTitle, TreeView treeview, TreeNodeCollection nodes)
        {
            treeView = treeview;
            foreach(TreeNode node in nodes)
            {
                if (node.Text.Equals(nodeTitle)) {

                    // Returning right after node.Remove() keeps the foreach from going on over the
                    // collection it just changed.
                    Add(node, node.Parent, node.Index, node.Text);
                    node.Remove();
                    return;
                }
                if(node.GetNodeCount(true) > 0)
                {
                    HideNode(nodeTitle, treeview, node.Nodes);
                }
            }
            return; 
        }
    }
}
