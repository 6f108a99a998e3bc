using System.Globalization;
using System.Threading;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.ConfigurationManager
{
    /// <summary>Field-map files of iPhone users, picked by UI culture as in BBConfig.</summary>
    internal class iPhoneConfig
    {
        public string PELTERIAFieldMapPath;
        public string PELTERIAOpportunityFieldMapPath;

        public iPhoneConfig()
        {
            CultureInfo cultInfo = Thread.CurrentThread.CurrentUICulture;
            string language = cultInfo.Name.StartsWith("fr") ? "french" : cultInfo.Name.StartsWith("de") ? "german" : "";
            PELTERIAFieldMapPath = GlobalUtils.getInstallDir() + "iphone" + language + "fieldmap.config";
            PELTERIAOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "iphone" + language + "oppfieldmap.config";
        }
    }
}
