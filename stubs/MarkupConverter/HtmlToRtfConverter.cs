// Stand-in for the MarkupConverter HTML-to-RTF sample library (it needs WPF, which Mono lacks):
// converts the HTML that the Markdown help texts give (p, br, b/strong, i/em, code, a, ul/ol/li,
// h1-h6, entities) into RTF for a RichTextBox.
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace MarkupConverter
{
    public static class HtmlToRtfConverter
    {
        public static string ConvertHtmlToRtf(string html)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Microsoft Sans Serif;}{\f1 Courier New;}}\fs17 ");
            bool paragraphOpen = false;
            foreach (Match m in Regex.Matches(html ?? "", @"<(/?)([a-zA-Z0-9]+)[^>]*>|[^<]+"))
            {
                if (!m.Groups[2].Success)
                {
                    string text = WebUtility.HtmlDecode(Regex.Replace(m.Value, @"\s+", " "));
                    if (!paragraphOpen && text.Trim().Length == 0)
                        continue;
                    paragraphOpen = true;
                    rtf.Append(Escape(text));
                    continue;
                }
                bool close = m.Groups[1].Value == "/";
                switch (m.Groups[2].Value.ToLowerInvariant())
                {
                    case "p":
                    case "ul":
                    case "ol":
                    case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                        if (close && paragraphOpen)
                        {
                            rtf.Append(@"\b0\par ");
                            paragraphOpen = false;
                        }
                        else if (!close && m.Groups[2].Value.ToLowerInvariant().StartsWith("h"))
                            rtf.Append(@"\b ");
                        break;
                    case "br":
                        rtf.Append(@"\line ");
                        break;
                    case "li":
                        if (!close)
                        {
                            rtf.Append("- ");
                            paragraphOpen = true;
                        }
                        else
                        {
                            rtf.Append(@"\par ");
                            paragraphOpen = false;
                        }
                        break;
                    case "b":
                    case "strong":
                        rtf.Append(close ? @"\b0 " : @"\b ");
                        break;
                    case "i":
                    case "em":
                        rtf.Append(close ? @"\i0 " : @"\i ");
                        break;
                    case "code":
                        rtf.Append(close ? @"\f0 " : @"\f1 ");
                        break;
                    case "a":
                        rtf.Append(close ? @"\ul0 " : @"\ul ");
                        break;
                }
            }
            rtf.Append("}");
            return rtf.ToString();
        }

        static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    sb.Append('\\').Append(c);
                else if (c > 127)
                    sb.Append(@"\u").Append((int)(short)c).Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
