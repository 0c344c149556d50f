/*
 * Declares the COM dual interface that ListOfStringBooleanPairsClass implements, using the same
 * DispIds. Pairs go in whole through add and come out one part at a time through firstItem and
 * secondItem.
 */
namespace CRALLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible), Guid("83BBD74A-CEF3-4DDA-87A7-3CEA8E4436F9")]
    public interface IListOfStringBooleanPairs
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void add([In, MarshalAs(UnmanagedType.BStr)] string name, [In] bool value);
        /// <summary>
        /// Vtable slots follow the order add, next, hasNext, firstItem, secondItem, length, reset.
        /// Moving a member shifts every later slot and breaks calls into the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void next();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool hasNext();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string firstItem();
        /// <summary>
        /// The boolean part arrives as VARIANT_BOOL and is converted to a managed bool.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool secondItem();
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int length();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        void reset();
    }
}
