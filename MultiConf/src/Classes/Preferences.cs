/*
 * Reads and writes program settings through AppConfig: the reader reset mode, the program language
 * and the splash-form flag. The reset mode is stored as an integer from the private
 * ReaderResetMode enum. Each reset query compares the stored number with one mode, and a missing
 * setting counts as reset on application demand.
 */
using System.Security;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;

namespace MultiConf.Classes
{
    public static class Preferences
    {
        const string ReaderResetRegistryKey = "ReaderReset";
        const string ProgramLanguageRegistryKey = "ProgramLanguage";

        public static bool ReaderResetByUser()
        {
            return GetIntegerValueFromRegistry((int)ReaderResetMode.reader_reset_user_demand);
        }

        public static int GetResetMode() {
            return AppConfig.ReadSettingInt(ReaderResetRegistryKey, (int)ReaderResetMode.reader_reset_app_demand);
        }
        public static bool ReaderResetOnApplicationDemand()
        {
            return GetIntegerValueFromRegistry((int)ReaderResetMode.reader_reset_app_demand);
        }

        public static bool ReaderResetAutomatic()
        {
            return GetIntegerValueFromRegistry((int)ReaderResetMode.reader_reset_automatic);
        }

        public static void SetReaderResetByUser()
        {
            AppConfig.WriteSettingInt(ReaderResetRegistryKey, (int)ReaderResetMode.reader_reset_user_demand);
        }

        public static void SetReaderResetOnApplicationDemand()
        {
            AppConfig.WriteSettingInt(ReaderResetRegistryKey, (int)ReaderResetMode.reader_reset_app_demand);
        }

        public static void SetReaderResetAutomatic()
        {
            AppConfig.WriteSettingInt(ReaderResetRegistryKey, (int)ReaderResetMode.reader_reset_automatic);
        }

        public static string GetProgramLanguage()
        {
            return AppConfig.ReadSettingString(ProgramLanguageRegistryKey, "");
        }

        public static void SetProgramLanguage(string lang)
        {
            AppConfig.WriteSettingString(ProgramLanguageRegistryKey, lang);
        }

        /// <summary>
        /// Returns true only when the stored number equals searchedValue. With stored values 0, 1
        /// or 2, exactly one of the three reset queries is true; any other number makes all three
        /// false, while GetResetMode still returns it.
        /// </summary>
        private static bool GetIntegerValueFromRegistry(int searchedValue, int defaultValue = (int)ReaderResetMode.reader_reset_app_demand, string registryKey = ReaderResetRegistryKey)
        {
            int value = AppConfig.ReadSettingInt(registryKey, defaultValue);

            if (value != searchedValue)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stored as a boolean under its own key; false when unset.
        /// </summary>
        public static bool HideSplashForm()
        {
            return AppConfig.ReadSettingBool("HideSplashForm", false);
        }

        /// <summary>
        /// Members take the implicit numbers 0 for user demand, 1 for application demand and 2 for
        /// automatic. These numbers are what gets stored, so reordering the members changes the
        /// meaning of saved settings.
        /// </summary>
        enum ReaderResetMode : int
        {
            reader_reset_user_demand,
            reader_reset_app_demand,
            reader_reset_automatic,
        }
    }
}
