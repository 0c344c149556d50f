/*
 * Declares managed wrappers for four COM classes that can be created: a list of strings, a list of
 * string and boolean pairs, a list of string pairs, and a list of RegistrationInfo entries. Each
 * class is marked ComImport with a class GUID, so `new` on it asks COM to create that object. Each
 * extern method body is supplied at run time by the COM object, not by managed code. The string
 * lists add entries with add, and every list is walked with hasNext and next, restarted with reset
 * and sized with length. Each member's DispId equals the DispId of the same member on the
 * interface the class implements.
 */
namespace CRALLib
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None generates no class interface, so callers reach these members only
    /// through the implemented interfaces. FCanCreate marks the class as creatable, and the GUID
    /// selects which registered COM class `new` creates.
    /// </summary>
    [ComImport, Guid("526EB7DC-A5F3-4DD9-97F4-974749D3C69A"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class ListOfStringsClass : IListOfStrings, ListOfStrings
    {
        /// <summary>
        /// The argument crosses as a BSTR marked In only: the marshaler allocates it for the call
        /// and frees it afterwards, and nothing written to it comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        public virtual extern void add([In, MarshalAs(UnmanagedType.BStr)] string stringToAdd);
        /// <summary>
        /// The returned BSTR is copied into a managed string, and the marshaler then frees the
        /// native copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string next();
        /// <summary>
        /// A bool in a COM interop signature with no MarshalAs crosses as VARIANT_BOOL, where 0 is
        /// false and -1 is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        public virtual extern bool hasNext();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        public virtual extern void reset();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        public virtual extern int length();
    }

    /// <summary>
    /// This class has the same creatable pattern for pairs of a string name and a bool value. The
    /// value crosses as VARIANT_BOOL, and the name crosses as a BSTR.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("9281C7DD-8F0F-4509-A6D8-BA13E3F00928")]
    public class ListOfStringBooleanPairsClass : IListOfStringBooleanPairs, ListOfStringBooleanPairs
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        public virtual extern void add([In, MarshalAs(UnmanagedType.BStr)] string name, [In] bool value);
        /// <summary>
        /// next returns nothing, so the parts of a pair can only be read through firstItem and
        /// secondItem.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        public virtual extern void next();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool hasNext();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string firstItem();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        public virtual extern bool secondItem();
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int length();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        public virtual extern void reset();
    }

    /// <summary>
    /// This class matches the boolean pair list, except that the second item is also a string and
    /// crosses as a BSTR in both directions.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("3AAB41E8-B40A-4468-8F71-426ACB0A087F"), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class ListOfStringPairsClass : IListOfStringPairs, ListOfStringPairs
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        public virtual extern void add([In, MarshalAs(UnmanagedType.BStr)] string name, [In, MarshalAs(UnmanagedType.BStr)] string value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        public virtual extern void next();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        public virtual extern bool hasNext();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string firstItem();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string secondItem();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        public virtual extern int length();
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void reset();
    }

    /// <summary>
    /// This list has no add member, so managed code can only read it. length comes first here and
    /// takes DispId 1, unlike the other lists.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("47E16B93-8FBC-4257-8454-127FEB13C36A"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class RegistrationInfoListClass : IRegistrationInfoList, RegistrationInfoList
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int length();
        /// <summary>
        /// UnmanagedType.Interface returns each element as a COM interface pointer, which the
        /// runtime wraps as a RegistrationInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern RegistrationInfo next();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool hasNext();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        public virtual extern void reset();
    }
}
