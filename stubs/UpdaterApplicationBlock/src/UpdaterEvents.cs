// Stand-in for the Updater Application Block (Microsoft.ApplicationBlocks.Updater): event arguments and handlers.
using System;

namespace Microsoft.ApplicationBlocks.Updater
{
    public delegate void DownloadStartedEventHandler(object sender, DownloadStartedEventArgs e);
    public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);
    public delegate void DownloadCompletedEventHandler(object sender, ManifestEventArgs e);
    public delegate void DownloadErrorEventHandler(object sender, ManifestErrorEventArgs e);
    public delegate void ActivationInitializingEventHandler(object sender, ManifestEventArgs e);
    public delegate void ActivationStartedEventHandler(object sender, ManifestEventArgs e);
    public delegate void ActivationInitializationAbortedEventHandler(object sender, ManifestEventArgs e);
    public delegate void ActivationErrorEventHandler(object sender, ManifestErrorEventArgs e);
    public delegate void ActivationCompletedEventHandler(object sender, ActivationCompleteEventArgs e);

    public class ManifestEventArgs : EventArgs
    {
        private Manifest manifest;

        public ManifestEventArgs(Manifest manifest)
        {
            this.manifest = manifest;
        }

        public Manifest Manifest
        {
            get { return manifest; }
        }
    }

    public class DownloadStartedEventArgs : ManifestEventArgs
    {
        public DownloadStartedEventArgs(Manifest manifest) : base(manifest)
        {
        }
    }

    public class ActivationCompleteEventArgs : ManifestEventArgs
    {
        public ActivationCompleteEventArgs(Manifest manifest) : base(manifest)
        {
        }
    }

    public class ManifestErrorEventArgs : ManifestEventArgs
    {
        private Exception exception;

        public ManifestErrorEventArgs(Manifest manifest, Exception exception) : base(manifest)
        {
            this.exception = exception;
        }

        public Exception Exception
        {
            get { return exception; }
        }
    }

    public class DownloadProgressEventArgs : ManifestEventArgs
    {
        private int filesTransferred;
        private int filesTotal;
        private long bytesTransferred;
        private long bytesTotal;

        public DownloadProgressEventArgs(Manifest manifest, int filesTransferred, int filesTotal,
            long bytesTransferred, long bytesTotal) : base(manifest)
        {
            this.filesTransferred = filesTransferred;
            this.filesTotal = filesTotal;
            this.bytesTransferred = bytesTransferred;
            this.bytesTotal = bytesTotal;
        }

        public int FilesTransferred { get { return filesTransferred; } }
        public int FilesTotal { get { return filesTotal; } }
        public long BytesTransferred { get { return bytesTransferred; } }
        public long BytesTotal { get { return bytesTotal; } }
    }
}
