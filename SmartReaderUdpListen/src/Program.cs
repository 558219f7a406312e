/*
 * Listens for SmartReader Mk2 device-to-host blocks and prints each one to the console until a key
 * is pressed. ParseArgs reads getopt-style options into static fields: the port, the duplicate
 * filter, the dump flags and the mode. Main then prints usage or version text, or builds a
 * Listener with those settings and registers OnBlockReceived as its callback. It waits on the
 * keyboard and then stops the listener. OnBlockReceived reads showContent and showNames, so
 * ParseArgs must run before Start.
 */
using System;
using System.Collections.Generic;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.Mk2Link;
using static VeldaNix.SmartReader.Mk2Link.Mk2NetworkUdp;
using static VeldaNix.SmartReader.Mk2Link.Mk2Protocol;

namespace SmartReaderUdpListen
{
    class Program
    {
        /// <summary>
        /// The action Main takes. ParseArgs sets Version or Usage and returns at once; otherwise
        /// the mode stays Default. A value of None makes ParseArgs fail with "No ACTION specified".
        /// </summary>
        enum Mode
        {
            None,
            Default,
            Usage,
            Version
        };

        private const string ProgName = "smartreader-udp-listen";

        /// <summary>
        /// Starts at DefaultHostPort from Mk2NetworkUdp and is replaced only by a valid -p value.
        /// </summary>
        private static ushort listenPort = DefaultHostPort;
        private static bool showDuplicates = false;
        private static bool showContent = true;
        private static bool showNames = true;

        private static Mode mode = Mode.Default;

        private static void Version()
        {
            Console.WriteLine("{0} version {1}", ProgName, AppInfo.Version);
        }

        private static void Usage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("  smartreader-udp-listen [OPTIONS]");
            Console.WriteLine();
            Console.WriteLine("OPTIONS:");
            Console.WriteLine("  --port=<PORT> (-p)");
            Console.WriteLine("      Set host UDP port (default is {0})", DefaultHostPort);
            Console.WriteLine("  --show-duplicates=<yes|no> (-d)");
            Console.WriteLine("      Are duplicated frames shown (default is no)");
            Console.WriteLine("  --show-content=<yes|no> (-c)");
            Console.WriteLine("      Dump the content of the frame (default is yes)");
            Console.WriteLine("  --show-names=<yes|no> (-n)");
            Console.WriteLine("      Show the name of the field in the dump (default is yes)");
            Console.WriteLine();
            Console.WriteLine("  --verbose");
            Console.WriteLine();
        }

