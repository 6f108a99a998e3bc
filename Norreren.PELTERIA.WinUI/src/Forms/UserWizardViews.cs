namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Pages of the user wizard (state ids of UserWizardController) named by UserWizardForm.
	/// </summary>
	public enum WizardViews
	{
		ADMIN_SETTING = 3,
		FINISH_WIZARD = 8
	}

	public enum ViewStates
	{
		VIEW_WIZARD_PELTERIA_SETTINGS = 2
	}
}
