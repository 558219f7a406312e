/*
 * Lets the user edit a caller-supplied block of bytes in a HexBox backed by a DynamicByteProvider,
 * then copies the edited bytes into ReturnValue. SaveContent does the copy. It runs on OK, on
 * every caret move, and whenever the hex box, its panel or the form loses focus, so ReturnValue
 * follows the edits before the dialog closes. Cancel only sets DialogResult and clears nothing, so
 * ReturnValue may already hold edits after a cancelled dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Be.Windows.Forms;

namespace MultiConf.Forms
{
    /// <summary>
    /// Modal dialog that edits a block of bytes in a HexBox and hands the edited copy back through
    /// ReturnValue.
    /// </summary>
    public class HexInputBox : Form
    {
        private ByteCollection CurrentValue = new ByteCollection();
        /// <summary>
        /// Null until SaveContent first runs. Each later save replaces it with a new array, so a
        /// reference taken earlier keeps the older bytes.
        /// </summary>
        public byte[] ReturnValue;
        private IContainer components;
        private HexBox hexBox1;
        private Label Description;
        private Panel panelLabel;
        private Button btnOK;
        private Button btnCancel;
        private Panel panelControl;
        private Panel panelContent;

        public HexInputBox(string label, string title, byte[] defaultValue, string okText = "Ok", string cancelText = "Cancel")
        {
            // InitializeComponent must run first. It creates the controls and applies the resource
            // texts, which the assignments below then replace.
            InitializeComponent();
            Description.Text = label;
            Text = title;
            btnOK.Text = okText;
            btnCancel.Text = cancelText;
            // Edits are made inside this provider, and SaveContent reads them back through its
            // Bytes.
            hexBox1.ByteProvider = new DynamicByteProvider(defaultValue);
        }

        /// <summary>
        /// Builds a new array from the provider's bytes, so ReturnValue stays null until this first
        /// runs. An empty provider, or one that is not a DynamicByteProvider, gives a zero-length
        /// array.
        /// </summary>
        public void SaveContent()
        {
            // With no provider, ReturnValue keeps whatever an earlier save put there.
            if (hexBox1.ByteProvider == null)
            {
                return;
            }

            var hexBoxLength = 0;
            var dynamicProvider = (hexBox1.ByteProvider as DynamicByteProvider);
            if ((dynamicProvider != null) && (dynamicProvider.Length > hexBoxLength))
            {
                hexBoxLength = (int)dynamicProvider.Length;
            }

            // A 5-byte provider gives a 5-element array; each call replaces the array rather than
            // refilling the old one.
            ReturnValue = new byte[hexBoxLength];

            for (var i = 0; i < hexBoxLength; i++)
            {
                if ((dynamicProvider != null) && (i < dynamicProvider.Length))
                {
                    ReturnValue[i] = dynamicProvider.Bytes[i];
                }
            }
        }

        private void BtnOKClick(object sender, EventArgs e)
        {
            // Save before setting DialogResult, because that closes the modal dialog and the
            // caller then reads ReturnValue.
            SaveContent();
            DialogResult = DialogResult.OK;
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// This and the two Leave handlers below save whenever focus moves out of the hex box, its
        /// panel or the whole form.
        /// </summary>
        private void HexBox1Leave(object sender, EventArgs e)
        {
            SaveContent();
        }

        private void HexInputBoxLeave(object sender, EventArgs e)
        {
            SaveContent();
        }

        private void PanelContentLeave(object sender, EventArgs e)
        {
            SaveContent();
        }

        /// <summary>
        /// Saving on every caret move keeps ReturnValue in step with edits made so far.
        /// </summary>
        private void HexBox1CurrentPositionInLineChanged(object sender, EventArgs e)
        {
            SaveContent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ControlBox is off, so the dialog has no title-bar close button and is closed through OK,
        /// Cancel, or the Enter and Escape keys mapped by AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HexInputBox));
            panelContent = new System.Windows.Forms.Panel();
            hexBox1 = new Be.Windows.Forms.HexBox();
            panelControl = new System.Windows.Forms.Panel();
            btnCancel = new System.Windows.Forms.Button();
            btnOK = new System.Windows.Forms.Button();
            panelLabel = new System.Windows.Forms.Panel();
            Description = new System.Windows.Forms.Label();
            panelContent.SuspendLayout();
            panelControl.SuspendLayout();
            panelLabel.SuspendLayout();
            SuspendLayout();
            // 
            // panelContent
            // 
            panelContent.Controls.Add(hexBox1);
            resources.ApplyResources(panelContent, "panelContent");
            panelContent.Name = "panelContent";
            panelContent.Leave += new EventHandler(PanelContentLeave);
            // 
            // hexBox1
            // 
            resources.ApplyResources(hexBox1, "hexBox1");
            hexBox1.InfoForeColor = Color.Empty;
            hexBox1.Name = "hexBox1";
            hexBox1.ShadowSelectionColor = Color.FromArgb(100, 60, 188, 255);
            hexBox1.CurrentPositionInLineChanged += new EventHandler(HexBox1CurrentPositionInLineChanged);
            hexBox1.Leave += new EventHandler(HexBox1Leave);
            // 
            // panelControl
            // 
            panelControl.Controls.Add(btnCancel);
            panelControl.Controls.Add(btnOK);
            resources.ApplyResources(panelControl, "panelControl");
            panelControl.Name = "panelControl";
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);
            // 
            // btnOK
            // 
            btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.Name = "btnOK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new EventHandler(BtnOKClick);
            // 
            // panelLabel
            // 
            panelLabel.Controls.Add(Description);
            resources.ApplyResources(panelLabel, "panelLabel");
            panelLabel.Name = "panelLabel";
            // 
            // Description
            // 
            resources.ApplyResources(Description, "Description");
            Description.Name = "Description";
            // 
            // HexInputBox
            // 
            AcceptButton = btnOK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ControlBox = false;
            Controls.Add(panelLabel);
            Controls.Add(panelControl);
            Controls.Add(panelContent);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "HexInputBox";
            TopMost = true;
            Leave += new EventHandler(HexInputBoxLeave);
            panelContent.ResumeLayout(false);
            panelControl.ResumeLayout(false);
            panelLabel.ResumeLayout(false);
            ResumeLayout(false);

        }
    }    
}
