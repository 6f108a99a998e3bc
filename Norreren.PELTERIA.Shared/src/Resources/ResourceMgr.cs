using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace Norreren.PELTERIA.Shared.Resources
{
    /// <summary>
    /// The strings, images and icons of the product. Strings come from the plain text resource
    /// PELTERIAStrings[.culture].txt (key=value lines) embedded in this assembly; a culture without
    /// its own file falls back to the English one.
    /// </summary>
    public sealed class ResourceMgr
    {
        private const string STRINGS_RESOURCE = "PELTERIAStrings";
        private static Hashtable m_tables = new Hashtable();

        private ResourceMgr()
        {
        }

        /// <summary>The string of the key in the current UI culture, null when there is none.</summary>
        public static string getResourceString(string key)
        {
            return getString(key, System.Threading.Thread.CurrentThread.CurrentUICulture);
        }

        /// <summary>The string of the key in the culture, null when there is none.</summary>
        public static string getString(string key, CultureInfo culture)
        {
            for (CultureInfo c = culture; c != null; c = c.Parent)
            {
                Hashtable table = GetTable(c.Name);
                if (table != null && table.ContainsKey(key))
                {
                    return (string)table[key];
                }
                if (c.Name.Length == 0)
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>The image of that name (a blank placeholder of the product's size).</summary>
        public static Image getResourceImage(string name)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name + ".png");
            return (stream != null) ? new Bitmap(stream) : null;
        }

        /// <summary>The icon of that name (a blank placeholder).</summary>
        public static Icon getResourceIcon(string name)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name + ".ico");
            return (stream != null) ? new Icon(stream) : null;
        }

        private static Hashtable GetTable(string cultureName)
        {
            lock (m_tables.SyncRoot)
            {
                if (!m_tables.ContainsKey(cultureName))
                {
                    string resource = STRINGS_RESOURCE + (cultureName.Length > 0 ? "." + cultureName : "") + ".txt";
                    m_tables[cultureName] = LoadTable(resource);
                }
                return (Hashtable)m_tables[cultureName];
            }
        }

        private static Hashtable LoadTable(string resource)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
            if (stream == null)
            {
                return null;
            }
            Hashtable table = new Hashtable();
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int eq = line.IndexOf('=');
                    if (line.StartsWith("#") || eq <= 0)
                    {
                        continue;
                    }
                    table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
                }
            }
            return table;
        }
    }
}
