using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace MultiConf.Controls
{
    /// <summary>
    /// A field of type "ip": four bytes of the register (within the field's bitmap) shown and
    /// edited as a dotted IPv4 address. A text that is no such address is marked and not written.
    /// </summary>
    public class FieldIpControl : FieldBaseControl
    {
        private TextBox textBox1;

        public FieldIpControl()
        {
            textBox1 = new TextBox();
            textBox1.Name = "textBox1";
            textBox1.Dock = DockStyle.Fill;
            textBox1.MaxLength = 15;
            textBox1.Leave += TextBox1Leave;
            Controls.Add(textBox1);
            Name = "FieldIpControl";
            Size = new Size(244, 28);
        }

        protected override void Prepare()
        {
        }

        protected override void RenderValue()
        {
            textBox1.Text = register.GetAsIpString(bitmap);
            textBox1.BackColor = SystemColors.Window;
        }

        /// <summary>
        /// The four bytes of a dotted decimal address, or null.
        /// </summary>
        public static byte[] ParseIp(string text)
        {
            string[] parts = text.Trim().Split('.');
            if (parts.Length != 4)
                return null;
            byte[] value = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                if (parts[i].Length == 0 || parts[i].Length > 3 || !byte.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out value[i]))
                    return null;
            }
            return value;
        }

        private void TextBox1Leave(object sender, EventArgs e)
        {
            byte[] value = ParseIp(textBox1.Text);
            if (value == null)
            {
                textBox1.BackColor = Color.Red;
                return;
            }
            textBox1.BackColor = SystemColors.Window;
            if (Writable)
            {
                register.DoWriteValueMask(bitmap, value);
            }
        }
    }
}
