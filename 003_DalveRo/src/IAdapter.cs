/*
 * Declares the whole contract the adapter class implements for the host. InterfaceIsDual lets a
 * caller reach each member either through IDispatch or directly through the vtable.
 * ComVisible(true) exposes the interface even where the assembly default hides types from COM.
 * Strings cross as BSTRs, and Object parameters and results carry COM objects or variants whose
 * shape each implementation and its caller agree on.
 */
using System;
using System.Runtime.InteropServices;

namespace DalveRo
{
    /// <summary>
    /// The connector as the host's abstraction layer sees it: the host creates the adapter, hands
    /// it the core and calls these members late-bound for each user action.
    /// </summary>
    // GUID newly generated; no interface id for it is in the files.
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("43B81079-6D92-4A3F-9CF1-88587AE4F40A")]
    public interface IAdapter
    {
        /// <summary>
        /// A dual interface's vtable follows this declaration order, so moving, inserting or
        /// removing a member shifts every slot after it and breaks a client bound to the old
        /// layout.
        /// </summary>
        Object exportFileSystemFolderToCMS(Object resourceRoles);
        Object exportCMSToFileSystemFolder(Object resourceRoles);
        IAdapter configure(string instanceLocation, string URLdirLocation, string privateData);
        bool configureAdapter(string URLdirLocation);
        bool reconfig(string url);
        void setAdapterInstanceID(int adapterInstanceId);
        int getAdapterInstanceID();
        void setCoreInstance(Object core);
        void shutDown();
        string doCheckIn(String resourceId, bool keepLock);
        string doCheckOut(String resourceId, bool getLatest);
        string revertCheckOut(String resourceId);
        String doFetch(String resourceId, bool getLatest, bool getDependents);
        string getLockingAccount(string resourceId);
        /// <summary>
        /// getLockStatus and getLoginStatus return a 32-bit int, while canRetrieveResource,
        /// doesResourceExistOffline, getValidityStatus and getLastErrorCode return long, which
        /// marshals as a 64-bit integer; an implementation must keep those widths.
        /// </summary>
        int getLockStatus(string resourceId);
        void synchronizeRepository();
        long canRetrieveResource(String resouceId);
        long doesResourceExistOffline(String resourceId);
        long getValidityStatus(string resourceId);
        /// <summary>
        /// LinkValueConverter has overrides with the same names and arguments. In
        /// AbsoluteLinkValueConverter a stored "/Docs/a.xml" becomes the repository URL plus that
        /// path, and internalizing does the reverse for ids under the repository.
        /// </summary>
        Object convertDocResourceIDIntoResourceLocator(string resourceId, string documentResourceId);
        string internalizeResourceId(string resourceId, string documentResourceId);
        Object getAcceptingAddressingForms();
        Object getExportingAddressingForms();
        Object newResource(Object resource, string suggestedId, string contextDocumentId);
        string translateAddressingForm(string resourceId, int CRIdentifier);
        Object translateResource(string resourceId, int CRIdentifier);
        Object convertLocator(string resourceId, bool isSymbolic, string versionName);
        Object getAllSymbolicNames();
        Object getAvailableVersions(string resourceId);
        Object getRepositoryAddressType(string resourceId, string documentResourceId);
        Object getResourceRepositoryAddressType(string resourceId);
        bool isLatest(string resourceId);
        Object getGenericInfo(string resourceId);
        string getLastChangeTime(string resourceId);
        string getResourceMimeType(string resourceId);
        string getResourceName(string resourceId);
        Object getResourceRoles(string resourceId);
        /// <summary>
        /// task, like the handle in setOwnerWindowHandle, is Int64, so a 64-bit value passes
        /// unchanged. The Ex and WithContext variants add the hint and the context document to
        /// these same four arguments.
        /// </summary>
        Object showChooser(Int64 task, Object mimeTypes, Object resourceRoles, bool multipleSelection);
        Object showChooserEx(Int64 task, Object mimeTypes, Object resourceRoles, bool multipleSelection, String hintString, Object hintLocator);
        Object showChooserWithContext(Int64 task, Object mimeTypes, Object resourceRoles, bool multipleSelection, String documentResourceId);
        Object showChooserWithContextEx(Int64 task, Object mimeTypes, Object resourceRoles, bool multipleSelection, String documentResourceId, String hintString, Object hintLocator);
        void showDocumentProperties(String resourceId);
        void setOwnerWindowHandle(Int64 ownerWindowHandle);
        void setHostInfo(Object hostInfo);
        /// <summary>
        /// CRLocCode.CRpseudoResource is the instance id of a pseudo resource, whose id is a local
        /// file path.
        /// </summary>
        bool canRecoverFromPseudoLocator(Object pseudoLocator);
        Object recoverLocatorFromPseudoLocator(Object pseudoLocator);
        Object prepareToOpenResource(Object resourceLocator, bool getLatest, bool fetch, Int64 openFor);
        int login(string userName, string password);
        void logout();
        int getLoginStatus();
        long getLastErrorCode();
        Object lastErrorExplanation(String languageTag);
        Object getData(Int64 task, Object args);
        /// <summary>
        /// openForEdit chooses between the two records CacheManager keeps for a document: the
        /// checked-out copy and the viewed one.
        /// </summary>
        String getCachedFilePath(String resourceId, bool openForEdit);
        String normalizeToDocResourceId(String resourceId);
        String getLatestResourceId(String resourceId);
        String getChronicleResourceId(String resourceId);
        String doImport(String filepath, Object mimeTypes, Object resourceRoles, String resourceId, String hintString);
    }
}
