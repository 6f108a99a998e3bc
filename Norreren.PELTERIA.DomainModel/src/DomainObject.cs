/*
 * Gives derived objects a string ID that starts empty, plus a dispose pattern in which Dispose and
 * the finalizer both call the overridable Dispose(bool).
 */
using System;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Classe onde as demais classes de domínio derivam.
	/// </summary>
	public abstract class DomainObject : IDisposable
	{
        private string m_ID = "";

		protected DomainObject()
		{
		}

        public virtual string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public void Dispose()
        {
            Dispose(true);
            // Without this, the finalizer would later run Dispose(false) on an object already
            // disposed.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        ~DomainObject()
        {
            // False tells overrides the call comes from the finalizer.
            Dispose(false);
        }
    }
}
