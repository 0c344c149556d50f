/*
 * Declares the managed view of a COM dual interface so that .NET code can drive a component either
 * through its vtable or through IDispatch. No member has a body. ComImport with the Guid makes the
 * runtime map the interface to that COM interface ID, and casting a COM object to the interface
 * performs the QueryInterface. Strings cross as BSTRs, and locator, list and result objects cross
 * as interface pointers. Because no member uses PreserveSig, a failing HRESULT from any call
 * surfaces as an exception instead of a return value. Most members take a CRresourceLocator, and
 * several return one, so a locator obtained from one call can be fed into the next.
 */
namespace CRALLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// With no InterfaceType attribute, the runtime treats the interface as dual and lays out its
    /// vtable as the IDispatch methods followed by these members in declaration order. Moving,
    /// inserting or deleting a member therefore shifts every later slot and sends vtable calls to
    /// the wrong method, even though each DispId stays the same. The TypeLibType flags only record
    /// the dual, dispatchable and non-extensible traits in metadata.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("8E243C1B-14AD-4F16-ADE0-9BB746AF688A")]
    public interface ICRAbstractionLayer
    {
        /// <summary>
        /// DispIds run consecutively from 3 to 0x3e, written as a mix of decimal and hexadecimal;
        /// for example, 0x10 is 16 and follows 15, and 30 sits between 0x1d and 0x1f. Late-bound
        /// callers pick a method by this number, so each value must keep matching the component's
        /// dispatch table.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        string getDevelopmentString([In] int index);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        int configure([In, MarshalAs(UnmanagedType.BStr)] string urlConfigurationFile);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void registerAdapter([In, MarshalAs(UnmanagedType.IDispatch)] object adapter, [In, MarshalAs(UnmanagedType.BStr)] string adapterType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        RegistrationInfoList getCompleteRegistrationInfo();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        RegistrationInfo getRegistrationInfo([In] int CRInstanceId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        void shutdown();
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        CRresourceLocator createCRresourceLocator([In, MarshalAs(UnmanagedType.BStr)] string resourceID, [In] int CRInstanceId);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        RepositoryAddressType createRepositoryAddressType([In] int type, [In, MarshalAs(UnmanagedType.BStr)] string name, [In] bool latestVersion);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        AdapterExceptionExplanation createAdapterExceptionExplanation([In] int explanationQuality, [In, MarshalAs(UnmanagedType.BStr)] string adapterExplanation);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        TotalResourceLocation createTotalResourceLocation([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resultingResource, [MarshalAs(UnmanagedType.Interface)] CRresourceLocator placeToRetrieve, bool fetchStatus);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        ListOfStrings createListOfStrings();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        ListOfStringPairs createListOfStringPairs();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
        SelectionBasicResult createSelectionBasicResult([In, MarshalAs(UnmanagedType.BStr)] string templateDocument, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings resultingSelection);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)]
        ListOfStringBooleanPairs createListOfStringBooleanPairs();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)]
        int getValidityStatus([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall)]
        int canRetrieveResource([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)]
        int doesResourceExistOffline([MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        string translateResource([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator documentResourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        CRresourceLocator convertDocResourceIDIntoResourceLocator([In, MarshalAs(UnmanagedType.BStr)] string documentResourceID, [In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator documentCRLocator);
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)]
        RepositoryAddressType getResourceRepositoryAddressType([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        RepositoryAddressType getRepositoryAddressType([In, MarshalAs(UnmanagedType.BStr)] string documentResourceID, [In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator documentCRLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        bool isLatest([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [DispId(0x19), MethodImpl(MethodImplOptions.InternalCall)]
        ListOfStrings getAllSymbolicNames([In] int CRInstanceId);
        [DispId(0x1a), MethodImpl(MethodImplOptions.InternalCall)]
        ListOfStrings getAvailableSymbolicNames([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1b)]
        ListOfStrings getAvailableVersions([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1c)]
        CRresourceLocator convertLocator([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In] bool isSymbolic, [In, MarshalAs(UnmanagedType.BStr)] string versionName);
        [DispId(0x1d), MethodImpl(MethodImplOptions.InternalCall)]
        CRresourceLocator doCheckOut([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In] bool getLatest);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(30)]
        CRresourceLocator doCheckIn([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In] bool keepLock);
        [DispId(0x1f), MethodImpl(MethodImplOptions.InternalCall)]
        CRresourceLocator doFetch([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In] bool getLatest, [In] bool getDependents);
        [DispId(0x20), MethodImpl(MethodImplOptions.InternalCall)]
        int getLockStatus([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x21)]
        string getLockingAccount([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [DispId(0x22), MethodImpl(MethodImplOptions.InternalCall)]
        void synchronizeRepository([In] int CRInstanceId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x23)]
        string getResourceName([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x24)]
        string getLastChangeTime([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x25)]
        string getResourceMimeType([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x26)]
        ListOfStrings getResourceRoles([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [DispId(0x27), MethodImpl(MethodImplOptions.InternalCall)]
        ListOfStringPairs getGenericInfo([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [DispId(40), MethodImpl(MethodImplOptions.InternalCall)]
        SelectionResult showChooser([In] int respositoryID, [In] int task, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings mimeTypes, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings resourceRoles, [In] bool multipleSelection);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x29)]
        ErrorInformation getLastError();
        [DispId(0x2a), MethodImpl(MethodImplOptions.InternalCall)]
        ErrorInformation getErrorInformation([In] int ticketNumber);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2b)]
        CRresourceLocator revertCheckOut([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [DispId(0x2c), MethodImpl(MethodImplOptions.InternalCall)]
        string _convertToFilePath([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In] int openFor);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2d)]
        void setExplanationLanguage([In, MarshalAs(UnmanagedType.BStr)] string theExplanationLocale);
        [DispId(0x2e), MethodImpl(MethodImplOptions.InternalCall)]
        SelectionResult showChooserEx([In] int repositoryID, [In] int task, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings mimeTypes, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings resourceRoles, [In] bool multipleSelection, [In, MarshalAs(UnmanagedType.BStr)] string hintString, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object hintLocation);
        [DispId(0x2f), MethodImpl(MethodImplOptions.InternalCall)]
        int login([In] int repositoryID, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object userName, [In, MarshalAs(UnmanagedType.Struct), Optional] ref object password);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x30)]
        void logout([In] int repositoryID);
        [DispId(0x31), MethodImpl(MethodImplOptions.InternalCall)]
        ConfigurationInfo getConfigurationInfo([In] int CRInstanceId);
        [DispId(50), MethodImpl(MethodImplOptions.InternalCall)]
        int getDefaultAdapterInstanceId();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x33)]
        OpenByPathResult openResourceByPath([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In] bool latest, [In] bool fetch, [In] int openFor);
        [DispId(0x34), MethodImpl(MethodImplOptions.InternalCall)]
        CRresourceLocator recoverLocatorFromFilePath([In, MarshalAs(UnmanagedType.BStr)] string filePath);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x35)]
        void showDocumentProperties([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x36)]
        int getLoginStatus([In] int CRInstanceId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x37)]
        SelectionResult showChooserWithContext([In] int repositoryID, [In] int task, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings mimeTypes, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings resourceRoles, [In] bool multipleSelection, [In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator contextDocumentLocator);
        [DispId(0x38), MethodImpl(MethodImplOptions.InternalCall)]
        SelectionResult showChooserWithContextEx([In] int repositoryID, [In] int task, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings mimeTypes, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings resourceRoles, [In] bool multipleSelection, [In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator contextDocumentLocator, [MarshalAs(UnmanagedType.BStr)] string hintString, [In, MarshalAs(UnmanagedType.Struct), Optional] ref object hintLocation);
        [DispId(0x39), MethodImpl(MethodImplOptions.InternalCall)]
        string getCachedFilePath([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In] bool openForEdit);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3a)]
        CRresourceLocator normalizeToDocResourceLocator([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [DispId(0x3b), MethodImpl(MethodImplOptions.InternalCall)]
        CRresourceLocator getLatestResourceLocator([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(60)]
        CRresourceLocator doImport([In, MarshalAs(UnmanagedType.BStr)] string filePath, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings mimeTypes, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings resourceRoles, [In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator locationLocator, [MarshalAs(UnmanagedType.BStr)] string hintString);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3d)]
        string doAction([In] int repositoryID, [In, MarshalAs(UnmanagedType.BStr)] string serialziedArgs);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e)]
        CRresourceLocator getChronicleResourceLocator([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
    }
}
