namespace Norreren.PELTERIA.CommunicationManager
{
	/// <summary>
	/// The kind of process a MessageDispatcher serves; it picks the queue pair. The sync engine's
	/// names Client (takes the console's commands) and Server (asks the data sender) are the SYNC
	/// and SDP roles.
	/// </summary>
	public enum SenderType
	{
		SYNC,
		SUP,
		MUP,
		SDP,
		SDS,
		Client = SYNC,
		Server = SDP
	}
}
