using System;

namespace Norreren.PELTERIA.ConfigurationManager
{
    /// <summary>Which process saved settings.pelteria: the console (UI) or the sync engine (SE).</summary>
    public enum ConfigurationSavedBy
    {
        UI,
        SE
    }

    public delegate void DelegateConfigurationSaved(object sender, ConfigurationSavedArgs e);

    /// <summary>Raised by ConfigurationMgr after each save.</summary>
    public class ConfigurationSavedArgs : EventArgs
    {
        public ConfigurationSavedArgs(ConfigurationSavedBy savedBy, bool isReviewMode)
        {
            SavedBy = savedBy;
            IsReviewMode = isReviewMode;
        }

        public ConfigurationSavedBy SavedBy { get; }
        public bool IsReviewMode { get; }
    }
}
