/*
 * Picks the field map files for the Mup and Bop account types from the current thread's UI culture
 * when constructed, so a French or German culture gets its own contact and opportunity map files
 * under the install directory. PELTERIAAppSettings builds a fresh instance for each load and reads
 * the two paths through the properties at once, so a culture change takes effect on the next load.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;
using System.Threading;

namespace Norreren.PELTERIA.ConfigurationManager
{
    /// <summary>Contains the Application settings</summary>
    internal class BBConfig
    {
    
        #region Private Data

        /// <summary>Stores the private value for the property FieldmapPath</summary>
        private string m_pelteriaFieldMapPath = "";
        /// <summary>
        /// Path of the opportunity field map file, chosen in the constructor together with the
        /// contact path.
        /// </summary>
        private string m_pelteriaOpportunityFieldMapPath = "";

        #endregion

        #region constructor
        /// <summary>Default constructor</summary>
        public BBConfig()
        {
            // The UI culture is read only here, so changing it later does not alter the paths of
            // an existing instance.
            CultureInfo cultInfo = Thread.CurrentThread.CurrentUICulture;

            // Matching is by prefix of the culture name, so "fr-FR" and "fr-CA" both pick the
            // French files and "de-CH" picks the German ones. Any other name, including the
            // invariant culture's empty name, falls to the default pair.
            if (cultInfo.Name.StartsWith("fr"))
            {
                m_pelteriaFieldMapPath = Norreren.PELTERIA.Shared.GlobalUtils.getInstallDir() + "bbfrenchfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = Norreren.PELTERIA.Shared.GlobalUtils.getInstallDir() + "bbfrenchoppfieldmap.config";

            }
            else if (cultInfo.Name.StartsWith("de"))
            {
                m_pelteriaFieldMapPath = Norreren.PELTERIA.Shared.GlobalUtils.getInstallDir() + "bbgermanfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = Norreren.PELTERIA.Shared.GlobalUtils.getInstallDir() + "bbgermanoppfieldmap.config";
            }
            else
            {
                // Default pair, used for example when the culture is "en-US".
                m_pelteriaFieldMapPath = Norreren.PELTERIA.Shared.GlobalUtils.getInstallDir() + "bbfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = Norreren.PELTERIA.Shared.GlobalUtils.getInstallDir() + "bboppfieldmap.config";

            }
            
        }
        #endregion

        #region Public Properties

        /// <summary>Offline user's FieldmapPath .</summary>
        /// <value>FieldmapPath property gets/sets the value of the string field, FieldmapPath.</value>
        public string PELTERIAFieldMapPath
        {
            get 
            {
                return m_pelteriaFieldMapPath;
            }
            // A set value changes only this instance; the getters in PELTERIAAppSettings build a
            // new instance each time and read the value straight away.
            set { m_pelteriaFieldMapPath = value; }
        }

        /// <summary>Opportunity Offline user's FieldmapPath .</summary>
        /// <value>OpportunityFieldmapPath property gets/sets the value of the string field, FieldmapPath.</value>
        public string PELTERIAOpportunityFieldMapPath
        {
            get 
            {
                return m_pelteriaOpportunityFieldMapPath;
            }
            set { m_pelteriaOpportunityFieldMapPath = value; }
        }

        #endregion
    }
}
