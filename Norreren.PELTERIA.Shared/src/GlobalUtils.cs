using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.Shared
{
    /// <summary>
    /// Helpers used by every part: install directory, registry, event log, message boxes, dates.
    /// </summary>
    public sealed class GlobalUtils
    {
        /// <summary>The date format of the PELTERIA server (MWare).</summary>
        public const string MWARE_DATE_FORMAT = "yyyyMMdd HH:mm:ss";

        private GlobalUtils()
        {
        }

        /// <summary>
        /// The directory of the running PELTERIA assemblies, ending with a directory separator.
        /// </summary>
        public static string getInstallDir()
        {
            string dir = Path.GetDirectoryName(typeof(GlobalUtils).Assembly.Location);
            if (!dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                dir += Path.DirectorySeparatorChar;
            }
            return dir;
        }

        /// <summary>The logger configuration file in the install directory.</summary>
        public static string GetLoggerConfigFilePath()
        {
            return getInstallDir() + Constants.PELTERIA_LOGGER_CONFIG_FILE;
        }

        /// <summary>The application name stored at install time, "Handheld Contact" when none is stored.</summary>
        public static string GetPELTERIAApplicationName()
        {
            object appName = getRegistryValue(Constants.PELTERIA_REGISTRY_KEY, Constants.PELTERIA_REGISTRY_VALUE_APPLICATION_NAME);
            return (appName != null) ? appName.ToString() : "Handheld Contact";
        }

        /// <summary>
        /// Writes to the PELTERIA event log; a failing event log does not stop the caller.
        /// </summary>
        public static void WriteToApplicationLog(string message, EventLogEntryType type)
        {
            try
            {
                if (!EventLog.SourceExists(Constants.PELTERIA_APPLICATION_LOG_SOURCE))
                {
                    EventLog.CreateEventSource(Constants.PELTERIA_APPLICATION_LOG_SOURCE, Constants.PELTERIA_APPLICATION_LOG_NAME);
                }
                EventLog.WriteEntry(Constants.PELTERIA_APPLICATION_LOG_SOURCE, message, type);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Reads a value under HKEY_LOCAL_MACHINE; null when the key or value is missing.</summary>
        public static object getRegistryValue(string key, string name)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key))
            {
                return (regKey != null) ? regKey.GetValue(name) : null;
            }
        }

        /// <summary>Reads a value from the machine's native (64-bit) view of HKEY_LOCAL_MACHINE.</summary>
        public static object getLMRegistryValue(string key, string name)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (RegistryKey regKey = baseKey.OpenSubKey(key))
            {
                return (regKey != null) ? regKey.GetValue(name) : null;
            }
        }

        /// <summary>Writes a value under HKEY_LOCAL_MACHINE, creating the key when missing.</summary>
        public static void setRegistryValue(string key, string name, object value)
        {
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
            {
                regKey.SetValue(name, value);
            }
        }

        /// <summary>The text of the object, "" for null.</summary>
        public static string returnIfExists(object value)
        {
            return (value != null) ? value.ToString() : "";
        }

        /// <summary>Removes the characters XML 1.0 does not allow.</summary>
        public static string NormalizeStringForXML(string text)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c == '\t' || c == '\n' || c == '\r' || (c >= 0x20 && c <= 0xFFFD))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        public static void Message(string text)
        {
            Message(text, GetPELTERIAApplicationName(), MessageBoxIcon.Information);
        }

        public static void Message(string text, MessageBoxIcon icon)
        {
            Message(text, GetPELTERIAApplicationName(), icon);
        }

        public static void Message(string text, string caption, MessageBoxIcon icon)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, icon);
        }

        public static DialogResult Dialog(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, GetPELTERIAApplicationName(), buttons, icon);
        }

        /// <summary>Opens a URL or file with its default program.</summary>
        public static void ProcessStart(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                WriteToApplicationLog("Cannot open " + url + ": " + ex.Message, EventLogEntryType.Warning);
            }
        }

        /// <summary>Parses a date sent by the PELTERIA server (MWARE_DATE_FORMAT or any date text).</summary>
        public static DateTime ConvertFromACTDateFormat(string date)
        {
            DateTime result;
            if (DateTime.TryParseExact(date, MWARE_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return DateTime.Parse(date);
        }

        /// <summary>Turns a date text (DateTime.ToString of this culture) into the server's format.</summary>
        public static string ConvertToMWareDateFormat(string date)
        {
            return DateTime.Parse(date).ToString(MWARE_DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>False for DateTime.MinValue and the placeholder date.</summary>
        public static bool IsDateSet(DateTime date)
        {
            return date > DBConstants.PLACEHOLDER_DATETIME;
        }

        /// <summary>
        /// Deletes the files matching the pattern that are older than ConfigDataValues.KeepFilesNDays.
        /// Returns true when a file was deleted.
        /// </summary>
        public static bool RemoveFilesOlderThenNDays(string directory, string pattern)
        {
            bool deleted = false;
            int days = ConfigDataValues.KeepFilesNDays;
            if (days < 0 || !Directory.Exists(directory))
            {
                return false;
            }
            DateTime limit = DateTime.Now.AddDays(-days);
            foreach (string file in Directory.GetFiles(directory, pattern))
            {
                if (File.GetLastWriteTime(file) < limit)
                {
                    File.Delete(file);
                    deleted = true;
                }
            }
            return deleted;
        }

        public static bool IsEmailAddress(string text)
        {
            return text != null && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public static bool isNumeric(string text)
        {
            int value;
            return int.TryParse(text, out value);
        }

        /// <summary>The messages of the exception and its inner exceptions.</summary>
        public static string GetInnerExceptions(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ---> ");
                }
                sb.Append(e.Message);
            }
            return sb.ToString();
        }

        /// <summary>True when the DB field name is a real field, not the "do not map" entry.</summary>
        public static bool IsMapped(string dbName)
        {
            return dbName != null && dbName != ""
                && dbName != ResourceUtils.getDoNotMapString()
                && dbName != ResourceUtils.getDoNotMapOldString();
        }

        /// <summary>
        /// Makes sure the update download location (install dir\downloader\PELTERIA) exists before
        /// the update check looks into it.
        /// </summary>
        public static void ReplaceLocation()
        {
            Directory.CreateDirectory(Path.Combine(Path.Combine(getInstallDir(), "downloader"), "PELTERIA"));
        }

        /// <summary>The account type named by the server (names as in AccountTypeName, any case).</summary>
        public static AccountTypeName GetAccountTypeName(string name)
        {
            return (AccountTypeName)Enum.Parse(typeof(AccountTypeName), name.Trim(), true);
        }

        /// <summary>The server's SecurityPurchased text: true only for "true" (any case).</summary>
        public static bool GetSecurityPurchased(string text)
        {
            bool purchased;
            return bool.TryParse(text.Trim(), out purchased) && purchased;
        }
    }
}
