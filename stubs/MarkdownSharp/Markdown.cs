// Stand-in for the MarkdownSharp library (not served by NuGet): the names MultiConf calls, handed
// on to the served "Markdown" package (HeyRed.MarkdownSharp), which does the conversion.
namespace MarkdownSharp
{
    public class MarkdownOptions
    {
        public bool AutoHyperlink { get; set; }
        public bool AutoNewLines { get; set; }
        public bool LinkEmails { get; set; }
    }

    public class Markdown
    {
        readonly HeyRed.MarkdownSharp.Markdown markdown;

        public Markdown(MarkdownOptions options)
        {
            markdown = new HeyRed.MarkdownSharp.Markdown(new HeyRed.MarkdownSharp.MarkdownOptions
            {
                AutoHyperlink = options.AutoHyperlink,
                AutoNewLines = options.AutoNewLines,
                LinkEmails = options.LinkEmails
            });
        }

        public string Transform(string text)
        {
            return markdown.Transform(text);
        }
    }
}
