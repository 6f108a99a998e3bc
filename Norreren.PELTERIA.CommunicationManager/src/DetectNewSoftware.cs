/*
 * Checks for software updates through the application updater block, downloads and activates any
 * manifests it finds, and tells the user about new versions with a taskbar popup, an optional
 * modal form and an optional email alert. The constructors and check methods subscribe the
 * updater's download and activation events to handlers in this class. updater_DownloadCompleted
 * counts finished manifests in manifestDownloaded, and the check methods compare that count with
 * the manifest count after Download returns to decide whether to call Activate. The version read
 * from the download folder is written to the registry as VersionAvailable and compared with the
 * installed Version. Checks run once (CheckAndUpdateOnce), on a ThreadRunner worker (Start,
 * GetInstance) or in a polling loop on pollThread.
 */
namespace Norreren.PELTERIA.CommunicationManager
{
    using Norreren.Logging;
    using Microsoft.ApplicationBlocks.Updater;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;
    using Norreren.PELTERIA.ConfigurationManager.MUP;
    using Norreren.PELTERIA.Shared;
    using Norreren.PELTERIA.Shared.ConnectionManagement;
    using Resources = Norreren.PELTERIA.Shared.Resources;

    public class DetectNewSoftware
    {
        private static ILogger log = LogManager.GetLogger("SyncEngine");
        /// <summary>
        /// Created by the parameterless constructor to run CheckAndUpdate in the background; it is
        /// not started here, so the caller must start it.
        /// </summary>
        public Thread pollThread;
        /// <summary>
        /// Worker that runs WorkerMethod; created only by the two constructors that take settings,
        /// so Start and Stop need one of those.
        /// </summary>
        private ThreadRunner thread;
        /// <summary>
        /// Number of DownloadCompleted events counted since a check method last reset it to 0; it
        /// equals manifests.Length when every manifest in a batch has finished.
        /// </summary>
        private int manifestDownloaded;
        private TaskbarNotifier taskbarNotifier1;
        /// <summary>
        /// Set by the one-shot constructor; suppresses the email alert and the auxForm dialog.
        /// </summary>
        private bool bOnlyOnce;
        /// <summary>
        /// While true, updater_DownloadCompleted returns before counting or reading versions.
        /// </summary>
        private bool SuspendBackground;
        /// <summary>
        /// Set only by GoOffline; it blocks Start and ends the CheckAndUpdate loop at its next
        /// pass.
        /// </summary>
        private bool forcedOffline;
        public PELTERIAAppSettingsMUP appSettings;
        private ApplicationUpdaterManager updater;
        /// <summary>
        /// Cast to StatusBarPanel by SendUpdateAlert when NotifyUpdates is on.
        /// </summary>
        private object UIDisplayMessage;
        /// <summary>
        /// Instance shared by all GetInstance callers.
        /// </summary>
        private static DetectNewSoftware detectNewSoftware = null;
        /// <summary>
        /// Context captured on the constructing thread; when set, DisplayMessage posts the popup to
        /// it instead of showing it on the calling thread.
        /// </summary>
        private SynchronizationContext uiContext;
        /// <summary>
        /// True only from the settings-only constructor; keeps DisplayMessage from opening the
        /// modal auxForm.
        /// </summary>
        private bool bIsCalledFromService;

        /// <summary>
        /// Only prepares pollThread; updater events, the notifier and settings are set up when
        /// CheckAndUpdate runs on that thread.
        /// </summary>
        public DetectNewSoftware()
        {
            InitializeNotificationUpdates();
        }

        /// <summary>
        /// Performs one synchronous check before the constructor returns, with bOnlyOnce set so no
        /// email or dialog follows.
        /// </summary>
        public DetectNewSoftware(bool OnlyOnce, Image imBackground, Image imCloseBackground)
        {
            bOnlyOnce = true;
            InitializeWindowsNofitication();
            SetBackgroundBitmap(imBackground);
            SetCloseBitmap(imCloseBackground);
            // While this flag is true, DownloadCompleted does not count anything, so when
            // manifests are found manifestDownloaded stays 0 and Activate is not called; when none
            // are found, the registry versions decide the message.
            SuspendBackground = true;
            CheckAndUpdateOnce();
            SuspendBackground = false;
        }

