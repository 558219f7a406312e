/*
 * Converts Markdown to RTF: it renders HTML, turns literal backslash-n sequences into line breaks,
 * then converts that HTML to RTF.
 */
using System;
using MarkdownSharp;
using MarkupConverter;

namespace MultiConf
{
    public static class Markdown2Rtf
    {
        public static string convert(string inputText)
        {
            var markdownTransformer = new Markdown(new MarkdownOptions { AutoNewLines = true, AutoHyperlink = true, LinkEmails = true });
            var htmlText = markdownTransformer.Transform(inputText).Replace("\\n", "<br />");
            return HtmlToRtfConverter.ConvertHtmlToRtf(htmlText);
        }
    }
}
