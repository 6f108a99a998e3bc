using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI;
using Norreren.PELTERIA.WinUI.Forms;
using Xunit;

namespace PELTERIA.Tests
{
    /// <summary>
    /// The console's dialogs (012) on the ACT! demo database: what they refuse and what their OK
    /// leaves in the configuration that the engine reads. A message box that pops up is recorded
    /// and answered OK; a dialog a dialog opens is filled by the step given for its type.
    /// </summary>
    [Collection("SharedConfigFile")]
    public class DialogTests : IDisposable
    {
        private readonly string actFile = Path.Combine(Path.GetTempPath(), "DialogTests-" + Guid.NewGuid().ToString("N") + ".pad");
        private readonly StringBuilder messages = new StringBuilder();
        private readonly Dictionary<Type, Action<Form>> steps = new Dictionary<Type, Action<Form>>();

        public DialogTests()
        {
            File.Copy(GlobalUtils.getInstallDir() + "ACTData/ACTDemo.pad", actFile);
            Application.Idle += Answer;
        }

        public void Dispose()
        {
            Application.Idle -= Answer;
            File.Delete(actFile);
        }

        [Fact]
        public void ProfileCreatedFromTheWizardIsRenamedButNotToARepeatedName()
        {
            HHCDBSettings db;
            PELTERIAUser chris;
            MainController controller = Console(out db, out chris);
            DTODBCache cache = controller.GetDBCache(db.CurrentDatabase);
            using (ProfileEditorForm form = new ProfileEditorForm(db, cache, controller))
            {
                form.Show();
                TreeView tree = Get<TreeView>(form, "tvProfiles");
                foreach (string name in new[] { "Default1", "Default2" })
                {
                    tree.SelectedNode = tree.Nodes[0];
                    Get<Norreren.CommandManagement.CommandManager>(form, "CommandManager").Commands["AddProfile"].Execute();
                    Assert.Equal(name, tree.SelectedNode.Text);
                }

                Assert.False(Rename(form, tree.SelectedNode, "DEFAULT1"));
                Assert.Contains(WinUIUtils.getResourceString("profile.validation.repeatedname"), messages.ToString());
                Assert.True(Rename(form, tree.SelectedNode, "Field team"));
                form.DialogResult = DialogResult.OK;
                form.Close();
            }

            Assert.Equal(new[] { "Default1", "Field team" }, new[] { db.SyncProfilesList[0].Name, db.SyncProfilesList[1].Name });
            controller.Dispose();
        }

        [Fact]
        public void FieldPickedInTheMappingDialogGoesOutWithTheNextSendAll()
        {
            HHCDBSettings db;
            PELTERIAUser chris;
            MainController controller = Console(out db, out chris);
            // a configured user has its saved field map; the main window has MainController build
            // the dialog's rows from it
            chris.FieldInfoList = FieldMapUtil.CloneFieldInfoList(PELTERIAAppSettings.getInitFieldList(false, null, chris.AccountTypeName));
            controller.CreateFieldInfoListDataForUser(db, "Chris", "chris", controller.GetDBCache(db.CurrentDatabase), false, chris.AccountTypeName);
            DTOFieldInfo[] mapped;
            using (FieldMappingForm form = new FieldMappingForm(controller.GetDBCache(db.CurrentDatabase), chris))
            {
                form.Show();
                DataGrid grid = Get<DataGrid>(form, "dgFieldMapping");
                int title = Array.FindIndex(form.GetDTOFieldInfoList(), f => f.HHName == "Title");
                grid.CurrentCell = new DataGridCell(title, 1);
                ComboBox combo = ((Norreren.ControlLib.DataGridComboBoxColumn)grid.TableStyles[0].GridColumnStyles[1]).ColumnComboBox;
                combo.SelectedItem = "MOBILE_PHONE";
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(combo, new object[] { EventArgs.Empty });
                Assert.True(Call(form, "ValidateFormData"));
                mapped = form.GetDTOFieldInfoList();
            }
            // what the main window does with the dialog's rows on OK
            chris.DTOFieldInfoList = mapped;
            db.SyncConfig.setFieldInfoList(mapped, chris);

            DatabaseManager.GetInstance().DBGateway.LogOn(new DBCredentials(actFile, "Chris", "chris", ""));
            DTOSyncConfig sent = db.SyncConfig.CreateDTOSyncConfig(DatabaseManager.GetInstance(), SyncMode.SendAllData, chris, chris, db,
                (PELTERIAAppSettingsMUP)controller.ConfigurationManager.AppSettings);
            DatabaseManager.GetInstance().DBGateway.LogOff();

            Assert.Equal("FIRSTNAME", Array.Find(sent.FieldInfoList, f => f.HHName == "FirstName").DBName);
            Assert.Equal("LASTNAME", Array.Find(sent.FieldInfoList, f => f.HHName == "LastName").DBName);
            Assert.Equal("COMPANYNAME", Array.Find(sent.FieldInfoList, f => f.HHName == "Company").DBName);
            Assert.Equal("MOBILE_PHONE", Array.Find(sent.FieldInfoList, f => f.HHName == "Title").DBName);
            Assert.Equal(ConfigUpdateType.SendConfigWithFieldInfoAndClearFieldLog, sent.UpdateType);
            controller.Dispose();
        }

