/*
 * Hidden sink object implementing _ICRAbstractionLayerEvents with no generated class interface;
 * its only state, m_dwCookie, starts at zero in the internal constructor.
 */
#pragma warning disable 1591

namespace CRALLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICRAbstractionLayerEvents_SinkHelper : _ICRAbstractionLayerEvents
    {
        internal _ICRAbstractionLayerEvents_SinkHelper () : base()
        {
            m_dwCookie = 0;
        }


        public int m_dwCookie;
    };

#pragma warning restore 1591
}
