/*
 * Command-line tool that switches the protection flag of a JSON configuration file on or off.
 * ParseArgs reads the options through Getopt into static fields: the chosen mode, the input and
 * output paths, and the quiet flag. Main then acts on that mode. Usage and version print and exit.
 * Protect and unprotect load the file with JSONConfig.CreateFromFile, check its current Protected
 * state, call SetProtect and write the result with SaveToFile. The exit code is 0 on success and
 * -1 on every failure path.
 */
using System;
using System.Collections.Generic;

using VeldaNix.LibCs;

using VeldaNix.SmartReader.Config;

namespace CalroDor
{
    class Program
    {
        private const string ProgName = "nortavex-file-tool";

        /// <summary>
        /// Set by -q. Main enables Interaction.ToConsole only while this stays false.
        /// </summary>
        private static bool quiet;
        /// <summary>
        /// Path taken from the argument of whichever action option chose the mode.
        /// </summary>
        private static string inputFile;
        /// <summary>
        /// Set by -o, where a repeated -o keeps the last value. It stays null when -o is absent and
        /// is passed to SaveToFile as it stands.
        /// </summary>
        private static string outputFile;

        /// <summary>
        /// One action per run. ParseArgs rejects a second action, except that -p after -i turns
        /// Import into ImportProtect.
        /// </summary>
        enum Mode
        {
            None,
            Usage,
            Version,
            Import,
            ImportProtect,
            Export,
            Protect,
            Unprotect
        }

        /// <summary>
        /// Stays None when no action option was parsed, and ParseArgs then reports failure.
        /// </summary>
        static Mode mode = Mode.None;

        #region Version, Usage

        private static void Version()
        {
            Console.WriteLine("{0} version {1}", ProgName, AppInfo.Version);
        }

        private static void Usage()
        {

            Console.WriteLine("Usage:");
            Console.WriteLine("  nortavex-file-tool <ACTION> [PARAMETERS] [[OPTIONS]]");
            Console.WriteLine();
            Console.WriteLine("Possible ACTIONs are: protect, unprotect");
            Console.WriteLine();
            Console.WriteLine("Protect: protect a .multiconf.json file");
            Console.WriteLine("  nortavex-file-tool --protect=<plain .json file> [--output=<secure .json file>]");
            Console.WriteLine();
            Console.WriteLine("Unprotect: unprotect a .multiconf.json file");
            Console.WriteLine("  nortavex-file-tool --unprotect=<secure .json file> [--output=<plain .json file>]");
            Console.WriteLine();
        }

        #endregion Version, Usage

        #region Command line arguments

