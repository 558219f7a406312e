/*
 * Turns command-line options into one chosen action plus optional settings, runs that action, and
 * maps the outcome to an exit code. ParseArgs must run first because it fills the static mode and
 * testLength fields that Main then reads. Help and version only print text and return 0. The
 * self-test and simulator actions call OSDP library routines and print "OK!" once they return. A
 * parse failure prints a hint and returns -1.
 */
using System;
using System.Collections.Generic;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.OSDP;

namespace OsdpTool
{
    class Program
    {
        private const string ProgName = "osdp-tool";

        private enum Mode
        {
            None,
            Usage,
            Version,
            SelfTest,
            TestWithSimulator1,
            TestWithSimulator2,
            TestWithSimulator3,
        };

        /// <summary>
        /// None means no action chosen yet. ParseArgs relies on it both to refuse a second action
        /// and to refuse a command line that names none.
        /// </summary>
        private static Mode mode = Mode.None;
        /// <summary>
        /// Stays -1 unless --test-length is given, and is passed unchanged to whichever simulator
        /// test runs.
        /// </summary>
        private static int testLength = -1;

        public static int Main(string[] args)
        {
            if (!ParseArgs(args))
            {
                Console.WriteLine(String.Format("Enter {0} --help for help", ProgName));
                return -1;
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

            // When ParseArgs succeeds, mode is always set, since it returns true only from help,
            // version or the final check that mode is not None.
            switch (mode)
            {
                case Mode.SelfTest:
                    // The four checks run in this order, and "OK!" is printed only after the last
                    // one returns.
                    OSDPSecureChannel.SelfTest();
                    OSDPFrame.SelfTest();
                    OSDPUtils.SecureChannelTest1();
                    OSDPUtils.SecureChannelTest2();
                    break;

                case Mode.TestWithSimulator1:
                    OSDPUtils.TestWithSimulator1(testLength);
                    break;

                case Mode.TestWithSimulator2:
                    OSDPUtils.TestWithSimulator2(testLength);
                    break;

                case Mode.TestWithSimulator3:
                    OSDPUtils.TestWithSimulator3(testLength);
                    break;


                default:
                    return -1;
            }

            Console.WriteLine("OK!");
            return 0;
        }

        private static void Version()
        {
            Console.WriteLine("{0} version {1}", ProgName, AppInfo.Version);
        }

        private static void Usage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("  osdp-tool <ACTION> [PARAMETERS] [[OPTIONS]]");
            Console.WriteLine();
            Console.WriteLine("Possible ACTIONs are: --selftest, --test-sim1, --test-sim2, --test-sim3");
            Console.WriteLine();
            Console.WriteLine("OPTIONS:");
            Console.WriteLine("  --verbose [LEVEL]");
            Console.WriteLine();
        }

        private static bool ParseArgs(string[] args)
        {
            int option;
            var opterr = true;

            // Action codes are character values, so optSelfTest is 48 and matches both --selftest
            // and -0. optTestLength is 0, which no short option letter produces, so only
            // --test-length yields it.
            const int optSelfTest = '0';
            const int optTestWithSimulator1 = '1';
            const int optTestWithSimulator2 = '2';
            const int optTestWithSimulator3 = '3';
            const int optTestLength = 0;

            List<LongOpt> opts = new List<LongOpt>();
            opts.Add(new LongOpt("selftest", LongOpt.Argument.No, null, optSelfTest));
            opts.Add(new LongOpt("self-test", LongOpt.Argument.No, null, optSelfTest));
            opts.Add(new LongOpt("test-sim1", LongOpt.Argument.No, null, optTestWithSimulator1));
            opts.Add(new LongOpt("test-sim2", LongOpt.Argument.No, null, optTestWithSimulator2));
            opts.Add(new LongOpt("test-sim3", LongOpt.Argument.No, null, optTestWithSimulator3));
            opts.Add(new LongOpt("test-length", LongOpt.Argument.Required, null, optTestLength));
            opts.Add(new LongOpt("version", LongOpt.Argument.No, null, 'V'));
            opts.Add(new LongOpt("verbose", LongOpt.Argument.Optional, null, 'v'));
            opts.Add(new LongOpt("help", LongOpt.Argument.No, null, 'h'));
            // In getopt syntax, "v::" gives -v an optional argument. 'V' is absent, so version is
            // reachable only as --version.
            const string options = "0123v::qh";

            var getopt = new Getopt(ProgName, args, options, opts.ToArray());
            // With Opterr on, Getopt reports malformed options itself, before the default branch
            // prints its own message.
            getopt.Opterr = opterr;

            while ((option = getopt.getopt()) != -1)
            {
                // Null when the option carries no argument, for example a bare --verbose.
                String arg = getopt.Optarg;

                // Checked before the switch, so "--selftest --test-sim1" fails instead of the
                // second action silently replacing the first.
                if ((option == optSelfTest) || 
                    (option == optTestWithSimulator1) || 
                    (option == optTestWithSimulator2) || 
                    (option == optTestWithSimulator3))
                {
                    if (mode != Mode.None)
                    {
                        Console.WriteLine("Please select a single ACTION");
                        return false;
                    }
                }

                switch (option)
                {
                    case optSelfTest:
                        mode = Mode.SelfTest;
                        break;
                    case optTestWithSimulator1:
                        mode = Mode.TestWithSimulator1;
                        break;
                    case optTestWithSimulator2:
                        mode = Mode.TestWithSimulator2;
                        break;
                    case optTestWithSimulator3:
                        mode = Mode.TestWithSimulator3;
                        break;

                    case optTestLength:
                        // There is no range check, so zero or negative values pass. If the option
                        // is repeated, the last value wins. Text such as "abc" fails.
                        if (!Int32.TryParse(arg, out testLength))
                        {
                            Console.WriteLine("Invalid test length");
                            return false;
                        }
                        break;

                    // Version and help return at once, so later arguments go unparsed and the
                    // no-action check is skipped. For example, "--selftest --version" prints the
                    // version.
                    case 'V':
                        mode = Mode.Version;
                        return true;

                    case 'h':
                        mode = Mode.Usage;
                        return true;

                    case 'v':
                        // A bare --verbose means Info. An argument goes through
                        // Logger.StringToLevel.
                        if (arg != null)
                        {
                            Logger.ConsoleLevel = Logger.StringToLevel(arg);
                        }
                        else
                        {
                            Logger.ConsoleLevel = Logger.Level.Info;
                        }
                        break;

                    // Any code without a case here ends parsing as a failure.
                    default:
                        Console.WriteLine("Invalid argument on command line");
                        return false;

                }
            }

            // Verbosity or test length alone does not count as an action.
            if (mode == Mode.None)
            {
                Console.WriteLine("No ACTION specified");
                return false;
            }

            return true;
        }
    }
}
