// Host core stand-in (not the host editor): a plain stand-in for the abstraction-layer core that
// the host XML editor hands to the connector. The editor is a host program and is not rebuilt
// here. The members the connector calls work for real: locators holding their resource id, a
// working list of strings, selection results and total resource locations. Every other member
// throws NotSupportedException. HostInfo stands in for the editor's host-info object.
using System;
using System.Collections.Generic;
using CRALLib;

namespace HostStandIn
{
    public sealed class HostCore : ICRAbstractionLayer
    {
        public CRresourceLocator createCRresourceLocator(string resourceID, int CRInstanceId)
        {
            return new ResourceLocator(resourceID, CRInstanceId);
        }

        public ListOfStrings createListOfStrings()
        {
            return new StringList();
        }

        public SelectionBasicResult createSelectionBasicResult(string templateDocument, ListOfStrings resultingSelection)
        {
            return new BasicSelection(templateDocument, resultingSelection);
        }

        public TotalResourceLocation createTotalResourceLocation(CRresourceLocator resultingResource, CRresourceLocator placeToRetrieve, bool fetchStatus)
        {
            return new ResourceLocation(resultingResource, placeToRetrieve, fetchStatus);
        }

        public string getDevelopmentString(int index) { throw new NotSupportedException(); }
        public int configure(string urlConfigurationFile) { throw new NotSupportedException(); }
        public void registerAdapter(object adapter, string adapterType) { throw new NotSupportedException(); }
        public RegistrationInfoList getCompleteRegistrationInfo() { throw new NotSupportedException(); }
        public RegistrationInfo getRegistrationInfo(int CRInstanceId) { throw new NotSupportedException(); }
        public void shutdown() { throw new NotSupportedException(); }
        public RepositoryAddressType createRepositoryAddressType(int type, string name, bool latestVersion) { throw new NotSupportedException(); }
        public AdapterExceptionExplanation createAdapterExceptionExplanation(int explanationQuality, string adapterExplanation) { throw new NotSupportedException(); }
        public ListOfStringPairs createListOfStringPairs() { throw new NotSupportedException(); }
        public ListOfStringBooleanPairs createListOfStringBooleanPairs() { throw new NotSupportedException(); }
        public int getValidityStatus(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public int canRetrieveResource(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public int doesResourceExistOffline(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public string translateResource(CRresourceLocator resourceLocator, CRresourceLocator documentResourceLocator) { throw new NotSupportedException(); }
        public CRresourceLocator convertDocResourceIDIntoResourceLocator(string documentResourceID, CRresourceLocator documentCRLocator) { throw new NotSupportedException(); }
        public RepositoryAddressType getResourceRepositoryAddressType(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public RepositoryAddressType getRepositoryAddressType(string documentResourceID, CRresourceLocator documentCRLocator) { throw new NotSupportedException(); }
        public bool isLatest(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public ListOfStrings getAllSymbolicNames(int CRInstanceId) { throw new NotSupportedException(); }
        public ListOfStrings getAvailableSymbolicNames(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public ListOfStrings getAvailableVersions(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public CRresourceLocator convertLocator(CRresourceLocator resourceLocator, bool isSymbolic, string versionName) { throw new NotSupportedException(); }
        public CRresourceLocator doCheckOut(CRresourceLocator resourceLocator, bool getLatest) { throw new NotSupportedException(); }
        public CRresourceLocator doCheckIn(CRresourceLocator resourceLocator, bool keepLock) { throw new NotSupportedException(); }
        public CRresourceLocator doFetch(CRresourceLocator resourceLocator, bool getLatest, bool getDependents) { throw new NotSupportedException(); }
        public int getLockStatus(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public string getLockingAccount(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public void synchronizeRepository(int CRInstanceId) { throw new NotSupportedException(); }
        public string getResourceName(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public string getLastChangeTime(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public string getResourceMimeType(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public ListOfStrings getResourceRoles(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public ListOfStringPairs getGenericInfo(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public SelectionResult showChooser(int respositoryID, int task, ListOfStrings mimeTypes, ListOfStrings resourceRoles, bool multipleSelection) { throw new NotSupportedException(); }
        public ErrorInformation getLastError() { throw new NotSupportedException(); }
        public ErrorInformation getErrorInformation(int ticketNumber) { throw new NotSupportedException(); }
        public CRresourceLocator revertCheckOut(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public string _convertToFilePath(CRresourceLocator resourceLocator, int openFor) { throw new NotSupportedException(); }
        public void setExplanationLanguage(string theExplanationLocale) { throw new NotSupportedException(); }
        public SelectionResult showChooserEx(int repositoryID, int task, ListOfStrings mimeTypes, ListOfStrings resourceRoles, bool multipleSelection, string hintString, ref object hintLocation) { throw new NotSupportedException(); }
        public int login(int repositoryID, ref object userName, ref object password) { throw new NotSupportedException(); }
        public void logout(int repositoryID) { throw new NotSupportedException(); }
        public ConfigurationInfo getConfigurationInfo(int CRInstanceId) { throw new NotSupportedException(); }
        public int getDefaultAdapterInstanceId() { throw new NotSupportedException(); }
        public OpenByPathResult openResourceByPath(CRresourceLocator resourceLocator, bool latest, bool fetch, int openFor) { throw new NotSupportedException(); }
        public CRresourceLocator recoverLocatorFromFilePath(string filePath) { throw new NotSupportedException(); }
        public void showDocumentProperties(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public int getLoginStatus(int CRInstanceId) { throw new NotSupportedException(); }
        public SelectionResult showChooserWithContext(int repositoryID, int task, ListOfStrings mimeTypes, ListOfStrings resourceRoles, bool multipleSelection, CRresourceLocator contextDocumentLocator) { throw new NotSupportedException(); }
        public SelectionResult showChooserWithContextEx(int repositoryID, int task, ListOfStrings mimeTypes, ListOfStrings resourceRoles, bool multipleSelection, CRresourceLocator contextDocumentLocator, string hintString, ref object hintLocation) { throw new NotSupportedException(); }
        public string getCachedFilePath(CRresourceLocator resourceLocator, bool openForEdit) { throw new NotSupportedException(); }
        public CRresourceLocator normalizeToDocResourceLocator(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public CRresourceLocator getLatestResourceLocator(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
        public CRresourceLocator doImport(string filePath, ListOfStrings mimeTypes, ListOfStrings resourceRoles, CRresourceLocator locationLocator, string hintString) { throw new NotSupportedException(); }
        public string doAction(int repositoryID, string serialziedArgs) { throw new NotSupportedException(); }
        public CRresourceLocator getChronicleResourceLocator(CRresourceLocator resourceLocator) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// A locator: the resource id and the adapter instance it belongs to.
    /// </summary>
    public sealed class ResourceLocator : CRresourceLocator
    {
        public ResourceLocator(string resourceID, int instanceId)
        {
            this.resourceID = resourceID;
            this.InstanceId = instanceId;
        }

        public string resourceID { get; private set; }

        public int InstanceId { get; private set; }
    }

    /// <summary>
    /// A list of strings read with a cursor: next returns the current string and moves on.
    /// </summary>
    public sealed class StringList : ListOfStrings
    {
        private List<string> fItems = new List<string>();
        private int fPosition;

        public void add(string stringToAdd) { fItems.Add(stringToAdd); }
        public string next() { return hasNext() ? fItems[fPosition++] : null; }
        public bool hasNext() { return fPosition < fItems.Count; }
        public void reset() { fPosition = 0; }
        public int length() { return fItems.Count; }
    }

    public sealed class BasicSelection : SelectionBasicResult
    {
        public BasicSelection(string templateDocument, ListOfStrings selection)
        {
            TemplateDocument = templateDocument;
            Selection = selection;
        }

        public string TemplateDocument { get; private set; }

        public ListOfStrings Selection { get; private set; }
    }

    /// <summary>
    /// Where an opened resource is: the resource itself and the local file to read it from.
    /// </summary>
    public sealed class ResourceLocation : TotalResourceLocation
    {
        public ResourceLocation(CRresourceLocator resultingResource, CRresourceLocator placeToRetrieve, bool fetchStatus)
        {
            ResultingResource = resultingResource;
            PlaceToRetrieve = placeToRetrieve;
            FetchStatus = fetchStatus;
        }

        public CRresourceLocator ResultingResource { get; private set; }

        public CRresourceLocator PlaceToRetrieve { get; private set; }

        public bool FetchStatus { get; private set; }
    }

    /// <summary>
    /// The host-info object: the folder the editor runs from.
    /// </summary>
    public sealed class HostInfo
    {
        public HostInfo(string appPath)
        {
            XMAppPath = appPath;
        }

        public string XMAppPath { get; private set; }
    }
}
