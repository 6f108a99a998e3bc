/*
 * Builds optional SQL-style filter clauses for ACT record queries. Callers use GetClause, and each
 * subclass supplies the text through GetFilterCriteria.
 */
using System;
using Act.Shared.Collections;
using Act.Framework;
using Norreren.Logging;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
    public abstract class ACTFilterCriteria : IFilterCriteria
    {
        protected abstract String GetFilterCriteria();

        public String GetClause()
        {
            return this.GetFilterCriteria();
        }
    }

    public class PrivateFilterCriteria : ACTFilterCriteria
    {
        private Visibility m_visibility;

        public PrivateFilterCriteria(Visibility visibility)
        {
            m_visibility = visibility;
        }

        /// <summary>
        /// Only Visibility.Public produces a clause that excludes private records. Every other
        /// visibility returns null, so no visibility condition is added.
        /// </summary>
        protected override String GetFilterCriteria()
        {
            String filterText = null;
            if (m_visibility.Equals(Visibility.Public))
            {
                filterText = "ISPRIVATE = 0";
            }
            return filterText;
        }
    }
}
