/*
 * Declares the COM dual interface that RegistrationInfoListClass implements, using the same
 * DispIds. It has no add member: callers read RegistrationInfo entries with hasNext and next,
 * restart with reset and size with length.
 */
namespace CRALLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible), Guid("6F651011-B268-4424-8D63-2504ABD8B9C9"), ComImport]
    public interface IRegistrationInfoList
    {
        /// <summary>
        /// length occupies the first vtable slot and DispId 1, so this order must stay as declared.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        int length();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RegistrationInfo next();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool hasNext();
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void reset();
    }
}
