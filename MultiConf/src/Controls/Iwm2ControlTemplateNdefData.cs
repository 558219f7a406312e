/*
 * Edits a template's NDEF settings: the expected record kind, a record type string used only for
 * MIME and external records, and, through an embedded output-format control, how the data is
 * output. ControlRenderValue reads the stored code and type string and checks the matching radio
 * button. ControlSaveValue writes them back and then has the embedded control save its own part.
 * All radio buttons share one CheckedChanged handler. That handler, key releases in the type box
 * and Validating all call SaveValue.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using VeldaNix.LibCs;

namespace MultiConf.Controls
{
    public class Iwm2ControlTemplateNdefData : Iwm2ControlTemplateAbstract
    {
        private const byte TPL_PICC_NDEF_FORMAT = 5;
        private const byte TPL_PICC_NDEF_TYPE = 6;

        /// <summary>
        /// One-byte codes stored under TPL_PICC_NDEF_FORMAT, one for each radio button;
        /// NDEF_RT_NONE has no button of its own.
        /// </summary>
        private const byte NDEF_RT_NONE = 0;
        private const byte NDEF_RT_WKT = 1;
        private const byte NDEF_RT_MIME = 2;
        private const byte NDEF_RT_ABSOLUTE_URI = 3;
        private const byte NDEF_RT_EXTERNAL = 4;
        private const byte NDEF_RT_VELDANIX_WIZARD = 83;
        private const byte NDEF_RT_TEXT = 84;
        private const byte NDEF_RT_URI = 85;
        private const byte NDEF_RT_TEST = 255;

        private IContainer components;
        private Iwm2ControlTemplatesOutputFormat outputFormatCommonControl1;
        private RadioButton rbNdefURI;
        private RadioButton rbNdefText;
        private RadioButton rbNdefTest;
        private RadioButton rbNdefMime;
        private RadioButton rbNdefExternal;
        private Label label1;
        private TextBox eNdefType;
        private Label label2;
        private Label label3;
        private Label label11;
        private Panel pTitle;
        private Label label12;
        private Panel pNdef;
        private RadioButton rbAbsoluteUri;
        private RadioButton rbVeldanixDataEntry;
        private RadioButton rbWellKnownRecord;

        #region Control init and finalize
        public Iwm2ControlTemplateNdefData()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Iwm2ControlTemplateNdefData));
            pNdef = new Panel();
            rbWellKnownRecord = new RadioButton();
            rbVeldanixDataEntry = new RadioButton();
            rbAbsoluteUri = new RadioButton();
            label3 = new Label();
            label2 = new Label();
            eNdefType = new TextBox();
            label1 = new Label();
            rbNdefExternal = new RadioButton();
            rbNdefMime = new RadioButton();
            rbNdefTest = new RadioButton();
            rbNdefText = new RadioButton();
            rbNdefURI = new RadioButton();
            label12 = new Label();
            pTitle = new Panel();
            label11 = new Label();
            outputFormatCommonControl1 = new Iwm2ControlTemplatesOutputFormat();
            pNdef.SuspendLayout();
            pTitle.SuspendLayout();
            SuspendLayout();
            // pNdef
            resources.ApplyResources(pNdef, "pNdef");
            pNdef.Controls.Add(rbWellKnownRecord);
            pNdef.Controls.Add(rbVeldanixDataEntry);
            pNdef.Controls.Add(rbAbsoluteUri);
            pNdef.Controls.Add(label3);
            pNdef.Controls.Add(label2);
            pNdef.Controls.Add(eNdefType);
            pNdef.Controls.Add(label1);
            pNdef.Controls.Add(rbNdefExternal);
            pNdef.Controls.Add(rbNdefMime);
            pNdef.Controls.Add(rbNdefTest);
            pNdef.Controls.Add(rbNdefText);
            pNdef.Controls.Add(rbNdefURI);
            pNdef.Controls.Add(label12);
            pNdef.Name = "pNdef";
            // rbWellKnownRecord
            resources.ApplyResources(rbWellKnownRecord, "rbWellKnownRecord");
            rbWellKnownRecord.Name = "rbWellKnownRecord";
            rbWellKnownRecord.TabStop = true;
            rbWellKnownRecord.UseVisualStyleBackColor = true;
            rbWellKnownRecord.CheckedChanged += new EventHandler(RbNdefURICheckedChanged);
            // rbVeldanixDataEntry
            resources.ApplyResources(rbVeldanixDataEntry, "rbVeldanixDataEntry");
            rbVeldanixDataEntry.Name = "rbVeldanixDataEntry";
            rbVeldanixDataEntry.TabStop = true;
            rbVeldanixDataEntry.UseVisualStyleBackColor = true;
            rbVeldanixDataEntry.CheckedChanged += new EventHandler(RbNdefURICheckedChanged);
            // rbAbsoluteUri
            resources.ApplyResources(rbAbsoluteUri, "rbAbsoluteUri");
            rbAbsoluteUri.Name = "rbAbsoluteUri";
            rbAbsoluteUri.TabStop = true;
            rbAbsoluteUri.UseVisualStyleBackColor = true;
            rbAbsoluteUri.CheckedChanged += new EventHandler(RbNdefURICheckedChanged);
            // label3
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // label2
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // eNdefType
            resources.ApplyResources(eNdefType, "eNdefType");
            eNdefType.Name = "eNdefType";
            eNdefType.KeyUp += new KeyEventHandler(ENdefTypeKeyUp);
            // label1
            resources.ApplyResources(label1, "label1");
            label1.ForeColor = Color.FromArgb(216, 10, 29);
            label1.Name = "label1";
            // rbNdefExternal
            resources.ApplyResources(rbNdefExternal, "rbNdefExternal");
            rbNdefExternal.Name = "rbNdefExternal";
            rbNdefExternal.TabStop = true;
            rbNdefExternal.UseVisualStyleBackColor = true;
            rbNdefExternal.CheckedChanged += new EventHandler(RbNdefURICheckedChanged);
            // rbNdefMime
            resources.ApplyResources(rbNdefMime, "rbNdefMime");
            rbNdefMime.Name = "rbNdefMime";
            rbNdefMime.TabStop = true;
            rbNdefMime.UseVisualStyleBackColor = true;
            rbNdefMime.CheckedChanged += new EventHandler(RbNdefURICheckedChanged);
            // rbNdefTest
            resources.ApplyResources(rbNdefTest, "rbNdefTest");
            rbNdefTest.Name = "rbNdefTest";
            rbNdefTest.TabStop = true;
            rbNdefTest.UseVisualStyleBackColor = true;
            rbNdefTest.CheckedChanged += new EventHandler(RbNdefURICheckedChanged);
            // rbNdefText
            resources.ApplyResources(rbNdefText, "rbNdefText");
            rbNdefText.Name = "rbNdefText";
            rbNdefText.TabStop = true;
            rbNdefText.UseVisualStyleBackColor = true;
            rbNdefText.CheckedChanged += new EventHandler(RbNdefURICheckedChanged);
            // rbNdefURI
            resources.ApplyResources(rbNdefURI, "rbNdefURI");
            rbNdefURI.Name = "rbNdefURI";
            rbNdefURI.TabStop = true;
            rbNdefURI.UseVisualStyleBackColor = true;
            rbNdefURI.CheckedChanged += new EventHandler(RbNdefURICheckedChanged);
            // label12
            resources.ApplyResources(label12, "label12");
            label12.ForeColor = Color.FromArgb(216, 10, 29);
            label12.Name = "label12";
            // pTitle
            resources.ApplyResources(pTitle, "pTitle");
            pTitle.BackColor = Color.FromArgb(174, 141, 128);
            pTitle.Controls.Add(label11);
            pTitle.Name = "pTitle";
            // label11
            resources.ApplyResources(label11, "label11");
            label11.ForeColor = Color.White;
            label11.Name = "label11";
            // outputFormatCommonControl1
            resources.ApplyResources(outputFormatCommonControl1, "outputFormatCommonControl1");
            outputFormatCommonControl1.BackColor = Color.White;
            outputFormatCommonControl1.Name = "outputFormatCommonControl1";
            // Iwm2ControlTemplateNdefData
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(outputFormatCommonControl1);
            Controls.Add(pNdef);
            Controls.Add(pTitle);
            Name = "Iwm2ControlTemplateNdefData";
            Validating += new CancelEventHandler(Iwm2ControlTemplateNdefDataValidating);
            pNdef.ResumeLayout(false);
            pNdef.PerformLayout();
            pTitle.ResumeLayout(false);
            pTitle.PerformLayout();
            ResumeLayout(false);
        }
        #endregion

        #region Render and save specific actions
        protected override void ControlRenderValue()
        {
            byte[] val = defines.TemplateGet(registers, template, TPL_PICC_NDEF_FORMAT, type);

            string ndefType = defines.TemplateGetString(registers, template, TPL_PICC_NDEF_TYPE, type);

            // A missing or empty value, or a code not listed below, leaves the radio buttons as
            // they are.
            if ((val != null) && (val.Length >= 1))
            {
                switch (val[0])
                {
                    case NDEF_RT_URI: rbNdefURI.Checked = true; break;
                    case NDEF_RT_TEXT: rbNdefText.Checked = true; break;
                    // NDEF_RT_NONE and NDEF_RT_TEST both show the test button, and saving writes
                    // NDEF_RT_TEST, so a stored 0 becomes 255 after the next save.
                    case NDEF_RT_NONE:
                    case NDEF_RT_TEST: rbNdefTest.Checked = true; break;
                    case NDEF_RT_MIME: rbNdefMime.Checked = true; break;
                    case NDEF_RT_EXTERNAL: rbNdefExternal.Checked = true; break;
                    case NDEF_RT_ABSOLUTE_URI: rbAbsoluteUri.Checked = true; break;
                    case NDEF_RT_VELDANIX_WIZARD: rbVeldanixDataEntry.Checked = true; break;
                    case NDEF_RT_WKT: rbWellKnownRecord.Checked = true; break;
                    default: break;
                }
            }

            // The type string applies only to MIME and external records; for other kinds the box
            // is disabled but still shows the stored string.
            eNdefType.Enabled = ((rbNdefMime.Checked) || (rbNdefExternal.Checked));
            eNdefType.Text = ndefType;

            // Set output format
            outputFormatCommonControl1.Prepare(defines, type, template, registers, options);
            // The embedded control is handed the same defines, type, template, registers and
            // options as this control before it renders.
            outputFormatCommonControl1.RenderValue();
        }

        protected override void ControlSaveValue()
        {
            byte[] val = new byte[1];
            // If no button is checked, the code stays 0, the NDEF_RT_NONE value.
            if (rbNdefURI.Checked) val[0] = NDEF_RT_URI;
            else if (rbNdefText.Checked) val[0] = NDEF_RT_TEXT;
            else if (rbNdefTest.Checked) val[0] = NDEF_RT_TEST;
            else if (rbNdefMime.Checked) val[0] = NDEF_RT_MIME;
            else if (rbNdefExternal.Checked) val[0] = NDEF_RT_EXTERNAL;
            else if (rbAbsoluteUri.Checked) val[0] = NDEF_RT_ABSOLUTE_URI;
            else if (rbVeldanixDataEntry.Checked) val[0] = NDEF_RT_VELDANIX_WIZARD;
            else if (rbWellKnownRecord.Checked) val[0] = NDEF_RT_WKT;
            defines.TemplateSet(registers, template, TPL_PICC_NDEF_FORMAT, val);

            // For other record kinds null is passed rather than the box text, so leftover text in
            // the disabled box is never written.
            if ((rbNdefMime.Checked) || (rbNdefExternal.Checked))
                defines.TemplateSetString(registers, template, TPL_PICC_NDEF_TYPE, eNdefType.Text);
            else
                defines.TemplateSet(registers, template, TPL_PICC_NDEF_TYPE, null);

            // Save output format
            outputFormatCommonControl1.SaveValue();
        }
        #endregion

        #region User actions
        /// <summary>
        /// The enabled state is recomputed before saving, keeping the type box in step with the
        /// test that ControlSaveValue makes.
        /// </summary>
        private void RbNdefURICheckedChanged(object sender, EventArgs e)
        {
            eNdefType.Enabled = ((rbNdefMime.Checked) || (rbNdefExternal.Checked));
            SaveValue();
        }

        private void Iwm2ControlTemplateNdefDataValidating(object sender, CancelEventArgs e)
        {
            SaveValue();
        }

        private void ENdefTypeKeyUp(object sender, KeyEventArgs e)
        {
            SaveValue();
        }
        #endregion
    }
}