        /// <summary>
        /// Returns false after printing a message on any bad input, and true once a mode is set.
        /// The -V and -h options return at once, so any options after them are not parsed and they
        /// replace an action already chosen.
        /// </summary>
        private static bool ParseArgs(string[] args)
        {
            int c;

            var options = new List<LongOpt>();
            options.Add(new LongOpt("import", Argument.Required, null, 'i'));
            options.Add(new LongOpt("export", Argument.Required, null, 'e'));
            options.Add(new LongOpt("protect", Argument.Optional, null, 'p'));
            options.Add(new LongOpt("unprotect", Argument.Required, null, 'u'));
            options.Add(new LongOpt("output", Argument.Required, null, 'o'));
            options.Add(new LongOpt("version", Argument.No, null, 'V'));
            options.Add(new LongOpt("verbose", Argument.Optional, null, 'v'));
            options.Add(new LongOpt("quiet", Argument.No, null, 'q'));
            options.Add(new LongOpt("help", Argument.No, null, 'h'));

            // A single colon marks a required argument and a double colon an optional one,
            // matching the LongOpt list. The p option is optional so that -p can follow -i as a
            // modifier without a file.
            var getopt = new Getopt(ProgName, args, "i:e:p::u:o:Vv::qh", options.ToArray());

            getopt.Opterr = true;

            while ((c = getopt.getopt()) != -1)
            {
                // Read once per option. It is null when an optional argument was left out.
                string optarg = getopt.Optarg;

                switch (c)
                {
                    case 'i':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.Import;
                        inputFile = optarg;
                        break;
                    case 'e':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.Export;
                        inputFile = optarg;
                        break;
                    // After -i, this option only upgrades the mode and ignores any argument. For
                    // example, "-i a.json -p" gives ImportProtect with inputFile a.json. Otherwise
                    // it is the protect action and needs a file. That check is made here by hand,
                    // because Getopt treats the argument as optional.
                    case 'p':
                        if (mode == Mode.Import)
                        {
                            mode = Mode.ImportProtect;
                        }
                        else
                        {
                            if (mode != Mode.None)
                            {
                                Console.WriteLine("Please select a single ACTION");
                                return false;
                            }
                            if (optarg == null)
                            {
                                Console.Error.WriteLine("{0}: option '{1}' requires an argument", ProgName, "--protect");
                                return false;
                            }
                            mode = Mode.Protect;
                            inputFile = optarg;
                        }
                        break;
                    case 'u':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.Unprotect;
                        inputFile = optarg;
                        break;
                    case 'o':
                        outputFile = optarg;
                        break;
                    case 'V':
                        mode = Mode.Version;
                        return true;
                    case 'h':
                        mode = Mode.Usage;
                        return true;
                    case 'q':
                        quiet = true;
                        break;
                    case 'v':
                        // A level string is converted by Logger.StringToLevel, while a bare -v
                        // sets DEBUG.
                        if (optarg != null)
                            Logger.ConsoleLevel = Logger.StringToLevel(optarg);
                        else
                            Logger.ConsoleLevel = Logger.Level.DEBUG;
                        break;
                    // Any code returned by getopt that is not matched above, such as for an
                    // unrecognised option, ends up here.
                    default:
                        Console.WriteLine("Invalid argument on command line");
                        return false;
                }
            }

            if (mode == Mode.None)
            {
                Console.WriteLine("No ACTION specified");
                return false;
            }

            return true;
        }

        #endregion Command line arguments

        /// <summary>
        /// Returns -1 and a hint about --help when argument parsing fails.
        /// </summary>
        public static int Main(string[] args)
        {
            if (!ParseArgs(args))
            {
                Console.WriteLine(string.Format("Enter {0} --help for help", ProgName));
                return -1;
            }

            if (!quiet)
            {
                Interaction.ToConsole = true;
            }

            if (mode == Mode.Usage)
            {
                Usage();
                return 0;
            }
            else if (mode == Mode.Version)
            {
                Version();
                return 0;
            }

            // Starts null and is passed by ref to CreateFromFile, SetProtect and SaveToFile, each
            // of which may fill it.
            Interaction interaction = null;

            if ((mode == Mode.Protect) || (mode == Mode.Unprotect))
            {
                // CreateFromFile may fill interaction even when it returns a config, so its messages
                // are printed before the null check.
                var config = JSONConfig.CreateFromFile(inputFile, ref interaction);
                if (interaction != null)
                    interaction.WriteToConsole();

                if (config == null)
                    return -1;

                // Toggle PROTECT flag if needed
                if (mode == Mode.Protect)
                {
                    // Refuses to protect a file that is already protected and exits with -1 before
                    // writing anything.
                    if (config.Protected)
                    {
                        Console.WriteLine("The input file is already protected");
                        return -1;
                    }

                    if (!config.SetProtect(true, ref interaction))
                    {
                        Console.WriteLine("Failed to enable the protection");
                        return -1;
                    }
                }
                else if (mode == Mode.Unprotect)
                {
                    // The unprotect path mirrors this: a file that is not protected is rejected
                    // before SetProtect is called.
                    if (!config.Protected)
                    {
                        Console.WriteLine("The input file is not protected");
                        return -1;
                    }

                    if (!config.SetProtect(false, ref interaction))
                    {
                        Console.WriteLine("Failed to disable the protection");
                        return -1;
                    }
                }

                // Write output file
                if (!config.SaveToFile(outputFile, ref interaction))
                {
                    // Messages that SetProtect or SaveToFile place in interaction are not printed
                    // here, unlike those from CreateFromFile.
                    Console.WriteLine("Failed to write the output file");
                    return -1;
                }
            }

            // Every mode that reaches this point without returning -1 ends with exit code 0.
            Console.WriteLine("Success!");
            return 0;
        }
    }
}
