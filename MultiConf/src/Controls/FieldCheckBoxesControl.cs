/*
 * Shows a register's bits as a list of check boxes, one per option child of the field's XML node,
 * with each item's position in the list used as its bit index. Prepare builds the items and a
 * title-to-help map and sizes the control to fit them. RenderValue ticks each item from
 * register.GetBit(bitmap, i), and ItemCheck sets or clears that single bit. Hovering over an item
 * shows its help in a tooltip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using Be.Windows.Forms;
using System.Collections.Generic;
using MultiConf.Classes;
using System.Xml;

namespace MultiConf.Controls
{
    public partial class FieldCheckBoxesControl : FieldBaseControl
    {
        private ByteCollection CurrentValue = new ByteCollection();
        /// <summary>
        /// Keyed by the translated, trimmed title that Prepare also adds as item text, so
        /// ShowToolTip can find help by the item's displayed string.
        /// </summary>
        private Dictionary<string, string> BitHelp = new Dictionary<string, string>();
        private RichTextBox statusText = new RichTextBox();
        private List<string> bits = new List<string>();

        public RichTextBox StatusText
        {
            get { return statusText; }
            set { statusText = value; }
        }

        public FieldCheckBoxesControl()
            : base()
        {
            InitializeComponent();
        }

		protected override void Prepare()
		{
            // Build checkboxes
            string help = "";

            foreach (XmlNode n in xmlNodeField.ChildNodes)
            {
                if (n.Name == "option")
                {
                    string name = "";
                    try
                    {
                        // A missing title attribute throws here and is reported through
                        // WinUtils.FatalError.
                        name = n.Attributes["title"].Value;
                        name = T._(name);
                        name = name.Trim();
                    }
                    catch (Exception ex)
                    {
                        WinUtils.FatalError(string.Format(Translations.ErrorParsingXmlFieldCheckBoxesControl, ex.Message), "Internal error");
                    }

                    help = "";
                    try
                    {
                        // A missing help attribute throws on .Value and a repeated title throws in
                        // Add; both are swallowed, so only the first help given for a title is
                        // kept.
                        help = n.Attributes["help"].Value.Trim();

                        if (!string.IsNullOrWhiteSpace(help))
                        {
                            BitHelp.Add(name, help);
                        }
                    }
                    catch (Exception) { }

                    if (name.ToLower() == "rfu")
                    {
                        checkedListBox1.Items.Add(Translations.ReservedForFutureUse, false);
                    }
                    else
                    {
                        checkedListBox1.Items.Add(name, false);
                    }
                }
            }

            int count = checkedListBox1.Items.Count;

            using (Graphics g = this.CreateGraphics())
            {
                // Each row is the measured height of one line plus 3, cut to int, times the item
                // count, plus 6 for the 3-pixel top and bottom padding; for example 15.2 measured
                // with 4 items gives 18 * 4 + 6 = 78.
                this.Height = (int)(g.MeasureString("|", checkedListBox1.Font, checkedListBox1.Width).Height + 3f) * count + 6;
            }
		}

        protected override void RenderValue()
		{
            Logger.Debug("FieldCheckBoxesControl.RenderValue(bitmap={0})", BinConvert.ToHex(bitmap));

            Rendering = true;

            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                // SetItemChecked raises ItemCheck, which returns at once while Rendering is true,
                // so filling the list from the register writes nothing back.
                checkedListBox1.SetItemChecked(i, register.GetBit(bitmap, i));
            }

            Rendering = false;
		}

        private void CheckedListBox1ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (Rendering)
                return;

            // NewValue is the state about to be applied and e.Index is used directly as the bit
            // number; an Indeterminate state writes nothing.
            if (e.NewValue == CheckState.Checked)
            {
                if (Writable)
                {
                    register.DoWriteValueSetBit(bitmap, e.Index);
                }
            }
            else if (e.NewValue == CheckState.Unchecked)
            {
                if (Writable)
                {
                    register.DoWriteValueClearBit(bitmap, e.Index);
                }
            }
        }

        private void CheckedListBox1MouseHover(object sender, EventArgs e)
        {
            Point position = checkedListBox1.PointToClient(Cursor.Position);

            // Confirm that the mouse is over an item
            if (checkedListBox1.IndexFromPoint(position) < 0)
                return;

            ShowToolTip();
        }

        private void ShowToolTip()
        {
            Point position = checkedListBox1.PointToClient(Cursor.Position);

            int index = checkedListBox1.IndexFromPoint(position);
            if (index > -1)
            {
                string option = checkedListBox1.Items[index].ToString();
                string helpText = "";

                if (BitHelp.ContainsKey(option))
                    helpText = BitHelp[option];

                MouseInput.ResetMouseHover(checkedListBox1.Handle);
                toolTip1.ToolTipTitle = Translations.ToolTipHelp;
                toolTip1.SetToolTip(checkedListBox1, helpText);
            }
        }

    }
}
