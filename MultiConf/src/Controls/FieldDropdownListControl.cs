/*
 * Shows a register field as a drop-down of named values read from the field's option nodes.
 * RenderValue selects the first option whose value equals register.GetUInt32(bitmap). A user
 * selection writes that option's value back through DoWriteValueMask when it differs from the
 * register and the field is Writable.
 */
using System;
using System.Windows.Forms;

using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using System.Collections.Generic;
using MultiConf.Classes;

namespace MultiConf.Controls
{
    public partial class FieldDropdownListControl : FieldBaseControl
    {
        /// <summary>
        /// Keyed by combo-box item index: Prepare takes the key from Items.Count just before adding
        /// the item, so listOptions[i] describes comboBox1.Items[i].
        /// </summary>
        Dictionary<int, OPTION> listOptions = new Dictionary<int, OPTION>();

        public FieldDropdownListControl()
            : base()
        {
            InitializeComponent();
        }

        private struct OPTION
        {
            public uint Value;
            public string Title;
            public string Help;
        }

        protected override void Prepare()
        {
            listOptions.Clear();
            
            if (xmlNodeField.HasChildNodes)
            {

                foreach (System.Xml.XmlNode n in xmlNodeField.ChildNodes)
                {
                    if (n.Name == "option")
                    {
                        OPTION o = new OPTION();
                        // Missing value or title attributes are not caught here; only help is
                        // optional and stays null when absent.
                        o.Value = BinConvert.ParseDW(n.Attributes["value"].Value.Trim());
                        o.Title = n.Attributes["title"].Value;
                        o.Title = T._(o.Title);
                        o.Title = o.Title.Trim();
         
                        try
                        {
                            o.Help = n.Attributes["help"].Value.Trim();
                        }
                        catch (Exception) { }

                        listOptions.Add(comboBox1.Items.Count, o);
                        comboBox1.Items.Add(o.Title);
                    }
                }
            }
        }

        protected override void RenderValue()
		{
            Rendering = true;
            
            uint value = register.GetUInt32(bitmap);

            for (int i = 0; i < listOptions.Count; i++)
            {
                // When no option matches the register value, the current selection is left
                // unchanged.
                if (listOptions[i].Value == value)
                {
                    comboBox1.SelectedIndex = i;
                    break;
                }
            }

            Rendering = false;
		}

        private void ComboBox1SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Rendering)
                return;

            uint old_value = register.GetUInt32(bitmap);
            uint new_value = old_value;

            // With no selection (index -1), new_value stays equal to old_value, so nothing is
            // written.
            if ((comboBox1.SelectedIndex >= 0) && (comboBox1.SelectedIndex < listOptions.Count))
            {
                new_value = listOptions[comboBox1.SelectedIndex].Value;
            }

            if ((new_value != old_value) && Writable)
            {
                register.DoWriteValueMask(bitmap, new_value);
            }
        }
    }
}