        private static bool ParseArgs(string[] args)
        {
            int c;

            List<LongOpt> LongOptList = new List<LongOpt>();
            LongOptList.Add(new LongOpt("port", Argument.Required, null, 'p'));
            LongOptList.Add(new LongOpt("show-duplicates", Argument.Required, null, 'd'));
            LongOptList.Add(new LongOpt("show-content", Argument.Required, null, 'c'));
            LongOptList.Add(new LongOpt("show-names", Argument.Required, null, 'n'));
            LongOptList.Add(new LongOpt("version", Argument.No, null, 'V'));
            LongOptList.Add(new LongOpt("verbose", Argument.Maybe, null, 'v'));
            LongOptList.Add(new LongOpt("quiet", Argument.No, null, 'q'));
            LongOptList.Add(new LongOpt("help", Argument.No, null, 'h'));

            // The short-option string mirrors the long options. One colon means a required
            // argument and two colons an optional one, so -v may stand alone or carry a level.
            Getopt g = new Getopt(ProgName, args, "p:d:c:n:Vv::qh", LongOptList.ToArray());
            g.Opterr = true;

            while ((c = g.getopt()) != -1)
            {
                string arg = g.Optarg;

                switch (c)
                {
                    case 'p':
                        // TryParse accepts only 0 to 65535. Input such as "70000" or "abc" fails,
                        // so ParseArgs returns false and Main exits with -1.
                        if (!UInt16.TryParse(arg, out listenPort))
                        {
                            Console.WriteLine("Port is invalid");
                            return false;
                        }
                        break;

                    case 'd':
                        showDuplicates = StrUtils.ReadBoolean(arg);
                        break;

                    case 'c':
                        showContent = StrUtils.ReadBoolean(arg);
                        break;

                    case 'n':
                        showNames = StrUtils.ReadBoolean(arg);
                        break;

                    // Returning here skips any options after -V, and the same holds for -h below.
                    case 'V':
                        mode = Mode.Version;
                        return true;

                    case 'h':
                        mode = Mode.Usage;
                        return true;

                    case 'q':
                        // Both -q and -v assign ConsoleLevel, so whichever appears later on the
                        // command line wins.
                        Logger.ConsoleLevel = Logger.Level.None;
                        break;

                    case 'v':
                        // A bare --verbose selects INFOS. An attached level is converted by
                        // StringToLevel.
                        if (arg != null)
                            Logger.ConsoleLevel = Logger.StringToLevel(arg);
                        else
                            Logger.ConsoleLevel = Logger.Level.INFOS;
                        break;

                    // Any other character returned by getopt, such as for an unrecognised option,
                    // ends parsing with failure.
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

        public static int Main(string[] args)
        {
            if (!ParseArgs(args))
            {
                Console.WriteLine(String.Format("Enter {0} --help for help", ProgName));
                return (-1);
            }

            if (mode == Mode.Usage)
            {
                Usage();
                return (0);
            }

            if (mode == Mode.Version)
            {
                Version();
                return (0);
            }

            // The callback and duplicate setting are assigned before Start so that the first
            // received block already uses them.
            Listener listener = new Listener(listenPort);
            listener.OnBlockReceived = OnBlockReceived;
            listener.ShowDuplicates = showDuplicates;

            listener.Start();
            // Main blocks here without echoing the key. Once any key is pressed, the listener is
            // stopped and the program reports success.
            Console.ReadKey(true);
            listener.Stop();

            Console.WriteLine("Success!");

            return 0;
        }

        /// <summary>
        /// The Listener invokes this for each block it delivers. It prints one header line with the
        /// time and source, then optionally one indented line per data piece.
        /// </summary>
        public static void OnBlockReceived(DeviceToHostBlock Block)
        {
            string header;

            switch (Block.Channel)
            {
                case EChannel.Serial:
                    header = String.Format("(Serial)");
                    break;

                case EChannel.NetworkTcp:
                    header = String.Format("IP={0}:{1} (TCP)", Block.From.Address, Block.From.Port);
                    break;

                case EChannel.NetworkUdp:
                    // Sequence is split into its high and low 32 bits, each shown as 8 hex digits.
                    // For example, 0x0000000100000002 prints as 00000001:00000002. The MAC is
                    // padded to 12 hex digits.
                    header = String.Format("MAC={0:X012} IP={1}:{2} (UDP) Sequence={3:X08}:{4:X08}",
                        Block.MacAddress, Block.From.Address, Block.From.Port,
                        (Block.Sequence >> 32), (Block.Sequence & 0xFFFFFFFF));
                    break;

                default:
                    header = String.Format("(Unknown interface and Device)");
                    break;
            }

            Console.WriteLine("{0} {1}", Block.When, header);

            if (showContent)
            {
                // Each entry maps a 16-bit tag to its raw bytes, and the bytes are printed as hex.
                foreach (KeyValuePair<UInt16, byte[]> pair in Block.DataPieces)
                {
                    if (showNames)
                    {
                        // With names enabled, the tag is also resolved through
                        // GetDeviceToHostTagName and printed in parentheses between the tag and
                        // the value.
                        Console.WriteLine("\t{0:X02} ({1})={2}", pair.Key, Mk2Protocol.GetDeviceToHostTagName(pair.Key), BinConvert.ToHex(pair.Value));
                    }
                    else
                    {
                        Console.WriteLine("\t{0:X02}={1}", pair.Key, BinConvert.ToHex(pair.Value));
                    }
                }
            }
        }

    }
}
