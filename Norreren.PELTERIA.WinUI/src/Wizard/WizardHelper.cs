using System;
using System.Windows.Forms;

using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.WinUI.Forms;

namespace Norreren.PELTERIA.WinUI.Wizard
{
	/// <summary>
	/// Runs the wizards, as a wizard from the first page or as a dialog on one page, and returns
	/// the database settings they produced; null when cancelled.
	/// </summary>
	public class WizardHelper
	{
		private WizardHelper()
		{
		}

		public static HHCDBSettings RunUserWizard(DTOUserWizardData data, MainController mainController)
		{
			return RunUserWizard(data, mainController, true, 0);
		}

		public static HHCDBSettings RunUserWizardAsDialog(DTOUserWizardData data, int state, MainController mainController)
		{
			return RunUserWizard(data, mainController, false, state);
		}

		public static HHCDBSettings RunMultipleUsersWizard(DTOMultipleUsersWizardData data, MainController mainController)
		{
			MultipleUsersWizardForm form = new MultipleUsersWizardForm();
			form.InitializeWizard(new MultipleUsersWizardController(mainController, data), true, 0);
			object result = Run(form);
			return result == null ? null : ((DTOMultipleUsersWizardData)result).CurrentDBSetting;
		}

		public static HHCDBSettings RunDatabaseWizard(DTODBWizardData data, MainController mainController)
		{
			return RunDatabaseWizard(data, mainController, true, 0);
		}

		public static HHCDBSettings RunDatabaseWizardAsDialog(DTODBWizardData data, int state, MainController mainController)
		{
			return RunDatabaseWizard(data, mainController, false, state);
		}

		private static HHCDBSettings RunUserWizard(DTOUserWizardData data, MainController mainController, bool isInWizardMode, int state)
		{
			UserWizardForm form = new UserWizardForm();
			form.InitializeWizard(new UserWizardController(mainController, data), isInWizardMode, state);
			object result = Run(form);
			return result == null ? null : ((DTOUserWizardData)result).CurrentDBSetting;
		}

		private static HHCDBSettings RunDatabaseWizard(DTODBWizardData data, MainController mainController, bool isInWizardMode, int state)
		{
			DatabaseWizardForm form = new DatabaseWizardForm();
			form.InitializeWizard(new DBWizardController(mainController, data), isInWizardMode, state);
			DTODBWizardData result = (DTODBWizardData)Run(form);
			if (result == null)
				return null;

			HHCDBSettings dbSettings = new HHCDBSettings(PELTERIAPluginMode.MUP);
			dbSettings.DatabaseFileName = result.DatabaseFileName;
			dbSettings.AdminUserName = result.AdminUserName;
			dbSettings.AdminPassword = result.AdminPassword;
			dbSettings.DeleteFromDB = result.DeleteFromDB;
			dbSettings.SyncConfig.HHSyncSchedule.WeekdayMorn = result.WeekdayMorn;
			dbSettings.SyncConfig.HHSyncSchedule.WeekdayEve = result.WeekdayEve;
			dbSettings.SyncConfig.HHSyncSchedule.Weekend = result.Weekend;
			dbSettings.ActivityTypeList = result.ActivityTypeList;
			dbSettings.Priorities = result.Priorities;
			dbSettings.ProcessList = result.ProcessList;
			dbSettings.Products = result.Products;
			dbSettings.CultureInfoName = result.CultureInfoName;
			dbSettings.CurrencyISO = result.CurrencyISO;
			return dbSettings;
		}

		/// <summary>
		/// Shows the wizard; after OK its data (GetWizardData) is the result.
		/// </summary>
		private static object Run(Norreren.PELTERIA.WinUI.BaseForms.BaseWizardForm form)
		{
			object result = null;
			if (form.ShowDialog() == DialogResult.OK)
				result = form.WizardData;
			form.Dispose();
			return result;
		}
	}

	public class DTOUserWizardDataFactory
	{
		private DTOUserWizardDataFactory()
		{
		}

		public static DTOUserWizardData GetDTOUserWizardDataForUser(PELTERIAUser user, HHCDBSettings dbSettings)
		{
			return new DTOUserWizardData(dbSettings, user);
		}

		public static DTOUserWizardData GetDTOUserWizardDataForProfile(SyncProfile profile, HHCDBSettings dbSettings)
		{
			return new DTOUserWizardData(dbSettings, profile);
		}
	}
}
