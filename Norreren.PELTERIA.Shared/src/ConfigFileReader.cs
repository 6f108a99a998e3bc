using System.Xml;

namespace Norreren.PELTERIA.Shared
{
    /// <summary>
    /// Reads and adds the appSettings (&lt;add key="" value="" /&gt;) of a *.dll.config file.
    /// </summary>
    public class ConfigFileReader
    {
        private string m_path;
        private XmlDocument m_doc = new XmlDocument();

        /// <summary>Loads the file; a missing or unreadable file throws.</summary>
        public ConfigFileReader(string path)
        {
            m_path = path;
            m_doc.XmlResolver = null;
            m_doc.Load(path);
        }

        /// <summary>The value of the key, null when the key is missing.</summary>
        public string this[string key]
        {
            get
            {
                XmlElement add = FindKey(key);
                return (add != null) ? add.GetAttribute("value") : null;
            }
        }

        /// <summary>Adds the key (or sets its value) and saves the file.</summary>
        public void AddKey(string key, string value)
        {
            XmlElement add = FindKey(key);
            if (add == null)
            {
                XmlNode appSettings = m_doc.SelectSingleNode("/configuration/appSettings");
                if (appSettings == null)
                {
                    appSettings = m_doc.DocumentElement.AppendChild(m_doc.CreateElement("appSettings"));
                }
                add = (XmlElement)appSettings.AppendChild(m_doc.CreateElement("add"));
                add.SetAttribute("key", key);
            }
            add.SetAttribute("value", value);
            m_doc.Save(m_path);
        }

        private XmlElement FindKey(string key)
        {
            foreach (XmlElement add in m_doc.SelectNodes("/configuration/appSettings/add"))
            {
                if (add.GetAttribute("key") == key)
                {
                    return add;
                }
            }
            return null;
        }
    }
}
