/*
 * Forwards published events to attached subscribers. Attaching adds a subscriber and hands it this
 * channel; publishing calls EventRaise on each non-null entry, last attached first. After disposal
 * the list is dropped, and detach and publish do nothing.
 */
using System;
using System.Collections;

namespace Norreren.PELTERIA.Shared.Publisher
{
    public class EventChannel : IDisposable
    {
        private ArrayList m_subscribersList = new ArrayList();

        public EventChannel()
        {
        }

        public void AttachSubscriber(ISubscriber subscriber)
        {
            // Duplicates are kept, so a subscriber attached twice gets each event twice, and one
            // detach removes only one entry.
            m_subscribersList.Add(subscriber);
            subscriber.InitializeSubscriber(this);
        }

        public void DetachSubscriber(ISubscriber subscriber)
        {
            if (m_subscribersList != null) m_subscribersList.Remove(subscriber);
        }

        public void PublishEvent(PublisherEvent newEvent)
        {
            if (m_subscribersList == null) return;
            // Walking backwards lets a subscriber detach itself during EventRaise without shifting
            // the entries still to be visited.
            for (int i = m_subscribersList.Count - 1; i >= 0; i--)
            {
                ISubscriber tempSubscriber = ((ISubscriber)m_subscribersList[i]);
                if (tempSubscriber != null) tempSubscriber.EventRaise(newEvent);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_subscribersList = null;
            }
        }

        #endregion
    }
}
