/*
 * Exception type whose only constructor passes its message text to ApplicationException.
 */
using System;

namespace Norreren.PELTERIA.SyncEngine
{
    public class InvalidACTDateFormatException : System.ApplicationException
    {
        public InvalidACTDateFormatException(string msg)
            : base(msg)
        { }
    }
}
