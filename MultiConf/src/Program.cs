/*
 * Reads the command line and opens either the main window or the simple window, returning the
 * process exit code. The UI culture and visual styles are set before parsing, so an error box
 * raised while parsing already uses them. Options are read one at a time through Getopt. Leftover
 * words become the single project file. A bad option or a missing value ends the run with 1, shown
 * on the console and in a box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using MultiConf.Classes;
using MultiConf.Forms;
using VeldaNix.LibCs;

namespace MultiConf
{
	public static class Program
	{
		const string ProgName = "MultiConf";

		static void Usage()
		{
			Console.WriteLine("Usage:");
			Console.WriteLine("  {0} [--products=FILE] [--registers] [PROJECT.multiconf]", ProgName);
			Console.WriteLine("      Opens the main window (with the project if one is given).");
			Console.WriteLine("  {0} --simple|--autorun [--products=FILE] [--mode=MODE] [--device=DEVICE] [--pin=PIN] [PROJECT.multiconf]", ProgName);
			Console.WriteLine("      Writes the project into a reader from a small window; --autorun starts at once");
			Console.WriteLine("      and closes when done. nortavex-erase and nortavex-read need no project.");
			Console.WriteLine("Options:");
			Console.WriteLine("  -c, --products=FILE   products file (default: conf/multiconf-products.xml)");
			Console.WriteLine("  -r, --registers       opens the register window at start");
			Console.WriteLine("  -s, --simple          simple window, interactive");
			Console.WriteLine("  -a, --autorun         simple window, runs by itself");
			Console.WriteLine("  -m, --mode=MODE       pcsc, rdr-hid, bluetooth-le, rdr-serial, rdr-telnet, osdp-serial, nortavex-v1...");
			Console.WriteLine("  -d, --device=DEVICE   reader name, port or address");
			Console.WriteLine("  -p, --pin=PIN         user PIN or password of the reader");
			Console.WriteLine("  -h, --help            this text");
		}

		/// <summary>
		/// Reports a command line error on the console and in a box; %s in the text takes the
		/// detail.
		/// </summary>
		static void CommandLineFailure(string text, string detail)
		{
			// A null detail leaves the text unchanged, so any %s in it stays visible.
			string message = (detail == null) ? text : text.Replace("%s", detail);
			Console.Error.WriteLine(message);
			MessageBox.Show(message, ProgName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Applies the language chosen in the preferences ("" for the system's) to the program's
		/// texts.
		/// </summary>
		public static void SetLanguage()
		{
			string language = Preferences.GetProgramLanguage();
			// A null or empty language falls back to the installed UI culture; a name the system
			// does not know makes the CultureInfo constructor throw.
			CultureInfo culture = string.IsNullOrEmpty(language) ? CultureInfo.InstalledUICulture : new CultureInfo(language);
			Thread.CurrentThread.CurrentUICulture = culture;
			// The thread and Translation both receive the same culture, so their texts follow one
			// language.
			Translation.Culture = culture;
		}

		[STAThread]
		public static int Main(string[] args)
		{
			string productsFilename = null;
			string projectFilename = null;
			bool showRegisters = false;
			SimpleForm.SimpleRunMode runMode = SimpleForm.SimpleRunMode.None;
			ProjectFile.Mode actionMode = ProjectFile.Mode.None;
			string deviceName = null;
			string userPinOrPassword = null;

			List<LongOpt> opts = new List<LongOpt>();
			opts.Add(new LongOpt("products", LongOpt.Argument.Required, null, 'c'));
			opts.Add(new LongOpt("registers", LongOpt.Argument.No, null, 'r'));
			opts.Add(new LongOpt("simple", LongOpt.Argument.No, null, 's'));
			opts.Add(new LongOpt("autorun", LongOpt.Argument.No, null, 'a'));
			opts.Add(new LongOpt("mode", LongOpt.Argument.Required, null, 'm'));
			opts.Add(new LongOpt("device", LongOpt.Argument.Required, null, 'd'));
			opts.Add(new LongOpt("pin", LongOpt.Argument.Required, null, 'p'));
			opts.Add(new LongOpt("help", LongOpt.Argument.No, null, 'h'));

			SetLanguage();
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// In the short option string, a letter followed by ':' takes a value; these are
			// exactly the long options marked Required, and each long option returns its short
			// letter.
			Getopt g = new Getopt(ProgName, args, "c:rsam:d:p:h", opts.ToArray());
			// Getopt prints nothing itself; the default branch below reports the error in its own
			// words.
			g.Opterr = false;
			int option;
			while ((option = g.getopt()) != -1)
			{
				string arg = g.Optarg;
				switch (option)
				{
					case 'c':
						productsFilename = arg;
						break;
					case 'r':
						showRegisters = true;
						break;
					case 's':
						runMode = SimpleForm.SimpleRunMode.Interactive;
						break;
					case 'a':
						runMode = SimpleForm.SimpleRunMode.Autorun;
						break;
					case 'm':
						actionMode = ProjectFile.ModeFromText(arg);
						// ModeFromText returns None for text it does not know, so an unknown mode
						// ends the run.
						if (actionMode == ProjectFile.Mode.None)
						{
							CommandLineFailure(Translations.BadArgument, arg);
							return 1;
						}
						break;
					case 'd':
						deviceName = arg;
						break;
					case 'p':
						userPinOrPassword = arg;
						break;
					case 'h':
						Usage();
						// Help prints the usage and exits with 0 before any window opens.
						return 0;
					default:
						// An option that lacks its value, or one that is not known
						string word = g.Argv[g.Optind - 1];
						// A nonzero Optopt names the option that failed; its position in "cmdp"
						// picks the placeholder from the array below. For example, "-m" with no
						// value gives 'm' at index 1, and the message shows "-m MODE". Any other
						// letter gives -1 and is reported as an unknown argument.
						int expected = (g.Optopt == 0) ? -1 : "cmdp".IndexOf((char)g.Optopt);
						if (expected >= 0)
							CommandLineFailure(Translations.CommandLineError, word + " " + new string[] { "FILE", "MODE", "DEVICE", "PIN" }[expected]);
						else
							CommandLineFailure(Translations.BadArgument, word);
						return 1;
				}
			}

			string[] rest = g.Argv;
			for (int i = g.Optind; i < rest.Length; i++)
			{
				// Only one project file is accepted, so a second leftover word is an error.
				if (projectFilename != null)
				{
					CommandLineFailure(Translations.BadArgument, rest[i]);
					return 1;
				}
				projectFilename = rest[i];
			}

			if (runMode == SimpleForm.SimpleRunMode.None)
			{
				// The splash window is shown unless the preferences hide it.
				Application.Run(new MainForm(productsFilename, projectFilename, !Preferences.HideSplashForm(), showRegisters));
			}
			else
			{
				// The simple window needs a project, except for the NortaVex erase and read modes,
				// which run without one.
				if (projectFilename == null && actionMode != ProjectFile.Mode.NortaVexErase && actionMode != ProjectFile.Mode.NortaVexRead)
				{
					CommandLineFailure(Translations.MissingParameters, null);
					return 1;
				}
				Application.Run(new SimpleForm(runMode, productsFilename, projectFilename, actionMode, deviceName, userPinOrPassword));
			}
			// Application.Run returns only after its form closes, so 0 is the exit code for a
			// normal end.
			return 0;
		}
	}
}
