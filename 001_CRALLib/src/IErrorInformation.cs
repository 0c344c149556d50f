/*
 * Declares the COM dual interface that describes an error. It reports two integer values through
 * getErrorCode and getErrorOrigins, and it hands out explanations as ExceptionExplanation objects.
 */
namespace CRALLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("8F9013D2-EBFE-4751-9D24-0B790E822354"), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible), ComImport]
    public interface IErrorInformation
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int getErrorCode();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        int getErrorOrigins();
        /// <summary>
        /// The language tag crosses as a BSTR, and the result comes back as an ExceptionExplanation
        /// interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ExceptionExplanation getErrorInformation([In, MarshalAs(UnmanagedType.BStr)] string languageTag);
        /// <summary>
        /// This is the argument-free counterpart of getErrorInformation, returning the same
        /// interface type.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        ExceptionExplanation errorExplanation();
    }
}
