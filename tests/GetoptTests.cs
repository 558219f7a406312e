/*
 * Runs the command-line parser over fixed argument arrays and records each option it returns,
 * covering short-option clusters, long options with required or optional values, unique prefixes,
 * errors, and the reordering of non-options. Run is the shared loop: it calls getopt until -1 and
 * formats each result as a string, so each test compares one list.
 */
using System.Collections.Generic;
using VeldaNix.LibCs;
using Xunit;

namespace VeldaNix.Tests
{
    public class GetoptTests
    {
        /// <summary>
        /// Two long spellings map to 'T', so either one gives the same option; "length" has the
        /// value 0, which Run shows as "0=" followed by its argument.
        /// </summary>
        private static readonly LongOpt[] Longs = new[]
        {
            new LongOpt("output", Argument.Required, null, 'o'),
            new LongOpt("verbose", Argument.Optional, null, 'v'),
            new LongOpt("version", LongOpt.Argument.No, null, 'V'),
            new LongOpt("selftest", Argument.No, null, 'T'),
            new LongOpt("self-test", Argument.No, null, 'T'),
            new LongOpt("length", Argument.Required, null, 0),
        };

        private static List<string> Run(Getopt g)
        {
            var seen = new List<string>();
            int c;
            // A letter prints as the character, with "=value" added when Optarg is set; a 0 result
            // prints only its argument.
            while ((c = g.getopt()) != -1)
                seen.Add(c == 0 ? "0=" + g.Optarg : ((char)c) + (g.Optarg == null ? "" : "=" + g.Optarg));
            return seen;
        }

        [Fact]
        public void ShortOptionsClusterAndTakeArguments()
        {
            // In "o:v::q", o needs a value (the rest of the word or the next word), v takes one
            // only when joined to it, and q takes none: "-qo out" gives q then o=out, "-vTRACE"
            // gives v=TRACE, and a bare "-v" gives v alone.
            var g = new Getopt("t", new[] { "-qo", "out", "-vTRACE", "-v", "-oX" }, "o:v::q", Longs);
            Assert.Equal(new[] { "q", "o=out", "v=TRACE", "v", "o=X" }, Run(g));
        }

        [Fact]
        public void LongOptionsTakeValuesPrefixesAndZeroValue()
        {
            // "--verb" is a prefix of "verbose" only; "--self" is a prefix of two names, but both
            // map to 'T', so it is accepted.
            var g = new Getopt("t", new[] { "--output=a", "--output", "b", "--verb", "--verbose=3", "--self", "--length", "7" }, "", Longs);
            Assert.Equal(new[] { "o=a", "o=b", "v", "v=3", "T", "0=7" }, Run(g));
        }

        [Fact]
        public void OptionalLongArgumentIsNotTakenFromNextWord()
        {
            var g = new Getopt("t", new[] { "--verbose", "word" }, "", Longs);
            // An optional long value must be joined with "=", so the next word stays a non-option
            // at Optind.
            Assert.Equal(new[] { "v" }, Run(g));
            Assert.Equal("word", g.Argv[g.Optind]);
        }

        [Fact]
        public void ErrorsReturnQuestionMark()
        {
            Assert.Equal(new[] { "?" }, Run(new Getopt("t", new[] { "--nope" }, "", Longs) { Opterr = false }));
            // "--ver" is a prefix of both "verbose" and "version", which map to different options,
            // so it is ambiguous.
            Assert.Equal(new[] { "?" }, Run(new Getopt("t", new[] { "--ver" }, "", Longs) { Opterr = false }));
            Assert.Equal(new[] { "?" }, Run(new Getopt("t", new[] { "--output" }, "", Longs) { Opterr = false }));
            // Giving a value to a long option that takes none is an error.
            Assert.Equal(new[] { "?" }, Run(new Getopt("t", new[] { "--version=1" }, "", Longs) { Opterr = false }));
            Assert.Equal(new[] { "?" }, Run(new Getopt("t", new[] { "-x" }, "o:", Longs) { Opterr = false }));
            // A short option that needs a value but has no next word is an error.
            Assert.Equal(new[] { "?" }, Run(new Getopt("t", new[] { "-o" }, "o:", Longs) { Opterr = false }));
        }

        [Fact]
        public void NonOptionsArePermutedAfterOptionsAndDoubleDashEnds()
        {
            var g = new Getopt("t", new[] { "first", "-q", "second", "--", "-v", "third" }, "qv", Longs);
            Assert.Equal(new[] { "q" }, Run(g));
            string[] argv = g.Argv;
            // After parsing, Argv is reordered so the non-options follow the options from Optind
            // onward; everything after "--", even "-v", is kept as a non-option.
            Assert.Equal(new[] { "first", "second", "-v", "third" }, new List<string>(argv).GetRange(g.Optind, argv.Length - g.Optind));
        }
    }
}
