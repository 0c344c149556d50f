using System;
using System.Runtime.InteropServices;

namespace DalveRo
{
    /// <summary>
    /// Source interface through which COM clients sink the data provider's events; the method
    /// carries the event's name.
    /// </summary>
    // GUID newly generated; no interface id for it is in the files.
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("345F190B-021B-4225-8286-4352E6958388")]
    public interface IDataProviderEvents
    {
        [DispId(1)]
        void LoginFailed(object sender, EventArgs e);
    }
}
