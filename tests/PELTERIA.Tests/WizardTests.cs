using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.Forms;
using Xunit;

namespace PELTERIA.Tests
{
    /// <summary>
    /// The console's wizards (012) driven page by page as a user would (fields filled, Next, Finish),
    /// on an ACT! stand-in file and the PELTERIA server stand-in; Betty's server account is a
    /// Professional one (set by the test), so no advice box stops the wizard.
    /// </summary>
    public class WizardTests : IDisposable
    {
        private const string Customers = "33333333-0000-0000-0000-000000000001";
        private readonly string actFile = Path.Combine(Path.GetTempPath(), "WizardTests-" + Guid.NewGuid().ToString("N") + ".pad");
        private readonly string serverDir = Path.Combine(Path.GetTempPath(), "WizardTests-server-" + Guid.NewGuid().ToString("N"));
        private readonly int port = SyncEngineFixture.FreePort();
        private readonly Process server;
        private readonly MainController controller;

        public WizardTests()
        {
            StringBuilder db = new StringBuilder("<ActDatabase Name=\"Sales\" Culture=\"en-US\">");
            string[] users = { "Chris", "secret", "Administrator", "Betty", "b", "Standard", "Dan", "d", "Standard" };
            for (int i = 0; i < users.Length; i += 3)
            {
                string id = "11111111-0000-0000-0000-00000000000" + (i / 3 + 1);
                db.Append("<User><F n=\"ID\" t=\"g\">" + id + "</F><F n=\"UserLogOn\">" + users[i] + "</F><F n=\"Password\">" + users[i + 1]
                    + "</F><F n=\"Role\">" + users[i + 2] + "</F></User><Contact><F n=\"ID\" t=\"g\">" + id + "</F><F n=\"ContactType\">User</F>"
                    + "<F n=\"TBL_CONTACT.FULLNAME\">" + users[i] + " Brown</F></Contact>");
            }
            db.Append("<Group><F n=\"ID\" t=\"g\">" + Customers + "</F><F n=\"TBL_GROUP.NAME\">Customers</F></Group>"
                + "<ActivityType><F n=\"ID\" t=\"i\">1</F><F n=\"Name\">Call</F></ActivityType>"
                + "<HistoryType><F n=\"ID\" t=\"i\">101</F><F n=\"Name\">Call Completed</F><F n=\"ActivityTypeID\" t=\"i\">1</F></HistoryType>"
                + "<Process><F n=\"ID\" t=\"g\">44444444-0000-0000-0000-000000000001</F><F n=\"Name\">Sales</F></Process></ActDatabase>");
            File.WriteAllText(actFile, db.ToString());

            server = Process.Start(new ProcessStartInfo("mono", "\"" + GlobalUtils.getInstallDir() + "PELTERIAServer.exe\" " + port + " \"" + serverDir + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            server.StandardOutput.ReadLine();
            foreach (string user in new[] { "betty", "dan" })
            {
                SyncEngineFixture.SetAccount(serverDir, user, "Password", "pw", "AccountTypeName", "Professional");
            }

            // the console as it runs with one database (Sales, user chris) already set up
            ConfigurationMgr config = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, "1.0");
            config.AppSettings.PELTERIAServer = "http://127.0.0.1:" + port + "/PELTERIA2005/";
            HHCDBSettings sales = new HHCDBSettings(PELTERIAPluginMode.MUP);
            sales.DatabaseFileName = actFile;
            sales.AdminUserName = "Chris";
            sales.AdminPassword = new Password("secret");
            PELTERIAUser chris = new PELTERIAUser();
            chris.PELTERIAUserName = "chris";
            chris.DBUserName = "Chris";
            sales.AddPELTERIAUser(chris);
            config.DBSettingsList = new[] { sales };
            controller = new MainController(config);
        }

        public void Dispose()
        {
            controller.Dispose();
            server.Kill();
            server.WaitForExit();
            File.Delete(actFile);
            Directory.Delete(serverDir, true);
        }

        internal static T Get<T>(object form, string field)
        {
            for (Type t = form.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (fi != null) return (T)fi.GetValue(form);
            }
            throw new MissingFieldException(field);
        }

        internal static object Call(object form, string method, params object[] args)
        {
            for (Type t = form.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == method && mi.GetParameters().Length == args.Length)
                    {
                        object r = mi.Invoke(form, args);
                        Application.DoEvents();
                        return r;
                    }
                }
            }
            throw new MissingMethodException(method);
        }

