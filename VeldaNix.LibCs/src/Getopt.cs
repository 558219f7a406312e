/*
 * Parses command line words one call at a time: each getopt() call returns the next short option
 * character, a long option's value (or 0 after storing it in a flag), '?' on an error, or -1 once
 * the options run out. State carries over between calls in three fields: optind is the next word
 * to scan, nextchar is the rest of a cluster such as "-abc", and moved counts the non-option words
 * already pushed to the end of argv. Words starting with "--" go to LongOption, which matches them
 * against the LongOpt table by exact name or by prefix. Every error sets Optopt and prints through
 * Error, which stays silent when Opterr is false.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace VeldaNix.LibCs
{
    /// <summary>
    /// Whether a long option takes an argument. Maybe is another name for Optional.
    /// </summary>
    public enum Argument
    {
        No = 0,
        Required = 1,
        Optional = 2,
        /// <summary>
        /// Maybe has the same value as Optional, so no switch can tell them apart. LongOption
        /// handles both alike: the option takes only an "=value" attached to its own word.
        /// </summary>
        Maybe = Optional,
    }

    /// <summary>
    /// A long option for Getopt: its name, whether it takes an argument, and the value getopt()
    /// returns for it (or stores in flag when flag is not null).
    /// </summary>
    public class LongOpt
    {
        /// <summary>
        /// The Argument values under the LongOpt.Argument.X spelling.
        /// </summary>
        public static class Argument
        {
            /// <summary>
            /// Inside LongOpt the name Argument means this nested class, so the enum can only be
            /// reached through the global:: path. These constants let callers write
            /// LongOpt.Argument.Required.
            /// </summary>
            public const global::VeldaNix.LibCs.Argument No = global::VeldaNix.LibCs.Argument.No;
            public const global::VeldaNix.LibCs.Argument Required = global::VeldaNix.LibCs.Argument.Required;
            public const global::VeldaNix.LibCs.Argument Optional = global::VeldaNix.LibCs.Argument.Optional;
            public const global::VeldaNix.LibCs.Argument Maybe = global::VeldaNix.LibCs.Argument.Maybe;
        }

        internal string Name { get; private set; }
        internal global::VeldaNix.LibCs.Argument HasArg { get; private set; }
        /// <summary>
        /// When this is not null, LongOption clears the builder, writes Val into it as decimal text
        /// and returns 0 instead of Val.
        /// </summary>
        internal StringBuilder Flag { get; private set; }
        internal int Val { get; private set; }

        public LongOpt(string name, global::VeldaNix.LibCs.Argument hasArg, StringBuilder flag, int val)
        {
            Name = name;
            HasArg = hasArg;
            Flag = flag;
            Val = val;
        }
    }

    /// <summary>
    /// Command line parser following the GNU getopt_long rules: clustered short options, "x:" for a
    /// required argument (attached or in the next word), "x::" for an optional argument (attached
    /// only), "--name", "--name=value", unambiguous prefixes of long names, and "--" to end the
    /// options. Words that are not options are moved after the options, so that once getopt()
    /// returns -1, Optind is the index of the first of them in Argv.
    /// </summary>
    public class Getopt
    {
        private readonly string progname;
        private readonly List<string> argv;
        private readonly string optstring;
        private readonly LongOpt[] longopts;
        /// <summary>
        /// Index in argv of the next word to scan. It starts at 0, so argv holds only the
        /// arguments; the program name is passed separately as progname.
        /// </summary>
        private int optind = 0;
        /// <summary>
        /// Count of non-option words moved to the end of argv. The scan limit is argv.Count -
        /// moved, so those words are never scanned again and never taken as an option's argument.
        /// </summary>
        private int moved = 0;
        /// <summary>
        /// The part of the current short option cluster not yet returned. Null or empty means the
        /// next call starts on a new word.
        /// </summary>
        private string nextchar = null;

        public bool Opterr { get; set; } = true;
        public string Optarg { get; private set; }
        public int Optopt { get; private set; }
        public int Optind { get { return optind; } }
        /// <summary>
        /// Returns a copy, so changing the array doesn't change the parser's list.
        /// </summary>
        public string[] Argv { get { return argv.ToArray(); } }

        public Getopt(string progname, string[] argv, string optstring, LongOpt[] longopts)
        {
            this.progname = progname;
            // Null inputs become empty, so with no argv the first getopt() call returns -1.
            this.argv = new List<string>(argv ?? new string[0]);
            this.optstring = optstring ?? "";
            this.longopts = longopts ?? new LongOpt[0];
        }

        private static bool IsOption(string s)
        {
            // A lone "-" and an empty string are too short, so both count as non-option words and
            // get moved.
            return s.Length > 1 && s[0] == '-';
        }

        private void Error(string format, params object[] args)
        {
            if (Opterr)
                Console.Error.WriteLine(progname + ": " + String.Format(format, args));
        }

        public int getopt()
        {
            // Cleared on every call, so Optarg only ever holds the argument of the option just
            // returned.
            Optarg = null;

            if (string.IsNullOrEmpty(nextchar))
            {
                // Non-options are rotated to the end in their original order. For ["a","-x","b"],
                // "a" moves first, giving ["-x","b","a"] with limit 2, and -x is returned. On the
                // next call "b" moves, giving ["-x","a","b"] with limit 1; optind 1 >= limit, so
                // the call returns -1 and Optind points at "a".
                int limit = argv.Count - moved;
                while (optind < limit && !IsOption(argv[optind]))
                {
                    string word = argv[optind];
                    argv.RemoveAt(optind);
                    argv.Add(word);
                    moved++;
                    limit--;
                }
                if (optind >= limit)
                    return -1;

                // "--" stays at optind. It ends the options even when option-like words follow it.
                if (argv[optind] == "--")
                {
                    // The words after "--" come after those moved before it
                    List<string> after = argv.GetRange(optind + 1, limit - optind - 1);
                    argv.RemoveRange(optind + 1, after.Count);
                    argv.AddRange(after);
                    // Optind ends just past "--". For ["a","--","b"], the loop first makes
                    // ["--","b","a"], then "b" moves after "a": ["--","a","b"], with Optind 1.
                    optind++;
                    return -1;
                }

                // The word is consumed before LongOption runs, so a required argument read there
                // is the word after it.
                if (argv[optind].StartsWith("--"))
                    return LongOption(argv[optind++].Substring(2));

                // The leading '-' is dropped. optind already points at the next word, which is
                // where a required argument would be read from.
                nextchar = argv[optind++].Substring(1);
            }

            char c = nextchar[0];
            nextchar = nextchar.Substring(1);
            int pos = optstring.IndexOf(c);
            // ':' is never accepted as an option letter, even though it appears in optstring as
            // the argument marker.
            if (pos < 0 || c == ':')
            {
                Optopt = c;
                Error("invalid option -- '{0}'", c);
                return '?';
            }

            // With optstring "ab:c::", 'a' takes nothing, 'b' requires an argument and 'c' takes
            // an optional one. The lookup reads only the characters just after the letter's first
            // occurrence.
            bool takesArg = pos + 1 < optstring.Length && optstring[pos + 1] == ':';
            bool optional = takesArg && pos + 2 < optstring.Length && optstring[pos + 2] == ':';
            if (takesArg)
            {
                // An argument attached to the cluster is the rest of the word: "-ofile" gives
                // Optarg "file", and "-abc" with b taking an argument gives Optarg "c".
                if (nextchar.Length > 0)
                {
                    Optarg = nextchar;
                }
                else if (!optional)
                {
                    // The next word is taken even when it starts with '-', but never one at or
                    // past the limit, since those are already-moved non-options.
                    if (optind < argv.Count - moved)
                    {
                        Optarg = argv[optind++];
                    }
                    else
                    {
                        Optopt = c;
                        Error("option requires an argument -- '{0}'", c);
                        nextchar = null;
                        return '?';
                    }
                }
                // Once an option takes an argument, the cluster ends here. An optional argument
                // with nothing attached leaves Optarg null.
                nextchar = null;
            }
            return c;
        }

        private int LongOption(string text)
        {
            string name = text;
            string value = null;
            // Splits at the first '=' only, so "--out=a=b" gives name "out" and value "a=b".
            int eq = text.IndexOf('=');
            if (eq >= 0)
            {
                name = text.Substring(0, eq);
                value = text.Substring(eq + 1);
            }

            LongOpt found = null;
            bool ambiguous = false;
            // An exact name wins outright: it clears any ambiguity found so far and stops the
            // loop. Otherwise the first option the name is a prefix of is kept.
            foreach (LongOpt opt in longopts)
            {
                if (opt.Name == name)
                {
                    found = opt;
                    ambiguous = false;
                    break;
                }
                // A later prefix match makes the name ambiguous only if it differs in HasArg, Flag
                // or Val. With "verbose" and "version" having different Val, "--vers" is ambiguous
                // while "--verb" picks verbose.
                if (opt.Name.StartsWith(name))
                {
                    if (found == null)
                        found = opt;
                    else if (found.HasArg != opt.HasArg || found.Flag != opt.Flag || found.Val != opt.Val)
                        ambiguous = true;
                }
            }

            if (ambiguous)
            {
                Optopt = 0;
                Error("option '--{0}' is ambiguous", name);
                return '?';
            }
            // An empty name is a prefix of every entry, so "--=x" would otherwise match the first
            // one; it is rejected here instead.
            if (found == null || name.Length == 0)
            {
                Optopt = 0;
                Error("unrecognized option '--{0}'", name);
                return '?';
            }

            // There is no case for Optional, so such an option gets only the value after '=', or
            // null.
            switch (found.HasArg)
            {
                case global::VeldaNix.LibCs.Argument.No:
                    if (value != null)
                    {
                        Optopt = found.Val;
                        Error("option '--{0}' doesn't allow an argument", found.Name);
                        return '?';
                    }
                    break;
                case global::VeldaNix.LibCs.Argument.Required:
                    if (value == null)
                    {
                        // A required value missing after '=' comes from the next word below the
                        // limit, which advances optind past it.
                        if (optind < argv.Count - moved)
                        {
                            value = argv[optind++];
                        }
                        else
                        {
                            Optopt = found.Val;
                            Error("option '--{0}' requires an argument", found.Name);
                            return '?';
                        }
                    }
                    break;
            }
            Optarg = value;

            if (found.Flag != null)
            {
                // Length = 0 clears the builder before the value is written, so the Flag ends up
                // holding only Val, for example "5", and the call returns 0.
                found.Flag.Length = 0;
                found.Flag.Append(found.Val);
                return 0;
            }
            return found.Val;
        }
    }
}