        /// <summary>
        /// For an interactive host: subscribes to every updater event, builds the popup notifier
        /// and keeps DisplayMessage for SendUpdateAlert's status text.
        /// </summary>
        public DetectNewSoftware(PELTERIAAppSettingsMUP AppSettings, object DisplayMessage)
        {
            try
            {
                UIDisplayMessage = DisplayMessage;
                thread = new ThreadRunner(WorkerMethod);
                updater = ApplicationUpdaterManager.GetUpdater();
                updater.DownloadStarted += new DownloadStartedEventHandler(updater_DownloadStarted);
                updater.DownloadProgress += new DownloadProgressEventHandler(updater_DownloadProgress);
                updater.DownloadCompleted += new DownloadCompletedEventHandler(updater_DownloadCompleted);
                updater.DownloadError += new DownloadErrorEventHandler(updater_DownloadError);

                updater.ActivationInitializing += new ActivationInitializingEventHandler(updater_ActivationInitializing);
                updater.ActivationStarted += new ActivationStartedEventHandler(updater_ActivationStarted);
                updater.ActivationInitializationAborted += new ActivationInitializationAbortedEventHandler(updater_ActivationInitializationAborted);
                updater.ActivationError += new ActivationErrorEventHandler(updater_ActivationError);
                updater.ActivationCompleted += new ActivationCompletedEventHandler(updater_ActivationCompleted);

                InitializeWindowsNofitication();
                // Captured here so popups raised later from worker or updater threads are posted
                // back to this thread; it is null if the constructing thread has no context, and
                // DisplayMessage then shows the popup directly.
                uiContext = SynchronizationContext.Current;
                appSettings = AppSettings;

            }
            catch (Exception ex)
            {
                // A failure anywhere above leaves the later fields unset; for example, uiContext
                // and appSettings stay null when GetUpdater throws.
                log.Warn("Detect new software error - notifications may not be available: " + ex.Message);
            }
        }

        /// <summary>
        /// Used by the service path through GetInstance; no notifier is created, so DisplayMessage
        /// shows no popup, and with bIsCalledFromService set it opens no dialog.
        /// </summary>
        public DetectNewSoftware(PELTERIAAppSettingsMUP AppSettings)
        {
            try
            {
                thread = new ThreadRunner(WorkerMethod);
                updater = ApplicationUpdaterManager.GetUpdater();
                updater.DownloadStarted += new DownloadStartedEventHandler(updater_DownloadStarted);
                updater.DownloadProgress += new DownloadProgressEventHandler(updater_DownloadProgress);
                updater.DownloadCompleted += new DownloadCompletedEventHandler(updater_DownloadCompleted);
                updater.DownloadError += new DownloadErrorEventHandler(updater_DownloadError);

                updater.ActivationInitializing += new ActivationInitializingEventHandler(updater_ActivationInitializing);
                updater.ActivationStarted += new ActivationStartedEventHandler(updater_ActivationStarted);
                updater.ActivationInitializationAborted += new ActivationInitializationAbortedEventHandler(updater_ActivationInitializationAborted);
                updater.ActivationError += new ActivationErrorEventHandler(updater_ActivationError);
                updater.ActivationCompleted += new ActivationCompletedEventHandler(updater_ActivationCompleted);

            }
            catch (Exception ex)
            {
                log.Warn("Detect new software error - upgrade notifications may not be available: " + ex.Message);
            }

            // Assigned outside the try, so the settings and the service flag are kept even when
            // updater setup fails.
            appSettings = AppSettings;
            bIsCalledFromService = true; // is called from Agent service	
        }

        /// <summary>
        /// Creates and starts the shared instance on the first call; later calls return it
        /// unchanged and ignore their appSettings argument.
        /// </summary>
        public static DetectNewSoftware GetInstance(PELTERIAAppSettingsMUP appSettings)
        {
            if (detectNewSoftware == null)
            {
                log.Debug("DetectNewSoftware is null.");
                detectNewSoftware = new DetectNewSoftware(appSettings);
                detectNewSoftware.Start();
            }
            else
            {
                log.Debug("DetectNewSoftware is not null.");
            }

            return detectNewSoftware;
        }


