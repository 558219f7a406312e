/*
 * Converts Markdown text to RTF by rendering it to HTML, turning literal backslash-n sequences
 * into line breaks, then converting that HTML to RTF.
 */
using System;

namespace MultiConf.Classes
{
    public static class Markdown2Rtf
    {
        public static string convert(string inputText)
        {
            var markdown = new MarkdownSharp.Markdown(new MarkdownSharp.MarkdownOptions() { AutoHyperlink = true, AutoNewLines = true, LinkEmails = true });
            return MarkupConverter.HtmlToRtfConverter.ConvertHtmlToRtf(markdown.Transform(inputText).Replace("\\n", "<br />"));
        }
    }
}
