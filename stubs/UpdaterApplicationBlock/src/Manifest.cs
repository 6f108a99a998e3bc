// Stand-in for the Updater Application Block (Microsoft.ApplicationBlocks.Updater): an update manifest.
using System;
using System.Collections;

namespace Microsoft.ApplicationBlocks.Updater
{
    /// <summary>
    /// One update read from a manifest file: its id, its description and the files it brings.
    /// </summary>
    public class Manifest
    {
        private string manifestId;
        private string description;
        private bool apply;
        internal Uri FilesBase;
        internal ArrayList Files = new ArrayList();

        internal Manifest(string manifestId, string description)
        {
            this.manifestId = manifestId;
            this.description = description;
        }

        public string ManifestId
        {
            get { return manifestId; }
        }

        public string Description
        {
            get { return description; }
        }

        /// <summary>Only manifests marked Apply are downloaded and activated.</summary>
        public bool Apply
        {
            get { return apply; }
            set { apply = value; }
        }
    }
}
