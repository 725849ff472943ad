/*
 * Wraps a COM connection point container so event sinks can be detached later. Init finds the
 * connection point for one fixed event interface GUID and starts an empty sink list, and teardown
 * unadvises each listed sink by its cookie and then releases that connection point.
 */
namespace FenriNor {
    using System;
    using System.Runtime.InteropServices;
      

    // event provider class for _DFenriNorEvents
    internal sealed partial class _DFenriNorEvents_EventProvider : _DFenriNorEvents_Event, IDisposable
    {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Sets both the connection point and the sink list that Finalize walks; until it runs,
        /// both stay null.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;
            Guid eventsGuid = new Guid("0751A862-34BA-4D85-89CF-40B92B59371B");
            m_ConnectionPointContainer.FindConnectionPoint(ref eventsGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public _DFenriNorEvents_EventProvider(object connectionPointContainer) {
            // The cast throws InvalidCastException if the object lacks IConnectionPointContainer;
            // no connection point is looked up here.
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)connectionPointContainer;
        }
        
        public void Finalize() {
            // Init never ran: nothing was advised.
            if (m_ConnectionPoint == null) {
                return;
            }
            foreach (_DFenriNorEvents_SinkHelper sinkHelper in m_aEventSinkHelpers) {
                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
            }
            m_aEventSinkHelpers.Clear();
            Marshal.ReleaseComObject(m_ConnectionPoint);
            // Clearing the field makes a repeat call return at the null check instead of touching
            // a released object.
            m_ConnectionPoint = null;
        }

        public void Dispose() {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}
