using System;
using System.Collections;
using System.IO;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Xunit;

namespace PELTERIA.Tests
{
    /// <summary>settings.pelteria, profiles and field maps of 006 (files in the install dir = test bin dir).</summary>
    public class ConfigurationTests
    {
        private static readonly string SettingsFile = ConfigurationMgr.GetSettingsFileName();

        private static PELTERIAUser NewUser(string id, string name, string password)
        {
            PELTERIAUser user = new PELTERIAUser();
            user.ID = id;
            user.PELTERIAUserName = name;
            user.DBUserName = "Chris Huffman";
            user.PELTERIAPassword = new Password(password);
            user.DBPassword = new Password("db-" + password);
            user.FieldInfoList = PELTERIAAppSettings.getInitFieldList(false, null, AccountTypeName.PelteriaA1);
            return user;
        }

        private static ConfigurationMgr NewConfiguration()
        {
            HHCDBSettings db = new HHCDBSettings();
            db.DatabaseFileName = "/tmp/act/Demo.pad";
            db.AdminUserName = "Chris Huffman";
            db.AdminPassword = new Password("admin-secret");
            db.UserList = new PELTERIAUser[] { NewUser("u1", "anna", "secret-1"), NewUser("u2", "ben", "secret-2") };
            ConfigurationMgr cfg = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, "7.0");
            cfg.DBSettingsList = new HHCDBSettings[] { db };
            return cfg;
        }

        private static void DeleteSettings()
        {
            File.Delete(SettingsFile);
            File.Delete(SettingsFile + ".bkp");
        }

        [Fact]
        public void FreshInstallComesUpInMUPMode()
        {
            DeleteSettings();
            ConfigurationMgr cfg = ConfigurationMgr.GetConfiguration();
            Assert.Equal(PELTERIAPluginMode.MUP, cfg.PluginMode);
            Assert.IsType<PELTERIAAppSettingsMUP>(cfg.AppSettings);
        }

        [Fact]
        public void SaveThenLoadKeepsUsersAndEncryptedPasswordsAndBackup()
        {
            DeleteSettings();
            NewConfiguration().SaveConfigurationFromUI(false);
            string text = File.ReadAllText(SettingsFile);
            Assert.DoesNotContain("secret-1", text);

            ConfigurationMgr loaded = ConfigurationMgr.loadConfigurationFromXML(false);
            HHCDBSettings db = loaded.DBSettingsList[0];
            Assert.Equal(2, db.UserList.Length);
            Assert.Equal("secret-2", db.UserList[1].PELTERIAPassword.getDecryptedText());
            Assert.Equal("db-secret-1", db.UserList[0].DBPassword.getDecryptedText());
            Assert.Equal("admin-secret", db.AdminPassword.getDecryptedText());

            // a good load of a file over 8600 bytes keeps a backup that replaces a corrupt file
            Assert.True(File.Exists(SettingsFile + ".bkp"));
            File.WriteAllText(SettingsFile, "<ConfigurationMgr>");
            Assert.Equal("ben", ConfigurationMgr.loadConfigurationFromXML(false).DBSettingsList[0].UserList[1].PELTERIAUserName);
        }

        [Fact]
        public void ServiceSaveMeetingNewerUISaveKeepsBothSides()
        {
            DeleteSettings();
            NewConfiguration().SaveConfigurationFromUI(false);
            ConfigurationMgr se = ConfigurationMgr.loadConfigurationFromXML(false);
            System.Threading.Thread.Sleep(20);

            ConfigurationMgr ui = ConfigurationMgr.loadConfigurationFromXML(false);
            ui.AppSettings.PELTERIAServer = "http://127.0.0.1:8085/PELTERIA/";
            ui.DBSettingsList[0].UserList[0].SyncON = true;
            ui.SaveConfigurationFromUI(false);

            se.DBSettingsList[0].UserList[0].ContactsSent = 42;
            se.DBSettingsList[0].SyncStatus.Status = "Synced";
            ((PELTERIAAppSettingsMUP)se.AppSettings).StatusAlerts.LastTimeStatusAlertSent = new DateTime(2026, 1, 2);
            se.SaveConfigurationFromSE(false, false, PELTERIAPlusType.None, false);

            ConfigurationMgr merged = ConfigurationMgr.loadConfigurationFromXML(false);
            Assert.Equal("http://127.0.0.1:8085/PELTERIA/", merged.AppSettings.PELTERIAServer);
            Assert.True(merged.DBSettingsList[0].UserList[0].SyncON);
            Assert.Equal(42, merged.DBSettingsList[0].UserList[0].ContactsSent);
            Assert.Equal("Synced", merged.DBSettingsList[0].SyncStatus.Status);
            Assert.Equal(new DateTime(2026, 1, 2), ((PELTERIAAppSettingsMUP)merged.AppSettings).StatusAlerts.LastTimeStatusAlertSent);
        }

