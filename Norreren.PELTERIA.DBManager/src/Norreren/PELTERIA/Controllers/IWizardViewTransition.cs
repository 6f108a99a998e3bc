/*
 * Declares what a wizard view answers: step navigation, activation, jumping to a state,
 * wizard-mode flag.
 */
namespace Norreren.PELTERIA.Controllers
{
	public interface IWizardViewTransition
	{
		bool DoNext();
		bool DoBack();
		bool DoCancel();
		bool DoFinish();

		bool IsWizardMode{get;}

		void WizardActivated();
		void Navigate(int state);
	}
}
