using System.Threading;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Forms;
using VeldaNix.LibCs;

namespace MultiConf.Classes
{
    /// <summary>
    /// Run-Time culture changer
    /// </summary>
    public static class RuntimeLocalizer
    {
        /// <summary>
        /// Changes culture to the specified one on the specified form and its child controls
        /// </summary>
        /// <param name="cultureCode">Format: ab-CD</param>
        public static void ChangeCulture(Form frm, string cultureCode)
        {
            // Throws CultureNotFoundException for an unknown code, before anything is changed.
            CultureInfo newCulture = CultureInfo.GetCultureInfo(cultureCode);
            // Change current UI culture
            Thread.CurrentThread.CurrentUICulture = newCulture;
            // Get form's type's resources
            ComponentResourceManager res = new ComponentResourceManager(frm.GetType());
            // Apply resources to form's controls
            ApplyResourceToControl(res, frm, newCulture);
            // Apply culture info to form itself
            res.ApplyResources(frm, "$this", newCulture);

            // Force translation to new culture
            Translation.Culture = newCulture;
        }

        // Called from ChangeCulture recursively to apply specified resource to control and its child controls
        private static void ApplyResourceToControl(ComponentResourceManager res, Control control, CultureInfo lang)
        {
            // if the control is a menu strip, we need to get better control
            // access to track the children
            if (control.GetType() == typeof(MenuStrip))
                ApplyResourceToToolStripItemCollection(((MenuStrip)control).Items, res, lang);

            // Loop through control's child controls
            foreach (Control childControl in control.Controls)
            {
                // Recursively apply resources to any child controls
                ApplyResourceToControl(res, childControl, lang);
                // Apply culture info to control
                res.ApplyResources(childControl, childControl.Name, lang);
            }
            // Apply culture info to control
            res.ApplyResources(control, control.Name, lang);
        }

        private static void ApplyResourceToToolStripItemCollection(ToolStripItemCollection col, ComponentResourceManager res, CultureInfo lang)
        {
            // loop through the receiving items
            for (int i = 0; i < col.Count; i++)
            {
                // Do not act on separators
                if (col[i] is ToolStripSeparator) continue;

                ToolStripItem child = col[i];

                // if the type is a menu item, recursively deal with items
                if (child.GetType() == typeof(ToolStripMenuItem))
                {
                    ApplyResourceToToolStripItemCollection(((ToolStripMenuItem)child).DropDownItems, res, lang);
                }

                // apply the changes to the article
                res.ApplyResources(child, child.Name, lang);
            }
        }
    }
}
