using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.CommunicationManager
{
	public delegate void DelegateUpdateSyncStatus(UIMessage uiMessage);
	public delegate void DelegateUpdateSyncFinished(UIMessage uiMessage);
	public delegate void DelegateUpdateReviewFinished(UIMessage uiMessage);
}
