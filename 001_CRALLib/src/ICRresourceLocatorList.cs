/*
 * Declares the COM dual interface for a list of CRresourceLocator objects. The list has no add
 * member: callers walk it with hasNext and next, restart it with reset and size it with length.
 */
namespace CRALLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A ComImport interface with no InterfaceType attribute is treated as dual. Calls go through
    /// vtable slots in declaration order, so reordering members would misroute calls.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible), Guid("2643AE48-7C0C-4DE7-A766-222228543740")]
    public interface ICRresourceLocatorList
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CRresourceLocator next();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool hasNext();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void reset();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        int length();
    }
}
