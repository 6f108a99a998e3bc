using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Norreren.CommandManagement;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using ConnectionState = Norreren.PELTERIA.Shared.ConnectionManagement.ConnectionState;
using Norreren.PELTERIA.WinUI.ColumnStyles;
using Norreren.PELTERIA.WinUI.Forms;
using Xunit;

namespace PELTERIA.Tests
{
    /// <summary>The admin console (012): its controller, its user grid and its commands.</summary>
    [Collection("SharedConfigFile")]
    public class ConsoleTests
    {
        /// <summary>A console configuration with two databases: Sales (anna, bert) and Support (carl).</summary>
        public static ConfigurationMgr TwoDatabases()
        {
            ConfigurationMgr config = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, "1.0");
            config.DBSettingsList = new[] { Database("Sales", "anna", "bert"), Database("Support", "carl") };
            return config;
        }

        private static HHCDBSettings Database(string name, params string[] users)
        {
            HHCDBSettings db = new HHCDBSettings(PELTERIAPluginMode.MUP);
            db.DatabaseFileName = "/tmp/act/" + name + ".xml";
            db.AdminUserName = "Chris";
            db.UserList = Array.ConvertAll(users, delegate (string user)
            {
                PELTERIAUser u = new PELTERIAUser();
                u.PELTERIAUserName = user;
                u.DBUserName = "Chris";
                u.SyncON = user != "bert";
                return u;
            });
            return db;
        }

        [Fact]
        public void GridFromSettingsFileWithTwoDatabasesShowsEveryUser()
        {
            string file = Path.Combine(Path.GetTempPath(), "console-" + Guid.NewGuid().ToString("N") + ".pelteria");
            Assert.True(TwoDatabases().SaveConfigurationToXML(file));
            HHCDBSettings[] dbs = ConfigurationMgr.loadConfigurationFromXML(file).DBSettingsList;
            File.Delete(file);

            DataTable table = MainFormDgStyle.CreateUsersAccountsDataTable(dbs, false);

            Assert.Equal(new[] { "Sales/anna", "Sales/bert", "Support/carl" },
                Array.ConvertAll(table.Select("", "PELTERIAUserName"), r => r["DBName"] + "/" + r["PELTERIAUserName"]));
            Assert.Equal((int)UserSyncStatus.SyncOn, table.Rows.Find("anna")["SyncStatus"]);
            Assert.Equal((int)UserSyncStatus.SyncOff, table.Rows.Find("bert")["SyncStatus"]);
        }

        [Fact]
        public void SyncNowIsDisabledWhileTheConfigurationIsDirty()
        {
            Assert.True(TwoDatabases().SaveConfigurationToXML(GlobalUtils.getInstallDir() + "settings.pelteria"));
            MainController controller = new MainController();
            MainForm form = new MainForm(controller);
            try
            {
                Invoke(form, "InitializeUserAccountsDatagrid");
                CommandManager commands = (CommandManager)Field(form, "m_cmdMgr");
                MenuItem syncNow = (MenuItem)Field(form, "mnuSynchronizeUsers");
                for (int i = 0; i < 100 && controller.CurrentState != ConnectionState.Connected; i++) Thread.Sleep(100);

                bool enabledWhileDirty = true;
                controller.ConfigurationUpdated += delegate
                {
                    commands.UpdateCommands();
                    enabledWhileDirty = syncNow.Enabled;
                };
                controller.OnConfigurationUpdated(new ControllerDataUpdatedArgs("Options"));
                commands.UpdateCommands();

                Assert.False(enabledWhileDirty);
                Assert.False(controller.IsDataDirty);
                Assert.True(syncNow.Enabled);
            }
            finally
            {
                form.Dispose();
                File.Delete(GlobalUtils.getInstallDir() + "settings.pelteria");
            }
        }

        [Fact]
        public void ColumnMissingFromTheSavedLayoutStaysInTheGrid()
        {
            Assert.True(TwoDatabases().SaveConfigurationToXML(GlobalUtils.getInstallDir() + "settings.pelteria"));
            // a layout saved while the grid had no Secondary Contacts column
            string[] saved = { "SyncStatus", "DBName", "DBUserName", "PELTERIAUserName", "LastTimeSynced", "LastTimeDataReceived",
                "ContactsNo", "ActivitiesNo", "NHNo", "OpportunitiesNo", "LastSyncResult" };
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Norreren\HHCUI", false);
            using (RegistryKey columns = Registry.CurrentUser.CreateSubKey(@"Software\Norreren\HHCUI\Columns"))
            {
                for (int i = 0; i < saved.Length; i++)
                {
                    columns.SetValue("Col_" + saved[i] + "_width", 90);
                    columns.SetValue("Col_" + saved[i] + "_Pos", i);
                }
            }
            MainForm form = new MainForm(new MainController());
            try
            {
                Invoke(form, "InitializeUserAccountsDatagrid");
                Invoke(form, "RestoreUISettings");
                GridColumnStylesCollection grid = ((DataGrid)Field(form, "dgUserAccounts")).TableStyles["PELTERIAUsers"].GridColumnStyles;
                Assert.Equal("LastSyncResult", grid[10].MappingName);
                Assert.Equal("SecondaryContactsNo", grid[11].MappingName);
            }
            finally
            {
                form.Dispose();
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Norreren\HHCUI", false);
                File.Delete(GlobalUtils.getInstallDir() + "settings.pelteria");
            }
        }

        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        private static void Invoke(object o, string name)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }
    }

    /// <summary>The console's commands reaching the engine side over the queues (see CommunicationTests).</summary>
    [Collection("MSMQ queues")]
    public class ConsoleQueueTests
    {
        [Fact]
        public void MainControllerSyncNowForTwoUsersReachesTheEngineCallback()
        {
            CommunicationTests.EngineSide engine = new CommunicationTests.EngineSide();
            MessageDispatcher sync = new MessageDispatcher(SenderType.Client, engine, true);
            sync.AddCallBackMethod("MUPSyncNow", "MUPSyncNow");
            sync.ClearQueues();
            MainController controller = new MainController(ConsoleTests.TwoDatabases());
            controller.InitializeActionManager(null, null);
            try
            {
                controller.SyncNow(new ArrayList { "Sales", "Sales" }, new ArrayList { "anna", "bert" });

                Assert.True(engine.Called.WaitOne(15000));
                Assert.Equal(new object[] { "anna", "bert" }, engine.Params.PELTERIAUserNamesList.ToArray());
                Assert.Equal("Sales", engine.Params.DatabaseNamesList[1]);
            }
            finally
            {
                controller.CancelSync();
                controller.Dispose();
                sync.Dispose();
            }
        }
    }
}