        internal static void Set(object form, string textBox, string text)
        {
            Get<Control>(form, textBox).Text = text;
        }

        /// <summary>
        /// Runs the wizard as the console does (WizardHelper, modal) and, once it shows, drives it
        /// with the given steps; a message box that pops up is recorded and closed.
        /// </summary>
        internal static HHCDBSettings Drive<T>(Action<T> steps, Func<HHCDBSettings> run, StringBuilder messages) where T : Form
        {
            Exception failure = null;
            bool started = false;
            EventHandler idle = delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                    {
                        messages.Append(Get<string>(f, "msgbox_text") + "\n");
                        f.Close();
                        return;
                    }
                }
                foreach (Form f in Application.OpenForms)
                {
                    if (f is T && f.Visible && !started)
                    {
                        started = true;
                        try { steps((T)f); }
                        catch (Exception e) { failure = e; f.Dispose(); }
                        return;
                    }
                }
            };
            Application.Idle += idle;
            try { return run(); }
            finally
            {
                Application.Idle -= idle;
                if (failure != null) throw new Exception(messages.ToString(), failure);
            }
        }

        internal static int State(Form form)
        {
            return Get<WizardController>(form, "m_controller").CurrentState.ID;
        }

        [Fact]
        public void UserWizard_NewUserLandsInItsDatabaseSettingsWithItsFilters()
        {
            StringBuilder messages = new StringBuilder();
            HHCDBSettings result = Drive<UserWizardForm>(delegate (UserWizardForm form)
            {
                Call(form, "DoNext");                            // database page: Sales and its admin are preset
                Get<ListBox>(form, "lbUsers").SelectedIndex = 0; // Betty
                Set(form, "tbDBPassword", "b");
                Call(form, "DoNext");
                Set(form, "tbPELTERIAUserName", "betty");
                Set(form, "tbPELTERIAPassword", "pw");
                Call(form, "DoNext");
                Assert.Equal(3, State(form));
                Get<RadioButton>(form, "rbSyncContactsInGroups").Checked = true;
                Norreren.ControlLib.TriStateTreeView groups = Get<Norreren.ControlLib.TriStateTreeView>(form, "tstvGroups");
                foreach (TreeNode node in groups.Nodes)
                    if (node.Text == "Customers") groups.SetChecked(node, Norreren.ControlLib.CheckState.Checked);
                Call(form, "DoNext");
                Get<CheckBox>(form, "cbSyncActivities").Checked = true;
                while (State(form) != 6) Call(form, "DoNext");
                // the contact mapping opened and cancelled: the opportunity map must still be saved
                EventHandler cancel = delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f is FieldMappingForm && f.Visible) { f.DialogResult = DialogResult.Cancel; return; }
                };
                Application.Idle += cancel;
                Call(form, "OnChangeFieldMapping_LinkClicked", null, null);
                Application.Idle -= cancel;
                while (State(form) != 8) Call(form, "DoNext");
                Call(form, "DoFinish");
            }, () => Norreren.PELTERIA.WinUI.Wizard.WizardHelper.RunUserWizard(new DTOUserWizardData(), controller), messages);

            Assert.True(result != null, messages.ToString());
            PELTERIAUser betty = Array.Find(result.UserList, u => u.PELTERIAUserName == "betty");
            Assert.Equal("Betty", betty.DBUserName);
            Assert.Equal("11111111-0000-0000-0000-000000000002", betty.ID);
            Assert.False(betty.SyncAllContacts);
            Assert.Contains(Customers, betty.GroupsToSyncGUIDs);
            Assert.True(betty.SyncActivities);
            Assert.Equal(AccountTypeName.Professional, betty.AccountTypeName);
            Assert.NotEmpty(betty.FieldInfoList);
            Assert.Contains(betty.OpportunityFieldInfoList, f => f.IsMapped);
        }

        [Fact]
        public void DatabaseWizard_ChangeAdminLogin_GatewayRefusesWrongPassword()
        {
            HHCDBSettings sales = controller.ConfigurationManager.DBSettingsList[0];
            string error = null, testLogin = null;
            StringBuilder messages = new StringBuilder();
            HHCDBSettings result = Drive<DatabaseWizardForm>(delegate (DatabaseWizardForm form)
            {
                Set(form, "tbAdminPassword", "wrong");
                Call(form, "OnTestLogin_Click", form, EventArgs.Empty);
                testLogin = Get<ToolTip>(form, "ttTooltip").GetToolTip(Get<Control>(form, "pbTestLogin"));
                Call(form, "DoFinish");                          // refused: the dialog stays open
                error = Get<ErrorProvider>(form, "epDialogErrorProvider").GetError(Get<Control>(form, "tbAdminPassword"));
                Assert.Equal("secret", sales.AdminPassword.getDecryptedText());
                Set(form, "tbAdminPassword", "secret");
                Call(form, "DoFinish");
            }, () => Norreren.PELTERIA.WinUI.Wizard.WizardHelper.RunDatabaseWizardAsDialog(new DTODBWizardData(), 3, controller), messages);

            Assert.Contains("Invalid user name or password", testLogin);
            Assert.Equal(Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("warn.settings.login.incorrect"), error);
            Assert.True(result != null, messages.ToString());
            Assert.Equal(actFile, result.DatabaseFileName);
            Assert.Equal("secret", result.AdminPassword.getDecryptedText());
        }

        [Fact]
        public void MultipleUsersWizard_AddsTwoUsersWithOneProfile()
        {
            HHCDBSettings sales = controller.ConfigurationManager.DBSettingsList[0];
            SyncProfile field = new SyncProfile();
            field.Name = "Field";
            field.GroupsToSyncGUIDs = new[] { Customers };
            field.SyncActivities = true;
            sales.SyncProfilesList.Add(field);
            StringBuilder messages = new StringBuilder();
            HHCDBSettings result = Drive<MultipleUsersWizardForm>(delegate (MultipleUsersWizardForm form)
            {
                Call(form, "DoNext");                            // welcome
                Call(form, "DoNext");                            // Sales and its admin are preset
                ComboBox actUsers = Get<ComboBox>(form, "cmbDBUserName");
                foreach (string[] user in new[] { new[] { "Betty", "b", "betty" }, new[] { "Dan", "d", "dan" } })
                {
                    foreach (PELTERIAUser u in actUsers.Items)
                        if (u.DBUserName == user[0]) actUsers.SelectedItem = u;
                    Set(form, "tbDBPassword", user[1]);
                    Set(form, "tbPELTERIAUserName", user[2]);
                    Set(form, "tbPELTERIAPassword", "pw");
                    Call(form, "OnCommandAddUser", new object[] { null });
                }
                Call(form, "DoNext");
                foreach (DTOUserProfileInfo row in Get<DTOUserProfileInfo[]>(form, "dtoUserProfileInfoList"))
                {
                    row.DefaultSettings = false;
                    row.Profile = "Field";
                }
                Call(form, "DoFinish");
            }, () => Norreren.PELTERIA.WinUI.Wizard.WizardHelper.RunMultipleUsersWizard(new DTOMultipleUsersWizardData(), controller), messages);

            Assert.True(result != null, messages.ToString());
            foreach (string name in new[] { "betty", "dan" })
            {
                PELTERIAUser user = Array.Find(result.UserList, u => u.PELTERIAUserName == name);
                Assert.True(user.UseProfile);
                Assert.Equal(field.ID, user.SyncProfileID);
                Assert.Equal(new[] { Customers }, user.GroupsToSyncGUIDs);
                Assert.True(user.SyncActivities);
            }
        }
    }
}
