using System;
using System.Runtime.InteropServices;

namespace VeldaNix.SmartReader
{
	/// <summary>
	/// The native reader simulator library (iwm2_simulator.dll) that the template test runs on.
	/// Where the library is missing the calls throw DllNotFoundException.
	/// </summary>
	public static class Iwm2Simulator
	{
		[DllImport("iwm2_simulator.dll", EntryPoint = "IWM2_Simulator_Init")]
		public static extern int IWM2_Simulator_Init();

		[DllImport("iwm2_simulator.dll", EntryPoint = "IWM2_Simulator_VersionString")]
		static extern IntPtr VersionString();

		public static string IWM2_Simulator_VersionString()
		{
			return Marshal.PtrToStringAnsi(VersionString());
		}
	}
}

// Namespaces that some files import without using anything from them.
namespace VeldaNix.SmartReader.NortaVexV1
{
	internal static class MultiConfNamespaceAnchor { }
}

namespace VeldaNix.SmartReader.Simulator
{
	internal static class MultiConfNamespaceAnchor { }
}
