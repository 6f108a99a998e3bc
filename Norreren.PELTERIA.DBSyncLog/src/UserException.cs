/*
 * Defines four exception types for an invalid user ID, database name, contact ID and activity ID.
 * Each one takes its message from the shared resource manager by a fixed key, so the text callers
 * see comes from the resource files, not from the code that throws.
 */
using System;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DBSyncLog
{

	/// <summary>
	/// Only a parameterless constructor is declared, so the throwing code cannot add its own
	/// message or an inner exception.
	/// </summary>
	public class InvalidUserIDException : ApplicationException   
	{    
        public InvalidUserIDException() : base(Shared.Resources.ResourceMgr.getResourceString("dbexceptions.invalid.userid"))
        {
        }

	}

    public class InvalidDBNameException : ApplicationException
    {
        public InvalidDBNameException() : base(Shared.Resources.ResourceMgr.getResourceString("dbexceptions.invalid.dbname"))
        {
        }

    }

    public class InvalidContactIDException : ApplicationException
    {
        public InvalidContactIDException() : base(Shared.Resources.ResourceMgr.getResourceString("dbexceptions.invalid.contactid"))
        {
        }

    }

    public class InvalidActivityIDException : ApplicationException
    {
        public InvalidActivityIDException() : base(Shared.Resources.ResourceMgr.getResourceString("dbexceptions.invalid.activityid"))
        {
        }

    }

}
