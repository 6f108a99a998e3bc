using System;

namespace Norreren.PELTERIA.CommunicationManager
{
	public class MSMQInitializationFailedException : ApplicationException
	{
		public MSMQInitializationFailedException(string message) : base(message)
		{
		}
	}
}
