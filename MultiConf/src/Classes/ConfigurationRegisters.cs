/*
 * Loads a per-product registers XML description and an optional INI file of default register
 * values, then turns the XML into a tree of TreeNodes. While building the tree it sets up each
 * listed register: its size, default value, initial write state or protection. LoadFromFile must
 * run first: it sets the product id and the defaults path and loads xmlDocument, which
 * PopulateConfigurationTree then walks through AddNodesToTree before colouring every node through
 * UpdateNodeStatus. Registers are tied to tree nodes through their Tag, and UpdateNodeStatus
 * matches that Tag to pick each node's image. When a node is shown, CreateNodeControls stacks one
 * control per known field type into a panel, each with its title and help.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;

namespace MultiConf.Classes
{
    public class ConfigurationRegisters : ConfigurationBase
    {
        /// <summary>
        /// Set by LoadConfiguration; PopulateConfigurationTree reads it without a null check, so a
        /// successful load must come first.
        /// </summary>
        private XmlDocument xmlDocument;
        private string     productId;
        /// <summary>
        /// Set in LoadFromFile to &lt;base&gt;\conf\&lt;productId&gt;.defaults.
        /// </summary>
        private string defaultValuesFilename = "";
        /// <summary>
        /// Maps a lower-cased, trimmed register id string to its hex text from the defaults file,
        /// in the same form AddNodesToTree uses for lookups. Entries are only ever added, never
        /// cleared, so a later load keeps keys from an earlier one.
        /// </summary>
        private Dictionary<string,string> defaultValues = new Dictionary<string,string>();
        /// <summary>
        /// Whether the defaults file existed at load time; AddNodesToTree consults defaultValues
        /// only when this is true.
        /// </summary>
        private bool hasDefaultValues;
        /// <summary>
        /// Set by PopulateConfigurationTree before the walk, because AddNodesToTree registers
        /// observers on it.
        /// </summary>
        private ProjectFile projectFile;

        /// <summary>
        /// Both paths sit under the application's conf folder, and fileName is appended as given.
        /// Returns false with a message in ErrorMsg if the file is missing, can't be opened for
        /// reading, or isn't valid XML.
        /// </summary>
        public bool LoadFromFile(string fileName, string productId, out string ErrorMsg)
        {
            this.productId = productId;
            this.defaultValuesFilename = AppUtils.BaseDirectory + "\\conf\\" + this.productId + ".defaults";
            return LoadConfiguration(AppUtils.BaseDirectory + "\\conf\\" + fileName, out ErrorMsg);
        }

        private void productHasDefaultValues()
        {
            hasDefaultValues = File.Exists(this.defaultValuesFilename);
        }

        /// <summary>
        /// Splits each line returned by ReadSection at its first '=', so 'Abc = 01 02' gives key
        /// 'abc' and value '01 02'. Lines without '=' are skipped. Returns false only when the file
        /// is missing.
        /// </summary>
        private bool loadDefaultValues()
        {
            if (!File.Exists(this.defaultValuesFilename)) {
                return false;
            }
            IniFile iniFile = new IniFile(this.defaultValuesFilename);
            String[] lines = iniFile.ReadSection(null, true);

            if (lines.Length == 0) {
                return true;
            }

            String attributeName = "";
            String attributeValue = "";
            foreach (string line in lines) {
                if (line.IndexOf('=') != -1) {
                    attributeName = line.Substring(0, line.IndexOf('=')).Trim().ToLower();
                    attributeValue = line.Substring(line.IndexOf('=') + 1).Trim();
                    // The first value for a key wins; a repeated key is skipped instead of making
                    // Add throw.
                    if (!(defaultValues.ContainsKey(attributeName)))
                        defaultValues.Add(attributeName, attributeValue);
                }
            }
            return true;
        }

        /// <summary>
        /// Checks run in order: existence, then an open for reading that is disposed at once, then
        /// default values, then the XML parse. On success ErrorMsg is empty.
        /// </summary>
        private bool LoadConfiguration(string FileName, out string ErrorMsg)
        {
            if (!File.Exists(FileName))
            {
                Logger.Warning("LoadConfiguration:file " + FileName + " not found");
                ErrorMsg = T._("File {0} doesn't exist", FileName);
                return false;
            }

            // Check that the file can be opened (read access)
            try
            {
                // Only IOException is caught here; other exceptions from File.Open leave this
                // method.
                File.Open(FileName, FileMode.Open, FileAccess.Read).Dispose();
            }
            catch (IOException)
            {
                Logger.Warning("LoadConfiguration:file {0} can't be read", FileName);
                ErrorMsg = T._("File {0} is not available or can't be read", FileName);
                return false;
            }

            // Default values are read before the XML so they are ready when the tree is built. A
            // parse failure below still leaves them loaded.
            productHasDefaultValues();
            if (hasDefaultValues)
                loadDefaultValues();

            try
            {
                xmlDocument = new XmlDocument();
                // With a null resolver the loader resolves no external entities or DTDs referenced
                // by the file.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(FileName);
            }
            catch (Exception e)
            {
                ErrorMsg = e.Message;
                return false;
            }

            ErrorMsg = "";
            return true;
        }

        /// <summary>
        /// Starts the walk at the tree element with no parent node and both inherited flags off. It
        /// then recomputes images for the whole view from the register states just set.
        /// </summary>
        public void PopulateConfigurationTree(TreeNode rootNode, Registers registers, ProjectFile project)
        {
            this.projectFile = project;
            // If the tree element is missing this gives null, and AddNodesToTree throws.
            XmlNode xmlNode = xmlDocument.SelectSingleNode("veldanix-multiconf-registers/tree");
            AddNodesToTree(xmlNode, rootNode, null, registers, false, false);

            // start analysing with the root node as initial node
            UpdateNodeStatus(rootNode, registers);
        }

        /**     change the visual aspect of tree nodes according to fields values
         * text is not modified, but image index is correspond to worse case among tree children
         */
        public void UpdateNodeStatus(TreeNode treeNode, Registers registers)
        {
            // The three group flags start true, and each register that contradicts one clears it.
            // is_valid turns true once any register tied to this node is not DontCare. Only
            // registers whose Tag is this exact node count, so registers of child nodes do not
            // affect this node's image.
            bool is_valid = false;
            bool is_erased = true;
            bool is_kept = true;
            bool is_protected = true;

            // Every register is scanned for each node visited, so the cost grows with registers
            // times nodes.
            foreach(KeyValuePair<uint, Register> kvp in registers)
            {
                if (kvp.Value.Tag == treeNode)
                {
                    switch(kvp.Value.WriteState)
                    {
                        case Register.RegisterWriteState.DontCare:
                            // do nothing
                            break;
                        case Register.RegisterWriteState.Protect:
                        case Register.RegisterWriteState.Keep:
                            is_valid = true;
                            is_erased = false;
                            is_protected = false;
                            break;
                        case Register.RegisterWriteState.EraseDefault:
                        case Register.RegisterWriteState.WriteDefault:
                            is_valid = true;
                            is_kept = false;
                            is_protected = false;
                            break;
                        case Register.RegisterWriteState.WriteValue:
                            is_valid = true;
                            is_erased = false;
                            is_kept = false;
                            break;

                    }
                }
            }

            // Image priority: all erased (GroupDefault), else all kept (GroupPreserved), else
            // GroupUser; nothing relevant gives 5. Example: one Keep plus one WriteValue clears both
            // is_erased and is_kept, so the node shows GroupUser.
            if (is_valid)
            {
                if (is_erased)
                    treeNode.ImageIndex = treeNode.SelectedImageIndex = (int)ProjectFile.TreeImages.GroupDefault;
                else if (is_kept)
                    treeNode.ImageIndex = treeNode.SelectedImageIndex = (int)ProjectFile.TreeImages.GroupPreserved;
                else if (is_protected)
                    treeNode.ImageIndex = treeNode.SelectedImageIndex = (int)ProjectFile.TreeImages.GroupUser;
                else
                    treeNode.ImageIndex = treeNode.SelectedImageIndex = (int)ProjectFile.TreeImages.GroupUser;
            }
            else
            {
                treeNode.ImageIndex = treeNode.SelectedImageIndex = 5;
            }

            // Children are updated after their parent, each from its own registers.
            foreach(TreeNode treeSubNode in treeNode.Nodes)
                UpdateNodeStatus(treeSubNode, registers);
        }

      // returns true if updated
      private bool ReadFlag(XmlNode xmlNode, string flagStr, ref bool flagValue)
        {
            // Returns true whenever the attribute is present and non-empty, even when its value is
            // not recognised and flagValue stays unchanged. A missing attribute throws on .Value,
            // and the empty catch turns that into false. Matching is case-sensitive. Examples:
            // keep="keep" sets true, keep="disabled" sets false, keep="maybe" leaves the old value
            // but still returns true.
            string attr = null;
            try
            {
                attr = xmlNode.Attributes[flagStr].Value;

                if (!string.IsNullOrEmpty(attr))
                {
                    if( attr.Equals("false") || attr.Equals("0") || attr.Equals("no") ||  attr.StartsWith("disable"))
                    {
                        flagValue = false;
                        Logger.Debug("\t{0}={1}", flagStr, flagValue);
                    }
                    else if( attr.Equals("true") || attr.Equals("1") || attr.Equals("yes") || attr.StartsWith("enable")
                             || attr.Equals(flagStr)) // allow alias if keep -> keep="keep"
                    {
                        flagValue = true;
                        Logger.Debug("\t{0}={1}", flagStr, flagValue);
                    }
                    else
                    {
                        Logger.Debug("\t{0}={1} ???", flagStr, attr);
                    }
                    return true;
                }
             }
            catch(Exception) { }

            return false;
        }

        /// <summary>
        /// The second attribute of each pair is read only when the first is absent or empty: keep
        /// then preserved, protect then reserved. A flag named by neither attribute keeps the
        /// inherited value passed in.
        /// </summary>
        private void UpdateFlags(XmlNode xmlNode, ref bool keepFlag, ref bool protectFlag)
        {
            if(!ReadFlag(xmlNode, "keep", ref keepFlag))
                ReadFlag(xmlNode, "preserved", ref keepFlag);

            if (!ReadFlag(xmlNode, "protect", ref protectFlag))
                ReadFlag(xmlNode, "reserved", ref protectFlag);
        }

        private void AddRegisterNodeToTree()
        {
        }

        /// <summary>
        /// Walks the XML children in order. A node element becomes a TreeNode under parentNode, or
        /// under rootNode at top level. A register element configures registers[id] and ties it to
        /// the enclosing TreeNode. keepFlag and protectFlag are inherited from enclosing node
        /// elements. Other element names, text and comments are skipped.
        /// </summary>
        private void AddNodesToTree(XmlNode xmlRoot, TreeNode rootNode, TreeNode parentNode, Registers registers, bool keepFlag, bool protectFlag)
        {
            Logger.Debug("ConfigurationRegisters:AddNodesToTree");

            // This is the case when the tree element is absent from the file.
            if (xmlRoot == null)
                throw new Exception(T._("Internal exception: null pointer ({0})", "xmlRoot"));

            if (xmlRoot.HasChildNodes)
            {
                XmlNode xmlNode = xmlRoot.FirstChild;
                while (xmlNode != null)
                {
                    if (xmlNode.Name == "node")
                    {
                        /*** NODE ***/

                        String strNodeTitle = xmlNode.Attributes["title"].Value;
                        // Translate it
                        strNodeTitle = T._(strNodeTitle);

                        // A node without a title attribute throws on the lookup just above, which
                        // ends the whole build.
                        Logger.Trace("Tree:adding node " + strNodeTitle);

                        TreeNode tnNode = new TreeNode(strNodeTitle);

                        // if-register is optional: when it is missing the lookup throws and the
                        // empty catch leaves ifRegister null.
                        string ifRegister=null;
                        try
                        {
                            ifRegister = xmlNode.Attributes["if-register"].Value;
                        }
                        catch {}

                        if (ifRegister != null)
                        {
                            // projectFile must already be set, which PopulateConfigurationTree
                            // does before the walk.
                            this.projectFile.observers.AddObserverFromNode(xmlNode);
                        }

                        // store XmlNode in the tag of the TreeNode (coupling between xml file and tree view)
                        tnNode.Tag = new ProjectFile.Node(this, xmlNode);

                        // Node-level flags are copied so they reach this node's children only,
                        // not the nodes that follow it at the same level.
                        bool nodeKeep = keepFlag;
                        bool nodeProtect = protectFlag;
                        UpdateFlags(xmlNode, ref nodeKeep, ref nodeProtect);

                        // The child subtree is built before tnNode is attached, so it is complete
                        // when it joins the view.
                        if (xmlNode.HasChildNodes)
                        {
                            AddNodesToTree(xmlNode, rootNode, tnNode, registers, nodeKeep, nodeProtect);
                        }

                        // Add TreeNode in the TreeView hierarchy
                        if (parentNode == null)
                            rootNode.Nodes.Add(tnNode);
                        else
                            parentNode.Nodes.Add(tnNode);
                    }
                    else if (xmlNode.Name == "register")
                    {/*** REGISTER ***/

                        uint id;

                        // The id attribute is required and read as hex; the lookups below expect
                        // registers to hold this id.
                        id = BinConvert.ParseHexUInt32(xmlNode.Attributes["id"].Value);

                        Logger.Trace("Tree:adding register " + BinConvert.ToHex(id));

                        // Register-level flags override the inherited ones for this register only.
                        bool keep = keepFlag;
                        bool protect = protectFlag;

                        UpdateFlags(xmlNode, ref keep, ref protect);

                        // A protected register is only marked as protected here: it gets no Tag,
                        // size, default or write state from this element.
                        if (protect)
                        {
                            registers[id].Protect();
                        }
                        else
                        {
                            // Tag is the enclosing node element's TreeNode, or null for registers
                            // placed directly under the tree element. If several elements name the
                            // same id, the last one sets it.
                            registers[id].Tag = parentNode;

                            // A fixed size takes precedence over minsize and maxsize. When neither
                            // bound is given, both stay 0.
                            if (xmlNode.Attributes["size"] != null)
                            {
                                int size = BinConvert.ParseInt(xmlNode.Attributes["size"].Value);
                                Logger.Fatal("size={0}->{1}", xmlNode.Attributes["size"].Value, size);
                                registers[id].SetSize(size);
                            }
                            else
                            {
                                int minsize = 0, maxsize = 0;

                                if (xmlNode.Attributes["minsize"] != null)
                                {
                                    minsize = BinConvert.ParseInt(xmlNode.Attributes["minsize"].Value);
                                }
                                if (xmlNode.Attributes["maxsize"] != null)
                                {
                                    maxsize = BinConvert.ParseInt(xmlNode.Attributes["maxsize"].Value);
                                }

                                registers[id].SetSize(minsize, maxsize);
                            }

                            // The XML default is set first and then replaced by the defaults file
                            // when that file holds the same id, so the file wins. For example,
                            // default="00" in XML and 'A0=FF' in the file give register a0 the
                            // file's FF.
                            if (xmlNode.Attributes["default"] != null)
                            {
                                registers[id].SetDefaultValue(BinConvert.ParseHex(xmlNode.Attributes["default"].Value));
                            }
                            else
                            {
                                registers[id].SetDefaultValue(null);
                            }

                            // write is read only from this register element and is never
                            // inherited; when it is absent it stays false.
                            bool forceWrite = false;
                            ReadFlag(xmlNode, "write", ref forceWrite);

                            string idStr;
                            // Lower-cased and trimmed to match the keys built by
                            // loadDefaultValues.
                            idStr = xmlNode.Attributes["id"].Value.Trim().ToLower(); 

                            if(this.hasDefaultValues && defaultValues.ContainsKey(idStr))
                            {
                                registers[id].SetDefaultValue(BinConvert.ParseHex(defaultValues[idStr]));
                            }

                            // Only a register still in DontCare gets an initial state, so a state
                            // already set is kept; a later forceWrite can still upgrade
                            // EraseDefault to WriteDefault.
                            if (registers[id].WriteState == Register.RegisterWriteState.DontCare)
                            {
                                // keep wins over write. When neither is set, the register is
                                // erased to its default.
                                if (keep)
                                {
                                    registers[id].DoKeep(false);
                                }
                                else if (forceWrite)
                                {
                                    registers[id].DoWriteDefault(false);
                                }
                                else
                                {
                                    registers[id].DoEraseToDefault(false);
                                }
                            }
                            else if(registers[id].WriteState == Register.RegisterWriteState.EraseDefault)
                            {
                                if (forceWrite)
                                {
                                    registers[id].DoWriteDefault(false);
                                }
                            }

                            if (xmlNode.HasChildNodes)
                            {
                                // Children of a register are walked with the same parentNode, and
                                // with the flags of the enclosing node rather than this register's
                                // own keep or protect.
                                AddNodesToTree(xmlNode, rootNode, parentNode, registers, keepFlag, protectFlag);
                            }
                        }
                    }
                    xmlNode = xmlNode.NextSibling;
                }
            }
        }

        /// <summary>
        /// Does nothing unless nodeData is an XmlNode. Fields are docked Top and brought to front
        /// one by one, while the separator and then the group action control are sent to back. With
        /// Top docking, the control furthest back is placed highest, so the action bar sits on top,
        /// the separator below it, and the fields after.
        /// </summary>
        public override void CreateNodeControls(TreeNode treeNode, Object nodeData, Panel panel, Registers registers, Dictionary<string, string> options)
        {
            if (nodeData == null)
                return;

            if (!(nodeData is XmlNode))
                return;

            Logger.Debug("ConfigurationRegisters:CreateNodeControls");

            // Start recursion at xml node level (CreateNodeControl(xmlNode, otherParams) creates only one control *without* recursion)
            XmlNode xmlNode = (XmlNode) nodeData;
            if (CreateNodeControls(xmlNode, panel, registers) > 0)
            {
                // So now we have our controls added to panel
                // Add an "empty" control that takes all the remaining space
                Controls.EmptySeparatorControl sepCtrl = new Controls.EmptySeparatorControl();
                sepCtrl.Dock = DockStyle.Top;
                panel.Controls.Add(sepCtrl);
                sepCtrl.SendToBack();

                Controls.GroupActionControl groupActionCtrl = new Controls.GroupActionControl();
                groupActionCtrl.Dock = DockStyle.Top;
                panel.Controls.Add(groupActionCtrl);
                groupActionCtrl.SendToBack();

                // The action control receives the tree node, the panel it fills, and
                // registers.Writable.
                groupActionCtrl.Prepare(treeNode, panel, registers.Writable);
            }
        }

        /// <summary>
        /// Counts the controls created for field elements among xmlNode's children. It descends
        /// into register elements, so fields nested in a register count too, and ignores other
        /// children. Null or childless input returns 0, which makes the caller skip the separator
        /// and action bar.
        /// </summary>
        private int CreateNodeControls(XmlNode xmlNode, Panel panel, Registers registers)
        {
            int count = 0;

            if (xmlNode == null)
                return count;

            if (xmlNode.HasChildNodes)
            {
                // xmlNode is reused as the cursor over the children.
                xmlNode = xmlNode.FirstChild;
                while (xmlNode != null)
                {
                    if (xmlNode.Name == "register")
                    {
                        count += CreateNodeControls(xmlNode, panel, registers);
                    }
                    else if (xmlNode.Name == "field")
                    {
                        // An unrecognised field type yields null, and then no title or help is
                        // added either.
                        Controls.FieldBaseControl ctrl = CreateNodeControl(xmlNode, registers);
                        if (ctrl != null)
                        {
                            count++;

                            /*
                             * Add TITLE
                             */
                            try
                            {
                                // Title and help are optional: a missing attribute throws inside
                                // the try and is skipped. The title is shown as written, while
                                // help goes through translation.
                                String strFieldTitle = xmlNode.Attributes["title"].Value;
                                if(!string.IsNullOrWhiteSpace(strFieldTitle))
                                {
                                    Controls.FieldTitleControl titleCtrl = new Controls.FieldTitleControl(strFieldTitle);
                                    titleCtrl.Dock = DockStyle.Top;
                                    panel.Controls.Add(titleCtrl);
                                    // Each BringToFront puts the newest control below the ones
                                    // added before it, so the panel reads title, control, help
                                    // from top to bottom, field after field.
                                    titleCtrl.BringToFront();
                                }
                            }
                            catch (Exception)
                            {

                            }

                            /*
                             * Add CONTROL
                             */
                            ctrl.Dock = DockStyle.Top;
                            panel.Controls.Add(ctrl);
                            ctrl.BringToFront();

                            /*
                             * Add HELP
                             */
                            try
                            {
                                String strFieldHelp = xmlNode.Attributes["help"].Value;
                                strFieldHelp = T._(strFieldHelp);

                                if (!string.IsNullOrWhiteSpace(strFieldHelp))
                                {
                                    // Help is translated first and then converted from Markdown to
                                    // RTF for the help control.
                                    strFieldHelp = Markdown2Rtf.convert(strFieldHelp);
                                    Controls.FieldHelpControl helpCtrl = new Controls.FieldHelpControl(strFieldHelp);
                                    helpCtrl.Dock = DockStyle.Top;
                                    panel.Controls.Add(helpCtrl);
                                    helpCtrl.BringToFront();
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }

                    xmlNode = xmlNode.NextSibling;
                }
            }

            return count;
        }

        /// <summary>
        /// Maps the lower-cased, trimmed type attribute to a control class and prepares it with its
        /// XML element and the registers. number-h and number-d select FieldNumberControl variants
        /// through its two boolean arguments. Returns null for non-field elements and unknown
        /// types.
        /// </summary>
        private Controls.FieldBaseControl CreateNodeControl(XmlNode xmlNode, Registers registers)
        {
            if (xmlNode == null)
                return null;

            if (xmlNode.Name != "field")
                return null;

            if (xmlNode.Attributes["type"] == null)
            {
                // A missing type is reported through WinUtils.FatalError before the attribute is
                // read below.
                WinUtils.FatalError(T._("Error in the configuration file") + ": " + T._("Type attribute is missing in a Field entry"), "Internal error");
            }

            Controls.FieldBaseControl ctrl;
            String type = xmlNode.Attributes["type"].Value.Trim().ToLower();
            Logger.Debug("ConfigurationRegisters:CreateNodeControl({0})", type);
            switch (type)
            {
                case "dropdownlist":
                    ctrl = new Controls.FieldDropdownListControl();
                    break;
                
                case "number":
                    ctrl = new Controls.FieldNumberControl();
                    break;

                case "number-h":
                    ctrl = new Controls.FieldNumberControl(true, false);
                    break;

                case "number-d":
                    ctrl = new Controls.FieldNumberControl(false, true);
                    break;

                case "raw":
                    ctrl = new Controls.FieldRawControl();
                    break;

                case "checkbox":
                    ctrl = new Controls.FieldCheckBoxControl();
                    break;

                case "checkboxes":
                    ctrl = new Controls.FieldCheckBoxesControl();
                    break;

                case "textbox":
                    ctrl = new Controls.FieldTextBoxControl();
                    break;

                case "ip":
                    ctrl = new Controls.FieldIpControl();
                    break;

                case "constant":
                    ctrl = new Controls.FieldConstantControl();
                    break;

                default:
                    return null;
            }

            ctrl.Prepare(xmlNode, registers);

            return ctrl;
        }
    }
}
