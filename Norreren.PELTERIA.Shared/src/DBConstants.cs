using System;

namespace Norreren.PELTERIA.Shared
{
    /// <summary>Values stored in place of missing data.</summary>
    public sealed class DBConstants
    {
        /// <summary>The date of a missing date field (Constants.MIN_SMALL_DATE_TIME, 01/01/1900).</summary>
        public static readonly DateTime PLACEHOLDER_DATETIME = new DateTime(1900, 1, 1);

        private DBConstants()
        {
        }
    }
}
