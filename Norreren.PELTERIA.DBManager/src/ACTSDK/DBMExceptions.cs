/*
 * Defines exceptions raised by the ACT SDK gateway code. ACTSDKGenericException can carry a
 * SyncError and a flag telling whether that error is already in the error list.
 */
using System;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
    public class ACTSDKGenericException : ApplicationException
    {
        public bool IsAddedToErrorList = false;
        public SyncError SyncError;

        /// <summary>
        /// Leaves SyncError null and IsAddedToErrorList false, so handlers must check SyncError for
        /// null before using it.
        /// </summary>
        public ACTSDKGenericException(string msg)
            : base(msg)
        {
        }

        public ACTSDKGenericException(String msg, SyncError syncError, bool isAddedToErrorList)
            : base(msg)
        {
            this.IsAddedToErrorList = isAddedToErrorList;
            this.SyncError = syncError;
        }
    }

    public class InvalidRecurringFieldException : ApplicationException
    {
        public InvalidRecurringFieldException(string msg)
            : base(msg)
        {
        }
    }

    public class InvalidDateTimeFieldException : ApplicationException
    {
        public InvalidDateTimeFieldException(string msg)
            : base(msg)
        {
        }
    }
}
