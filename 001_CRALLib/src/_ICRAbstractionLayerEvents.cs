#pragma warning disable 1591

namespace CRALLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Source dispinterface of the core; it declares no events, so the sink helper has nothing to
    /// implement. The full name is named in CRAbstractionLayerClass's ComSourceInterfaces.
    /// </summary>
    [ComImport, Guid("6F85376A-F7BE-4A9F-8305-B80254701EE3"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _ICRAbstractionLayerEvents
    {
    }

    [ComEventInterface(typeof(_ICRAbstractionLayerEvents), typeof(_ICRAbstractionLayerEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _ICRAbstractionLayerEvents_Event
    {
    }

    internal sealed partial class _ICRAbstractionLayerEvents_EventProvider
    {
        public void Finalize()
        {
            // Unadvises every sink still connected and releases the connection point.
            lock (this)
            {
                try
                {
                    if (m_ConnectionPoint != null)
                    {
                        foreach (_ICRAbstractionLayerEvents_SinkHelper sink in m_aEventSinkHelpers)
                        {
                            m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                        }
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
    };

#pragma warning restore 1591
}
