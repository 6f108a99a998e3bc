using System.Globalization;
using System.Threading;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.ConfigurationManager
{
    /// <summary>Field-map files of WM users, picked by UI culture as in BBConfig.</summary>
    internal class WMConfig
    {
        public string PELTERIAFieldMapPath;
        public string PELTERIAOpportunityFieldMapPath;

        public WMConfig()
        {
            CultureInfo cultInfo = Thread.CurrentThread.CurrentUICulture;
            string language = cultInfo.Name.StartsWith("fr") ? "french" : cultInfo.Name.StartsWith("de") ? "german" : "";
            PELTERIAFieldMapPath = GlobalUtils.getInstallDir() + "wm" + language + "fieldmap.config";
            PELTERIAOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "wm" + language + "oppfieldmap.config";
        }
    }
}
