/*
 * Keeps up to ten recent file paths in the settings section "mru-<appName>" under the keys "0" to
 * "9", most recent first, and mirrors them into an optional drop-down menu. No list is kept in
 * memory between calls: each change reads the keys, edits the list, writes every key back and
 * rebuilds the menu. Without a menu, FillMenu does nothing and only the settings change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VeldaNix.LibCs.Windows
{
    /// <summary>
    /// The list of recently used files of a program (most recent first), kept in the settings
    /// (AppConfig, section "mru-&lt;appName&gt;"). With a menu, the menu lists them: each item's Text
    /// is the full path; the last item clears the list.
    /// </summary>
    public class AppMRU
    {
        /// <summary>
        /// Count of settings keys read and written; older entries beyond it are dropped when a file
        /// is added.
        /// </summary>
        const int MaxItems = 10;
        readonly string section;
        readonly ToolStripMenuItem menu;
        readonly Action<object, EventArgs> onItemClick;
        readonly Action<object, EventArgs> onClear;

        public AppMRU(string appName)
        {
            section = "mru-" + appName;
        }

        public AppMRU(ToolStripMenuItem menu, string appName, Action<object, EventArgs> onItemClick, Action<object, EventArgs> onClear) : this(appName)
        {
            this.menu = menu;
            this.onItemClick = onItemClick;
            this.onClear = onClear;
            FillMenu();
        }

        /// <summary>
        /// Empty keys are skipped, so gaps close up: keys 0="a", 1="", 2="b" give ["a", "b"].
        /// </summary>
        public List<string> getRecentItems()
        {
            List<string> items = new List<string>();
            for (int i = 0; i < MaxItems; i++)
            {
                string s = AppConfig.ReadSectionSettingString(section, i.ToString(), "");
                if (s != "")
                    items.Add(s);
            }
            return items;
        }

        void SetRecentItems(List<string> items)
        {
            // Keys past the list's end are written empty, so entries from a longer earlier list do
            // not survive.
            for (int i = 0; i < MaxItems; i++)
                AppConfig.WriteSectionSettingString(section, i.ToString(), (i < items.Count) ? items[i] : "");
            FillMenu();
        }

        public void AddRecentFile(string fileName)
        {
            List<string> items = getRecentItems();
            // Case is ignored, so "C:\A.txt" and "c:\a.txt" are one file; the new spelling moves
            // to the top.
            items.RemoveAll(s => string.Equals(s, fileName, StringComparison.OrdinalIgnoreCase));
            items.Insert(0, fileName);
            // Eleven entries (ten stored plus the new one) lose index 10, leaving ten.
            if (items.Count > MaxItems)
                items.RemoveRange(MaxItems, items.Count - MaxItems);
            SetRecentItems(items);
        }

        public void RemoveRecentFile(string fileName)
        {
            List<string> items = getRecentItems();
            items.RemoveAll(s => string.Equals(s, fileName, StringComparison.OrdinalIgnoreCase));
            SetRecentItems(items);
        }

        void FillMenu()
        {
            if (menu == null)
                return;
            // Cleared first so that repeated rebuilds do not duplicate items.
            menu.DropDownItems.Clear();
            List<string> items = getRecentItems();
            foreach (string s in items)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(s);
                // The sender passed on is the clicked item, whose Text is the path.
                item.Click += (sender, e) => onItemClick(sender, e);
                menu.DropDownItems.Add(item);
            }
            // An empty list leaves a disabled menu with no separator and no clear item.
            menu.Enabled = items.Count > 0;
            if (items.Count == 0)
                return;
            menu.DropDownItems.Add(new ToolStripSeparator());
            ToolStripMenuItem clear = new ToolStripMenuItem(T._("Clear the list"));
            clear.Click += (sender, e) =>
            {
                // Writing the empty list also rebuilds the menu before onClear runs.
                SetRecentItems(new List<string>());
                if (onClear != null)
                    onClear(sender, e);
            };
            menu.DropDownItems.Add(clear);
        }
    }
}
