/*
 * Reads the products XML, by default multiconf-products.xml in the conf folder, at construction
 * and feeds a product chooser. Root attributes give Name, Version and SingleProduct, node elements
 * under the tree element become TreeView folders, and the children of a selected folder become
 * ListView items. Each TreeNode and ListViewItem carries its XmlNode in Tag, which is how
 * LoadProductView and SelectProductID get back to the XML. Icons come from the icons folder, with
 * default.png as a fallback.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;

namespace MultiConf.Classes
{
    public class MainConfiguration
    {
        private string ConfigurationFile;
        private XmlDocument xmlDocument;
        /// <summary>
        /// Built once when the object is created, from the translated word in upper case; e.g. in
        /// English it reads '*** DISABLED ***'. AddLeafToView appends it on its own line to
        /// disabled titles.
        /// </summary>
        private string DisabledLabel = String.Format("*** {0} ***", T._("Disabled").ToUpper());

        public Boolean SingleProduct { get; private set; }

        public string Name { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// A null path selects the default file. Loading happens here, so a missing or malformed
        /// file throws from the constructor.
        /// </summary>
        public MainConfiguration(String ConfigurationFile)
        {
            if (ConfigurationFile == null)
                ConfigurationFile = AppUtils.BaseDirectory + @"\conf\" + @"multiconf-products.xml";

            this.ConfigurationFile = ConfigurationFile;
            LoadConfiguration();
        }

        private void LoadConfiguration()
        {
            xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(ConfigurationFile);

            LoadConfigurationDetails();
        }

        /// <summary>
        /// Each attribute is read in its own try, so a missing one leaves only that property at its
        /// default (null, or false for SingleProduct) without stopping the others.
        /// </summary>
        private void LoadConfigurationDetails()
        {
            XmlNode xmlConf;

            try
            {
                xmlConf = xmlDocument.SelectSingleNode("sprincard-multiconf-products");    
            }
            catch
            {
                xmlConf = null;
            }
            
            if (xmlConf != null)
            {
                try
                {
                    Name = xmlConf.Attributes["name"].Value;
                }
                catch { }

                try
                {
                    Version = xmlConf.Attributes["version"].Value;
                }
                catch { }

                try
                {
                    SingleProduct = StrUtils.ReadBoolean(xmlConf.Attributes["single"].Value);
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns the id of the first product directly under the root element, or "undefined" when
        /// there is none or it lacks an id.
        /// </summary>
        public string GetSingleProductID()
        {
            try
            {
                return xmlDocument.SelectSingleNode(@"sprincard-multiconf-products/product").Attributes["id"].Value;
            }
            catch
            {
                return "undefined";
            }
        }

        /// <summary>
        /// Clears and rebuilds the view, then expands every node. A missing tree element gives
        /// null, and AddNodesToTree throws on it.
        /// </summary>
        public void LoadProductTree(ref TreeView treeView)
        {
            treeView.Nodes.Clear();
            XmlNode xmlNode = xmlDocument.SelectSingleNode(@"sprincard-multiconf-products/tree");
            AddNodesToTree(xmlNode, ref treeView, null);
            treeView.ExpandAll();
        }

        /// <summary>
        /// Searches product elements anywhere in the document, in document order, for an exact id
        /// match. A null productID is compared as an empty id.
        /// </summary>
        public XmlNode FindProductNode(string productID)
        {
            foreach (XmlNode productNode in xmlDocument.SelectNodes(@"//product"))
            {
                if (productNode.Attributes["id"] != null && productNode.Attributes["id"].Value == (productID ?? ""))
                    return productNode;
            }
            return null;
        }

        /// <summary>
        /// Every child of the selected folder's element is passed to AddLeafToView, not only
        /// product elements.
        /// </summary>
        public void LoadProductView(TreeNode treeNode, ref ListView listView)
        {
            listView.Items.Clear();
            if( treeNode != null && treeNode.Tag != null )
            {
                XmlNode parentNode = (XmlNode)treeNode.Tag;
                if (parentNode.HasChildNodes)
                {
                    XmlNode xmlLeaf = parentNode.FirstChild;
                    while (xmlLeaf != null)
                    {
                        AddLeafToView(xmlLeaf, ref listView);
                        xmlLeaf = xmlLeaf.NextSibling;
                    }
                }
            }
        }

        /// <summary>
        /// Only node elements become tree nodes; product elements are logged and left for the list
        /// view. A node's children are built before it is attached, and top-level nodes go straight
        /// into treeView.
        /// </summary>
        private void AddNodesToTree(XmlNode xmlRoot, ref TreeView treeView, TreeNode parentTreeNode)
        {
            if (xmlRoot.HasChildNodes)
            {
                XmlNode xmlNode = xmlRoot.FirstChild;
                while (xmlNode != null)
                {
                    if (xmlNode.Name == "node")
                    {
                        String strNodeTitle = xmlNode.Attributes["title"].Value;
                        strNodeTitle = T._(strNodeTitle);
                        Logger.Trace(xmlNode.Name + " " + strNodeTitle);
                        
                        TreeNode tnNode = new TreeNode(strNodeTitle);

                        // store XmlNode in the tag of the TreeNode (coupling between xml file and tree view)
                        tnNode.Tag = xmlNode;

                        if (xmlNode.HasChildNodes)
                        {
                            AddNodesToTree(xmlNode, ref treeView, tnNode);
                        }

                        if (parentTreeNode == null)
                            treeView.Nodes.Add(tnNode);
                        else
                            parentTreeNode.Nodes.Add(tnNode);

                    }

                    else if (xmlNode.Name == "product")
                    {
                        String strNodeTitle = xmlNode.Attributes["title"].Value;
                        Logger.Trace(xmlNode.Name + " " + strNodeTitle);
                    }
                    xmlNode = xmlNode.NextSibling;
                }
            }
        }

        /// <summary>
        /// Returns null for no item, a Tag that is not an XmlNode, a product marked disabled="true"
        /// in any letter case, or a product without an id.
        /// </summary>
        public string SelectProductID(ListViewItem listViewItem)
        {
            if (listViewItem == null)
                return null;

            if (listViewItem.Tag == null)
                return null;

            if (!(listViewItem.Tag is XmlNode))
                return null;

            XmlNode leafXmlNode = (XmlNode)listViewItem.Tag;

            if (
                leafXmlNode.Attributes["disabled"] != null
                && string.Equals("true", Convert.ToString(leafXmlNode.Attributes["disabled"].Value).ToLower())
               )
            {
                // When a product is disabled, we can not select it
                return null;
            }

            if (leafXmlNode.Attributes["id"] == null)
                return null;

            return leafXmlNode.Attributes["id"].Value;
        }

        /// <summary>
        /// Hides the box before anything else, so the box stays hidden when no icon can be shown.
        /// Any exception, such as a missing icon attribute, is swallowed.
        /// </summary>
        public void LoadProductIcon(String productID, PictureBox pictureBox)
        {
            pictureBox.Hide();
            // The picture of the product shown before is released with its file
            if (pictureBox.Image != null)
            {
                pictureBox.Image.Dispose();
                pictureBox.Image = null;
            }
            try
            {
                XmlNode productNode = FindProductNode(productID);
                if (productNode != null)
                {
                    String strIconFilename = productNode.Attributes["icon"].Value;
                    string iconPath = Path.Combine(AppUtils.BaseDirectory, "icons", strIconFilename);
                    if (File.Exists(iconPath))
                    {
                        pictureBox.Image = new System.Drawing.Bitmap(iconPath);
                        pictureBox.Show();
                    }
                    else
                    {
                        iconPath = Path.Combine(AppUtils.BaseDirectory, "icons", "default.png");
                        if (File.Exists(iconPath))
                        {
                            pictureBox.Image = new System.Drawing.Bitmap(iconPath);
                            pictureBox.Show();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The title attribute is required. The disabled marker is added after translation, so the
        /// marker itself is not passed through T._.
        /// </summary>
        private void AddLeafToView(XmlNode xmlLeaf, ref ListView listView)
        {
            String strLeafTitle = xmlLeaf.Attributes["title"].Value;
            // Check if we need to translate it
            strLeafTitle = T._(strLeafTitle);

            if (
                xmlLeaf.Attributes["disabled"] != null
                && string.Equals("true", Convert.ToString(xmlLeaf.Attributes["disabled"].Value).ToLower())
               )
            {
                strLeafTitle += Environment.NewLine + DisabledLabel;
            }

            Logger.Trace(xmlLeaf.Name + " " + strLeafTitle);
            ListViewItem lviLeaf = new ListViewItem(strLeafTitle);

            try
            {
                String strIconFilename = xmlLeaf.Attributes["icon"].Value;
                string iconPath = Path.Combine(AppUtils.BaseDirectory, "icons", strIconFilename);
                if (File.Exists(iconPath))
                {
                    // The image is stored under the icon filename, so a missing icon still gets
                    // its own key pointing at the default image. The list keeps a copy, and the
                    // image read from the file is released with its file.
                    using (System.Drawing.Image image = System.Drawing.Image.FromFile(iconPath))
                        listView.LargeImageList.Images.Add(strIconFilename, new System.Drawing.Bitmap(image));
                    lviLeaf.ImageKey = strIconFilename;
                }
                else
                {
                    iconPath = Path.Combine(AppUtils.BaseDirectory, "icons", "default.png");
                    if (File.Exists(iconPath))
                    {
                        using (System.Drawing.Image image = System.Drawing.Image.FromFile(iconPath))
                            listView.LargeImageList.Images.Add(strIconFilename, new System.Drawing.Bitmap(image));
                        lviLeaf.ImageKey = strIconFilename;
                    }
                }
            }
            catch (Exception)
            {

            }

            // SelectProductID reads this XmlNode back from Tag.
            lviLeaf.Tag = xmlLeaf;
            listView.Items.Add(lviLeaf);
        }
    }
}