        [Fact]
        public void SavedProfileLoadsBack()
        {
            ConfigurationMgr cfg = NewConfiguration();
            PELTERIAAppSettingsMUP settings = (PELTERIAAppSettingsMUP)cfg.AppSettings;
            settings.Proxy.ProtocolVersion = HttpProtocolVersion.v1_0;
            settings.SyncSchedule.DailySchedule[2][5] = true;
            settings.EmailSettings.EmailPassword = new Password("smtp-secret");
            settings.PELTERIASecurity.setLockAfter(5);
            HHCDBSettings db = cfg.DBSettingsList[0];
            db.UserList[0].SyncActivities = true;
            SyncProfile profile = new SyncProfile();
            profile.ID = "p1";
            profile.Name = "Sales";
            profile.FilterActivitiesStartDate = new DateTime(2026, 3, 4);
            profile.SyncActivitiesStarting = SyncStartBefore.Average;
            db.SyncProfilesList.Add(profile);
            string path = GlobalUtils.getInstallDir() + "test-profile.pelteria";
            cfg.SaveConfigurationToXML(path);

            ConfigurationMgr loaded = ConfigurationMgr.loadProfile(path);
            PELTERIAAppSettingsMUP loadedSettings = (PELTERIAAppSettingsMUP)loaded.AppSettings;
            Assert.Equal(HttpProtocolVersion.v1_0, loadedSettings.Proxy.ProtocolVersion);
            Assert.True(loadedSettings.SyncSchedule.DailySchedule[2][5]);
            Assert.Equal("smtp-secret", loadedSettings.EmailSettings.EmailPassword.getDecryptedText());
            Assert.Equal(5, loadedSettings.PELTERIASecurity.LockAfter);
            HHCDBSettings loadedDb = loaded.DBSettingsList[0];
            Assert.Equal("secret-1", loadedDb.UserList[0].PELTERIAPassword.getDecryptedText());
            Assert.True(loadedDb.UserList[0].SyncActivities);
            Assert.Equal(db.UserList[0].FieldInfoList.Length, loadedDb.UserList[0].FieldInfoList.Length);
            Assert.Equal(new DateTime(2026, 3, 4), loadedDb.SyncProfilesList[0].FilterActivitiesStartDate);
            Assert.Equal(SyncStartBefore.Average, loadedDb.SyncProfilesList[0].SyncActivitiesStarting);
        }

        [Fact]
        public void InitFieldListTakesCustomFieldsOnlyForPELTERIAAccounts()
        {
            ArrayList custom = new ArrayList(new string[] { "CUST_Region" });
            PELTERIAFieldInfo[] fields = PELTERIAAppSettings.getInitFieldList(true, custom, AccountTypeName.PelteriaA1);
            Assert.Contains(fields, fi => fi.HHName == "FirstName" && fi.DBName == "FIRSTNAME");
            Assert.True(((ArrayList)PELTERIAAppSettings.getMapOptions(false, null, AccountTypeName.PelteriaA1)["Company"]).Contains("CUST_Region"));

            fields = PELTERIAAppSettings.getInitFieldList(true, custom, AccountTypeName.Mup);
            Assert.Contains(fields, fi => fi.HHName == "Company" && fi.DBName == "COMPANYNAME");
            Assert.False(((ArrayList)PELTERIAAppSettings.getMapOptions(false, null, AccountTypeName.Mup)["Company"]).Contains("CUST_Region"));
        }
    }
}
