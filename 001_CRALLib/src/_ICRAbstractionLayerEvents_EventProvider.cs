/*
 * Wraps a COM object that implements IConnectionPointContainer so its events can be reached from
 * .NET. The constructor only stores the container; Init then looks up one connection point by a
 * fixed interface ID and creates the sink list, so Init must run before either is used. Dispose
 * runs Finalize and then suppresses finalization.
 */
#pragma warning disable 1591

namespace CRALLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System;

    using System.Collections;

    internal sealed partial class _ICRAbstractionLayerEvents_EventProvider : _ICRAbstractionLayerEvents_Event, IDisposable
    {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Null until Init creates it.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp;
            // Interface ID of the event interface, given as its 16 raw bytes.
            System.Guid tmpGuid = new System.Guid(new byte[16] {
                                                        0x6A, 0x37, 0x85, 0x6F, 
                                                        0xBE, 0xF7, 
                                                        0x9F, 0x4A, 
                                                        0x83, 0x05, 
                                                        0xB8, 0x02, 0x54, 0x70, 0x1E, 0xE3});
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpGuid, out tmp);
            m_ConnectionPoint = tmp;
            m_aEventSinkHelpers = new ArrayList();
        }

        public _ICRAbstractionLayerEvents_EventProvider(object container) : base()
        {
            // Throws InvalidCastException if container does not implement
            // IConnectionPointContainer.
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container;
        }

        public void Dispose()
        {
            Finalize();
            // Stops the garbage collector from running Finalize a second time.
            System.GC.SuppressFinalize(this);
        }
    };

#pragma warning restore 1591
}
