using System;
using System.Collections;
using Norreren.PELTERIA.DomainModel;
namespace Norreren.PELTERIA.SyncEngine
{
    /// <summary>
    /// Pairs one user with the XML data gathered for that user.
    /// </summary>
    public class DTOUserSyncChunk
    {
        public PELTERIAUser User;
        public ArrayList UserXmlDataList = new ArrayList();

        public DTOUserSyncChunk(PELTERIAUser pelteriaUser)
        {
            User = pelteriaUser;
        }
        /// <summary>
        /// Entries are keyed by PELTERIAUserName; nothing happens when the key is absent.
        /// </summary>
        public void RemoveUserSyncChunks()
        {
            if (SyncManager.UserSyncChunksTable.Contains(User.PELTERIAUserName))
            {
                SyncManager.UserSyncChunksTable.Remove(User.PELTERIAUserName);
            }
        }

    }
}
