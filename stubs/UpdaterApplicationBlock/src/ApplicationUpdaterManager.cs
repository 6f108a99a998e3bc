// Stand-in for the Updater Application Block (Microsoft.ApplicationBlocks.Updater): the updater itself.
// Its configuration is Microsoft.ApplicationBlocks.Updater.dll.config beside this assembly (appSettings
// "applicationId" and "manifestUri": a manifest file path, relative to this folder or absolute, or a URL).
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Xml;

namespace Microsoft.ApplicationBlocks.Updater
{
    /// <summary>
    /// Reads the update manifest named in the configuration, downloads the files of new manifests into
    /// downloader\&lt;applicationId&gt;\&lt;manifestId&gt;\ and activates them by copying them into the
    /// application folder. Activated manifest ids are kept in downloader\&lt;applicationId&gt;\applied.txt.
    /// </summary>
    public class ApplicationUpdaterManager
    {
        private string applicationId;
        private Uri manifestUri;
        private string appDir;

        public event DownloadStartedEventHandler DownloadStarted;
        public event DownloadProgressEventHandler DownloadProgress;
        public event DownloadCompletedEventHandler DownloadCompleted;
        public event DownloadErrorEventHandler DownloadError;
        public event ActivationInitializingEventHandler ActivationInitializing;
        public event ActivationStartedEventHandler ActivationStarted;
        public event ActivationInitializationAbortedEventHandler ActivationInitializationAborted;
        public event ActivationErrorEventHandler ActivationError;
        public event ActivationCompletedEventHandler ActivationCompleted;

        private ApplicationUpdaterManager(string applicationId, Uri manifestUri, string appDir)
        {
            this.applicationId = applicationId;
            this.manifestUri = manifestUri;
            this.appDir = appDir;
        }

        /// <summary>
        /// Returns an updater for the configured application; throws when the configuration is missing.
        /// </summary>
        public static ApplicationUpdaterManager GetUpdater()
        {
            string appDir = Path.GetDirectoryName(typeof(ApplicationUpdaterManager).Assembly.Location);
            string configFile = Path.Combine(appDir, "Microsoft.ApplicationBlocks.Updater.dll.config");

            XmlDocument config = new XmlDocument();
            config.Load(configFile);
            string applicationId = ReadSetting(config, "applicationId");
            string manifest = ReadSetting(config, "manifestUri");
            if (applicationId == null || manifest == null)
            {
                throw new InvalidOperationException("Updater configuration needs applicationId and manifestUri: " + configFile);
            }

            Uri uri;
            if (!Uri.TryCreate(manifest, UriKind.Absolute, out uri))
            {
                uri = new Uri(Path.GetFullPath(Path.Combine(appDir, manifest)));
            }
            return new ApplicationUpdaterManager(applicationId, uri, appDir);
        }

        private static string ReadSetting(XmlDocument config, string key)
        {
            XmlElement node = (XmlElement)config.SelectSingleNode("/configuration/appSettings/add[@key='" + key + "']");
            if (node == null || node.GetAttribute("value") == "")
            {
                return null;
            }
            return node.GetAttribute("value");
        }

        private string DownloaderDir
        {
            get { return Path.Combine(Path.Combine(appDir, "downloader"), applicationId); }
        }

        private string AppliedFile
        {
            get { return Path.Combine(DownloaderDir, "applied.txt"); }
        }

        /// <summary>
        /// Reads the manifest; returns it when it has not been activated yet, else an empty array.
        /// </summary>
        public Manifest[] CheckForUpdates()
        {
            XmlDocument doc = new XmlDocument();
            using (WebClient client = new WebClient())
            {
                doc.LoadXml(client.DownloadString(manifestUri));
            }

            XmlElement root = doc.DocumentElement;
            XmlNode descNode = root.SelectSingleNode("description");
            Manifest manifest = new Manifest(root.GetAttribute("id"), descNode == null ? "" : descNode.InnerText);

            XmlElement files = (XmlElement)root.SelectSingleNode("files");
            if (files != null)
            {
                manifest.FilesBase = new Uri(manifestUri, files.GetAttribute("base"));
                foreach (XmlElement file in files.SelectNodes("file"))
                {
                    manifest.Files.Add(file.GetAttribute("source"));
                }
            }

            if (File.Exists(AppliedFile)
                && Array.IndexOf(File.ReadAllLines(AppliedFile), manifest.ManifestId) >= 0)
            {
                return new Manifest[0];
            }
            return new Manifest[] { manifest };
        }

        /// <summary>
        /// Fetches the files of every manifest marked Apply into its download folder, raising
        /// DownloadStarted, DownloadProgress per file and DownloadCompleted, or DownloadError.
        /// </summary>
        public void Download(Manifest[] manifests, TimeSpan maxWait)
        {
            foreach (Manifest manifest in manifests)
            {
                if (!manifest.Apply)
                {
                    continue;
                }
                try
                {
                    if (DownloadStarted != null)
                    {
                        DownloadStarted(this, new DownloadStartedEventArgs(manifest));
                    }

                    string target = Path.Combine(DownloaderDir, manifest.ManifestId);
                    Directory.CreateDirectory(target);
                    long bytes = 0;
                    int count = 0;
                    using (WebClient client = new WebClient())
                    {
                        foreach (string source in manifest.Files)
                        {
                            string localFile = Path.Combine(target, source);
                            client.DownloadFile(new Uri(manifest.FilesBase, source), localFile);
                            bytes += new FileInfo(localFile).Length;
                            count++;
                            if (DownloadProgress != null)
                            {
                                DownloadProgress(this, new DownloadProgressEventArgs(manifest, count, manifest.Files.Count, bytes, bytes));
                            }
                        }
                    }

                    if (DownloadCompleted != null)
                    {
                        DownloadCompleted(this, new ManifestEventArgs(manifest));
                    }
                }
                catch (Exception ex)
                {
                    if (DownloadError != null)
                    {
                        DownloadError(this, new ManifestErrorEventArgs(manifest, ex));
                    }
                }
            }
        }

        /// <summary>
        /// Copies the downloaded files of every manifest marked Apply into the application folder,
        /// records the manifest as applied and removes its download folder.
        /// </summary>
        public void Activate(Manifest[] manifests)
        {
            foreach (Manifest manifest in manifests)
            {
                if (!manifest.Apply)
                {
                    continue;
                }
                string source = Path.Combine(DownloaderDir, manifest.ManifestId);
                if (ActivationInitializing != null)
                {
                    ActivationInitializing(this, new ManifestEventArgs(manifest));
                }
                if (!Directory.Exists(source))
                {
                    if (ActivationInitializationAborted != null)
                    {
                        ActivationInitializationAborted(this, new ManifestEventArgs(manifest));
                    }
                    continue;
                }
                try
                {
                    if (ActivationStarted != null)
                    {
                        ActivationStarted(this, new ManifestEventArgs(manifest));
                    }
                    foreach (string file in manifest.Files)
                    {
                        File.Copy(Path.Combine(source, file), Path.Combine(appDir, file), true);
                    }
                    File.AppendAllText(AppliedFile, manifest.ManifestId + Environment.NewLine);
                    Directory.Delete(source, true);

                    if (ActivationCompleted != null)
                    {
                        ActivationCompleted(this, new ActivationCompleteEventArgs(manifest));
                    }
                }
                catch (Exception ex)
                {
                    if (ActivationError != null)
                    {
                        ActivationError(this, new ManifestErrorEventArgs(manifest, ex));
                    }
                }
            }
        }
    }
}