        /// <summary>
        /// Synchronized locks on the instance, so Start, Stop and GoOffline do not interleave;
        /// Start does nothing after GoOffline.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Start()
        {
            if (!forcedOffline)
            {
                thread.Start();
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Stop()
        {
            thread.Stop();
        }


        [MethodImpl(MethodImplOptions.Synchronized)]
        public void GoOffline()
        {
            // Setting the flag before Stop means any later Start is ignored.
            forcedOffline = true;
            Stop();
        }


        /// <summary>
        /// One pass is a check followed by a sleep of 24 * 60 * 60 * 1000 = 86,400,000 ms, one day,
        /// before returning.
        /// </summary>
        private void WorkerMethod()
        {

            CheckAndUpdate_work();

            Thread.Sleep(24 * 60 * 60 * 1000);
        }


        public void Dispose()
        {
            Stop();
        }

        private void InitializeNotificationUpdates()
        {
            ThreadStart t = new ThreadStart(this.CheckAndUpdate);
            pollThread = new Thread(t);
            pollThread.IsBackground = true;
        }

        private void CloseClick(object obj, EventArgs ea)
        {
            taskbarNotifier1.Hide();
        }

        private void ContentClick(object obj, EventArgs ea)
        {
            // Opens the downloads page with the shell's default handler when the popup body is
            // clicked.
            Process.Start("http://www.product-vendor.example/downloads.php");
        }

        private void updater_DownloadStarted(object sender, DownloadStartedEventArgs e)
        {
            UpdateList("DownloadStarted for manifest: " + e.Manifest.ManifestId);
        }

        private void updater_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            UpdateList("DownloadProgress for manifest: " + e.Manifest.ManifestId
                + "- Files: " + e.FilesTransferred + "/" + e.FilesTotal
                + " - Bytes: " + e.BytesTransferred + "/" + e.BytesTotal);
        }

        /// <summary>
        /// Counts each finished manifest for the check methods. For a manifest with a non-empty
        /// Description, it also reads the staged version, stores it and shows the result.
        /// </summary>
        private void updater_DownloadCompleted(object sender, ManifestEventArgs e)
        {
            log.Debug("updater_DownloadCompleted");
            if (SuspendBackground)
                return;

            // Counted before the Description test, so manifests without a description still count
            // toward activation.
            manifestDownloaded++;
            if (e.Manifest.Description.ToString() != "")
            {
                string version;

                object curVersion = GlobalUtils.getRegistryValue(@"Software\Norreren\PELTERIA", "Version");
                // Throws DirectoryNotFoundException if downloader\PELTERIA is missing under the install
                // dir. The exception reaches the updater's event raise, not this method.
                string[] dirs = Directory.GetDirectories(GlobalUtils.getInstallDir() + @"downloader\PELTERIA", "*");
                // Nothing is read or shown when the download folder has no subdirectories.
                if (dirs.Length > 0)
                {
                    System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(GlobalUtils.getInstallDir() + @"downloader\PELTERIA");

                    System.IO.FileSystemInfo[] fiArr = di.GetDirectories("*");
                    // Only the first subdirectory returned is read; any others are ignored.
                    System.IO.DirectoryInfo di2 = (System.IO.DirectoryInfo)fiArr[0];

                    System.IO.TextReader tr = new System.IO.StreamReader(di2.FullName
                        + @"\PELTERIA_Version.txt");

                    // The first line of PELTERIA_Version.txt is taken as the version. It is stored even
                    // when it equals the installed version, so CheckAndUpdateOnce can compare it
                    // later without a download.
                    version = tr.ReadLine();
                    tr.Close();
                    GlobalUtils.setRegistryValue(@"Software\Norreren\PELTERIA", "VersionAvailable", version);

                    // get resource messages for this locale
                    string title = Resources.ResourceMgr.getResourceString("upgrade.window.title");
                    string messageUp = Resources.ResourceMgr.getResourceString("upgrade.window.message.uptodate");
                    string message2 = Resources.ResourceMgr.getResourceString("upgrade.window.message.newversion");
                    string emailAlertMessage = Resources.ResourceMgr.getResourceString("upgrade.email.message.newversion");

                    // String != is an exact ordinal comparison, so any textual difference,
                    // including whitespace, counts as a new version.
                    if (curVersion.ToString() != version)
                    {
                        if (!bOnlyOnce)
                            SendUpdateAlert(emailAlertMessage + "\r\n" + "http://www.product-vendor.example/downloads.php");

                        DisplayMessage(title, message2);
                    }
                    else
                    {
                        DisplayMessage(title, messageUp);
                    }
                }

            }
            log.Debug("/updater_DownloadCompleted");
        }

        public void SetBackgroundBitmap(Image imBackground)
        {
            if (taskbarNotifier1 != null)
            {
                taskbarNotifier1.SetBackgroundBitmap(imBackground, Color.FromArgb(255, 0, 255));
            }
        }

        public void SetCloseBitmap(Image imBackground)
        {
            if (taskbarNotifier1 != null)
            {
                taskbarNotifier1.SetCloseBitmap(imBackground, Color.FromArgb(255, 0, 255), new Point(167, 8));
            }
        }

        /// <summary>
        /// Builds a fresh notifier on each call and replaces any earlier one in taskbarNotifier1;
        /// the title and content areas are placed by the pixel rectangles below.
        /// </summary>
        private void InitializeWindowsNofitication()
        {

            taskbarNotifier1 = new TaskbarNotifier();
            taskbarNotifier1.TitleRectangle = new Rectangle(40, 9, 100, 25);
            taskbarNotifier1.ContentRectangle = new Rectangle(8, 41, 163, 68);


            //close button
            taskbarNotifier1.CloseClickable = true;

            //title
            taskbarNotifier1.TitleClickable = false;

            //content
            taskbarNotifier1.ContentClickable = true;

            //enable selection rectangle
            taskbarNotifier1.EnableSelectionRectangle = true;

            //keep visible on mousover
            taskbarNotifier1.KeepVisibleOnMousOver = true;

            //re-show on mouseover
            taskbarNotifier1.ReShowOnMouseOver = false;

            taskbarNotifier1.ContentClick += new EventHandler(ContentClick);
            taskbarNotifier1.CloseClick += new EventHandler(CloseClick);
        }

        /// <summary>
        /// Shows the popup if a notifier exists. For the interactive application outside one-shot
        /// mode, it then opens a modal auxForm that blocks the calling thread until the form is
        /// closed.
        /// </summary>
        private void DisplayMessage(string Title, string message)
        {
            if (taskbarNotifier1 != null)
            {
                // Post queues ShowNotifier on the captured context and returns at once; the title
                // and message travel as a two-element array.
                if (uiContext != null)
                    uiContext.Post(new SendOrPostCallback(ShowNotifier), new string[] { Title, message });
                else
                    taskbarNotifier1.Show(Title, message, 400, 7000, 400);
            }
            // we are not called from Agent service, but from PELTERIA application
            if (!bIsCalledFromService && !bOnlyOnce)
            {
                // ShowDialog runs on whichever thread raised the event, so the update check waits
                // here until the form closes.
                auxForm oaux = new auxForm();
                oaux.ShowDialog();
            }
        }

        private void ShowNotifier(object state)
        {
            // Index 0 is the title and index 1 the message, as packed by DisplayMessage.
            string[] args = (string[])state;
            taskbarNotifier1.Show(args[0], args[1], 400, 7000, 400);
        }

        /// <summary>
        /// Sends the email only when UpgradeAlerts.SendAlerts is on. The status bar text is set
        /// only after a successful send and only when NotifyUpdates is on. Any exception, such as a
        /// null appSettings or a UIDisplayMessage that is not a StatusBarPanel, is logged as a
        /// warning and swallowed.
        /// </summary>
        public void SendUpdateAlert(string strMessage)
        {
            log.Debug("SendUpdateAlert");
            try
            {
                PELTERIAAppSettingsMUP appsettings = appSettings;
                if (!appsettings.UpgradeAlerts.SendAlerts)
                {
                    log.Debug("\tMUP is not set for sending update alerts - abort");
                    return;
                }
                PELTERIAMailManager.SendUpdateAlert(strMessage, appsettings.EmailSettings, appsettings.UpgradeAlerts);

                if (appsettings.NotifyUpdates)
                {
                    ((StatusBarPanel)this.UIDisplayMessage).Text = Resources.ResourceMgr.getResourceString("upgrade.status.available");
                }
            }
            catch (Exception ex)
            {
                log.Warn("Send update alert error: " + ex.Message);
            }
            log.Debug("/SendUpdateAlert");
        }

        private void updater_DownloadError(object sender, ManifestErrorEventArgs e)
        {
            UpdateList("DownloadError for manifest: " + e.Manifest.ManifestId + "\n"
                + e.Exception.Message);
        }

        private void updater_ActivationInitializing(object sender, ManifestEventArgs e)
        {
            UpdateList("ActivationInitializing for manifest: " + e.Manifest.ManifestId);
        }

        private void updater_ActivationStarted(object sender, ManifestEventArgs e)
        {
            UpdateList("ActivationStarted for manifest: " + e.Manifest.ManifestId);
        }

        private void updater_ActivationInitializationAborted(object sender, ManifestEventArgs e)
        {
            UpdateList("ActivationInitializationAborted for manifest: " + e.Manifest.ManifestId);
        }

        private void updater_ActivationError(object sender, ManifestErrorEventArgs e)
        {
            UpdateList("ActivationError for manifest: " + e.Manifest.ManifestId + "\n"
                + e.Exception.Message);
        }

        private void updater_ActivationCompleted(object sender, ActivationCompleteEventArgs e)
        {
            UpdateList("ActivationCompleted for manifest: " + e.Manifest.ManifestId);

        }

        private void UpdateList(string displayString)
        {
        }

        /// <summary>
        /// Removing with new delegate instances works because delegates with the same target and
        /// method compare equal.
        /// </summary>
        private void Unsubscribe()
        {
            //Unsubscribe to events
            updater.DownloadStarted -= new DownloadStartedEventHandler(updater_DownloadStarted);
            updater.DownloadProgress -= new DownloadProgressEventHandler(updater_DownloadProgress);
            updater.DownloadCompleted -= new DownloadCompletedEventHandler(updater_DownloadCompleted);
            updater.DownloadError -= new DownloadErrorEventHandler(updater_DownloadError);

            updater.ActivationInitializing -= new ActivationInitializingEventHandler(updater_ActivationInitializing);
            updater.ActivationStarted -= new ActivationStartedEventHandler(updater_ActivationStarted);
            updater.ActivationInitializationAborted -= new ActivationInitializationAbortedEventHandler(updater_ActivationInitializationAborted);
            updater.ActivationError -= new ActivationErrorEventHandler(updater_ActivationError);
            updater.ActivationCompleted -= new ActivationCompletedEventHandler(updater_ActivationCompleted);
        }

        /// <summary>
        /// CheckAndUpdateOnce: Looks for updates by checking the manifest file for version change. 
        ///	If found, it downloads and stages these updates locally for activation.
        /// </summary>
        private void CheckAndUpdateOnce()
        {
            log.Debug("CheckAndUpdateOnce");
            try
            {
                // Uses a local updater from GetUpdater rather than the field, and subscribes the
                // handlers again each time this runs.
                ApplicationUpdaterManager updater = ApplicationUpdaterManager.GetUpdater();
                updater.DownloadStarted += new DownloadStartedEventHandler(updater_DownloadStarted);
                updater.DownloadProgress += new DownloadProgressEventHandler(updater_DownloadProgress);
                updater.DownloadCompleted += new DownloadCompletedEventHandler(updater_DownloadCompleted);
                updater.DownloadError += new DownloadErrorEventHandler(updater_DownloadError);
                updater.ActivationInitializing += new ActivationInitializingEventHandler(updater_ActivationInitializing);
                updater.ActivationStarted += new ActivationStartedEventHandler(updater_ActivationStarted);
                updater.ActivationInitializationAborted += new ActivationInitializationAbortedEventHandler(updater_ActivationInitializationAborted);
                updater.ActivationError += new ActivationErrorEventHandler(updater_ActivationError);
                updater.ActivationCompleted += new ActivationCompletedEventHandler(updater_ActivationCompleted);

                Manifest[] manifests = null;
                if (updater != null)
                {
                    manifests = updater.CheckForUpdates();
                }

                if (manifests != null)
                {
                    if (manifests.Length > 0)//there is an update
                    {
                        foreach (Manifest manifest in manifests)
                        {
                            manifest.Apply = true;
                        }
                        manifestDownloaded = 0;
                        // Download is given TimeSpan.MaxValue as its timeout. Activation follows
                        // only if manifestDownloaded has reached manifests.Length when Download
                        // returns; for example, 3 manifests need 3 counted DownloadCompleted
                        // events.
                        updater.Download(manifests, TimeSpan.MaxValue);
                        if (manifestDownloaded == manifests.Length)
                        {
                            updater.Activate(manifests);
                            manifestDownloaded = 0;
                        }
                    }
                    else//there is no update
                    {
                        object curVersion = GlobalUtils.getRegistryValue(@"Software\Norreren\PELTERIA", "Version");
                        string version2 = (string)GlobalUtils.getRegistryValue(@"Software\Norreren\PELTERIA", "VersionAvailable");
                        string title = Resources.ResourceMgr.getResourceString("upgrade.window.title");
                        string messageUp = Resources.ResourceMgr.getResourceString("upgrade.window.message.uptodate");
                        string message2 = Resources.ResourceMgr.getResourceString("upgrade.window.message.newversion");
                        // Compares against the VersionAvailable stored by an earlier download; a
                        // null value falls through to the up-to-date message.
                        if (curVersion.ToString() != version2 && version2 != null)
                        {
                            DisplayMessage(title, message2);
                        }
                        else
                        {
                            DisplayMessage(title, messageUp);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends this single check and is only logged.
                log.Warn("CheckAndUpdateOnce: " + ex.Message);
            }
            log.Debug("CheckAndUpdateOnce");
        }

        /// <summary>
        /// CheckAndUpdate: Looks for updates by checking the manifest file for version change. 
        ///	If found, it downloads and stages these updates locally for activation.
        /// </summary>
        private void CheckAndUpdate_work()
        {
            log.Debug("CheckAndUpdate_work");
            Manifest[] manifests = null;
            try
            {
                // Uses the field set by the settings constructors; when that setup failed, the
                // pass does nothing.
                if (updater != null)
                {

                    {
                        manifests = updater.CheckForUpdates(); //takes the websites from the channel


                        if (manifests != null)
                        {
                            // Unlike CheckAndUpdateOnce, this method shows nothing when no update
                            // is found.
                            if (manifests.Length > 0)//there is an update
                            {
                                foreach (Manifest manifest in manifests)
                                {
                                    manifest.Apply = true;
                                }
                                manifestDownloaded = 0;
                                updater.Download(manifests, TimeSpan.MaxValue);
                                if (manifestDownloaded == manifests.Length)
                                {
                                    updater.Activate(manifests);
                                    manifestDownloaded = 0; // for next time

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("CheckAndUpdate_work: " + ex.Message);
            }
            log.Debug("/CheckAndUpdate_work");
        }

        /// <summary>
        /// CheckAndUpdate: Looks for updates by checking the manifest file for version change. 
        ///	If found, it downloads and stages these updates locally for activation.
        /// </summary>
        private void CheckAndUpdate()
        {
            try
            {
                // Runs on pollThread with its own local updater and notifier, both set up once
                // before the loop starts.
                ApplicationUpdaterManager updater = ApplicationUpdaterManager.GetUpdater();
                updater.DownloadStarted += new DownloadStartedEventHandler(updater_DownloadStarted);
                updater.DownloadProgress += new DownloadProgressEventHandler(updater_DownloadProgress);
                updater.DownloadCompleted += new DownloadCompletedEventHandler(updater_DownloadCompleted);
                updater.DownloadError += new DownloadErrorEventHandler(updater_DownloadError);

                updater.ActivationInitializing += new ActivationInitializingEventHandler(updater_ActivationInitializing);
                updater.ActivationStarted += new ActivationStartedEventHandler(updater_ActivationStarted);
                updater.ActivationInitializationAborted += new ActivationInitializationAbortedEventHandler(updater_ActivationInitializationAborted);
                updater.ActivationError += new ActivationErrorEventHandler(updater_ActivationError);
                updater.ActivationCompleted += new ActivationCompletedEventHandler(updater_ActivationCompleted);
                InitializeWindowsNofitication();
                Manifest[] manifests = null;
                // Polls until GoOffline sets forcedOffline. An exception anywhere ends the loop
                // for good, because the try encloses it.
                while (!forcedOffline)
                {


                    if (updater != null)
                    {
                        manifests = updater.CheckForUpdates();
                    }

                    if (manifests != null)
                    {
                        if (manifests.Length > 0)//there is an update
                        {
                            foreach (Manifest manifest in manifests)
                            {
                                manifest.Apply = true;

                            }
                            manifestDownloaded = 0;
                            updater.Download(manifests, TimeSpan.MaxValue);
                            if (manifestDownloaded == manifests.Length)
                            {
                                updater.Activate(manifests);
                                manifestDownloaded = 0; // for next time

                            }
                        }
                        else//there is no update
                        {
                            // Waits 10,000 ms only after an empty result; after a download, the
                            // next check starts at once.
                            Thread.Sleep(10000);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                log.Warn("CheckAndUpdate: " + ex.Message);
            }

        }
    }
}
