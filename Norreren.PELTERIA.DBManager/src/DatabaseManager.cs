/*
 * Holds one process-wide DatabaseManager that owns the main and review gateways. Both gateways are
 * created once by DBGatewayFactory on the first GetInstance call.
 */
using Norreren.Logging;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DBManager
{
    public class DatabaseManager
    {
        #region Fields...

        public static Norreren.Logging.ILogger log = Norreren.Logging.LogManager.GetLogger("DBManager");

        private DBGateway m_dbGateway;

        private DBGateway m_reviewDbGateway;

        #endregion

        public static DatabaseManager GetInstance()
        {
            // The lock makes concurrent first calls create only one instance.
            lock (padlock)
            {
                if (dbmSingleInstance == null)
                {
                    // If the factory throws here, dbmSingleInstance stays null, so the next
                    // GetInstance call reads the configuration again and retries.
                    dbmSingleInstance = new DatabaseManager();
                }
                return dbmSingleInstance;
            }
        }

        private DatabaseManager()
        {
            m_dbGateway = DBGatewayFactory.CreateDBGateway(ref m_reviewDbGateway);
        }

        public DBGateway DBGateway
        {
            get
            {
                return m_dbGateway;
            }
        }

        public DBGateway ReviewDBGateway
        {
            get
            {
                return m_reviewDbGateway;
            }
        }

        private static DatabaseManager dbmSingleInstance = null;

        private static readonly object padlock = new object();
    }
}
