using System;

namespace VeldaNix.LibCs
{
	public static class Translatable
	{
		public static string GetTranslation(string MessageKey, string TranslationDefaultValue = "", string TranslationFile = "Translations")
		{
			string theAssemblyAndResourceName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + "." + TranslationFile;
			string result = TranslationDefaultValue;
			// Resources are read from the assembly holding this class, not the caller's; the base
			// name is that assembly's name plus TranslationFile, e.g. "VeldaNix.LibCs.Translations".
			System.Resources.ResourceManager theResourceManager = new System.Resources.ResourceManager(theAssemblyAndResourceName, System.Reflection.Assembly.GetExecutingAssembly());
			try
			{
				// Lookup uses the thread's CurrentCulture; a missing key returns null, which keeps
				// the default text.
				string theString = theResourceManager.GetString(MessageKey, System.Threading.Thread.CurrentThread.CurrentCulture);
				if (theString != null)
					result = theString;
			}
			catch (Exception) { }
			return result;
		}
	}
}
