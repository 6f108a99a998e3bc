/*
 * Holds one database's login details in public mutable fields; the constructor sets path, user
 * name, password and host, leaving Port empty until assigned.
 */
namespace Norreren.PELTERIA.DBManager
{
    public class DBCredentials
    {
        public string CurrentHost = "";

        public DBCredentials(string dbFileFullPath, string userName, string pwd, string currentHost)
        {
            DBFileNameFullPath = dbFileFullPath;
            UserName = userName;
            Password = pwd;
            CurrentHost = currentHost;
        }
        
        public string DBFileNameFullPath = "";
        public string UserName      = "";
        public string Password      = "";
        public string Port = "";


    }
}
