/*
 * Exposes a COM component to managed code as a class whose members are all extern stubs with no
 * managed bodies. Constructing the class asks COM to create the object registered under the class
 * GUID. Each call is forwarded to that object, with strings marshaled as BSTRs and objects
 * marshaled as COM interfaces, IDispatch or VARIANTs. The class holds no managed fields, so any
 * state between calls lives inside the COM object. Many methods take a CRresourceLocator and
 * several return one, so locators made by one call are passed on to the query, conversion,
 * check-in and check-out calls.
 */
namespace CRALLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport together with the Guid means that new CRAbstractionLayerClass() creates the COM
    /// coclass with that CLSID instead of a managed object. FCanCreate marks the coclass as
    /// creatable. ClassInterfaceType.None stops the runtime from generating a class interface, so
    /// callers reach the object through the interfaces it implements. ComSourceInterfaces names the
    /// outgoing event interface as a null-separated list ending in a double null, and that
    /// interface is the one that _ICRAbstractionLayerEvents_Event exposes as .NET events.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("8EA93170-CE5B-49C2-BC2F-27F50E43C0A9"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("CRALLib._ICRAbstractionLayerEvents\0\0"), ComImport]
    public class CRAbstractionLayerClass : ICRAbstractionLayer, CRAbstractionLayer, _ICRAbstractionLayerEvents_Event
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime means there is no IL body: the runtime
        /// dispatches the call to the COM object and converts the returned BSTR into a managed
        /// string. The DispId values run in sequence from 3 here to 0x3e on the last method,
        /// written in a mix of hex and decimal, for example 0x1d = 29, 30 and 0x1f = 31.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string getDevelopmentString([In] int index);
        /// <summary>
        /// The path string is marshaled in as a BSTR. The int result is whatever the COM object
        /// returns, and this class gives no meaning to its values.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int configure([In, MarshalAs(UnmanagedType.BStr)] string urlConfigurationFile);
        /// <summary>
        /// The adapter is passed as an IDispatch pointer, so a managed object passed here reaches
        /// the COM side through a COM-callable wrapper. It must therefore be usable through
        /// late-bound IDispatch calls. The adapterType string goes in as a BSTR.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void registerAdapter([In, MarshalAs(UnmanagedType.IDispatch)] object adapter, [In, MarshalAs(UnmanagedType.BStr)] string adapterType);
        /// <summary>
        /// The returned interface pointer is wrapped in a runtime-callable wrapper typed as
        /// RegistrationInfoList, and the managed caller holds a reference to the COM object through
        /// that wrapper.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern RegistrationInfoList getCompleteRegistrationInfo();
        /// <summary>
        /// Looks up registration data by an int instance id passed by value. An id the COM object
        /// does not know is handled entirely on the COM side.
        /// </summary>
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern RegistrationInfo getRegistrationInfo([In] int CRInstanceId);
        /// <summary>
        /// Returns nothing, so the caller learns of failure only if the COM call reports a failing
        /// HRESULT, which the runtime raises as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        public virtual extern void shutdown();
        /// <summary>
        /// Builds a locator from a string resource id and an int instance id. Most of the resource
        /// methods below accept the CRresourceLocator interface it returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator createCRresourceLocator([In, MarshalAs(UnmanagedType.BStr)] string resourceID, [In] int CRInstanceId);
        /// <summary>
        /// The bool latestVersion is marshaled according to the default rules for this COM
        /// signature. The type int is passed through unchanged.
        /// </summary>
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern RepositoryAddressType createRepositoryAddressType([In] int type, [In, MarshalAs(UnmanagedType.BStr)] string name, [In] bool latestVersion);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern AdapterExceptionExplanation createAdapterExceptionExplanation([In] int explanationQuality, [In, MarshalAs(UnmanagedType.BStr)] string adapterExplanation);
        /// <summary>
        /// placeToRetrieve and fetchStatus carry no [In] attribute, but by-value parameters are
        /// marshaled in only, so they behave the same as the [In] arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern TotalResourceLocation createTotalResourceLocation([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resultingResource, [MarshalAs(UnmanagedType.Interface)] CRresourceLocator placeToRetrieve, bool fetchStatus);
        /// <summary>
        /// These factory methods return empty list objects created by the COM side. They take no
        /// arguments, and callers fill the returned lists before passing them to methods such as
        /// showChooser or doImport.
        /// </summary>
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ListOfStrings createListOfStrings();
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ListOfStringPairs createListOfStringPairs();
        /// <summary>
        /// Combines a template document string and a ListOfStrings into one result object. The list
        /// goes in as an interface pointer, so the COM side works on the same list object that the
        /// caller holds.
        /// </summary>
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SelectionBasicResult createSelectionBasicResult([MarshalAs(UnmanagedType.BStr), In] string templateDocument, [MarshalAs(UnmanagedType.Interface), In] ListOfStrings resultingSelection);
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ListOfStringBooleanPairs createListOfStringBooleanPairs();
        /// <summary>
        /// Each of these status queries returns an int produced by the COM object for the given
        /// locator. No mapping of those ints to named states appears in this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x11)]
        public virtual extern int getValidityStatus([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator);
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int canRetrieveResource([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator);
        /// <summary>
        /// The locator has no [In] attribute, yet as a by-value interface parameter it is still
        /// passed in only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x13)]
        public virtual extern int doesResourceExistOffline([MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        /// <summary>
        /// Takes two locators, the resource and a document locator, and returns a BSTR converted to
        /// a managed string. The result is computed by the COM object from both inputs.
        /// </summary>
        [DispId(20), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string translateResource([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator, [MarshalAs(UnmanagedType.Interface), In] CRresourceLocator documentResourceLocator);
        /// <summary>
        /// Turns a document-relative resource id into a locator, using documentCRLocator as the
        /// document that the id belongs to. getRepositoryAddressType below takes the same pair of
        /// inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x15)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator convertDocResourceIDIntoResourceLocator([In, MarshalAs(UnmanagedType.BStr)] string documentResourceID, [MarshalAs(UnmanagedType.Interface), In] CRresourceLocator documentCRLocator);
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern RepositoryAddressType getResourceRepositoryAddressType([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern RepositoryAddressType getRepositoryAddressType([In, MarshalAs(UnmanagedType.BStr)] string documentResourceID, [MarshalAs(UnmanagedType.Interface), In] CRresourceLocator documentCRLocator);
        /// <summary>
        /// Returns a bool converted from the COM return value, and it is true only when the COM
        /// object reports the locator as latest.
        /// </summary>
        [DispId(0x18), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool isLatest([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ListOfStrings getAllSymbolicNames([In] int CRInstanceId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1a)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ListOfStrings getAvailableSymbolicNames([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [DispId(0x1b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ListOfStrings getAvailableVersions([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        /// <summary>
        /// Produces a new locator from an existing one. The isSymbolic flag and versionName string
        /// are passed to the COM object, which decides how to interpret them together.
        /// </summary>
        [DispId(0x1c), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator convertLocator([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In] bool isSymbolic, [In, MarshalAs(UnmanagedType.BStr)] string versionName);
        /// <summary>
        /// doCheckOut, doCheckIn, doFetch and revertCheckOut each take a locator and return a
        /// locator interface produced by the COM object. Callers should use the returned locator
        /// afterward rather than assume the input is still current.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1d)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator doCheckOut([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In] bool getLatest);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(30)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator doCheckIn([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator, [In] bool keepLock);
        [DispId(0x1f), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator doFetch([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator, [In] bool getLatest, [In] bool getDependents);
        /// <summary>
        /// getLockStatus returns an int status, and getLockingAccount below returns a BSTR for the
        /// same locator. Neither call changes the lock.
        /// </summary>
        [DispId(0x20), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int getLockStatus([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x21)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string getLockingAccount([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        /// <summary>
        /// Takes only an instance id and returns nothing, so any result must be observed through
        /// later queries or events.
        /// </summary>
        [DispId(0x22), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void synchronizeRepository([In] int CRInstanceId);
        [DispId(0x23), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string getResourceName([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x24)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string getLastChangeTime([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator);
        [DispId(0x25), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string getResourceMimeType([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator);
        [DispId(0x26), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ListOfStrings getResourceRoles([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        [DispId(0x27), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ListOfStringPairs getGenericInfo([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        /// <summary>
        /// The two ListOfStrings arguments filter the chooser by MIME type and role. The call
        /// returns a SelectionResult interface, and multipleSelection is passed straight to the COM
        /// object.
        /// </summary>
        [DispId(40), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SelectionResult showChooser([In] int respositoryID, [In] int task, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings mimeTypes, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings resourceRoles, [In] bool multipleSelection);
        /// <summary>
        /// getLastError takes no argument and returns the error information held by the COM object.
        /// getErrorInformation instead looks up a specific record by the int passed to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x29)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ErrorInformation getLastError();
        [DispId(0x2a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ErrorInformation getErrorInformation([In] int ticketNumber);
        [DispId(0x2b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator revertCheckOut([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator);
        /// <summary>
        /// Converts a locator to a file path string. The openFor int is passed by value, and its
        /// meaning is defined by the COM side.
        /// </summary>
        [DispId(0x2c), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string _convertToFilePath([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator, [In] int openFor);
        /// <summary>
        /// Sets a locale string on the COM object, which keeps it as state for later explanation
        /// text.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2d)]
        public virtual extern void setExplanationLanguage([In, MarshalAs(UnmanagedType.BStr)] string theExplanationLocale);
        /// <summary>
        /// hintLocation is an optional ref object marshaled as a VARIANT. A C# caller may omit it,
        /// in which case Type.Missing is passed and arrives as a missing-parameter VARIANT.
        /// </summary>
        [DispId(0x2e), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SelectionResult showChooserEx([In] int repositoryID, [In] int task, [MarshalAs(UnmanagedType.Interface), In] ListOfStrings mimeTypes, [MarshalAs(UnmanagedType.Interface), In] ListOfStrings resourceRoles, [In] bool multipleSelection, [In, MarshalAs(UnmanagedType.BStr)] string hintString, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object hintLocation);
        /// <summary>
        /// userName and password are optional VARIANTs passed by reference, so omitting them sends
        /// missing-parameter values. The int result comes from the COM object.
        /// </summary>
        [DispId(0x2f), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int login([In] int repositoryID, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object userName, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object password);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x30)]
        public virtual extern void logout([In] int repositoryID);
        /// <summary>
        /// Returns a ConfigurationInfo interface for the given instance id.
        /// getDefaultAdapterInstanceId returns an int that can be passed as such an id.
        /// </summary>
        [DispId(0x31), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ConfigurationInfo getConfigurationInfo([In] int CRInstanceId);
        [DispId(50), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int getDefaultAdapterInstanceId();
        /// <summary>
        /// Combines several steps in one COM call using the locator, the latest and fetch flags and
        /// the openFor int. The outcome is returned as an OpenByPathResult interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x33)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern OpenByPathResult openResourceByPath([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator, [In] bool latest, [In] bool fetch, [In] int openFor);
        /// <summary>
        /// Performs the reverse of path conversion, mapping a file path string back to a locator
        /// interface.
        /// </summary>
        [DispId(0x34), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator recoverLocatorFromFilePath([In, MarshalAs(UnmanagedType.BStr)] string filePath);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x35)]
        public virtual extern void showDocumentProperties([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator);
        /// <summary>
        /// Takes an instance id and returns an int login status from the COM object, which reflects
        /// calls made earlier to login and logout.
        /// </summary>
        [DispId(0x36), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int getLoginStatus([In] int CRInstanceId);
        [DispId(0x37), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SelectionResult showChooserWithContext([In] int repositoryID, [In] int task, [MarshalAs(UnmanagedType.Interface), In] ListOfStrings mimeTypes, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings resourceRoles, [In] bool multipleSelection, [In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator contextDocumentLocator);
        /// <summary>
        /// Extends showChooserWithContext with a hint string, which has no [In] attribute but as a
        /// by-value BSTR is still passed in only. It also adds an optional VARIANT hintLocation.
        /// </summary>
        [DispId(0x38), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SelectionResult showChooserWithContextEx([In] int repositoryID, [In] int task, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings mimeTypes, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings resourceRoles, [In] bool multipleSelection, [MarshalAs(UnmanagedType.Interface), In] CRresourceLocator contextDocumentLocator, [MarshalAs(UnmanagedType.BStr)] string hintString, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object hintLocation);
        /// <summary>
        /// Returns a cached file path string for the locator. The openForEdit flag is passed to the
        /// COM object.
        /// </summary>
        [DispId(0x39), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string getCachedFilePath([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator, [In] bool openForEdit);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x3a)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator normalizeToDocResourceLocator([MarshalAs(UnmanagedType.Interface), In] CRresourceLocator resourceLocator);
        [DispId(0x3b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator getLatestResourceLocator([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
        /// <summary>
        /// Passes a file path, two filter lists, a destination locator and a hint string. The new
        /// resource is returned as a locator interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x3c)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator doImport([In, MarshalAs(UnmanagedType.BStr)] string filePath, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings mimeTypes, [In, MarshalAs(UnmanagedType.Interface)] ListOfStrings resourceRoles, [In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator locationLocator, [MarshalAs(UnmanagedType.BStr)] string hintString);
        /// <summary>
        /// Both the arguments and the result are single BSTR strings, so their serialized format is
        /// defined entirely by the COM side.
        /// </summary>
        [DispId(0x3d), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string doAction([In] int repositoryID, [In, MarshalAs(UnmanagedType.BStr)] string serialziedArgs);
        /// <summary>
        /// Returns another locator derived by the COM object from the one passed in.
        /// </summary>
        [DispId(0x3e), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CRresourceLocator getChronicleResourceLocator([In, MarshalAs(UnmanagedType.Interface)] CRresourceLocator resourceLocator);
    }
}