        [Fact]
        public void AdminPasswordIsSetThenDisabledAndTheNextStartNeedsNone()
        {
            ConfigurationMgr config = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, "1.0");
            PELTERIAAppSettingsMUP settings = (PELTERIAAppSettingsMUP)config.AppSettings;
            using (EnableAdminSecurityForm enable = new EnableAdminSecurityForm(settings, true))
            {
                enable.Show();
                Get<TextBox>(enable, "txtAdminEmail").Text = "admin@example.com";
                Get<TextBox>(enable, "txtAdminPassword").Text = "abcd";
                Get<TextBox>(enable, "txtConfirmPassword").Text = "abce";
                Assert.False(Call(enable, "ValidateFormData"));
                Get<TextBox>(enable, "txtConfirmPassword").Text = "abcd";
                Assert.True(Call(enable, "ValidateFormData"));
                Call(enable, "SaveFormData");
            }
            Assert.True(settings.UsePassword);
            Assert.Equal("abcd", settings.MUPPassword.getDecryptedText());

            steps[typeof(DisableAdminSecurityForm)] = delegate (Form f)
            {
                Get<TextBox>(f, "txtAdminPassword").Text = "wrong";
                Assert.False(Call(f, "ValidateFormData"));
                Get<TextBox>(f, "txtAdminPassword").Text = "abcd";
                f.DialogResult = DialogResult.OK;
            };
            using (SecurityForm security = new SecurityForm(settings))
            {
                security.Show();
                Call(security, "OnDisableProtection_Click", null, EventArgs.Empty);
                Call(security, "SaveFormData");
            }
            Assert.False(settings.UsePassword);

            string file = Path.Combine(Path.GetTempPath(), "DialogTests-" + Guid.NewGuid().ToString("N") + ".pelteria");
            Assert.True(config.SaveConfigurationToXML(file));
            PELTERIAAppSettingsMUP next = (PELTERIAAppSettingsMUP)ConfigurationMgr.loadConfigurationFromXML(file).AppSettings;
            File.Delete(file);
            // what the login window reads at the next start
            Assert.False(next.UsePassword);
            Assert.Equal("", next.MUPPassword.getDecryptedText());
        }

        [Fact]
        public void HourStoppedInTheWeeklyGridStopsTheEngine()
        {
            ConfigurationMgr config = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, "1.0");
            PELTERIAAppSettingsMUP settings = (PELTERIAAppSettingsMUP)config.AppSettings;
            DateTime now = DateTime.Now;
            string file = Path.Combine(Path.GetTempPath(), "DialogTests-" + Guid.NewGuid().ToString("N") + ".pelteria");
            foreach (bool running in new[] { true, false })
            {
                using (SchedulingForm form = new SchedulingForm(settings))
                {
                    form.Show();
                    Get<DataGrid>(form, "dgSchedule")[(int)now.DayOfWeek, now.Hour + 1] = running;
                    Assert.True(Call(form, "ValidateFormData"));
                    Call(form, "SaveFormData");
                }
                Assert.True(config.SaveConfigurationToXML(file));
                ConfigurationMgr engine = ConfigurationMgr.loadConfigurationFromXML(file);
                engine.LastTimeSynced = now.AddDays(-1);
                Assert.Equal(running, engine.IsMUPSyncScheduled());
            }
            File.Delete(file);
        }

        /// <summary>A console on a copy of the ACT! demo database with Chris as its one user, cache built.</summary>
        private MainController Console(out HHCDBSettings db, out PELTERIAUser chris)
        {
            ConfigurationMgr config = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, "1.0");
            db = new HHCDBSettings(PELTERIAPluginMode.MUP);
            db.DatabaseFileName = actFile;
            db.AdminUserName = "Chris";
            db.AdminPassword = new Password("chris");
            chris = new PELTERIAUser();
            chris.PELTERIAUserName = "chris1";
            chris.DBUserName = "Chris";
            chris.DBPassword = new Password("chris");
            db.UserList = new[] { chris };
            config.DBSettingsList = new[] { db };
            MainController controller = new MainController(config);
            controller.LoadDBCache(db);
            return controller;
        }

        private static bool Rename(Form form, TreeNode node, string label)
        {
            node.BeginEdit();
            NodeLabelEditEventArgs e = new NodeLabelEditEventArgs(node, label);
            Call(form, "OnProfiles_AfterLabelEdit", node.TreeView, e);
            return !e.CancelEdit;
        }

        /// <summary>Answers the modal windows the dialogs open while a test runs.</summary>
        private void Answer(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                {
                    messages.Append(Get<string>(f, "msgbox_text") + "\n");
                    f.DialogResult = DialogResult.OK;
                    return;
                }
                Action<Form> step;
                if (f.Visible && f.Modal && steps.TryGetValue(f.GetType(), out step))
                {
                    steps.Remove(f.GetType());
                    step(f);
                    return;
                }
            }
        }

        private static T Get<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(o);
                PropertyInfo property = t.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (property != null)
                    return (T)property.GetValue(o, null);
            }
            throw new MissingMemberException(name);
        }

        private static bool Call(object o, string name, params object[] args)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (method != null)
                    return method.Invoke(o, args) as bool? ?? true;
            }
            throw new MissingMethodException(name);
        }
    }
}
