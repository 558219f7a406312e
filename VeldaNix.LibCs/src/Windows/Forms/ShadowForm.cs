using System;
using System.Drawing;
using System.Windows.Forms;

namespace VeldaNix.LibCs.Windows.Forms
{
    /// <summary>
    /// Dims a form while a dialog runs over it. Unshade may be called more often than Shade.
    /// Where windows can't be see-through (no layered windows outside Windows) it does nothing,
    /// so the form stays readable.
    /// </summary>
    public static class ShadowForm
    {
        static Form shade;

        public static void Shade(Form owner)
        {
            Unshade();
            if (owner == null || !owner.Visible || Environment.OSVersion.Platform == PlatformID.Unix)
                return;
            shade = new Form();
            shade.FormBorderStyle = FormBorderStyle.None;
            shade.ShowInTaskbar = false;
            shade.StartPosition = FormStartPosition.Manual;
            shade.BackColor = Color.Black;
            shade.Opacity = 0.4;
            shade.Bounds = owner.Bounds;
            shade.Show(owner);
        }

        public static void Unshade()
        {
            if (shade == null)
                return;
            shade.Close();
            shade.Dispose();
            shade = null;
        }
    }
}
