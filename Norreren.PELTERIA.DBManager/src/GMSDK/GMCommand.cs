using System;
using System.Collections;

namespace Norreren.PELTERIA.DBManager.GMSDK
{
    /// <summary>
    /// A named command with optional session ID, root attributes, data entries and a text value,
    /// turned into XML by GMAPIProxy.Execute.
    /// </summary>
    public class GMCommand
    {
        /// <summary>
        /// The name of the command.
        /// </summary>
        private string m_name;

        // The command value.
        private string m_value;

        /// <summary>
        /// -1 means no session; Execute leaves out the SessionID attribute for this value.
        /// </summary>
        private int m_sessionID = -1;

        /// <summary>
        /// This attributes of the command stored in a name/value hashtable.
        /// </summary>
        private Hashtable m_attributesTable;
        /// <summary>
        /// The additional data of the command stored in a name/value hashtable.
        /// </summary>
        private Hashtable m_dataTable;

        /// <summary>
        /// Creates a command with the given name.
        /// </summary>
        public GMCommand(string commandName)
        {
            m_name = commandName;
        }

        public GMCommand(string commandName,int sessionID)
        {
            m_name = commandName;
            m_sessionID = sessionID;
        }


        /// <summary>
        /// String representation of the name of the command.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Adds a command attribute.
        /// </summary>
        /// <param name="name">the name of the attribute being added.</param>
        /// <param name="value">the value of the attribute being added.</param>
        public void AddCommandAttribute(string name, string value)
        {
            if (m_attributesTable == null)
            {
                m_attributesTable = new Hashtable();
            }
            // Hashtable.Add throws ArgumentException on a duplicate name and ArgumentNullException
            // on a null name; a null value is allowed and later skipped by Execute.
            m_attributesTable.Add(name, value);
        }

        /// <summary>
        /// Adds a command additional data.
        /// </summary>
        /// <param name="name">the name of the data being added.</param>
        /// <param name="value">the value of the data being added.</param>
        public void AddCommandData(string name, string value)
        {
            if (m_dataTable == null)
            {
                m_dataTable = new Hashtable();
            }
            // Same rules as attributes: a duplicate name throws, and a null or empty value is
            // stored but not written to the XML.
            m_dataTable.Add(name, value);
        }

        #region public properties

        /// <summary>
        /// String represenation of the command value.
        /// </summary>
        public string Value
        {
            get
            {
                // Nothing sets m_value, so this always yields "" and Execute never writes root
                // text.
                if (m_value == null)
                {
                    m_value = "";
                }
                return m_value;
            }
        }

        public int SessionID
        {
            get  { return m_sessionID; }

        }


        /// <summary>
        /// A hashtable holding the command attributes.
        /// </summary>
        public Hashtable Attributes
        {
            get
            {
                // Created on demand so Execute can enumerate even when nothing was added.
                if (m_attributesTable == null)
                {
                    m_attributesTable = new Hashtable();
                }
                return m_attributesTable;
            }
        }
        /// <summary>
        /// A hashtable holding the command additional data.
        /// </summary>
        public Hashtable Data
        {
            get
            {
                if (m_dataTable == null)
                {
                    m_dataTable = new Hashtable();
                }
                return m_dataTable;
            }
        }
        #endregion //public properties
    }

}
