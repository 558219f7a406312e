/*
 * Holds one reader configuration project: the register values and key overrides read from a
 * line-based INI-style project file, and a WinForms tree built from the product's XML description.
 * LoadFromFile resets all state and passes each 'field=value' line to DecodeConfigurationEntry,
 * which sets the product through SetProduct and turns values into bytes through ParseValue; change
 * flags are then cleared. CreateConfigurationTree needs that product node and fills the tree, the
 * list of reader modes and the option table. Observers link a register's masked value to whether a
 * tree node is shown; they are applied once after each build and again whenever a caller passes a
 * new value to UpdateTreeviewForObservers. SaveToFile first marks registers behind hidden nodes as
 * don't-care, then writes every register's state, and register or key changes reach the owner
 * through the watcher callback.
 */
#pragma warning disable 1591

using VeldaNix.LibCs;
using VeldaNix.PCSC;
using VeldaNix.SmartReader.Config;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace MultiConf.Classes
{
	public partial class ProjectFile
	{
		/// <summary>
		/// Matching ignores case because the text is lowered first. It is then checked against
		/// exact aliases, and if none fits, the fallbacks look for a fragment anywhere in the text,
		/// so "USB Serial Reader" gives RdrSerial and unmatched text gives Mode.None. Every string
		/// ModeToText returns, "none" included, parses back to the same Mode.
		/// </summary>
		public static Mode ModeFromText(string strMode)
		{	
			strMode = strMode.ToLower();
			
			switch (strMode)
			{
				case "pcsc":
					return Mode.PCSC;
				
				case "bluetooth-le":
					return Mode.BluetoothLE;

				case "hid":
				case "rdr-hid":
					return Mode.RdrHID;

				case "rdr":
				case "rdr-serial":
				case "serial":
					return Mode.RdrSerial;

				case "rdr-telnet":
				case "telnet":
					return Mode.RdrTelnet;

				case "legacy":
				case "springprox":
					return Mode.SpringProx;

				case "nortavex":
				case "nortavex-v1":
				case "nortavex-write":
					return Mode.NortaVexV1;

				case "nortavex-v2":
					return Mode.NortaVexV2;

				case "nortavex-erase":
					return Mode.NortaVexErase;

				case "nortavex-read":
					return Mode.NortaVexRead;

				case "osdp-serial":
					return Mode.OSDPSerial;

				default:
					// Fallbacks are tried top to bottom, so text holding both "rfid scanner" and
					// "serial" yields RdrHID.
					if (strMode.Contains("pc/sc")) { return Mode.PCSC; }
					if (strMode.Contains("rfid scanner")) { return Mode.RdrHID; }
					if (strMode.Contains("serial")) { return Mode.RdrSerial; }
					if (strMode.Contains("network")) { return Mode.RdrTelnet; }
					if (strMode.Contains("springprox")) { return Mode.SpringProx; }
					
					return Mode.None;
			}
		}

		/// <summary>
		/// A Mode without a case here, Mode.None included, becomes "none", which ModeFromText maps
		/// back to Mode.None.
		/// </summary>
		public static string ModeToText(Mode mode)
		{
			switch (mode)
			{
				case Mode.PCSC: return "pcsc";
				case Mode.BluetoothLE: return "bluetooth-le";
				case Mode.RdrHID: return "hid";
				case Mode.RdrSerial: return "rdr-serial";
				case Mode.RdrTelnet: return "rdr-telnet";
				case Mode.SpringProx: return "springprox";

				case Mode.NortaVexV1: return "nortavex-v1";
				case Mode.NortaVexV2: return "nortavex-v2";
				case Mode.NortaVexErase: return "nortavex-erase";
				case Mode.NortaVexRead: return "nortavex-read";

				case Mode.OSDPSerial: return "osdp-serial";

				default: return "none";
			}
		}

		/// <summary>
		/// Gives the user-facing heading for a mode; both NortaVex write modes share one heading,
		/// and unlisted modes get an empty string.
		/// </summary>
		public static string ModeToText_Title(Mode mode)
		{
			switch (mode)
			{
				case Mode.PCSC: return "Configure a PC/SC Coupler";
				case Mode.BluetoothLE: return "Configure a Bluetooth Smart (BLE) Coupler or Reader";
				case Mode.RdrHID: return "Configure a RFID Scanner";
				case Mode.RdrSerial: return "Configure a Serial Reader";
				case Mode.RdrTelnet: return "Configure a Network Reader";
				case Mode.SpringProx: return "Configure a SpringProx Reader";

				case Mode.NortaVexV1:
				case Mode.NortaVexV2: return "Write a NortaVex ";
				case Mode.NortaVexErase: return "Erase a NortaVex ";
				case Mode.NortaVexRead: return "Readback a NortaVex ";

				case Mode.OSDPSerial:
						return "Configure a OSDP Reader";

				default:						return "";
			}
		}

		/// <summary>
		/// Re-evaluates each observer of the given register. The register value is ANDed with the
		/// observer's hex mask and compared with its hex reference value. A match shows the
		/// observer's node if it is hidden, and a mismatch hides it if it is visible. Example:
		/// value 0x35 with mask "F0" gives 0x30; the reference "30" matches, so the node is shown.
		/// </summary>
		public void UpdateTreeviewForObservers(int registerIndex, byte[] registerValue)
		{
			Logger.Trace("Search for some observers and call them for register 0x" + BinConvert.ToHex((byte)registerIndex));

			if (!observers.HasObserverForRegister(registerIndex))
				return;

			IList<Observer> observersToCheck = observers.GetObserversListFromRegister(registerIndex);

			foreach (Observer observer in observersToCheck)
			{
				// An observer whose mask does not parse is skipped and leaves its node as it is.
				byte[] mask = BinConvert.ParseHex(observer.Mask);
				if (mask != null)
				{
					// Bytes beyond the shorter of value and mask are ignored, so a one-byte mask
					// only tests the first register byte.
					int size = (registerValue.Length > mask.Length) ? mask.Length : registerValue.Length;
					byte[] maskedRegisterValue = new byte[size];
					byte[] compareValue;
					bool allTheSame;

					for (int i = size - 1; i >= 0; i--)
						maskedRegisterValue[i] = (byte)(registerValue[i] & mask[i]);

					compareValue = BinConvert.ParseHex(observer.ValueToCompareWith);

					// The comparison also stops at the shorter array, so a reference that parses
					// to zero bytes always counts as a match.
					int compareSize = (compareValue.Length > maskedRegisterValue.Length) ? maskedRegisterValue.Length : compareValue.Length;
					allTheSame = true;
					for (int i = compareSize - 1; i >= 0; i--)
					{
						if (maskedRegisterValue[i] != compareValue[i])
							allTheSame = false;
					}

					if (allTheSame)
					{
						// HasNode tells whether the titled node is in the hidden set right now, so
						// showing or hiding happens only when the state actually changes.
						if (hiddenNodes.HasNode(observer.NodeTitle))
						{
							Logger.Trace("-- An hidden node is going to be show");
							HiddenNode node = hiddenNodes.getNodeFromTitle(observer.NodeTitle);
							hiddenNodes.ShowHiddenNode(node);
						}
					}
					else
					{
						if (!hiddenNodes.HasNode(observer.NodeTitle))
						{
							Logger.Trace("-- We are going to hide a visible node");
							// Search TreeNodeCollection for the node to hide
							hiddenNodes.HideNode(observer.NodeTitle, this.treeView, this.treeView.Nodes);
							
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies every observer to the current register values so the tree just built reflects
		/// what was loaded. It is called at the end of CreateConfigurationTree, once the tree
		/// exists.
		/// </summary>
		void SetInitialNodesVisibility()
		{
			// If there are no observer, we don't have to do anything
			if (!observers.HasObservers())
				return;

			IList<Observer> allObservers = observers.GetAllObservers();
			foreach (Observer observer in allObservers)
				UpdateTreeviewForObservers(observer.ObservedRegister, registers[(byte)observer.ObservedRegister].Value);
		}

		#region Creation, Clean-up

		/// <summary>
		/// Registers report changes through RegistersWatcher, which forwards them to the optional
		/// watcher. Cleanup then replaces the register set with another one wired the same way and
		/// sets every other field to its empty state.
		/// </summary>
		public ProjectFile(MainConfiguration mainConfiguration, ProjectWatcher watcher)
		{
			this.mainConfiguration = mainConfiguration;
			this.watcher = watcher;

			this.registers = new Registers(RegistersWatcher);

			Cleanup();
		}

		/// <summary>
		/// This is the single path by which register and key changes reach the project's owner; a
		/// null watcher makes it a no-op.
		/// </summary>
		void RegistersWatcher()
		{
			if (watcher != null)
				watcher();
		}

		/// <summary>
		/// Set when the product lists a "nortavex-erase" config during CreateConfigurationTree;
		/// Cleanup resets it.
		/// </summary>
		public bool IsEraseAll
		{
			get
			{
				return isEraseAll;
			}
		}

		/// <summary>
		/// True only for a writable project with unsaved register changes, or with a key set since
		/// the last load or save; a project that is not writable never reports changes.
		/// </summary>
		public bool IsUpdated
		{
			get
			{
				if (!registers.Writable)
					return false;

				if (registers.Updated || keyChanged)
					return true;

				return false;
			}
		}

		/// <summary>
		/// Assignments are ignored while the register set is not writable. Otherwise the key is
		/// stored, flagged as changed for IsUpdated, and the watcher is notified. SaveToFile writes
		/// a non-null key as hex under [keys] auth.
		/// </summary>
		public byte[] CustomAuthKey
		{
			set
			{
				if (registers.Writable)
				{
					authKey = value;
					keyChanged = true;
					RegistersWatcher();
				}
			}
			get
			{
				return authKey;
			}
		}

		/// <summary>
		/// Follows the same rules as CustomAuthKey and is saved under [keys] sign.
		/// </summary>
		public byte[] CustomSignKey
		{
			set
			{
				if (registers.Writable)
				{
					signKey = value;
					keyChanged = true;
					RegistersWatcher();
				}
			}
			get
			{
				return signKey;
			}
		}

		public bool IsWritable
		{
			get
			{
				return registers.Writable;
			}
		}

		public bool Writable
		{
			get
			{
				return registers.Writable;
			}
		}

		/// <summary>
		/// Passes straight to the register set, which IsUpdated and both key setters consult.
		/// </summary>
		public void SetWritable(bool yesno)
		{
			registers.SetWritable(yesno);
		}

		#endregion

		#region File handling

        /// <summary>
        /// Brings the project back to the state of a new one: fresh registers wired to the watcher,
        /// no observers, hidden nodes, modes or options, and a detached TreeView. fileName is left
        /// as it is.
        /// </summary>
        private void Cleanup()
        {
            this.registers = new Registers(RegistersWatcher);

            this.observers = new Observers();
            this.hiddenNodes = new HiddenNodes();
			this.treeView = new TreeView();

			supportedModes = new List<Mode>();
			options = new Dictionary<string, string>();			

			// The product, keys and erase-all flag of a project loaded before go too
			productID = null;
			productXmlNode = null;
			isEraseAll = false;
			authKey = null;
			signKey = null;
        }

        ////////////////////////////////////////////////////////////////////////////////////
        //
        //	Read from file
        //
        bool GetRegister(string section, string name, ref int register, ref int template)
		{
			if (section.Length > 3 && section.Substring(0, 3).Equals("tpl"))
			{
				template = int.Parse(section.Remove(0, 3));

				if (template <= 0 || template > 5)
					return false;

				section = "tpl%";
			}
			return false;
		}

        //
        // Line-based decoder (returns true if we have successfully read a register)
        //
        private bool DecodeConfigurationEntry(string section, string name, string data, out string ErrorMsg)
        {
			// Applies one entry from the given section and reports failure through ErrorMsg.
			// [general] takes product and clear; [keep] names registers 01 to FE to protect;
			// [keys] takes 16-byte auth* and sign* keys. [raw] addresses registers 00 to FE and
			// [sam] addresses 00 to 7F, stored with the top address bit set. Values may be
			// '!default', '!keep' or text for ParseValue. register only changes from
			// UInt32.MaxValue in the [raw] and [sam] branches.
			uint register = UInt32.MaxValue;

			ErrorMsg = "";

			//-- [general] section --
			if (section.Equals("general"))
			{
				if (name.Equals("product"))
				{
					// The product must be known to the main configuration; setting it also
					// supplies the XML node that CreateConfigurationTree needs.
					if (!this.SetProduct(data))
					{
						ErrorMsg = T._("Product {0} is not supported", data);
                        return false;
					}

					return true;
				}

				if (name.Equals("clear"))
				{
					// Only the exact value "1" resets registers 00 to FE to their defaults; any
					// other value is accepted and does nothing.
					if (data.Equals("1"))
					{
						for (register = 0; register < 255; register++)
							this.registers[register].DoEraseToDefault(false);
					}
					return true;
				}

				ErrorMsg = T._("Entry {0} is not supported", name);
				Logger.Trace(ErrorMsg);
				return false;
			}

            if (section.Trim().Equals("keep"))
            {
                // Register names are hex. [keep] accepts 01 to FE, so register 00 cannot be
                // protected from the file, which matches how SaveToFile writes this section.
                int addr = BinConvert.ParseHexInt32(name);

                if (addr <= 0 || addr > 254)
                {
                    ErrorMsg = String.Format(T._("Register {0} is out of valid range"), name);
                    return false;
                }

                register = (byte)addr;
                this.registers[register].Protect();

                return true;
            }

            if (section.Trim().Equals("keys"))
            {
                byte[] keyVal;
                // A key must decode to exactly 16 bytes. A parse that yields null passes this
                // check and sets the stored key to null.
                if ((!ParseValue(out keyVal, data)) || (keyVal != null && keyVal.Length != 16))
                {
                    ErrorMsg = String.Format(T._("Key {0} is not valid"), name);
                    Logger.Trace(ErrorMsg);
                    return false;
                }

                if (name.StartsWith("auth"))
				{
                    Logger.Trace("Authentication key provided");
                    authKey = keyVal;
                    return true;
                }
                if (name.StartsWith("sign"))
				{
                    Logger.Trace("Signature key provided");
                    signKey = keyVal;
                    return true;
                }
                // Names that start with neither 'auth' nor 'sign' are accepted and ignored.
                return true;
            }

            if (section.Trim().Equals("raw"))
            {
                // [raw] covers 00 to FE; the address then falls through to the shared value
                // handling below.
                int addr = BinConvert.ParseHexInt32(name);

                if (addr < 0 || addr >= 255)
                {
                    ErrorMsg = String.Format(T._("Register {0} is out of valid range"), name);
                    Logger.Trace(ErrorMsg);
                    return false;
                }

                register = (byte)addr;
            }
            
			if (section.Trim().Equals("sam"))
            {
                int addr = BinConvert.ParseHexInt32(name);

                if (addr < 0 || addr >= 128)
                {
                    ErrorMsg = String.Format(T._("Register {0} is out of valid range"), name);
                    Logger.Trace(ErrorMsg);
                    return false;
                }

                register = (byte)addr;
                // The top bit keeps SAM addresses 00 to 7F apart from plain registers; for
                // example, SAM 05 is stored at 0x80000005, which SaveToFile walks separately.
                register |= 0x80000000;
            }

            // Directives are matched without regard to case. Text that contains '!' but is neither
            // '!default' nor '!keep' is accepted and leaves the register unchanged.
            if (data.Contains("!"))
            {
                data = data.ToLower();

                if (data.Equals("!default"))
                    this.registers[register].DoEraseToDefault(false);

                else if (data.Equals("!keep"))
                    this.registers[register].DoKeep(false);

            }
            else
            {
                byte[] value;
                // Plain values go through ParseValue, so '300|d' stores the two bytes 01 2C.
                if (!ParseValue(out value, data))
                {
                    ErrorMsg = String.Format(T._("Value {0} is not valid"), data);
                    Logger.Trace(ErrorMsg);
                    return false;
                }

                this.registers[register].DoWriteValue(value, false);
            }
            return true;
        }

		//
		// Interpret numeric value
		//
		bool ParseValueHex(ref byte[] data, string string_data)
		{		
			// Hex is the default encoding. The result is whatever BinConvert.HexToBytes returns,
			// and this step never reports failure itself.
			data = BinConvert.HexToBytes(string_data);

			return true;		
		}

        //
        // Interpret numeric value
        //
        bool ParseValueDec(ref byte[] data, string string_data)
		{
            // Decimal text becomes a big-endian array of the fewest bytes, from one to four; 300
            // gives 01 2C and 0 gives 00. Text that is not a UInt64, or is 4294967296 or more, is
            // rejected.
            ulong int_data;

			if (!UInt64.TryParse(string_data, out int_data))
				return false;

			if (int_data < 256)
			{
				data = new byte[1];
				data[0] = (byte)(int_data & 0xFF);
			}
			else
				if (int_data < 65536)
			{
				data = new byte[2];
				data[1] = (byte)(int_data & 0xFF);
                int_data = int_data>>8;
                data[0] = (byte)(int_data & 0xFF);
			}
			else
				if (int_data < 16777216)
			{
				data = new byte[3];
				data[2] = (byte)(int_data & 0xFF);
                int_data = int_data >> 8;
                data[1] = (byte)(int_data & 0xFF);
                int_data = int_data >> 8;
                data[0] = (byte)(int_data & 0xFF);
			}
			else
				if (int_data < 4294967296)
			{
				data = new byte[4];
                data[3] = (byte)(int_data & 0xFF);
                int_data = int_data >> 8;
                data[2] = (byte)(int_data & 0xFF);
                int_data = int_data >> 8;
                data[1] = (byte)(int_data & 0xFF);
                int_data = int_data >> 8;
                data[0] = (byte)(int_data & 0xFF);
			}
			else
				return false;

			return true;
		}

        //
        // Interpret binary value
        //
        bool ParseValueBin(ref byte[] data, string string_data)
		{
			// Text of 0s and 1s becomes ceil(n/8) bytes, eight digits per byte with the first
			// digit most significant; any other character fails. A short last group stays
			// right-aligned, so "11" gives 03 and "101000001" gives A0 01, while an empty string
			// gives an empty array.
			char[] chars = string_data.ToCharArray();
			int length = 0;
			int i;

			for (i=0; i<chars.Length; i++)
			{
				if (chars[i] == '0') length++;
				else if (chars[i] == '1') length++;
				else
				    return false;
			}

			byte[] new_data = new byte[(length + 7)/8];

			for (i = 0; i < chars.Length; i++)
			{
				if ((i % 8)==0)
					new_data[i/8] = 0;

				// Each byte is built by shifting left and ORing in the next digit; the reset at
				// every eighth digit starts the next byte from zero.
				new_data[i/8] <<= 1;

				if (chars[i] == '1')
					new_data[i/8] |= 0x01;
			}

			data = new_data;

			return true;
		}

        //
        // Interpret string value
        //
        bool ParseValueStr(ref byte[] data, string string_data)
		{
			// Each character becomes one byte holding the low eight bits of its UTF-16 code, so
			// "AB" gives 41 42.
			char[] chars = string_data.ToCharArray();
			byte[] new_data = new byte[chars.Length];

			for (int i = 0; i < chars.Length; i++)
                new_data[i] = (byte)chars[i];
			
			data = new_data;

			return true;
		}

		//
		// Check value after encoding header
		//
		bool ParseValue(out byte[] data, string string_data)
		{
			// Values take the form 'text|encoding', where the encoding is h (hex, also used when
			// there is no '|'), d, b or s, in either case. Anything after a second '|' is ignored,
			// and an unknown encoding fails. Example: '1010|b' gives 0A.
			string[] parts = string_data.Split('|');
			data = null;

			if (parts.Length == 0)
				return true;

			string encoding;

			if (parts.Length < 2)
                encoding = "h";
            else
                encoding = parts[1];

			if (encoding.Equals("h") || encoding.Equals("H")) {
				return ParseValueHex(ref data, parts[0]);
			}

			if (encoding.Equals("d") || encoding.Equals("D")) {
				return ParseValueDec(ref data, parts[0]);
			}

			if (encoding.Equals("b") || encoding.Equals("B")) {
				return ParseValueBin(ref data, parts[0]);
			}

			if (encoding.Equals("s") || encoding.Equals("S")) {
				return ParseValueStr(ref data, parts[0]);
			}

			return false;
		}

        #endregion

        #region Set Product

        ////////////////////////////////////////////////////////////////////////////////////
        //
        //	Set product type
        //
        public bool SetProduct(string productID)
        {
			// The node is assigned before the check. An unknown ID therefore clears the product
			// node, so CreateConfigurationTree fails until a known product is set, while productID
			// keeps its previous value.
			productXmlNode = mainConfiguration.FindProductNode(productID);

            if (productXmlNode == null)
                return false;

			this.productID = productID;

			return true;
        }

        /// <summary>
        /// Builds the editing controls for a selected tree node by handing its Node tag the
        /// project's registers and options. Nodes without a Node tag, such as the root built by
        /// CreateConfigurationTree, produce nothing.
        /// </summary>
        public void CreateNodeControls(TreeNode treeNode, Panel controls)
        {
            if (treeNode.Tag == null)
            {
                Logger.Trace("(Dummy node)");
                return;
            }

			Node projectFileNode = treeNode.Tag as Node;
            if (projectFileNode == null)
            {
                Logger.Trace("(Empty node)");
                return;
            }

            projectFileNode.CreateNodeControls(treeNode, controls, registers, options);
        }

        /// <summary>
        /// Rebuilds the tree from the product's XML node. Each &lt;config&gt; child loads its file
        /// and adds a subtree, &lt;mode&gt; children list the reader modes, and &lt;option&gt;
        /// children fill the option table. With a null treeView, files, modes and options are still
        /// processed but no nodes are built. The first unsupported type or mode aborts the build
        /// with ErrorMsg set, and a product must be set by SetProduct or a loaded file first.
        /// </summary>
        public bool CreateConfigurationTree(TreeView treeView, out string ErrorMsg)
        {
            this.treeView = treeView;

            // A rebuild refers to a new tree: observers, hidden nodes and modes start afresh
            observers = new Observers();
            hiddenNodes = new HiddenNodes();
            supportedModes = new List<Mode>();

			// Fails when no product is set, after the observers, hidden nodes and modes have
			// already been reset.
			if (productXmlNode == null)
            {
                ErrorMsg = T._("Context is invalid");
                return false;
            }

            if (treeView != null)
                treeView.Nodes.Clear();

            string nodeTitle = productXmlNode.Attributes["title"].Value;
            nodeTitle = T._(nodeTitle);

            TreeNode rootNode = null;
            if (treeView != null)
            {
                rootNode = new TreeNode(nodeTitle);
                rootNode.ImageIndex = rootNode.SelectedImageIndex = 4;
            }

			if (productXmlNode.HasChildNodes)
            {
                for (XmlNode child = productXmlNode.FirstChild; child != null; child = child.NextSibling)
                {
                    if (child.Name == "config")
                    {
                        string child_title = null;
                        string child_type = null;
                        string child_file = null;

                        if (child.Attributes["title"] != null)
                        {
                            child_title = child.Attributes["title"].Value;
                            child_title = Translation.T("Strings", child_title);
                        }

                        if (child.Attributes["type"] != null)
                            child_type = child.Attributes["type"].Value;

                        if (child.Attributes["file"] != null)
                            child_file = child.Attributes["file"].Value;

                        TreeNode childNode = null;
                        if (treeView != null)
                        {
                            // A config without a title puts its content straight under the root
                            // node, which is why only titled children are added below.
                            if (child_title != null)
                                childNode = new TreeNode(child_title);
                            else
                                childNode = rootNode;
                        }

                        switch (child_type)
                        {
                            case "registers":
                                ConfigurationRegisters registersConfiguration = new ConfigurationRegisters();

                                // Register definitions are loaded for the current product ID, and
                                // a load error is wrapped with the file name.
                                if (!registersConfiguration.LoadFromFile(child_file, productID, out ErrorMsg))
                                {
                                    ErrorMsg = T._("There's an error in file {0}, 'registers' block: {1}", child_file, ErrorMsg);
                                    return false;
                                }

                                if (treeView != null)
                                    registersConfiguration.PopulateConfigurationTree(childNode, registers, this);
                                break;

                            case "templates":
                                ConfigurationTemplates templatesConfiguration = new ConfigurationTemplates();

                                if (!templatesConfiguration.LoadFromFile(child_file, out ErrorMsg))
                                {
                                    ErrorMsg = T._("There's an error in file {0}, 'templates' block: {1}", child_file, ErrorMsg);
                                    return false;
                                }

                                if (treeView != null)
                                    templatesConfiguration.PopulateConfigurationTree(childNode, registers);
                                break;

                            case "rfidscanner-security":
                                ConfigurationHidSecurity hidSecurityConfiguration = new ConfigurationHidSecurity();
                                if (treeView != null)
                                    hidSecurityConfiguration.PopulateConfigurationTree(childNode, registers);
                                break;

                            case "nortavex-keys":
                                ConfigurationMasterKeys masterKeysConfiguration = new ConfigurationMasterKeys();
                                masterKeysConfiguration.Project = this;
                                if (treeView != null)
                                    masterKeysConfiguration.PopulateConfigurationTree(childNode, registers);
                                break;

                            case "nortavex-erase":
                                // The erase entry adds nothing to the tree; it only flags the
                                // project so that IsEraseAll reports true.
                                child_title = null;
                                this.isEraseAll = true;
                                break;

                            default:
                                // An unknown type aborts the build, and so does a missing type
                                // attribute, which leaves child_type null.
                                ErrorMsg = string.Format(T._("Configuration type {0} is not supported"), child_type);
                                return false;
                        }

                        if (treeView != null && child_title != null)
                            rootNode.Nodes.Add(childNode);
                    }
                    else if (child.Name == "mode")
                    {
                        string modeText = "";

                        if (child.Attributes["value"] != null)
                            modeText = child.Attributes["value"].Value;

                        // A mode element without a value parses as "" and fails like an unknown
                        // mode.
                        Mode mode = ModeFromText(modeText);
                        if (mode == Mode.None)
                        {
                            ErrorMsg = string.Format(T._("Reader mode {0} is not supported"), modeText);
							return false;
                        }

                        supportedModes.Add(mode);
                    }
                    else if (child.Name == "option")
                    {
                        string id = "";
						string value = "";

						if (child.Attributes["id"] != null)
							id = child.Attributes["id"].Value;

						if (child.Attributes["value"] != null)
							value = child.Attributes["value"].Value;

						// A later option with the same id overwrites an earlier one, and a missing
						// id is stored under the empty string.
						options[id] = value;                            
                    }
                }
            }

            if (treeView != null)
                treeView.Nodes.Add(rootNode);
            
            ErrorMsg = "";

            // Runs after the tree is complete so that observers can find and hide their nodes.
            SetInitialNodesVisibility();
            return true;
		}

		/// <summary>
		/// Marks registers 01 to FE as saved and clears the key flag, so IsUpdated starts again
		/// from false.
		/// </summary>
		void ForgetUpdates()
		{
			for (byte address = 1; address < 255; address++)
				registers[address].HasBeenSaved();

			keyChanged = false;
		}

		public string FileName
		{
		    get
		    {
		        return fileName;
		    }
		}

        /// <summary>
        /// For each observer whose node is currently hidden, sets its RegisterToHide to DontCare,
        /// so SaveToFile leaves that register out of [raw].
        /// </summary>
        public void SetHiddenRegistersForExport()
        {
            IList<Observer> allObservers = observers.GetAllObservers();
            foreach (Observer observer in allObservers)
            {
				int regIndex = observer.RegisterToHide;

				if (hiddenNodes.HasNode(observer.NodeTitle))
                    registers[(byte)regIndex].DontCare();
            }
        }

		/// <summary>
		/// Writes the project as a new file. Any existing file is deleted first, then the product,
		/// key overrides, every register 00 to FE and any written SAM registers are added. On
		/// success the change flags are cleared and the file name is remembered. Each failure
		/// returns false with ErrorMsg set; if the delete fails, the old file stays in place.
		/// </summary>
		public bool SaveToFile(string fileName, out string ErrorMsg)
		{
            #region Try to delete file

			if (File.Exists(fileName))
            {
                try
                {
					File.Delete(fileName);
                }
                catch
                {
                    ErrorMsg = T._("Failed to clear file {0}", fileName);
                    return false;
                }
            }

            #endregion

            #region Try to create/open file

            IniFile file;

            try
            {
                file = new IniFile(fileName, false);
            }
            catch
            {
                ErrorMsg = T._("Failed to write file {0}", fileName);
                return false;
            }

			#endregion

            #region General settings

            file.WriteString("general", "product", productID);

			#endregion

            #region Key override, if any

			file.Erase("keys", "authentification");
			if (this.authKey != null)
				file.WriteString("keys", "auth", BinConvert.ToHex(authKey));
			else
				file.Erase("keys", "auth");

			file.Erase("keys", "signature");
			if (this.signKey != null)
				file.WriteString("keys", "sign", BinConvert.ToHex(signKey));
			else
				file.Erase("keys", "sign");

			#endregion

            #region Don't care !!

            // Must run before the register loop so that registers behind hidden nodes are already
            // DontCare when they are written.
            SetHiddenRegistersForExport();

            #endregion

            #region Individual registers

            for (byte addr = 0; addr < 255; addr++)
			{
				string key = BinConvert.ToHex(addr);
				
				file.Erase("keep", key);

				// Each state maps to one file form: DontCare is omitted, Protect goes to [keep],
				// Keep and the default states become '!keep' and '!default', and written values
				// become hex. DecodeConfigurationEntry reads each of these forms back.
				switch (registers[addr].WriteState)
				{
					case Register.RegisterWriteState.DontCare:
					case Register.RegisterWriteState.Protect:
						file.Erase("raw", key);
						// A protected register goes back to the [keep] section, which holds 01 to FE
						if (registers[addr].WriteState == Register.RegisterWriteState.Protect && addr > 0)
							file.WriteString("keep", key, "");
						break;

					case Register.RegisterWriteState.Keep:
						file.WriteString("raw", key, "!keep");
						break;

					case Register.RegisterWriteState.WriteValue:
                        file.WriteString("raw", key, BinConvert.ToHex(registers[addr].Value));
                        break;

					case Register.RegisterWriteState.EraseDefault:
					case Register.RegisterWriteState.WriteDefault:
						file.WriteString("raw", key, "!default");
						break;
				}
			}

			// SAM registers sit at 0x80000000 to 0x8000007F and are keyed by their low byte in
			// [sam]; only written values are saved.
			for (UInt32 addr = 0x80000000; addr < 0x80000080; addr++)
			{
				string key = BinConvert.ToHex((byte)(addr & 0xFF));

				if (registers[addr].WriteState == Register.RegisterWriteState.WriteValue)
                    file.WriteString("sam", key, BinConvert.ToHex(registers[addr].Value));
            }

            #endregion

            try
            {
				// If SaveEx throws, the change flags and the stored file name stay as they were.
				file.SaveEx();
            }
            catch
            {
                ErrorMsg = T._("Failed to write file {0}", fileName);
                return false;
            }

			ForgetUpdates();

            ErrorMsg = "";
			this.fileName = fileName;
            return true;
		}

		#endregion

		#region Open configuration file
        /// <summary>
        /// Reads a project file line by line, dropping all previous state first. Text after ';' or
        /// '#' is a comment, '[name]' starts a section, and other lines must be 'name=value' except
        /// in [keep]. The first bad line stops the load with its zero-based index in ErrorMsg, and
        /// entries read before it stay applied. On success the change flags are cleared.
        /// </summary>
        public bool LoadFromFile(string fileName, out string ErrorMsg)
		{
			Cleanup();
            Logger.Trace("ProjectFile:LoadFromFile(" + fileName + ")");

            if (!File.Exists(fileName))
            {
                Logger.Trace("ProjectFile:LoadFromFile(" + fileName + "): file not found");
                ErrorMsg = T._("File {0} doesn't exist", fileName);
                return false;
            }

            string[] lines = null;
            try
			{
				// Only IOException is caught here; any other exception from the read reaches the
				// caller.
				lines = File.ReadAllLines(fileName);
			}
            catch (IOException e)
			{
                Logger.Trace("ProjectFile:LoadFromFile(" + fileName + "): failed to open the file");
                Logger.Trace(e.Message);
				ErrorMsg = T._("Failed to read file {0}", fileName);
                return false;
			}

			if ((lines == null) || (lines.Length == 0))
			{
                Logger.Trace("ProjectFile:LoadFromFile(" + fileName + "): file is empty");
				ErrorMsg = T._("File {0} is empty or invalid", fileName);
				return false;
			}

			this.fileName = fileName;

			int ln = -1;
			string section = "";

			foreach (string full_line in lines)
			{
				ln++;
				string line = full_line;

				// Because ';' and '#' always start a comment, neither can appear in a value,
				// including '|s' string values.
				if (line.Contains(";"))
					line = line.Substring(0, line.IndexOf(";"));

				if (line.Contains("#"))
					line = line.Substring(0, line.IndexOf("#"));

				line = line.Trim();

                if (!String.IsNullOrEmpty(line))
                {
                    if (line.IndexOf('[') >= 0)
                    {
                        if (line.IndexOf('[') != 0)
                        {
                            Logger.Trace("ProjectFile:LoadFromFile(" + fileName + "):line {0} ({1}):marker '[' is not at first position", line, ln);
							ErrorMsg = String.Format(T._("Syntax error in file {0}, line {1}: expected a section header"), fileName, ln);
                            return false;
                        }
                        if (line.IndexOf(']') < 0)
                        {
                            Logger.Trace("ProjectFile:LoadFromFile(" + fileName + "):line {0} ({1}):marker ']' is missing", line, ln);
                            ErrorMsg = String.Format(T._("Syntax error in file {0}, line {1}: section header is invalid"), fileName, ln);
							return false;
                        }
                        // A header must be the whole line, with '[' first and ']' last; the name
                        // between them is kept untrimmed.
                        if (line.IndexOf(']') != line.Length - 1)
                        {
                            Logger.Trace("ProjectFile:LoadFromFile(" + fileName + "):line {0} ({1}):marker ']' is not at last position", line, ln);
                            ErrorMsg = String.Format(T._("Syntax error in file {0}, line {1}: section header is invalid"), fileName, ln);
							return false;
                        }

                        section = line.Substring(1, line.Length - 2);
                    }
                    else if (line.IndexOf('=') >= 0)
                    {
                        // A value containing '=' splits into more than two parts and is rejected.
                        // Text on either side of '=' is passed as is, so spaces around '=' stay
                        // part of the name and value.
                        string[] parts = line.Split('=');
                        if (parts.Length != 2)
                        {
                            Logger.Trace("ProjectFile:LoadFromFile(" + fileName + "): invalid format on line " + ln);
                            ErrorMsg = String.Format(T._("Syntax error in file {0}, line {1}: expected a 'field=value' pattern"), fileName, ln);
							return false;
                        }
                        if (!DecodeConfigurationEntry(section, parts[0], parts[1], out ErrorMsg))
                        {
                            Logger.Trace("ProjectFile:LoadFromFile(" + fileName + "): invalid data on line " + ln);
                            ErrorMsg = String.Format(T._("Syntax error in file {0}, line {1}: {2}"), fileName, ln, ErrorMsg);
							return false;
                        }
                    }
                    else
                    {
                        // Only the [keep] section takes a name without a value
                        if (!section.Trim().Equals("keep"))
                        {
                            ErrorMsg = String.Format(T._("Syntax error in file {0}, line {1}: expected a 'field=value' pattern"), fileName, ln);
                            return false;
                        }
                        if (!DecodeConfigurationEntry(section, line, null, out ErrorMsg))
                        {
                            Logger.Trace("ProjectFile:LoadFromFile(" + fileName + "): invalid enum on line " + ln);
                            ErrorMsg = String.Format(T._("Syntax error in file {0}, line {1}: {2}"), fileName, ln, ErrorMsg);
							return false;
                        }
                    }
                }
            }

			// The loaded values become the baseline, so IsUpdated is false right after a load.
			ForgetUpdates();

			ErrorMsg = String.Format(T._("{0} lines processed"), ln);
            Logger.Trace("ProjectFile:LoadFromFile(" + fileName + "): OK!");

            return true;
		}
		#endregion

		#region Options

		/// <summary>
		/// A missing option reads as an empty string.
		/// </summary>
		public string GetOption(string option)
		{
			if (options.ContainsKey(option))
				return options[option];
				
			return "";
		}

		public bool HasSamAv()
		{
			return StrUtils.ReadBoolean(GetOption("has-sam-av"));
		}

		/// <summary>
		/// HasRegisters1 and HasRegisters2 read the same option and always give opposite answers.
		/// </summary>
		public bool HasRegisters1()
		{
			return !StrUtils.ReadBoolean(GetOption("has-word-addressing"));
		}

		public bool HasRegisters2()
		{
			return StrUtils.ReadBoolean(GetOption("has-word-addressing"));
		}

		public string SecretKeysetFile()
		{
			return GetOption("secret-keyset-file");
		}

		#endregion

		public Registers Registers
        {
            get
            {
                return registers;
            }
        }

		/// <summary>
		/// Uses the product ID set by SetProduct or by a loaded file.
		/// </summary>
		public void LoadIcon(PictureBox pictureBox)
        {
            mainConfiguration.LoadProductIcon(productID, pictureBox);
        }

		/// <summary>
		/// Filled from the product's &lt;mode&gt; elements during CreateConfigurationTree; emptied
		/// by Cleanup and by each rebuild.
		/// </summary>
		public List<Mode> SupportedModes
		{
			get
			{
				return supportedModes;
			}
		}
    }
}
