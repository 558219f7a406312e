/*
 * Runs a command-line tool that reaches an NTAG I2C tag through an FTDI FT4222 bridge acting as
 * I2C master, then writes it, verifies it, reads responses from its SRAM, releases it or dumps it.
 * ParseArgs fills the static fields below and picks exactly one Mode. Main handles help, version
 * and interface listing without touching hardware. For every other mode, ConnectNtag enumerates
 * the FTDI devices, opens one by location, initialises it for I2C and builds the shared NTAG_I2C
 * object that each action then drives. The actions depend on that field, so they only make sense
 * after ParseArgs and a successful ConnectNtag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows.FTDI;
using VeldaNix.SmartReader.Config;
using VeldaNix.SmartReader.NtagFt422;
using VeldaNix.SmartReader.NortaVexV2;

namespace NortaVexNtagI2c
{
    class Program
    {
        /// <summary>
        /// Used both as the program name handed to Getopt for its error messages and in the version
        /// and help hints.
        /// </summary>
        private const string ProgName = "nortavex-ntagi2c";

        /// <summary>
        /// Process exit code used when no FTDI device is found or the chosen one cannot be opened
        /// and set up for I2C, so it can be told apart from the -1 and -2 returned by Main.
        /// </summary>
        private const int ExitConnectFailed = 5;

        /// <summary>
        /// Open-mode flag passed to FT_OpenEx so that its first argument is read as an FTDI
        /// location ID and not as a serial number or description.
        /// </summary>
        private const uint FtOpenByLocation = 4;

        /// <summary>
        /// Index of the session register that GetOrWaitResponse polls; its byte is decoded with the
        /// NS_* bit masks below.
        /// </summary>
        private const byte NS_REG = 0x06;

        /// <summary>
        /// One mask per status flag in the byte read from NS_REG; GetOrWaitResponse tests each
        /// against the XOR of two readings to find which flags changed, then against the new
        /// reading to see which way they changed.
        /// </summary>
        private const byte NS_NDEF_DATA_READ = 0x80;
        private const byte NS_I2C_LOCKED = 0x40;
        private const byte NS_RF_LOCKED = 0x20;
        private const byte NS_SRAM_I2C_READY = 0x10;
        private const byte NS_SRAM_RF_READY = 0x08;
        private const byte NS_EEPROM_WR_ERR = 0x04;
        private const byte NS_EEPROM_WR_BUSY = 0x02;
        private const byte NS_RF_FIELD_PRESENT = 0x01;

        /// <summary>
        /// Filled by EnumerateFtdiDevices and left null when no device is found; OpenFtdiI2cMaster
        /// indexes it, so enumeration must run first.
        /// </summary>
        private static FTDI.FT_DEVICE_INFO_NODE[] ftdiDevices;

        /// <summary>
        /// Set by -q/--quiet; suppresses progress and trace output, though error messages and the
        /// final SUCCESS lines are still printed.
        /// </summary>
        private static bool quiet = false;

        /// <summary>
        /// Only one of inputFile and writeContentBuffer can be set, because both select WriteCard
        /// and ParseArgs refuses a second action.
        /// </summary>
        private static string inputFile = null;
        private static string writeContentBuffer = null;

        /// <summary>
        /// Set either by --private/--public directly or by -k, which is routed by the action
        /// already chosen.
        /// </summary>
        private static string privateKeyFile = null;
        private static string publicKeyFile = null;

        /// <summary>
        /// Raw -i value; OpenFtdiI2cMaster reads it as a decimal index into ftdiDevices when it
        /// parses as an int, and otherwise as a hex location ID.
        /// </summary>
        private static string interfaceIndexOrLocation = null;

        /// <summary>
        /// Raw --i2c-address text; null means the 7-bit address 0x55 is used when the NTAG_I2C
        /// object is created.
        /// </summary>
        private static string i2cAddress = null;

        /// <summary>
        /// Raw --i2c-baudrate text; null keeps the default of 400 set in OpenFtdiI2cMaster.
        /// </summary>
        private static string i2cBaudrate = null;

        /// <summary>
        /// Created only in OpenFtdiI2cMaster once the FT4222 is set up as I2C master; every action
        /// after ConnectNtag goes through this one object.
        /// </summary>
        private static NTAG_I2C ntagI2cLowLevel = null;

        /// <summary>
        /// The single action chosen on the command line; None means no action was given yet and is
        /// the value ParseArgs checks to reject a second one.
        /// </summary>
        private enum Mode
        {
            None,
            Usage,
            Version,
            ListInterfaces,
            DumpCard,
            WriteCard,
            GetResponse,
            WaitResponse,
            VerifyCard,
            ReleaseCard
        }

        /// <summary>
        /// Written only by ParseArgs and read by Main to dispatch; it also decides how -k is
        /// interpreted during parsing.
        /// </summary>
        private static Mode mode = Mode.None;

        private static void Version()
        {
            Console.WriteLine("{0} version {1}", ProgName, AppInfo.Version);
        }

        /// <summary>
        /// Prints the help text; Main returns 0 right after it without opening any interface.
        /// </summary>
        private static void Usage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("  nortavex-ntagi2c <ACTION> [PARAMETERS] [[OPTIONS]]");
            Console.WriteLine("");
            Console.WriteLine("Possible ACTIONs are: write, erase, verify, analyze, list-readers");
            Console.WriteLine("");
            Console.WriteLine("Write the NTAG I2C, content from a file");
            Console.WriteLine("  nortavex-ntagi2c --write <content file> --private <private keys file>");
            Console.WriteLine("  nortavex-ntagi2c -W <content file> -k <private key file>");
            Console.WriteLine("");
            Console.WriteLine("Write the NTAG I2C, content from the command line");
            Console.WriteLine("  nortavex-ntagi2c --write-buffer <content buffer> --private <private keys file>");
            Console.WriteLine("  nortavex-ntagi2c -B <content file> -k <private key file>");
            Console.WriteLine("");
            Console.WriteLine("Read the response from the NTAG I2C's SRAM");
            Console.WriteLine("  nortavex-ntagi2c --response");
            Console.WriteLine("  nortavex-ntagi2c -R");
            Console.WriteLine("");
            Console.WriteLine("Wait for a response from the NTAG I2C's SRAM");
            Console.WriteLine("  nortavex-ntagi2c --wait-response");
            Console.WriteLine("  nortavex-ntagi2c -w");
            Console.WriteLine("");
            Console.WriteLine("Dump the NTAG I2C's content");
            Console.WriteLine("  nortavex-ntagi2c --dump");
            Console.WriteLine("  nortavex-ntagi2c -D");
            Console.WriteLine("");
            Console.WriteLine("Release the NTAG I2C (and clear any pending response)");
            Console.WriteLine("  nortavex-ntagi2c --release");
            Console.WriteLine("  nortavex-ntagi2c -Z");
            Console.WriteLine("");
            Console.WriteLine("Enumerate the FTDI FT4222 interface(s)");
            Console.WriteLine("  nortavex-ntagi2c --list-interfaces");
            Console.WriteLine("  nortavex-ntagi2c -L");
            Console.WriteLine("");
            Console.WriteLine("OPTIONS:");
            Console.WriteLine("  --interface <INDEX|LOCATION> or -i <INDEX|LOCATION> (default is INDEX=0)");
            Console.WriteLine("  --i2c-address <ADDRESS> (default is 0x55)");
            Console.WriteLine("  --i2c-baudrate <BAUDRATE> (default is 400)");
            Console.WriteLine("  --verbose");
            Console.WriteLine("  --quiet");
            Console.WriteLine("");
        }

        /// <summary>
        /// Walks the options with Getopt and stores them in the static fields, returning false
        /// after printing a message on any error. An action letter is refused when mode is already
        /// set, so exactly one action survives. Version and help return true at once, which skips
        /// both the remaining arguments and the mandatory-key checks. After the loop it rejects a
        /// missing action and requires the private key for writing and the public key for
        /// verifying.
        /// </summary>
        private static bool ParseArgs(string [] args)
        {
            int opt;

            List<LongOpt> list = new List<LongOpt>();
            list.Add(new LongOpt("write", Argument.Required, null, 'W'));
            list.Add(new LongOpt("write-buffer", Argument.Required, null, 'B'));
            list.Add(new LongOpt("response", Argument.No, null, 'R'));
            list.Add(new LongOpt("wait-response", Argument.No, null, 'w'));
            list.Add(new LongOpt("dump", Argument.No, null, 'D'));
            list.Add(new LongOpt("release", Argument.No, null, 'Z'));

            list.Add(new LongOpt("private", Argument.Required, null, 1));
            list.Add(new LongOpt("public", Argument.Required, null, 2));

            list.Add(new LongOpt("interface", Argument.Required, null, 'i'));
            list.Add(new LongOpt("list-interfaces", Argument.No, null, 'L'));
            
            list.Add(new LongOpt("i2c-address", Argument.Required, null, 'a'));
            list.Add(new LongOpt("i2c-baudrate", Argument.Required, null, 'b'));

            list.Add(new LongOpt("version", Argument.No, null, 'c'));
            list.Add(new LongOpt("verbose", Argument.Optional, null, 'v'));
            list.Add(new LongOpt("quiet", Argument.Optional, null, 'q'));
            list.Add(new LongOpt("help", Argument.No, null, 'h'));

            // The short-option string lists V, k and the rest, while 'c' for --version and the
            // codes 1 and 2 for --private/--public can only be reached through their long names;
            // "v::" gives -v an optional argument.
            Getopt g = new Getopt(ProgName, args, "W:B:VRwDZk:i:Lhv::q", list.ToArray());
            g.Opterr = true;

            // Getopt returns -1 once all options are consumed; with Opterr set it prints its own
            // message for unknown options before the default branch reports them too.
            while ((opt = g.getopt()) != -1)
            {
                // Optarg is null for options that take no argument and for -v/--verbose given
                // without a level.
                string stringOpt = g.Optarg;

                switch (opt)
                {
                    case 'W':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.WriteCard;
                        inputFile = stringOpt;
                        break;

                    case 'B':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.WriteCard;
                        writeContentBuffer = stringOpt;
                        break;

                    case 'D':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.DumpCard;
                        break;

                    case 'R':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.GetResponse;
                        break;

                    case 'w':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.WaitResponse;
                        break;

                    case 'V':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.VerifyCard;
                        break;

                    case 'Z':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.ReleaseCard;
                        break;

                    case 'L':
                        if (mode != Mode.None)
                        {
                            Console.WriteLine("Please select a single ACTION");
                            return false;
                        }
                        mode = Mode.ListInterfaces;
                        break;

                    // Returning here leaves any later arguments unparsed, so "--version --write x"
                    // just prints the version.
                    case 'c':
                        mode = Mode.Version;
                        return true;

                    case 'h':
                        mode = Mode.Usage;
                        return true;

                    // These long forms are stored whatever the mode, so --private may appear
                    // before or after the action; only the mode check after the loop decides
                    // whether the value is needed.
                    case 1:
                        privateKeyFile = stringOpt;
                        break;

                    case 2:
                        publicKeyFile = stringOpt;
                        break;

                    // -k depends on the action seen so far: after -W or -B it is the private key,
                    // after -V the public key, and before any action it is rejected, so it must
                    // follow the action on the command line.
                    case 'k':
                        if (mode == Mode.WriteCard)
                        {
                            privateKeyFile = stringOpt;
                        }
                        else if (mode == Mode.VerifyCard)
                        {
                            publicKeyFile = stringOpt;
                        }
                        else
                        {
                            Console.WriteLine("PARAMETER -k was unexpected");
                            return false;
                        }
                        break;

                    case 'i':
                        interfaceIndexOrLocation = stringOpt;
                        break;

                    case 'a':
                        i2cAddress = stringOpt;
                        break;

                    case 'b':
                        i2cBaudrate = stringOpt;
                        break;

                    case 'q':
                        quiet = true;
                        break;

                    // With a level argument the console log level comes from Logger.StringToLevel;
                    // a bare -v or --verbose selects Trace, the most detailed level.
                    case 'v':
                        if (stringOpt != null)
                        {
                            Logger.ConsoleLevel = Logger.StringToLevel(stringOpt);
                        }
                        else
                        {
                            Logger.ConsoleLevel = Logger.Level.Trace;
                        }
                        break;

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

            // Only writing and verifying need keys; every other action passes with no key file
            // given.
            switch (mode)
            {
                case Mode.WriteCard:
                    if (privateKeyFile == null)
                    {
                        Console.WriteLine("Missing mandatory PARAMETER: --private (or -k)");
                        return false;
                    }
                    break;

                case Mode.VerifyCard:
                    if (publicKeyFile == null)
                    {
                        Console.WriteLine("Missing mandatory PARAMETER: --public (or -k)");
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Returns -1 for bad arguments, 0 on success and -2 when an action fails, while connection
        /// failure ends the process with ExitConnectFailed through Environment.Exit. Help, version
        /// and listing are handled before ConnectNtag so they work with no tag attached.
        /// </summary>
        public static int Main(string[] args)
        {
            if (!ParseArgs(args))
            {
                Console.WriteLine(string.Format("Enter {0} --help for help", ProgName));
                return -1;
            }

            // Lets the library's Interaction object report to the console unless --quiet was
            // given.
            if (!quiet)
                Interaction.ToConsole = true;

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

            // ListInterfaces runs its own enumeration and does not open any device.
            if (mode == Mode.ListInterfaces)
            {
                ListInterfaces();
                return 0;
            }

            // Environment.Exit ends the process here, so the switch below only runs with
            // ntagI2cLowLevel set.
            if (!ConnectNtag())
                Environment.Exit(ExitConnectFailed);

            bool success = false;

            switch (mode)
            {
                case Mode.WriteCard:
                    success = WriteCard();
                    break;

                case Mode.VerifyCard:
                    success = VerifyCard();
                    break;

                case Mode.GetResponse:
                    success = GetOrWaitResponse(false);
                    break;

                case Mode.WaitResponse:
                    success = GetOrWaitResponse(true);
                    break;

                case Mode.ReleaseCard:
                    success = ReleaseCard();
                    break;

                case Mode.DumpCard:
                    // Dump mode reports success whatever the two dump calls find, as neither
                    // returns a status here.
                    ntagI2cLowLevel.DumpMemoryContent();
                    ntagI2cLowLevel.DumpSessionRegisters();
                    success = true;
                    break;
            }

            if (success)
            {
                return 0;
            }

            // Reached when the chosen action returned false; that action has already printed its
            // own reason.
            Console.WriteLine("ERROR!");
            return -2;
        }

        /// <summary>
        /// Builds the content to write from a file or from a hex string, loads the private keys,
        /// and wraps ntagI2cLowLevel in a NortaVexV2 writer. It formats the tag only when it is not
        /// formatted but formattable, checks it is writable, writes, then configures the tag and
        /// turns on NFC-to-I2C passthrough. Each step stops the whole sequence on failure, so a
        /// failure after the write leaves content written but passthrough not set.
        /// </summary>
        public static bool WriteCard()
        {
            Interaction interaction = null;

            ConfigData config = null;
            // Exactly one of the two sources is set, since both -W and -B select WriteCard and a
            // second action is rejected.
            if (inputFile != null)
            {
                config = ConfigData.LoadFromFile(inputFile, ref interaction);
                if (config == null)
                {
                    Console.WriteLine(string.Format("Failed to load the content from file \"{0}\"", inputFile));
                    return false;
                }
            }
            else if (writeContentBuffer != null)
            {
                // The command-line buffer is hex text turned into bytes; ConfigData.FromBuffer
                // returning null means the bytes were not accepted as content.
                byte[] buffer = BinConvert.HexToBytes(writeContentBuffer);

                config = ConfigData.FromBuffer(buffer);
                if (config == null)
                {
                    Console.WriteLine(string.Format("Failed to set the content, the supplied buffer is invalid"));
                    return false;
                }

                // Printing the raw bytes next to config.Serialize() shows how the parsed content
                // differs from what was typed.
                if (!quiet)
                {
                    Console.WriteLine("Original content  =" + BinConvert.ToHex(buffer));
                    Console.WriteLine("Cleaned-up content=" + BinConvert.ToHex(config.Serialize()));
                }
            }

            // The key file is loaded only after the content, so a bad content source is reported
            // before any key error.
            WriterKeys keys = WriterKeys.LoadFromFile(privateKeyFile, ref interaction);
            if (keys == null)
            {
                Console.WriteLine(string.Format("Failed to load the private keys from file \"{0}\"", privateKeyFile));
                return false;
            }

            // A null writer means the card behind the interface was not recognised; the library's
            // last error is printed to show why.
            NortaVexV2 card = NortaVexV2.CreateWriter(new NtagI2cCardInterface(ntagI2cLowLevel), keys, config);
            if (card == null)
            {
                Console.WriteLine("The card is not supported");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            if (!quiet)
                Console.WriteLine("Card Type: " + card.GetDescription());

            // IsFormatted and IsFormattable both fill capacity, so the size printed before
            // formatting comes from the IsFormattable call.
            uint capacity = 0;
            if (!card.IsFormatted(ref capacity, ref interaction))
            {
                if (!card.IsFormattable(ref capacity, ref interaction))
                {
                    Console.WriteLine("The NTAG I2C is not formatted, and not formattable");
                    ntagI2cLowLevel.PrintLastError();
                    return false;
                }

                if (!quiet)
                    Console.WriteLine(string.Format("Formatting the NTAG I2C (total capacity={0}B)", capacity));
                if (!card.Format(ref interaction))
                {
                    Console.WriteLine("Failed to format the NTAG I2C");
                    ntagI2cLowLevel.PrintLastError();
                    return false;
                }
            }

            if (!card.IsWritable(ref interaction))
            {
                Console.WriteLine("The NTAG I2C can't be written");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            if (!quiet)
                Console.WriteLine("Card UID: " + BinConvert.ToHex(card.UID));

            if (!quiet)
                Console.WriteLine("Writing the card...");

            if (!card.Write(ref interaction))
            {
                Console.WriteLine("Failed to write the NTAG I2C");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            // The passthrough setup comes after the content write, leaving the tag ready for an
            // NFC reader to hand data over I2C, which GetOrWaitResponse then reads.
            if (!ntagI2cLowLevel.WriteConfiguration())
            {
                Console.WriteLine("Failed to configure the passthrough!");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            if (!ntagI2cLowLevel.EnablePassthroughNfcToI2c())
            {
                Console.WriteLine("Failed to enable the passthrough!");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            Console.WriteLine("SUCCESS! The NTAG I2C is ready");
            return true;
        }

        /// <summary>
        /// Loads the public keys, builds a NortaVexV2 reader on the tag, requires it to be
        /// formatted, reads it and, unless quiet, dumps what was read. It then checks that the
        /// card's keys match the supplied ones before checking the signature, so a key mismatch is
        /// reported without the signature check running.
        /// </summary>
        private static bool VerifyCard()
        {
            Interaction interaction = null;

            ReaderKeys keys = ReaderKeys.LoadFromFile(publicKeyFile, ref interaction);
            if (keys == null)
            {
                Console.WriteLine(string.Format("Failed to load the public keys from file \"{0}\"", publicKeyFile));
                return false;
            }

            NortaVexV2 card = NortaVexV2.CreateReader(new NtagI2cCardInterface(ntagI2cLowLevel), keys);
            if (card == null)
            {
                Console.WriteLine("The card is not supported");
                return false;
            }

            if (!quiet)
                Console.WriteLine("Card Type: " + card.GetDescription());

            uint capacity = 0;
            if (!card.IsFormatted(ref capacity, ref interaction))
            {
                Console.WriteLine("The card is not formatted");
                return false;
            }

            if (!quiet)
                Console.WriteLine(string.Format("The card is formatted, total capacity={0}B", capacity));

            if (!card.Read(ref interaction))
            {
                Console.WriteLine("The application failed to read the card");
                return false;
            }

            if (!quiet)
            {
                Console.WriteLine("Card UID: " + BinConvert.ToHex(card.UID));
                Console.WriteLine("Dumping card content:");
                card.Dump("\t");
            }

            if (!card.ReaderKeysMatch())
            {
                Console.WriteLine("The card's public keys doesn't match the ones provided");
                return false;
            }

            if (!card.VerifySignature())
            {
                Console.WriteLine("The signature stored in the card is invalid");
                return false;
            }

            Console.WriteLine("SUCCESS! The card is valid");
            return true;
        }

        /// <summary>
        /// Configures the tag once, then each cycle turns on NFC-to-I2C passthrough and polls the
        /// session status register every 20 ms until the SRAM-ready-for-I2C flag turns on. It then
        /// reads the TLV response and prints its tag, length, hex value and, when every byte is
        /// printable ASCII, its text. With loop false one response is read and true is returned;
        /// with loop true the cycle repeats and the method returns only on an error, with false.
        /// </summary>
        private static bool GetOrWaitResponse(bool loop)
        {
            // The configuration is written only once, before the loop; only the passthrough
            // direction is set again on each cycle.
            if (!ntagI2cLowLevel.WriteConfiguration())
            {
                Console.WriteLine("Failed to configure the NTAG I2C for passthrough mode!");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            // Each pass waits for one response; the closing while(loop) repeats it for
            // --wait-response.
            do
            {

                if (!ntagI2cLowLevel.EnablePassthroughNfcToI2c())
                {
                    Console.WriteLine("Failed to set the NTAG I2C in passthrough mode!");
                    ntagI2cLowLevel.PrintLastError();
                    return false;
                }

                // status_save is reset to 0 on every cycle, so the first reading with any flag set
                // counts as a change, including an SRAM-ready flag that is already on.
                byte status_save = 0;
                bool ready = false;

                while (!ready)
                {
                    byte status = 0;
                    if (!ntagI2cLowLevel.ReadSessionRegister(NS_REG, ref status))
                    {
                        Console.WriteLine("Failed to read the status of the NTAG I2C!");
                        ntagI2cLowLevel.PrintLastError();
                        return false;
                    }

                    // A trace line is printed and flags are acted on only when the byte differs
                    // from the previous reading, so a steady status produces no output.
                    if (status_save != status)
                    {
                        string trace = String.Format("NTAG I2C Status: {0:X02}", status);
                        // XOR keeps only the bits that changed: from 0x00 to 0x41 gives 0x41, so
                        // the trace reads "+I2cLocked +RfField" and passthrough is re-enabled
                        // because the RF field appeared.
                        byte changes = (byte)(status_save ^ status);
                        bool re_enable_passthrough = false;

                        if ((changes & NS_NDEF_DATA_READ) != 0)
                        {
                            if ((status & NS_NDEF_DATA_READ) != 0)
                                trace += " +NdefRead";
                            else
                                trace += " -NdefRead";
                        }

                        if ((changes & NS_I2C_LOCKED) != 0)
                        {
                            if ((status & NS_I2C_LOCKED) != 0)
                                trace += " +I2cLocked";
                            else
                                trace += " -I2cLocked";
                        }

                        if ((changes & NS_RF_LOCKED) != 0)
                        {
                            if ((status & NS_RF_LOCKED) != 0)
                            {
                                trace += " +RfLocked";
                            }
                            else
                            {
                                trace += " -RfLocked";
                                // When the RF side releases its lock, passthrough is switched back
                                // on, as it is below when an RF field appears; both are done once
                                // after the whole status byte has been decoded.
                                re_enable_passthrough = true;
                            }
                        }

                        if ((changes & NS_SRAM_I2C_READY) != 0)
                        {
                            if ((status & NS_SRAM_I2C_READY) != 0)
                            {
                                // Only this rising edge of SRAM-ready-for-I2C ends the polling
                                // loop; no other flag does.
                                ready = true;
                                trace += " +SRamI2cReady";
                            }
                            else
                                trace += " -SRamI2cReady";
                        }

                        if ((changes & NS_SRAM_RF_READY) != 0)
                        {
                            if ((status & NS_SRAM_RF_READY) != 0)
                                trace += " +SRamRfReady";
                            else
                                trace += " -SRamRfReady";
                        }

                        if ((changes & NS_EEPROM_WR_ERR) != 0)
                        {
                            if ((status & NS_EEPROM_WR_ERR) != 0)
                                trace += " +E2Error";
                            else
                                trace += " -E2Error";
                        }

                        if ((changes & NS_EEPROM_WR_BUSY) != 0)
                        {
                            if ((status & NS_EEPROM_WR_BUSY) != 0)
                                trace += " +E2Busy";
                            else
                                trace += " -E2Busy";
                        }

                        if ((changes & NS_RF_FIELD_PRESENT) != 0)
                        {
                            if ((status & NS_RF_FIELD_PRESENT) != 0)
                            {
                                trace += " +RfField";
                                re_enable_passthrough = true;
                            }
                            else
                                trace += " -RfField";
                        }

                        if (!quiet)
                            Console.WriteLine(trace);

                        // Saved before the passthrough call so that the next reading is compared
                        // with this status even if re-enabling fails and the method returns.
                        status_save = status;

                        if (re_enable_passthrough)
                        {
                            if (!ntagI2cLowLevel.EnablePassthroughNfcToI2c())
                            {
                                Console.WriteLine("Failed to re-set the NTAG I2C in passthrough mode!");
                                ntagI2cLowLevel.PrintLastError();
                                return false;
                            }
                        }
                    }

                    // Polling interval; the loop has no time limit and waits until the ready flag
                    // turns on or a register read fails.
                    Thread.Sleep(20);
                }

                if (ready)
                {
                    // A null TLV means the SRAM read failed; the low-level object's last error
                    // explains why.
                    TLV response = ntagI2cLowLevel.ReadResponse();
                    if (response == null)
                    {
                        Console.WriteLine("Failed to read the response from the NTAG I2C!");
                        ntagI2cLowLevel.PrintLastError();
                        return false;
                    }

                    Console.WriteLine(string.Format("Got a response: Tag={0:X02}, Length={1}", response.Tag, response.Length));

                    if (response.Length > 0)
                    {
                        Console.WriteLine(string.Format("\tValue={0}", BinConvert.ToHex(response.Value)));

                        // Bytes from 32 to 127 count as printable: value 48 65 6C 6C 6F prints as
                        // "Hello", while any byte like 0A or C3 stops the scan and suppresses the
                        // text line.
                        bool isPrintable = true;
                        string ascii = "";

                        for (int i = 0; i < response.Length; ++i)
                        {
                            if (response.Value[i] < 32 || response.Value[i] >= 128)
                            {
                                isPrintable = false;
                                break;
                            }

                            ascii += (char)response.Value[i];
                        }

                        if (isPrintable)
                        {
                            Console.WriteLine(string.Format("\tValue=\"{0}\"", ascii));
                        }
                    }
                }
            }
            while (loop);

            // Reached only when loop is false, after exactly one response was read and printed.
            return true;
        }

        /// <summary>
        /// Clears the session, switches passthrough to I2C-to-NFC, clears the pending response in
        /// SRAM, clears the session again and finally switches back to NFC-to-I2C. Each step
        /// returns false on failure, leaving the tag in the state the earlier steps reached.
        /// </summary>
        private static bool ReleaseCard()
        {
            if (!ntagI2cLowLevel.ClearSession())
            {
                Console.WriteLine("Failed to release the NTAG I2C session (1)!");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            if (!ntagI2cLowLevel.EnablePassthroughI2cToNfc())
            {
                Console.WriteLine("Failed to set the NTAG I2C in passthrough I2C->NFC!");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            if (!ntagI2cLowLevel.ClearResponse())
            {
                Console.WriteLine("Failed to clear the NTAG I2C's SRAM!");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            if (!ntagI2cLowLevel.ClearSession())
            {
                Console.WriteLine("Failed to release the NTAG I2C session (2)!");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            if (!ntagI2cLowLevel.EnablePassthroughNfcToI2c())
            {
                Console.WriteLine("Failed to set the NTAG I2C in passthrough I2C->NFC!");
                ntagI2cLowLevel.PrintLastError();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds ftdiDevices from the FTDI driver list and returns the device count, with
        /// ftdiDevices left null when the count is 0. Each node's serial number and description are
        /// fetched into fixed 16- and 64-byte buffers and cut at the first NUL.
        /// </summary>
        public static int EnumerateFtdiDevices()
        {
            ftdiDevices = null;
            uint deviceCount = 0;
            FTDI_FT422.FT_CreateDeviceInfoList(ref deviceCount);

            if (deviceCount > 0)
            {
                ftdiDevices = new FTDI.FT_DEVICE_INFO_NODE[deviceCount];

                for (uint i = 0; i < deviceCount; i++)
                {
                    FTDI.FT_DEVICE_INFO_NODE node = new FTDI.FT_DEVICE_INFO_NODE();
                    // Fixed sizes that FT_GetDeviceInfoDetail writes into, matching the 16- and
                    // 64-byte lengths decoded below.
                    byte[] serialNumber = new byte[16];
                    byte[] description = new byte[64];

                    FTDI_FT422.FT_GetDeviceInfoDetail(i, ref node.Flags, ref node.Type, ref node.ID, ref node.LocId, serialNumber, description, ref node.ftHandle);

                    node.SerialNumber = Encoding.ASCII.GetString(serialNumber, 0, 16);
                    node.Description = Encoding.ASCII.GetString(description, 0, 64);
                    // The ASCII decode keeps the whole buffer, so each string is cut at its first
                    // NUL to drop the terminator and trailing bytes.
                    node.SerialNumber = node.SerialNumber.Substring(0, node.SerialNumber.IndexOf("\0"));
                    node.Description = node.Description.Substring(0, node.Description.IndexOf("\0"));

                    ftdiDevices[i] = node;
                }
            }

            return (int)deviceCount;
        }

        /// <summary>
        /// Prints index, location ID in hex, description and serial number for each device; the
        /// index shown is the one -i accepts, and nothing is printed when no device is found.
        /// </summary>
        private static void ListInterfaces()
        {
            Program.EnumerateFtdiDevices();

            if (ftdiDevices == null)
                return;

            for (int i = 0; i < ftdiDevices.Length; i++)
            {
                Console.WriteLine("Interface Index {0}", i);
                Console.WriteLine("\tLocation=0x{0:X}", ftdiDevices[i].LocId);
                Console.WriteLine("\tDescription={0}", ftdiDevices[i].Description);
                Console.WriteLine("\tSerialNumber={0}", ftdiDevices[i].SerialNumber);
            }
        }

        /// <summary>
        /// Picks a location ID from -i or from the first enumerated device, opens it with
        /// FT_OpenEx, initialises it as FT4222 I2C master, and on success creates ntagI2cLowLevel
        /// with the chosen I2C address. It reads ftdiDevices, so EnumerateFtdiDevices must have run
        /// and found at least one device.
        /// </summary>
        private static bool OpenFtdiI2cMaster()
        {
            FTDI.FT_STATUS ft_status;
            uint locationId = 0;
            IntPtr ftdiHandle;
            int interfaceIndex;
            uint i2cBaud;
            FTDI_FT422.FT4222_STATUS ft4222_status;

            if (interfaceIndexOrLocation != null)
            {
                interfaceIndex = 0;
                // Anything that parses as a decimal int is taken as an index, so "1" selects
                // ftdiDevices[1]; only text that fails the int parse, such as "0x1011" or "A1",
                // goes to ParseHexUInt32 as a location ID, so a location written only in decimal
                // digits is read as an index.
                if (int.TryParse(interfaceIndexOrLocation, out interfaceIndex))
                {
                    Console.WriteLine("Interface Index set to " + interfaceIndex);
                    locationId = ftdiDevices[interfaceIndex].LocId;
                }
                else
                {
                    locationId = BinConvert.ParseHexUInt32(interfaceIndexOrLocation);
                }
            }
            else
            {
                locationId = ftdiDevices[0].LocId;
            }

            ftdiHandle = new IntPtr();
            Console.WriteLine("Opening Interface by Location=0x{0:X}", locationId);
            // Opening by location ID means the same device is reached whether it was picked by
            // index or by an explicit location.
            ft_status = FTDI_FT422.FT_OpenEx(locationId, FtOpenByLocation, ref ftdiHandle);

            if (ft_status != FTDI.FT_STATUS.FT_OK)
            {
                Console.WriteLine("Failed to open the FTDI interface ({0})", ft_status);
                return false;
            }

            // 400 is the default when --i2c-baudrate is absent; FT4222_I2CMaster_Init takes the
            // rate in kbps.
            i2cBaud = 400;
            if (i2cBaudrate != null && uint.TryParse(i2cBaudrate, out i2cBaud))
            {
                Console.WriteLine("I2C baudrate set to " + i2cBaud);
            }

            ft4222_status = FTDI_FT422.FT4222_I2CMaster_Init(ftdiHandle, i2cBaud);

            if (ft4222_status != FTDI_FT422.FT4222_STATUS.FT4222_OK)
            {
                Console.WriteLine("Failed to configure the FTDI interface as I2C master ({0})", ft4222_status);
                return false;
            }

            Console.WriteLine("FTDI interface opened and configured for I2C");
            // The address text is parsed with BinConvert.ParseUInt; without --i2c-address the tag
            // is addressed at 0x55.
            ntagI2cLowLevel = new NTAG_I2C(ftdiHandle, i2cAddress != null ? (UInt16)BinConvert.ParseUInt(i2cAddress) : (UInt16)0x55);
            return true;
        }

        /// <summary>
        /// Enumeration must come first because OpenFtdiI2cMaster reads ftdiDevices; zero devices or
        /// any open or init failure returns false, which Main turns into ExitConnectFailed.
        /// </summary>
        private static bool ConnectNtag()
        {
            if (Program.EnumerateFtdiDevices() == 0)
                return false;

            if (!OpenFtdiI2cMaster())
                return false;

            return true;
        }
    }
}
