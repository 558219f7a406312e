using System;
using System.Globalization;

namespace VeldaNix.LibCs
{
    /// <summary>
    /// Translation of the program's texts: the English text is the key; a text without a
    /// translation stays as it is.
    /// </summary>
    public static class Translation
    {
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// The translation of text found in the resource set named domain, in Culture.
        /// </summary>
        public static string T(string domain, string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            CultureInfo saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                if (Culture != null)
                    System.Threading.Thread.CurrentThread.CurrentCulture = Culture;
                return Translatable.GetTranslation(text, text, domain);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }

    public static class T
    {
        /// <summary>
        /// The translated text, formatted with args when there are any.
        /// </summary>
        public static string _(string text, params object[] args)
        {
            string s = Translation.T("Strings", text);
            if (args == null || args.Length == 0)
                return s;
            return string.Format(s, args);
        }
    }
}
