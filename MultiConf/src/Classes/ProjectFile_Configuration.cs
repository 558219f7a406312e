/*
 * Holds the state shared by the ProjectFile partial class: the main configuration and product
 * node, registers with a change callback, the file name, key overrides and their change flag,
 * modes, options, the tree, and observer bookkeeping.
 */
#pragma warning disable 1591

using VeldaNix.LibCs;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace MultiConf.Classes
{
	public partial class ProjectFile
	{
		/// <summary>
		/// A parameterless callback the project invokes when registers or keys change.
		/// </summary>
		public delegate void ProjectWatcher();

		MainConfiguration mainConfiguration;
		XmlNode productXmlNode;

		Registers registers;
		ProjectWatcher watcher;

		string productID;
		string fileName;

		bool keyChanged;
		bool isEraseAll;
		byte[] authKey;
		byte[] signKey;

		List<Mode> supportedModes;
		Dictionary<string, string> options;
		System.Windows.Forms.TreeView treeView;

        public Observers observers = new Observers();
        public HiddenNodes hiddenNodes = new HiddenNodes();

		#region CSC_Mode
		/// <summary>
		/// The reader modes a product can list; ModeFromText and ModeToText convert them to and
		/// from text.
		/// </summary>
		public enum Mode
		{
			None,
			PCSC,
			BluetoothLE,
			SpringProx,
			RdrHID,
			RdrSerial,
			RdrTelnet,
			NortaVexV1,
			NortaVexV2,
			NortaVexErase,
			NortaVexRead,
			OSDPSerial
		}
		#endregion
	}
}
