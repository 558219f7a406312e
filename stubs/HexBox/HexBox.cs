// Stand-in for the third-party Be.Windows.Forms HexBox control (Be.HexBox, not served by NuGet):
// only the members MultiConf calls. The HexBox is a text box showing the provider's bytes as hex
// pairs; edits are parsed back into the provider.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Be.Windows.Forms
{
    public interface IByteProvider
    {
        long Length { get; }
    }

    public class ByteCollection : List<byte>
    {
    }

    public class DynamicByteProvider : IByteProvider
    {
        ByteCollection bytes = new ByteCollection();

        public DynamicByteProvider(byte[] data)
        {
            if (data != null)
                bytes.AddRange(data);
        }

        public ByteCollection Bytes { get { return bytes; } }

        public long Length { get { return bytes.Count; } }
    }

    public class HexBox : TextBox
    {
        IByteProvider byteProvider;

        public event EventHandler CurrentPositionInLineChanged;

        public Color InfoForeColor { get; set; }

        public Color ShadowSelectionColor { get; set; }

        public HexBox()
        {
            CharacterCasing = CharacterCasing.Upper;
            Font = new Font(FontFamily.GenericMonospace, 9f);
        }

        public IByteProvider ByteProvider
        {
            get { return byteProvider; }
            set
            {
                byteProvider = value;
                DynamicByteProvider p = value as DynamicByteProvider;
                StringBuilder sb = new StringBuilder();
                if (p != null)
                    foreach (byte b in p.Bytes)
                        sb.AppendFormat("{0:X2} ", b);
                Text = sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// Unlike Be.HexBox, which edits bytes in its own view, this stub reparses the whole text
        /// on each change; any pair that is not hex leaves the provider as it was, and an odd last
        /// digit is dropped.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            DynamicByteProvider p = byteProvider as DynamicByteProvider;
            if (p == null)
                return;
            string hex = Text.Replace(" ", "");
            List<byte> parsed = new List<byte>();
            for (int i = 0; i + 1 < hex.Length; i += 2)
            {
                byte b;
                if (!byte.TryParse(hex.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out b))
                    return;
                parsed.Add(b);
            }
            p.Bytes.Clear();
            p.Bytes.AddRange(parsed);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (CurrentPositionInLineChanged != null)
                CurrentPositionInLineChanged(this, EventArgs.Empty);
        }
    }
}
