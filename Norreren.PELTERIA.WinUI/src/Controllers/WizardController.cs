using System;
using System.Collections;

using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared.Publisher;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.Controllers
{
	/// <summary>
	/// One step of a wizard. NextStateId is the step Next goes to; -1 means Next finishes.
	/// </summary>
	public class State
	{
		private int m_id;
		private bool m_isFirst;
		private int m_nextStateId;

		public State(int id, bool isFirst, int nextStateId)
		{
			m_id = id;
			m_isFirst = isFirst;
			m_nextStateId = nextStateId;
		}

		public int ID { get { return m_id; } }
		public bool IsFirst { get { return m_isFirst; } }
		public int NextStateId { get { return m_nextStateId; } set { m_nextStateId = value; } }
	}

	public enum MultipleUsersWizardState
	{
		Welcome,
		DbAccount,
		PelteriaAccount,
		Profiles
	}

	/// <summary>
	/// Holds a wizard's data and its states (0..count-1, each going on to the next, the last one
	/// finishing), and reaches the main controller for database caches.
	/// </summary>
	public class WizardController
	{
		private MainController m_mainController;
		private object m_data;
		private State[] m_states;
		private State m_currentState;
		private EventChannel m_eventChannel = new EventChannel();

		public event DelegateControllerDataUpdated ControllerDataUpdated;
		public event EventHandler StateChanged;

		public WizardController(MainController mainController, object data, int stateCount)
		{
			m_mainController = mainController;
			m_data = data;
			m_states = new State[stateCount];
			for (int i = 0; i < stateCount; i++)
				m_states[i] = new State(i, i == 0, i == stateCount - 1 ? -1 : i + 1);
			m_currentState = m_states[0];
		}

		public object Data
		{
			get { return m_data; }
		}

		public State CurrentState
		{
			get { return m_currentState; }
		}

		public void GotoState(int stateId)
		{
			m_currentState = m_states[stateId];
			if (StateChanged != null)
				StateChanged(this, EventArgs.Empty);
		}

		protected State GetState(int stateId)
		{
			return m_states[stateId];
		}

		public void OnControllerDataUpdated(ControllerDataUpdatedArgs e)
		{
			if (ControllerDataUpdated != null)
				ControllerDataUpdated(this, e);
		}

		public MainController GetMainController()
		{
			return m_mainController;
		}

		public DTODBCache GetDBCache(string dbName)
		{
			return m_mainController.GetDBCache(dbName);
		}

		/// <summary>
		/// Logs on to the database with its admin login and caches it, telling the attached progress
		/// window; the window closes when the cache is built (a failure is thrown to the wizard,
		/// which closes it itself).
		/// </summary>
		public void LoadDBCache(HHCDBSettings dbSettings)
		{
			m_eventChannel.PublishEvent(new ProgressEvent(dbSettings.CurrentDatabase,
				ResourceMgr.getResourceString("loginform.logging.on"), ProgressFormState.Update));
			m_mainController.LoadDBCache(dbSettings);
			m_eventChannel.PublishEvent(new ProgressEvent(dbSettings.CurrentDatabase, null, ProgressFormState.Displayed));
		}

		/// <summary>
		/// The wizard's progress window hears of this wizard's database work.
		/// </summary>
		public void AttachSubscriber(ISubscriber subscriber)
		{
			m_eventChannel.AttachSubscriber(subscriber);
		}
	}

	public class UserWizardController : WizardController
	{
		public UserWizardController(MainController mainController, DTOUserWizardData data)
			: base(mainController, data, 9)
		{
		}

		/// <summary>
		/// The user the wizard fills in; a blank one while the wizard still holds a profile.
		/// </summary>
		public PELTERIAUser GetNewUser()
		{
			PELTERIAUser user = ((DTOUserWizardData)Data).CurrentFilter as PELTERIAUser;
			return user != null ? user : new PELTERIAUser();
		}
	}

	public class DBWizardController : WizardController
	{
		public DBWizardController(MainController mainController, DTODBWizardData data)
			: base(mainController, data, 4)
		{
			// the summary is the last page of the add-database wizard; state 3 is the
			// change-admin dialog
			GetState(2).NextStateId = -1;
		}
	}

	public class MultipleUsersWizardController : WizardController
	{
		public MultipleUsersWizardController(MainController mainController, DTOMultipleUsersWizardData data)
			: base(mainController, data, 4)
		{
		}
	}
}
