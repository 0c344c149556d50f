/*
 * Exposes three COM classes to .NET as runtime-callable wrappers. Creating one with new asks COM
 * to make the object registered under the class's Guid, and each extern method is forwarded by the
 * runtime to that object's member with the same dispatch ID. Strings cross the boundary as BSTRs
 * and returned objects as COM interface pointers, so callers work with ordinary .NET strings and
 * interfaces. The managed side holds no state of its own; every call reaches the native object.
 */
namespace CRALLib {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ClassInterfaceType 0 (None) means no class interface is generated, so members are reached
    /// through the implemented interfaces; TypeLibType 2 (FCanCreate) marks the class as creatable.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("A081716F-F7C5-4BDC-9108-60F185D026A2")]
    [TypeLibTypeAttribute(((short)(2)))]
    [ClassInterfaceAttribute(((short)(0)))]
    public class CRresourceLocatorListClass : ICRresourceLocatorList, CRresourceLocatorList {
        
        /// <summary>
        /// These extern methods have no managed body; the runtime supplies the call, and each
        /// DispId must match the member ID in the type library or dispatch reaches the wrong
        /// member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator next();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern bool hasNext();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void reset();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern int length();
    }
    
    [ComImportAttribute()]
    [ClassInterfaceAttribute(((short)(0)))]
    [GuidAttribute("D2436527-C9B7-4E33-B53F-C785DC21A1B3")]
    [TypeLibTypeAttribute(((short)(2)))]
    public class ConfigurationInfoClass : IConfigurationInfo, ConfigurationInfo {
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern bool isDefault();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void setLocation([In()] [MarshalAs(UnmanagedType.BStr)] string newLocation);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string getProperty([In()] [MarshalAs(UnmanagedType.BStr)] string propName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string getCustomProperty([In()] [MarshalAs(UnmanagedType.BStr)] string propName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void setCustomProperty([In()] [MarshalAs(UnmanagedType.BStr)] string propName, [In()] [MarshalAs(UnmanagedType.BStr)] string propValue, [In()] bool isAttr);
    }
    
    [ComImportAttribute()]
    [ClassInterfaceAttribute(((short)(0)))]
    [GuidAttribute("DBDE07E3-EA0E-4075-A5AF-68E1AC6E6E41")]
    [TypeLibTypeAttribute(((short)(2)))]
    public class ErrorInformationClass : IErrorInformation, ErrorInformation {
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern int getErrorCode();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern int getErrorOrigins();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ExceptionExplanation getErrorInformation([In()] [MarshalAs(UnmanagedType.BStr)] string languageTag);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ExceptionExplanation errorExplanation();
    }
}
