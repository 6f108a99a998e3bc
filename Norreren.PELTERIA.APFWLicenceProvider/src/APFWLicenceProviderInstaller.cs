/*
 * Copies act.shared.licprovider.dll from the setup's install path into the GlobalUtils install
 * directory after installation, but only for product ids containing PremiumWeb, and deletes that
 * copy before uninstall regardless of product id. The constructor attaches both handlers to the
 * Installer events, and each handler logs failures as warnings.
 */
namespace Norreren.PELTERIA.APFWLicenceProvider {
    using System.ComponentModel;
    using System.Configuration.Install;
    using System;
    using Norreren.PELTERIA.Shared;

    [RunInstaller(true)]
    public class APFWLicenceProviderInstaller : Installer {
        private Container components;

        public APFWLicenceProviderInstaller() {
            InitializeComponent();
            this.AfterInstall += new InstallEventHandler(this.APFWLicenceProviderInstaller_AfterInstall);
            this.BeforeUninstall += new InstallEventHandler(this.APFWLicenceProviderInstaller_BeforeUninstall);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new Container();
        }

        private void APFWLicenceProviderInstaller_AfterInstall(object sender, InstallEventArgs e) {
            try {
                string productId = Context.Parameters["ACTPRODUCTID"];
                // This is a case-sensitive substring test, so an id such as "ACTPremiumWeb"
                // proceeds and any other id returns without copying.
                if (productId.IndexOf("PremiumWeb") == -1) {
                    return;
                }

                string installPath = Context.Parameters["ACTINSTALLPATH"];
                // This is plain concatenation, so ACTINSTALLPATH must already end with a path
                // separator.
                string licDllPath = installPath + "act.shared.licprovider.dll";
                if(System.IO.File.Exists(licDllPath)) {
                    string destinationPath = GlobalUtils.getInstallDir() + "act.shared.licprovider.dll";
                    // Overwrite is true, so an existing copy is replaced.
                    System.IO.File.Copy(licDllPath, destinationPath, true);
                }
            }
            catch(Exception ex) {
                // A missing parameter yields null and a NullReferenceException, which is logged
                // here like any other failure.
                GlobalUtils.WriteToApplicationLog("PELTERIA APFWLicenceProvider Error: " + ex.Message, System.Diagnostics.EventLogEntryType.Warning);
            }
        }

        private void APFWLicenceProviderInstaller_BeforeUninstall(object sender, InstallEventArgs e) {
            // This path is built outside the try block, so only the existence check and the delete
            // are guarded.
            string destinationPath = GlobalUtils.getInstallDir() + "act.shared.licprovider.dll";
            try {
                if(System.IO.File.Exists(destinationPath)) {
                    System.IO.File.Delete(destinationPath);
                }
            }
            catch(Exception ex) {
                GlobalUtils.WriteToApplicationLog("PELTERIA APFWLicenceProvider Error: " + ex.Message, System.Diagnostics.EventLogEntryType.Warning);
            }
        }
    }
}
