/*
 * Declares the COM dual interface that ListOfStringsClass implements, using the same DispIds.
 * Strings are appended with add, and next returns each string directly instead of exposing parts
 * as the pair lists do.
 */
namespace CRALLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible), Guid("27FDBE76-AB38-4E4E-95C1-7CC6031716FD"), ComImport]
    public interface IListOfStrings
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void add([In, MarshalAs(UnmanagedType.BStr)] string stringToAdd);
        /// <summary>
        /// The BSTR result is copied into a managed string, and the marshaler frees the native
        /// copy.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string next();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool hasNext();
        /// <summary>
        /// Here reset and length take DispIds 4 and 5, whereas the pair lists give them 7 and 6, so
        /// late-bound callers must use this interface's ids.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void reset();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        int length();
    }
}
