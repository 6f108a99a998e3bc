using System;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.CommunicationManager
{
    /// <summary>
    /// The PELTERIA server's answer to an account status request.
    /// </summary>
    public class DTOAccountStatusResponse
    {
        public AccountTypeName PELTERIAAccountTypeName;
        public PELTERIAPlusType PELTERIAPlusType;
        public bool SecurityPurchased;
        public bool IsAccountExistOnServer;
        public bool IsMobileDisabled;
    }
}
