/*
 * Declares the COM dual interface for a configuration object. It reports whether the object is the
 * default, accepts a new location string, and reads named properties. Custom properties have their
 * own get and set calls.
 */
namespace CRALLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// FNonExtensible tells late-bound callers that the IDispatch side exposes only these five
    /// members.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible), Guid("D151A668-D56A-4580-AC30-ADE2E5634AB9"), ComImport]
    public interface IConfigurationInfo
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool isDefault();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void setLocation([In, MarshalAs(UnmanagedType.BStr)] string newLocation);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getProperty([In, MarshalAs(UnmanagedType.BStr)] string propName);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getCustomProperty([In, MarshalAs(UnmanagedType.BStr)] string propName);
        /// <summary>
        /// All three arguments are In only and the method returns nothing, so a caller learns the
        /// outcome only through a later getCustomProperty.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void setCustomProperty([In, MarshalAs(UnmanagedType.BStr)] string propName, [In, MarshalAs(UnmanagedType.BStr)] string propValue, [In] bool isAttr);
    }
}
