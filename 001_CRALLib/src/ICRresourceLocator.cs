namespace CRALLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dual interface of the core's resource locator; the adapter reads only its resource id.
    /// </summary>
    // GUID newly generated; the library's own IID is not in the files.
    [ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible), Guid("5BC8D1D0-3370-47A2-A33A-B9546A0B1533")]
    public interface ICRresourceLocator
    {
        [DispId(1)]
        string resourceID { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] get; }
    }
}
