using System;

namespace Norreren.PELTERIA.CommunicationManager
{
    /// <summary>
    /// The PELTERIA server could not be reached or answered with an error.
    /// </summary>
    public class PELTERIACommunicationException : ApplicationException
    {
        public PELTERIACommunicationException(string msg) : base(msg) { }
    }

    /// <summary>
    /// The PELTERIA server refused the user name or password (HTTP 401).
    /// </summary>
    public class AuthorizationFailedException : PELTERIACommunicationException
    {
        public AuthorizationFailedException(string msg) : base(msg) { }
    }

    /// <summary>
    /// The PELTERIA server refused the request because the subscription expired (HTTP 402).
    /// </summary>
    public class SubscriptionExpiredException : PELTERIACommunicationException
    {
        public SubscriptionExpiredException(string msg) : base(msg) { }
    }

    /// <summary>
    /// The PELTERIA server refused the request for this account (HTTP 403).
    /// </summary>
    public class ForbiddenException : PELTERIACommunicationException
    {
        public ForbiddenException(string msg) : base(msg) { }
    }
}
