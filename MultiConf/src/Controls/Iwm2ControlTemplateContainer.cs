/*
 * Edits one template slot's "LKL" byte, stored as parameter 0x00 of the template in the register
 * set, through a group combo and a value combo, and hosts a body control built for the chosen
 * group. ControlRenderValue fills the group list, reads the stored LKL and calls
 * RecognizeTemplate, which maps the byte back to a group and value index. Selecting a group runs
 * TemplateGroupChanged: it refills the value list, derives LKL from the selection in RecognizeLKL,
 * rebuilds the body control and saves. The fields OldTemplateIndex, LKL and templateControl carry
 * state between these handlers, and ControlSaveValue writes only LKL.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using VeldaNix.LibCs;
using RfidScannerConfig;
using System.Drawing;

namespace MultiConf.Controls
{
	public partial class Iwm2ControlTemplateContainer : Iwm2ControlAbstract
	{
        /// <summary>
        /// Group index last handled by TemplateGroupChanged; while the selection still equals it,
        /// that method returns at once, and -1 forces the next real selection to rebuild.
        /// </summary>
        private int OldTemplateIndex = -1;
        private byte LKL = 0;
        /// <summary>
        /// Group index captured when the combo gains focus, compared after the drop-down closes to
        /// decide whether the template registers are reinitialised.
        /// </summary>
        private int cbTemplateGroupCurrentValue = -1;
        /// <summary>
        /// Body control for the selected group; it is disposed and set to null before each rebuild,
        /// so at most one exists at a time.
        /// </summary>
        private Iwm2ControlTemplateAbstract templateControl = null;

        public Iwm2ControlTemplateContainer() : base()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Selects the first group and value whose define value equals the current LKL, scanning
        /// groups in order. The "id_only" group qualifies only when parameters 0x05, 0x06 and 0x07
        /// are all absent, so another group with the same byte can win instead.
        /// </summary>
        private void RecognizeTemplate()
        {
            Logger.Trace("RecognizeTemplate for template " + this.template.ToString());

            var templateDefines = defines.TemplateDefines();
            for (int groupIndex = 0; groupIndex < templateDefines.Count; groupIndex++)
            {
                var templateDef = templateDefines[groupIndex];

                for (int valueIndex = 0; valueIndex < templateDef.lkl_values.Count; valueIndex++)
                {
                    var lklDef = templateDef.lkl_values[valueIndex];
                    if (lklDef.value == LKL)
                    {
                        if ((templateDef.ident != "id_only") ||
                            (
                                (defines.TemplateGet(registers, this.template, 0x05, "id_only") == null) &&
                                (defines.TemplateGet(registers, this.template, 0x06, "id_only") == null) &&
                                (defines.TemplateGet(registers, this.template, 0x07, "id_only") == null)
                            )
                            )
                        {
                            // Both handlers are also called directly because setting SelectedIndex
                            // to the index it already has raises no change event; a repeat call is
                            // absorbed by the OldTemplateIndex guard.
                            cbTemplateGroup.SelectedIndex = groupIndex;
                            TemplateGroupChanged();
                            cbTemplateValue.SelectedIndex = valueIndex;
                            TemplateValueChanged();
                            return;
                        }
                    }
                }
            }

            Logger.Trace("Template " + this.template.ToString() + " unrecognized");
            // No match leaves no group selected; if OldTemplateIndex is already -1,
            // TemplateGroupChanged returns without touching the value list or saving.
            cbTemplateGroup.SelectedIndex = -1;
            TemplateGroupChanged();
        }

        /// <summary>
        /// Sets LKL from the selected group and value, e.g. group 2 and value 0 give
        /// TemplateDefines()[2].lkl_values[0].value. The byte read from the registers is only
        /// logged and never used.
        /// </summary>
        private void RecognizeLKL()
        {
            Logger.Trace("Recognize LKL for template " + this.template.ToString());
            var templateDefines = defines.TemplateDefines();

            byte[] actualLKL = defines.TemplateGet(registers, template, 0x00, type);
            if (actualLKL !=  null) {
                Logger.Trace("Actual LKL=" + BinConvert.ToHex(actualLKL));
            }
            else
            {
                Logger.Trace("Actual LKL=(null)");
            }

            int groupIndex = this.cbTemplateGroup.SelectedIndex;

            if (groupIndex >= 0)
            {
                if (groupIndex >= 0 && groupIndex < templateDefines.Count)
                {
                    Iwm2Defines.TEMPLATE_DEFINE templateDef = templateDefines[groupIndex];
                    int valueIndex = this.cbTemplateValue.SelectedIndex;
                    if (valueIndex >= 0 && valueIndex < templateDef.lkl_values.Count)
                    {
                        var lklDef = templateDef.lkl_values[valueIndex];
                        LKL = lklDef.value;
                        Logger.Trace("Found LKL=" + BinConvert.ToHex(LKL));
                        return;
                    }
                }
            }

            Logger.Trace("LKL not found, using default");
            
            // Fallback when nothing valid is selected: template 0x01 gets 0xFF and every other
            // template gets 0x00, matching the defaults in ControlRenderValue.
            if (template==0x01)
            {
                LKL = 0xFF;
            } else 
            {
                LKL = 0x00;
            }  
            
        }

        /// <summary>
        /// Template 0x01 cannot be switched off, so its checkbox is disabled and a stored LKL of 0
        /// is shown as 0xFF and enabled. For other templates, 0 means disabled and both combos are
        /// greyed.
        /// </summary>
        protected override void ControlRenderValue()
        {
            Logger.Debug("TemplateContainer:RenderValue");
            if (template == 0x01)
            {
                this.cbTemplateEnabled.Enabled = false;
            } else
            {
                this.cbTemplateEnabled.Enabled = true;
            }

            // Reset before RecognizeTemplate so the guard in TemplateGroupChanged does not skip
            // rebuilding the body for a group that was already selected before.
            OldTemplateIndex = -1;

            if (templateControl != null)
            {
                templateControl.Dispose();
                templateControl = null;
            }

            cbTemplateGroup.Items.Clear();
            for (int groupIndex = 0; groupIndex < this.defines.TemplateDefines().Count(); groupIndex++)
            {
                cbTemplateGroup.Items.Add(T._(this.defines.TemplateDefines()[groupIndex].display));
            }

            LKL = defines.TemplateGetByte(registers, template, 0, type);
            if (LKL == 0)
            {
                if (template == 0x01)
                {
                    LKL = 0xFF;
                    cbTemplateEnabled.Checked = true;
                }
                else
                {
                    cbTemplateEnabled.Checked = false;
                    cbTemplateGroup.Enabled = false;
                    cbTemplateValue.Enabled = false;
                }
            }
            else
            {
                cbTemplateEnabled.Checked = true;
            }

            RecognizeTemplate();
        }

        protected override void ControlSaveValue()
        {
            Logger.Debug("TemplateContainer:SaveValue");
            Logger.Trace("Save template " + this.template.ToString() + ", LKL=" + BinConvert.ToHex(LKL));
            defines.TemplateSet(registers, this.template, 0x00, LKL);
        }

        /// <summary>
        /// Normalises the group ident (trimmed, lower case, alias resolved) and creates the
        /// matching body control. "veldanix_id" gets no control and no log entry, while unknown
        /// idents are only logged, so both leave templateControl null.
        /// </summary>
        private void CreateTemplateAcceptanceControl(string type)
        {
            type = type.Trim().ToLower();

            if (defines.TEMPLATE_ALIASES.ContainsKey(type))
            {
                type = defines.TEMPLATE_ALIASES[type];
            }

            Logger.Debug("CreateTemplateAcceptanceControl({0})", type);

            if (type.Equals("id_only"))
            {
                this.templateControl = new Iwm2ControlTemplateIDOnly();
            }
            else if (type.Equals("tcl"))
            {
                this.templateControl = new Iwm2ControlTemplateTcl();
            }
            else if (type.Equals("mifare_classic"))
            {
                this.templateControl = new Iwm2ControlTemplateMifareClassic();
            }
            else if (type.Equals("mifare_ultralight"))
            {
                this.templateControl = new Iwm2ControlTemplateMifareUltraLight();
            }
            else if (type.Equals("desfire_data"))
            {
                this.templateControl = new Iwm2ControlTemplateDesfireData();
            }
            else if (type.Equals("desfire_id"))
            {
                this.templateControl = new Iwm2ControlTemplateDesfireID();
            }
            else if (type.Equals("mifare_plus"))
            {
                this.templateControl = new Iwm2ControlTemplateMifarePlus();
            }
            else if (type.Equals("15693_memory") || type.Equals("iso_15693"))
            {
                this.templateControl = new Iwm2ControlTemplateIso15693();
            }
            else if (type.Equals("ndef_data"))
            {
                this.templateControl = new Iwm2ControlTemplateNdefData();
            }
            else if (type.Equals("springblue_nfc"))
            {
                this.templateControl = new Iwm2ControlTemplateSpringBlueNfc();
            }
            else if (type.Equals("orange_nfc"))
            {
                this.templateControl = new Iwm2ControlTemplateOrangeNfc();
            }
            else if (!type.Equals("veldanix_id"))
            {
                Logger.Trace("Unsupported template: '" + type + "'");
            }

            if (this.templateControl != null)
            {
                this.templateControl.Name = "templateControl1";
                Logger.Debug("Setting the control {0} under name {1}", this.templateControl.GetType().ToString(), this.templateControl.Name);
                this.Controls.Add(this.templateControl);

                // Places the body 4 pixels below pTop, full width, and filling the remaining
                // height.
                this.templateControl.Location = new System.Drawing.Point(pTop.Location.X, pTop.Location.Y + pTop.Size.Height + 4);
                this.templateControl.Width = this.Width;
                this.templateControl.Height = this.Height - this.templateControl.Location.Y;
                this.templateControl.AutoScroll = true;
                this.templateControl.VerticalScroll.Visible = true;

                // Runs after templateControl is assigned, so a change event here reaches
                // RecognizeLKL in TemplateValueChanged.
                if (cbTemplateValue.Items.Count > 0)
                {
                    cbTemplateValue.SelectedIndex = 0;
                }

                // A group with a single value leaves nothing to choose, so the value combo is
                // enabled only for two or more entries.
                cbTemplateValue.Enabled = (cbTemplateValue.Items.Count > 1);

                Logger.Debug("Preparing the control " + this.templateControl.GetType().ToString());
                // Prepare must run before RenderValue so the body has its defines, register set
                // and options when it draws.
                this.templateControl.Prepare(defines, type, template, registers, options);
                Logger.Debug("Rendering the control " + this.templateControl.GetType().ToString());
                this.templateControl.RenderValue();
            }
        }

        private void TemplateGroupChanged()
        {
            Logger.Debug("TemplateContainer:TemplateGroupChanged");

            if (cbTemplateGroup.SelectedIndex == OldTemplateIndex)
            {
                return;
            }

            if (templateControl != null)
            {
                templateControl.Dispose();
                templateControl = null;
            }

            // The value combo is refilled before templateControl exists, so any selection event
            // here skips RecognizeLKL in TemplateValueChanged; the explicit call below derives LKL
            // instead.
            cbTemplateValue.Items.Clear();

            if (cbTemplateGroup.SelectedIndex >= 0)
            {
                Iwm2Defines.TEMPLATE_DEFINE template_def = defines.Template(cbTemplateGroup.SelectedIndex);

                for (int valueIndex = 0; valueIndex < template_def.lkl_values.Count(); valueIndex++)
                {
                    cbTemplateValue.Items.Add(T._(template_def.lkl_values[valueIndex].display));
                }

                if (cbTemplateValue.Items.Count > 0)
                {
                    cbTemplateValue.Enabled = true;
                    cbTemplateValue.SelectedIndex = 0;
                }

                RecognizeLKL();

                Logger.Debug("Displaying template");

                this.SuspendLayout();

                // Stores the raw ident in the shared type field, which RecognizeLKL passes when
                // reading the registers; CreateTemplateAcceptanceControl normalises only its own
                // copy.
                type = template_def.ident;

                // The control that cover the body of the Template Acceptance parameter
                CreateTemplateAcceptanceControl(type);

                this.ResumeLayout();
            }
            else
            {

                cbTemplateValue.Enabled = false;
            }

            // Recorded before saving so a re-entrant call for the same index stops at the guard.
            OldTemplateIndex = cbTemplateGroup.SelectedIndex;
            SaveValue();
        }

        /// <summary>
        /// Recomputes LKL only once a body exists, and saves only when the base control reports it
        /// is Prepared and Writable, so events raised during rendering do not write.
        /// </summary>
        private void TemplateValueChanged()
        {
            Logger.Debug("TemplateContainer:TemplateValueChanged");

            if (templateControl != null && cbTemplateValue.SelectedIndex >= 0)
            {
                RecognizeLKL();
            }

            if (Prepared && Writable) {
                SaveValue();
            }
        }

	    void cbTemplateGroup_SelectedIndexChanged(object sender, EventArgs e)
	    {
            Logger.Debug("TemplateContainer:Group:SelectedIndexChanged");
            TemplateGroupChanged();
        }
		
		
		void cbTemplateValue_SelectedIndexChanged(object sender, EventArgs e)
		{
            Logger.Debug("TemplateContainer:Template:SelectedIndexChanged");
            TemplateValueChanged();
        }
		
		/// <summary>
		/// Keeps both panels and the body as wide as the container; the body height is the
		/// container height minus its top, e.g. 400 - 60 = 340.
		/// </summary>
		void TemplateControl_Resize(object sender, EventArgs e)
		{
            Logger.Debug("TemplateContainer:Resize");
            pTitle.Width = this.Width;
            pTop.Width = this.Width;

            if (templateControl != null)
            {
                templateControl.Width = this.Width;
                templateControl.Height = this.Height - templateControl.Location.Y;
                templateControl.VerticalScroll.Visible = true;
            }
        }
		
		
		/// <summary>
		/// Unchecking zeroes LKL and clears parameters 1 through 0x0F (15 of them) before
		/// re-recognising; checking re-enables the group combo and recognises the current LKL
		/// again.
		/// </summary>
		void CbTemplateEnabledCheckedChanged(object sender, EventArgs e)
		{
			Logger.Debug("TemplateContainer:CheckedChanged");
			
			if (this.cbTemplateEnabled.Checked)
			{
				Logger.Trace("Activating template " + this.template.ToString());
				
				this.cbTemplateGroup.Enabled =true;
                this.RecognizeTemplate();

            } else 
			{
				Logger.Trace("De-activating template " + this.template.ToString());
				
				this.cbTemplateGroup.Enabled = false;
				this.cbTemplateValue.Enabled = false;

                this.LKL = 0x00;
				
				for (byte param = 1; param < 0x10; param++){
                    defines.TemplateClear(registers, template, param);
				}

                this.RecognizeTemplate();
			}
		}
		
		
		/// <summary>
		/// Saves on every validation and never sets e.Cancel, so focus can always leave.
		/// </summary>
		void Iwm2ControlTemplateContainerValidating(object sender, CancelEventArgs e)
		{
			Logger.Debug("TemplateContainer:Validating");
			SaveValue();
		}
		
		void CbTemplateGroupEnter(object sender, EventArgs e)
		{
            Logger.Debug("TemplateContainer:Group:Enter");
            cbTemplateGroupCurrentValue = cbTemplateGroup.SelectedIndex;
		}

        /// <summary>
        /// Only a group change finished through the drop-down reinitialises the template registers,
        /// and never when the combo had no selection on entry (-1); changes made by keyboard
        /// without opening the list do not.
        /// </summary>
        private void CbTemplateGroupDropDownClosed(object sender, EventArgs e)
        {
            Logger.Debug("TemplateContainer:Group:DropDownClosed");
            if (cbTemplateGroupCurrentValue != cbTemplateGroup.SelectedIndex && cbTemplateGroupCurrentValue != -1)
            {
                cbTemplateGroupCurrentValue = cbTemplateGroup.SelectedIndex;
                Logger.Trace("Cleaning registers");
                registers.ReinitTemplateRegisters(template);
            }
        }
	}
}
