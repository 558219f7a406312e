/*
 * A text-box field that shows the register bits selected by bitmap as a string. When the box loses
 * focus, it writes the trimmed text back as ASCII bytes, provided the text matches the optional
 * regex and the control is writable.
 */
using VeldaNix.LibCs;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MultiConf.Controls
{
	public partial class FieldTextBoxControl : FieldBaseControl
	{
		private int MaximumLength;
        private string regExp = "";

		public FieldTextBoxControl()
		{
			InitializeComponent();
		}

        /// <summary>
        /// When the attributes are missing or unparseable, maxlength falls back to 9999 and regex
        /// stays empty, which means no check.
        /// </summary>
        protected override void Prepare()
		{
			MaximumLength = 9999;
			try {
				MaximumLength = BinConvert.ParseInt(xmlNodeField.Attributes["maxlength"].Value);
			} 
			catch (Exception)
			{
            }
            try
            {
                regExp = xmlNodeField.Attributes["regex"].Value;
            }
            catch (Exception)
            {
            }
            textBox1.MaxLength = MaximumLength;
		}

        protected override void RenderValue()
		{
			textBox1.Text = register.GetString(bitmap);
        }

        /// <summary>
        /// Blank text and text that the regex does not match are never written. An unanchored
        /// pattern matches anywhere, so "\d" accepts "a1".
        /// </summary>
        private void TextBox1Leave(object sender, EventArgs e)
		{
            if (textBox1.Text.Trim() == "") return;

			string text = textBox1.Text.Trim();

            if (!regExp.Trim().Equals(""))
            {
                Regex regex = new Regex(regExp);
                Match match = regex.Match(text);
                if (!match.Success)
                {
                    return;
                }
            }

            if (Writable)
            {
                register.DoWriteValue(
                    Encoding.ASCII.GetBytes(text),
                    true);
            }
		}
	}
}
