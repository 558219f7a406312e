using System;
using System.Collections.Generic;
using System.Net;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.Mk2Link;

namespace SmartReaderUdpSend
{
	class Program
	{
		const string ProgName = "smartreader-udp-send";

		enum Mode
		{
			None = 0,
			Version,
			Usage,
			Action
		};

		static IPAddress targetAddress = null;
		static ushort targetPort = Mk2NetworkUdp.DefaultDevicePort;

		/// <summary>
		/// Set only when the first non-option word matches a tag name, at which point HasPayload
		/// also becomes true.
		/// </summary>
		static Mk2Protocol.HostToDeviceTag SendTag;
		static bool SendChecksum = true;
		/// <summary>
		/// Stays null when no DATA word follows ACTION; when several follow, each overwrites the
		/// last, so the final one is sent.
		/// </summary>
		static byte[] SendData;
		static byte[] MacAddress = null;
		static byte[] Sequence = null;

		static bool HasPayload = false;
		static bool HasIndex = false;
		/// <summary>
		/// Read only when HasIndex is set; a value that byte.TryParse rejects, such as 300, leaves
		/// Index at 0 while HasIndex is still set.
		/// </summary>
		static byte Index = 0;

		/// <summary>
		/// Stays None until an ACTION word, -h or -V is seen, which is why an empty command line
		/// fails with "No ACTION specified".
		/// </summary>
		static Mode mode = Mode.None;

		#region Initialization

		static void Version()
		{
			Console.WriteLine("{0} version {1}", ProgName, AppInfo.Version);
		}

		static void Usage()
		{
			Console.WriteLine("Usage:");
			Console.WriteLine("  smartreader-udp-send ACTION [OPTIONS]");
			Console.WriteLine();

			Console.WriteLine("ACTIONS:");
			Console.WriteLine("   GetGlobalStatus");
			Console.WriteLine("   GetDeviceName");
			Console.WriteLine("   GetDeviceCapabilities");
			Console.WriteLine("   GetDeviceSerialNumber");
			Console.WriteLine("   ReadInputs");
			Console.WriteLine("   SetRuntimeMode <DATA>");
			Console.WriteLine("   SetBuzzer <DATA>");
			Console.WriteLine();

			Console.WriteLine("OPTIONS:");
			Console.WriteLine("  --port=<PORT> (-p)");
			Console.WriteLine("      Set device UDP port (default is {0})", Mk2NetworkUdp.DefaultDevicePort);
			Console.WriteLine("  --address <xxx.xxx.xxx.xxx> (-a)");
			Console.WriteLine("      Set device IP address");
			Console.WriteLine("  --broadcast (-b)");
			Console.WriteLine("      Use broadcast IP address");
			Console.WriteLine("  --device=<serial number> (-d)");
			Console.WriteLine("      Set device serial number (MAC address)");
			Console.WriteLine("  --sequence=<sequence> (-s)");
			Console.WriteLine("  --checksum=<true|false> (-c)");
			Console.WriteLine("  --verbose");
			Console.WriteLine();
		}

