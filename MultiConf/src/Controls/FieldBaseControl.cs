/*
 * A user control that binds one field element of an XML configuration to a register.
 * Prepare(XmlNode, Registers) checks that the node is a field inside a register. It parses the
 * register's hex id and the field's optional hex bitmap, looks up the register and copies the
 * collection's Writable flag. It then calls the overridable Prepare() and RenderValue(), which
 * subclasses must supply. ControlState turns the register's write state into a three-way UI state;
 * setting it enables or disables the control, tells the register to keep or reset its value, and
 * re-renders.
 */
using MultiConf.Classes;
using VeldaNix.LibCs;
using System;
using System.Xml;

namespace MultiConf.Controls
{
	public partial class FieldBaseControl : System.Windows.Forms.UserControl
	{
		protected XmlNode xmlNodeField;
		protected XmlNode xmlNodeRegister;
		protected Register register;
		
		protected byte[] bitmap;

		protected bool Rendering = false;
		internal bool Writable;

		public FieldBaseControl()
		{
			InitializeComponent();
		}
		
		public void Prepare(XmlNode xmlNodeField, Registers registers)
		{
			this.xmlNodeField = xmlNodeField;
			
			// The node must be a "field" whose parent is a "register"; any other shape is reported
			// through FatalError.
			if (xmlNodeField.Name != "field")
				WinUtils.FatalError(Translations.FatalInvalidStructure, "Internal error");
			xmlNodeRegister = xmlNodeField.ParentNode;
			if (xmlNodeRegister.Name != "register")
				WinUtils.FatalError(Translations.FatalInvalidStructure, "Internal error");
			
			// A missing id attribute throws on .Value and bad hex throws in the parser; both are
			// caught and reported as invalid content.
			uint id = 0;
			try {
				id = BinConvert.ParseHexUInt32(xmlNodeRegister.Attributes["id"].Value);
			} catch (Exception) {
				WinUtils.FatalError(Translations.FatalInvalidContent, "Internal error");
			}
			// The bitmap is optional: a missing attribute or unparseable hex leaves it null
			// instead of failing. It is upper-cased before parsing.
			try {
				bitmap = BinConvert.ParseHex(xmlNodeField.Attributes["bitmap"].Value.ToUpper());
			} catch (Exception) {
				bitmap = null;
			}
			
			register = registers[id];
			Writable = registers.Writable;
			
			// The subclass first builds its control from the XML, and only then shows the
			// register's current value.
			Prepare();
			RenderValue();
		}
		
		public enum FieldControlState
		{
			Protect,
			WriteDefault,
			WriteUser
		}
		
		/// <summary>
		/// Protect and Keep give Protect; EraseDefault and WriteDefault give WriteDefault;
		/// WriteValue gives WriteUser. No register, or any other state, also gives Protect.
		/// </summary>
		public FieldControlState ControlState
		{
			get
			{
				if (register == null)
					return FieldControlState.Protect;
				
				switch (register.WriteState)
				{
					case Register.RegisterWriteState.Protect:
					case Register.RegisterWriteState.Keep:
						return FieldControlState.Protect;
					case Register.RegisterWriteState.EraseDefault:
					case Register.RegisterWriteState.WriteDefault:
						return FieldControlState.WriteDefault;
					case Register.RegisterWriteState.WriteValue:
						return FieldControlState.WriteUser;
				}
				
				return FieldControlState.Protect;
			}
			// With no register nothing happens. WriteUser enables the control only if the
			// registers are writable and leaves the register's state as it is.
			set
			{
				if (register == null)
					return;

				switch (value)
				{
					case FieldControlState.Protect:
						this.Enabled = false;
						register.DoKeep(true);
						break;
					case FieldControlState.WriteDefault:
						this.Enabled = false;
						register.DoEraseToDefault(true);
						break;
					case FieldControlState.WriteUser:
						this.Enabled = Writable;
						break;
				}
				
				RenderValue();
			}
		}
		
		/// <summary>
		/// DontCare is returned only when no register is bound.
		/// </summary>
		public Register.RegisterWriteState GetWriteState()
		{
			if (register == null)
				return Register.RegisterWriteState.DontCare;
			return register.WriteState;
		}
		
		/// <summary>
		/// Both base versions throw, so every subclass reached through Prepare(XmlNode, Registers)
		/// must override both.
		/// </summary>
		protected virtual void Prepare()
		{
			throw new Exception("FieldBaseControl.Prepare must be overriden");
		}
		
		protected virtual void RenderValue()
		{
			throw new Exception("FieldBaseControl.RenderValue must be overriden");
		}
	}
}
