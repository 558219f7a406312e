/*
 * Command-line entry point that turns getopt-style switches into static fields and then runs one
 * action: printing usage or version, running the NortaVexV2 self-test, or generating a key pair
 * for a two-byte brand ID and exporting it as JSON. ParseArgs must run first, because Main relies
 * on it to set the mode and to validate the generate parameters before reading them. Generated
 * keys are either saved to a file through JSONConfig or written to standard output. The exit code
 * is 0 on success, -1 on argument errors and -2 on a failed self-test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.Config;
using VeldaNix.SmartReader.NortaVexV2;

namespace MasterKeyTool
{
    class Program
    {
        const string ProgName = "nortavex-key-tool";

        /// <summary>
        /// The single action chosen on the command line. None means no action has been seen yet,
        /// which ParseArgs uses both to reject a second action switch and to report a missing one.
        /// </summary>
        enum Mode
        {
            None,
            Version,
            Usage,
            SelfTest,
            Generate
        }

        /// <summary>
        /// Set by -q; when true, Main leaves Interaction.ToConsole unset.
        /// </summary>
        static bool quiet = false;

        static String outputFile = null;

        static bool outputOverwrite = false;

        /// <summary>
        /// Bytes converted from the hex text given to -b; generation accepts only a result of
        /// exactly two bytes.
        /// </summary>
        static byte[] brandId = null;

        static string title = null;

        static Mode mode = Mode.None;

        #region Usage
        static void Version()
        {
            Console.WriteLine("{0} version {1}", ProgName, AppInfo.Version);
        }

        static void Usage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("  nortavex-key-tool <ACTION> [PARAMETERS] [[OPTIONS]]");
            Console.WriteLine();
            Console.WriteLine("Possible ACTIONs are: generate");
            Console.WriteLine();
            Console.WriteLine("Generate a key-pair");
            Console.WriteLine("  nortavex-key-tool --generate --brand <brand> --title <title> [--output-file <output file>]");
            Console.WriteLine("  nortavex-key-tool -G -b <brand> -t <title> [-o <output file>]");
            Console.WriteLine();
            Console.WriteLine("OPTIONS:");
            Console.WriteLine("  -y --overwrite");
            Console.WriteLine("  --verbose");
            Console.WriteLine("  --quiet");
            Console.WriteLine();
        }
        #endregion

        static bool ParseArgs(string[] args)
        {
            #region Short and long options

            int opt;
            List<LongOpt> longopts = new List<LongOpt>();

            longopts.Add(new LongOpt("generate", Argument.No, null, 'G'));
            longopts.Add(new LongOpt("selftest", Argument.No, null, 'T'));
            longopts.Add(new LongOpt("brand", Argument.Required, null, 'b'));
            longopts.Add(new LongOpt("title", Argument.Required, null, 't'));
            longopts.Add(new LongOpt("output-file", Argument.Required, null, 'o'));
            longopts.Add(new LongOpt("overwrite", Argument.No, null, 'y'));
            longopts.Add(new LongOpt("version", Argument.No, null, 'V'));
            longopts.Add(new LongOpt("verbose", Argument.Optional, null, 'v'));
            longopts.Add(new LongOpt("quiet", Argument.No, null, 'q'));
            longopts.Add(new LongOpt("help", Argument.No, null, 'h'));

            // The short option string mirrors the long options: a single colon marks a required
            // argument and a double colon an optional one, so -b, -t and -o need a value while -v
            // may take a level.
            Getopt g = new Getopt(ProgName, args, "GTb:t:o:yVv::qh", longopts.ToArray());
            g.Opterr = true;

            #endregion

            // getopt returns -1 once all options are consumed; every other result is the short
            // character of the matched option, and long options map to it through the LongOpt
            // table.
            while ((opt = g.getopt()) != -1)
            {
                string optarg = g.Optarg;

                switch (opt)
                {
                    case 'G':
                        // A second action switch is rejected, so -G -T fails instead of letting
                        // the last action win.
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.Generate;
                        break;
                    case 'T':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.SelfTest;
                        break;
                    case 'b':
                        brandId = BinConvert.HexToBytes(optarg);
                        break;


                    case 't':
                        title = optarg;
                        break;

                    case 'o':
                        outputFile = optarg;
                        break;
                    case 'y':
                        outputOverwrite = true;
                        break;

                    // -V and -h stop parsing at once and skip the later checks, so they succeed
                    // even when generate parameters are missing, and they replace any action
                    // already chosen.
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
                        // With no level given, verbose raises console logging to DEBUG; otherwise
                        // the text is converted through Logger.StringToLevel.
                        if (optarg != null)
                        {
                            Logger.ConsoleLevel = Logger.StringToLevel(optarg);
                        }
                        else
                        {
                            Logger.ConsoleLevel = Logger.Level.DEBUG;
                        }
                        Logger.Debug("Trace level set to {0}", Logger.ConsoleLevel);
                        break;

                    // Any option character not handled above ends parsing with a failure.
                    default:
                        Console.WriteLine("Invalid argument on command line");
                        return false;
                }
            }

            // Validation runs only after every option has been read, so the order of -b, -t, -o
            // and -y on the command line does not matter.
            if (mode == Mode.None)
            {
                Console.WriteLine("No ACTION specified");
                return false;
            }
            else if (mode == Mode.Generate)
            {
                Console.WriteLine("Verifying generate parameters");
                if (brandId == null)
                {
                    Console.WriteLine("Brand ID must be specified");
                    return false;
                }
                if (brandId.Length != 2)
                {
                    Console.WriteLine("Brand ID must be a 2-byte value (entered in hex)");
                    return false;
                }
                if (title == null)
                {
                    Console.WriteLine("Title must be specified");
                    return false;
                }
                // An existing output file is refused unless -y was given; without -o the JSON goes
                // to the console and no file check is needed.
                if (outputFile != null && File.Exists(outputFile) && !outputOverwrite)
                {
                    Console.WriteLine("Output file already exists");
                    return false;
                }
            }

            return true;
        }

        public static int Main(string[] args)
        {
            Interaction interaction;

            if (!ParseArgs(args))
            {
                Console.WriteLine(String.Format("Enter {0} --help for help", ProgName));
                return -1;
            }

            // This runs after parsing so that the -q flag is already known.
            if (!quiet)
            {
                Interaction.ToConsole = true;
            }

            if (mode == Mode.Usage)
            {
                Usage();
                return 0;
            }
            if (mode == Mode.Version)
            {
                Version();
                return 0;
            }

            switch (mode)
            {

                case Mode.SelfTest:
                    
                    // A self-test failure exits with -2, kept apart from the -1 used for argument
                    // errors.
                    if (!NortaVexV2.SelfTest())
                    {
                        Console.WriteLine("NortaVexV2 self-test failed");
                        return -2;
                    }
                    break;

                case Mode.Generate:
                    // ParseArgs has already checked that brandId is two bytes long and that title
                    // is set.
                    var keys = NortaVexV2.GenerateNewKeys(brandId);
                    JSONObject json = keys.ExportJSON(title);
                    if (outputFile != null)
                    {
                        // The Interaction produced by Create is passed by reference into
                        // SaveToFile, so the save continues with that same interaction object.
                        JSONConfig config = JSONConfig.Create(json, null, out interaction);
                        config.SaveToFile(outputFile, ref interaction);
                    }
                    else
                    {
                        Console.WriteLine(json.ToString());
                    }
                    break;

                default:
                    return -1;
            }

            return 0;
        }
    }
}