		/// <summary>
		/// Prints the reason and returns false on the first bad input. Options are read first, then
		/// positional words, then the Action-only checks. Because -V and -h return at once, later
		/// options and all validation are skipped.
		/// </summary>
		static bool ParseArgs(string[] args)
		{
			int c;
			bool broadcast = false;
			string address = null;
			string device = null;
			string sequence = null;

			List<LongOpt> opts = new List<LongOpt>();
			opts.Add(new LongOpt("port", Argument.Required, null, 'p'));
			opts.Add(new LongOpt("address", Argument.Required, null, 'a'));
			opts.Add(new LongOpt("broadcast", Argument.No, null, 'b'));
			opts.Add(new LongOpt("device", Argument.Required, null, 'd'));
			opts.Add(new LongOpt("sequence", Argument.Required, null, 's'));
			opts.Add(new LongOpt("checksum", Argument.Required, null, 'c'));
			opts.Add(new LongOpt("index", Argument.Required, null, 'i'));
			opts.Add(new LongOpt("version", Argument.No, null, 'V'));
			opts.Add(new LongOpt("verbose", Argument.Maybe, null, 'v'));
			opts.Add(new LongOpt("quiet", Argument.No, null, 'q'));
			opts.Add(new LongOpt("help", Argument.No, null, 'h'));

			// The short spec also accepts -t, which no case handles, so it falls to default and
			// fails.
			Getopt getopt = new Getopt(ProgName, args, "p:a:bd:s:c:i:t:Vv::qh", opts.ToArray());
			getopt.Opterr = true;
			while ((c = getopt.getopt()) != -1)
			{
				string arg = getopt.Optarg;

				switch (c)
				{
					case 'p':
						// TryParse rejects anything outside 0 to 65535, so 70000 fails here
						// instead of wrapping.
						if (!ushort.TryParse(arg, out targetPort))
						{
							Console.WriteLine("Port is invalid");
							return false;
						}
						break;

					case 'a':
						address = arg;
						break;

					case 'b':
						broadcast = true;
						break;

					case 'd':
						device = arg;
						break;

					case 's':
						sequence = arg;
						break;

					case 'c':
						SendChecksum = StrUtils.ReadBoolean(arg);
						break;

					case 'i':
						byte.TryParse(arg, out Index);
						HasIndex = true;
						break;

					case 'V':
						mode = Mode.Version;
						return true;

					case 'h':
						mode = Mode.Usage;
						return true;

					case 'q':
						Logger.ConsoleLevel = Logger.Level.None;
						break;

					case 'v':
						// A bare -v gives Full logging, while --verbose=LEVEL maps the text
						// through StringToLevel.
						if (arg != null)
						{
							Logger.ConsoleLevel = Logger.StringToLevel(arg);
						}
						else
						{
							Logger.ConsoleLevel = Logger.Level.Full;
						}
						break;

					default:
						Console.WriteLine("Invalid argument on command line");
						return false;
				}
			}

			// Getopt moves the words that are not options after them: ACTION and DATA start at Optind.
			args = getopt.Argv;
			for (int i = getopt.Optind; i < args.Length; i++)
			{
				// Words beginning with "-" are skipped here, so a stray "-" is ignored rather than
				// taken as ACTION or DATA.
				if (!args[i].StartsWith("-"))
				{
					// The first remaining word is the ACTION; every word after it is treated as
					// hex DATA.
					if (!HasPayload)
					{
						if (!Mk2Protocol.GetHostToDeviceTagValue(args[i], out SendTag))
						{
							Console.WriteLine("Invalid ACTION on command line");
							return false;
						}

						HasPayload = true;
						mode = Mode.Action;
					}
					else
					{
						try
						{
							SendData = BinConvert.HexToBytes(args[i]);
						}
						catch
						{
							Console.WriteLine("Invalid DATA on command line");
							return false;
						}
					}
				}
			}

			if (mode == Mode.None)
			{
				Console.WriteLine("No ACTION specified");
				return false;
			}

			if (mode == Mode.Action)
			{
				// Exactly one target must be given: an address or the broadcast flag, never both
				// and never neither.
				if (address == null && !broadcast)
				{
					Console.WriteLine("Please specify an address or set the broadcast flag");
					return false;
				}

				if (address != null && broadcast)
				{
					Console.WriteLine("Please specify either an address or set the broadcast flag, not both");
					return false;
				}

				// In broadcast mode targetAddress stays null, and Main relies on that null to
				// choose the port-only Sender.
				if ((address != null) && !IPAddress.TryParse(address, out targetAddress))
				{
					Console.WriteLine("Invalid address");
					return false;
				}

				if (device != null)
				{
					try
					{
						MacAddress = BinConvert.HexToBytes(device);
					}
					catch
					{
						MacAddress = null;
					}

					// A MAC must decode to exactly 6 bytes, for example 12 hex digits such as
					// 001122334455; a string that fails to decode is reset to null above, so both
					// cases give the same message.
					if ((MacAddress == null) || MacAddress.Length != 6)
					{
						Console.WriteLine("Invalid device (must be a valid MAC address)");
						return false;
					}
				}

				if (sequence != null)
				{
					try
					{
						Sequence = BinConvert.HexToBytes(sequence);
					}
					catch
					{
						Sequence = null;
					}

					// The sequence must decode to exactly 8 bytes, which is 16 hex digits.
					if ((Sequence == null) || Sequence.Length != 8)
					{
						Console.WriteLine("Invalid sequence (must be a 8-byte hex value)");
						return false;
					}
				}
			}

			return true;
		}

		#endregion

		#region Main

		static int Main(string[] args)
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

			if (mode == Mode.Version)
			{
				Version();
				return 0;
			}

			// Prepare the query block

			Mk2Protocol.HostToDeviceBlock query = new Mk2Protocol.HostToDeviceBlock(Mk2Protocol.BlockType.I);

			// The MAC and sequence are set on the block only when they were given on the command
			// line.
			if (MacAddress != null)
				query.SetMacAddress(MacAddress);

			if (Sequence != null)
				query.SetSequence(Sequence);

			query.SendChecksum = SendChecksum;

			// In Action mode HasPayload is always true; HasIndex selects the SetValue overload
			// that also takes the index byte.
			if (HasPayload)
			{
				if (HasIndex)
					query.SetValue(SendTag, Index, SendData);
				else
					query.SetValue(SendTag, SendData);
			}

			// Send the query

			Mk2NetworkUdp.Sender sender;

			// A null address here means broadcast was chosen, so only the port is passed to the
			// Sender.
			if (targetAddress == null)
			{
				sender = new Mk2NetworkUdp.Sender(targetPort);
			}
			else
			{
				sender = new Mk2NetworkUdp.Sender(targetAddress, targetPort);
			}

			sender.Send(query);

			return 0;
		}

		#endregion

	}
}
