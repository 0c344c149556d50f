/*
 * Acts as a COM-visible repository adapter. configure stores the instance location, directory
 * location and XML private data, then fills shared state on Module.Instance in a fixed order:
 * configuration maps, help path, logger, a data provider created from a ProgID, optional hooks
 * loaded by reflection, the link value converter and the connector cache. Public methods mostly
 * split an incoming id with ResourceId, pass the id part to the data provider or cache, and append
 * the DITAId part to what they return. Long repository work runs through an operation whose
 * delegate is one of the Impl methods, shown in a ProgressDialog. Every modal dialog is bracketed
 * by UIService.preWPFDialog and postWPFDialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using CRALLib;
using System.IO;
using System.Xml;
using System.Collections;
using DalveRo.UI.Dialogs;
using System.Reflection;
using DalveRo.Operations;
using DalveRo.UI;
using DalveRo.Commons;
using System.Windows;
using DalveRo.UI.Services;

namespace DalveRo
{
    /// <summary>
    /// ClassInterfaceType.None with a fixed Guid means COM clients get no generated class interface
    /// and reach the object only through the interfaces it implements, IAdapter here, under a
    /// stable class id.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("7687B8C7-08CF-4e8a-B300-41C4C3946BFE")]    
    public class SimpleConnector : IAdapter
    {
        /// <summary>
        /// Holds -1 until setAdapterInstanceID or the instanceId setter runs; the value is passed
        /// as the adapter instance id whenever a resource locator is created, so locators built
        /// before that call carry -1.
        /// </summary>
        private int fInstanceId = -1;
        private string fInstanceLocation;
        private string fDirLocation;
        /// <summary>
        /// Raw XML text from configure; it is parsed for Property and ConnectorNameMapping elements
        /// and is also handed unparsed to the data provider and to the cache.
        /// </summary>
        private string fPrivateData;
        private long fLastErrorCode;
        /// <summary>
        /// Cached by lastErrorExplanation and returned again until Module reports a new error.
        /// </summary>
        private Object fLastErrorExplanation;
        /// <summary>
        /// Factory for the locators, string lists and selection results this class builds; it has
        /// to be set through setCoreInstance before any chooser, export or locator method runs.
        /// </summary>
        private CRALLib.ICRAbstractionLayer fCore;
        /// <summary>
        /// Created by initCache and also published as Module.Instance.ConnectorCache, so this field
        /// and the module refer to the same cache object.
        /// </summary>
        private IConnectorCache fCache;
        /// <summary>
        /// Host application directory supplied by setHostInfo; initHelpFilePath builds a
        /// DirectoryInfo from it during configure, and DirectoryInfo throws on a null path, so the
        /// host info has to arrive before configure.
        /// </summary>
        private String fXMAppPath;
        /// <summary>
        /// Static, so the count is shared by every connector in the process;
        /// showChooserWithContextEx increments it once per call that passes the initialization
        /// check and resets it to zero when it forces a collection.
        /// </summary>
        private static int sGarbageCount = 0;

        #region Private Helper Functions

        /// <summary>
        /// Order matters: the link value converter and the cache both read
        /// Module.Instance.DataProvider, and the cache also takes the logger, so both come after
        /// initLogger and initDataProvider. An exception thrown by any step is not caught here, so
        /// it ends the sequence, skips the final log line and reaches configure.
        /// </summary>
        private void initialise()
        {
            initConfigurations(privateData);
            initHelpFilePath();
            initLogger();
            initDataProvider();
            initHooks();
            initLinkValueConverter();
            initCache();
            Module.log("SimpleConnector initilized");
        }

        /// <summary>
        /// Joins the full name of the host directory with the module's relative help path using a
        /// backslash. For example, a host path C:\Host and a relative path help\main.chm give
        /// C:\Host\help\main.chm, which HelpMapper then holds.
        /// </summary>
        private void initHelpFilePath()
        {
            DirectoryInfo xmAppDir = new DirectoryInfo(XMAppPath);
            HelpMapper.Instance.HelpFile =  xmAppDir.FullName + "\\" + Module.Instance.HelpFileRelativePath;
        }

        /// <summary>
        /// If the private data cannot be parsed as XML, the parser's message is shown in a message
        /// box and the method returns without assigning either map. CustomProperties and
        /// ConnectorNameMappings then keep whatever values they had, and configure still continues
        /// with the next step.
        /// </summary>
        private void initConfigurations(String privateData)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(privateData);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
                return;
            }

            // Property elements give a name-to-value map and ConnectorNameMapping elements an
            // oldName-to-newName map; both maps are replaced as a whole on every successful parse.
            Module.Instance.CustomProperties = populateConfigurations(doc, "Property", "name", "value");
            Module.Instance.ConnectorNameMappings
                = populateConfigurations(doc, "ConnectorNameMapping", "oldName", "newName");
        }

        /// <summary>
        /// Collects every element with the given tag, at any depth of the document, into a
        /// Hashtable keyed by one attribute with the other as value. A missing attribute reads as
        /// an empty string, and a repeated key makes Hashtable.Add throw, which escapes
        /// initConfigurations and configure. Example: an element Property with name mode and value
        /// on yields the entry mode -&gt; on.
        /// </summary>
        private Hashtable populateConfigurations(XmlDocument doc, String elemName, String nameAttr, String valueAttr)
        {
            Hashtable map = new Hashtable();
            XmlNodeList nameList = doc.GetElementsByTagName(elemName);
            // No matching elements yields an empty map rather than null, so the module always
            // receives a map it can look keys up in.
            if (nameList == null || nameList.Count == 0)
            {
                return map;
            }
            for (int i = 0; i < nameList.Count; i++)
            {
                // GetElementsByTagName returns only element nodes, so this cast holds for every
                // item in the list.
                XmlElement element = (XmlElement)nameList.Item(i);
                String name = element.GetAttribute(nameAttr);
                String value = element.GetAttribute(valueAttr);
                map.Add(name, value);
            }
            return map;
        }

        /// <summary>
        /// A logger is created only when logging is switched on and a log file path is set;
        /// otherwise Module.Instance.Logger is left untouched, and whatever it holds is what
        /// initCache later passes to the cache.
        /// </summary>
        private void initLogger()
        {
            if (isLoggingEnabled())
            {
                Module.Instance.Logger = new SimpleLogger();
				Module.Instance.Logger.initialise(Module.Instance.LogfilePath);
            }
        }

        /// <summary>
        /// The provider is a COM class located by ProgID at run time. An empty ProgID throws here;
        /// a ProgID that is not registered gives a null type, and Activator.CreateInstance then
        /// throws, so either way configure fails. The new provider receives the same private data
        /// and the instance location, with null as its third argument.
        /// </summary>
        private void initDataProvider()
        {
            String progId = Module.Instance.DataProviderProgId;
            if (string.IsNullOrEmpty(progId))
            {
                throw new Exception("Cannot find DataProvider's ProgId");
            }
            Type type = System.Type.GetTypeFromProgID(progId);
            Module.Instance.DataProvider = (IDataProvider)Activator.CreateInstance(type);
            Module.Instance.DataProvider.configure(privateData, instanceLocation, null);
        }

        private void initHooks()
        {
            // Cleared first, so a configure without hook settings leaves no hooks object from an
            // earlier configuration behind.
            Module.Instance.Hooks = null;
            // Hooks are loaded only when both the assembly name and the class name are set; with
            // either one empty, Hooks stays null.
            if (!string.IsNullOrEmpty(Module.Instance.AdapterHooksAssembly)
                && !string.IsNullOrEmpty(Module.Instance.AdapterHooksClassName))
            {
                try
                {
                    Assembly asm = null;
                    // Loading by the exact assembly name is tried first; on failure the error is
                    // logged and a partial-name load is attempted as a fallback.
                    try
                    {
                        asm = Assembly.Load(Module.Instance.AdapterHooksAssembly);
                    }
                    catch (Exception e)
                    {
                        Module.log("AdapterHooks: Cannot laod assembly: " + Module.Instance.AdapterHooksAssembly
                            + ", error: " + e.Message);
                        Module.log("AdapterHooks: Trying with partial name");
                        asm = Assembly.LoadWithPartialName(Module.Instance.AdapterHooksAssembly);
                    }
                    // Any failure from the fallback load onward, including a class name the
                    // assembly does not contain, is caught below, logged with the class name and
                    // rethrown, which aborts configure.
                    Type type = asm.GetType(Module.Instance.AdapterHooksClassName);
                    Module.log("AdapterHooks: type qualified name: '" + type.AssemblyQualifiedName + "'");
                    Module.Instance.Hooks = (IAdapterHooks)Activator.CreateInstance(type);
                }
                catch (Exception e)
                {
                    Module.log("Cannot create an instance of the adapter hooks class '"
                        + Module.Instance.AdapterHooksClassName + "': " + e.Message);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Needs the data provider created in initDataProvider; the module's reference mode is
        /// passed with it to the converter factory.
        /// </summary>
        private void initLinkValueConverter()
        {
            Module.Instance.LinkValueConverter
                = LinkValueConverter.createLinkValueConvert(Module.Instance.DataProvider, Module.Instance.ReferenceMode);
        }

        /// <summary>
        /// A new cache replaces any earlier one on each configure. It is registered for
        /// Environment.UserName, configured with the same private data, provider and logger as the
        /// rest of the adapter, and then published on Module.Instance.
        /// </summary>
        private void initCache()
        {
            fCache = new ConnectorCache();
            fCache.registerUser(Environment.UserName);
            fCache.configure(privateData, Module.Instance.DataProvider, Module.Instance.Logger);
            Module.Instance.ConnectorCache = fCache;
        }

        /// <summary>
        /// Initializes the provider on demand. An exception from initialize is discarded and the
        /// answer comes solely from a second isInitialized call, so callers learn success or
        /// failure but never the cause. A provider that is already initialized returns true without
        /// initialize being called.
        /// </summary>
        private bool ensureDataProviderInitialized()
        {
            if (!Module.Instance.DataProvider.isInitialized())
            {
                try
                {
                    Module.Instance.DataProvider.initialize();
                }
                catch (Exception e)
                {
                }
                return Module.Instance.DataProvider.isInitialized();
            }
            return true;
        }

        /// <summary>
        /// Login is attempted only after initialization succeeds; if initialization fails,
        /// ensureLoggedIn is never called. The caller's resource id is passed as the URN the
        /// provider logs in for.
        /// </summary>
        private bool ensureDataProviderLoggedIn(String urn)
        {
            if (!ensureDataProviderInitialized())
            {
                return false;
            }
            return Module.Instance.DataProvider.ensureLoggedIn(urn);
        }

        private bool isLoggingEnabled()
        {
            // Both conditions must hold: an enabled flag with an empty path, or a path with the
            // flag off, gives false.
            return Module.Instance.LoggingEnabled && (!string.IsNullOrEmpty(Module.Instance.LogfilePath));
        }

        /// <summary>
        /// Thin wrapper over the core factory; callers pass either this adapter's instanceId or a
        /// CRLocCode value as the second argument.
        /// </summary>
        private CRresourceLocator createResourceLocator(string resourceId, int adapterInstanceId)
        {
            return core.createCRresourceLocator(resourceId, adapterInstanceId);
        }

        /// <summary>
        /// Drains a late-bound role enumerator by calling its public next method until it returns
        /// null or an empty string. For example, an enumerator yielding Image File and then an
        /// empty string produces a one-item list. A null argument gives an empty list; if a call
        /// throws, the exception is logged and the roles read so far are returned.
        /// </summary>
        private IList<string> convertResourceRolesToStrings(Object resourceRoles)
        {
            IList<string> strs = new List<string>();
            if (resourceRoles != null)
            {
                try
                {
                    Type type = resourceRoles.GetType();
                    String str = (String)(type.InvokeMember(
                        "next", BindingFlags.InvokeMethod | BindingFlags.Public,
                        null, resourceRoles, null));
                    while (!string.IsNullOrEmpty(str))
                    {
                        strs.Add(str);
                        str = (String)(type.InvokeMember(
                            "next", BindingFlags.InvokeMethod | BindingFlags.Public,
                            null, resourceRoles, null));
                    }
                }
                catch (Exception e)
                {
                    Module.logException(e);
                }
            }
            return strs;
        }

        #region Reusable Component part of showChooser

        /// <summary>
        /// Creates a repository document from a local template file: the user picks folder, file
        /// name and item class in CreateRCDialog, the import runs under a progress dialog, and the
        /// new id is associated with its repository path and registered in the path caches. Returns
        /// null when the dialog fails to load, is cancelled, or the import operation does not
        /// succeed.
        /// </summary>
        private String doImportRCTemplate(String rcTemplatePath)
        {
            bool hasObjectType = Module.Instance.SupportsObjectType;
            string defaultObjectType = Module.Instance.DefaultObjectType;
            CreateRCDialogParams creationParams = new CreateRCDialogParams(hasObjectType, defaultObjectType);

            CreateRCDialog dialog = new CreateRCDialog(creationParams);
            // A dialog that failed to load is disposed before it is ever shown, and no pre/post
            // wrapping takes place.
            if (dialog.IsLoadingFailed)
            {
                dialog.Dispose();
                return null;
            }

            CreateRCDialogResult result = null;
            try
            {
                // The finally block guarantees postWPFDialog and Dispose even if ShowDialog
                // throws; Result is read only when ShowDialog returns true, so a cancel leaves
                // result null.
                UIService.Instance.preWPFDialog(dialog);
                if (dialog.ShowDialog() == true)
                {
                    result = dialog.Result;
                }
            }
            finally
            {
                UIService.Instance.postWPFDialog();
                dialog.Dispose();
            }
            
            if (result == null)
            {
                return null;
            }

            #region Do Import Creation

            // The operation carries doImportRCTemplateImpl as its delegate together with these
            // four values, which match that method's first four parameters in order.
            ImportDocumentOperationParams opParams = new ImportDocumentOperationParams(
                result.FolderId, rcTemplatePath, result.FileName, result.ItemClassName);

            ImportDocumentOperation op = new ImportDocumentOperation(
                new ImportDocumentOperationDelegate(doImportRCTemplateImpl), opParams);

            ProgressDialog progressDialog = new ProgressDialog(op);

            // Errors while the progress dialog runs are only logged; whether the import worked is
            // read from op.Result and op.Succeeded afterwards.
            try
            {
                UIService.Instance.preWPFDialog(progressDialog);
                progressDialog.ShowDialog();
            }
            catch (Exception e)
            {
                Module.logException(e);
            }
            finally
            {
                UIService.Instance.postWPFDialog();                
            }

            // A failed import leaves the id empty, and an empty id is not associated with the path.
            String docId = (String)(op.Result);

            if (!String.IsNullOrEmpty(docId))
                Module.Instance.LinkValueConverter.associateIdWithAbsolutePath(
                    docId, result.FileRepoPath);

            // Registers the new document, keyed by its folder id, with both the provider's path
            // resolution cache and MementoProvider. A failure here is logged and does not change
            // the returned id.
            if (op.Succeeded)
            {
                // add doc to mementoMap
                try
                {
                    RepositoryFile repoFile = new RepositoryFile();
                    repoFile.Id = docId;
                    repoFile.Name = result.FileName;
                    repoFile.loadNewRepoFileInfo(result.FolderId);
                    Module.Instance.DataProvider.insertPathResolutionCacheEntry(result.FolderId, repoFile);
                    MementoProvider.Instance.addRepoFile(result.FolderId, repoFile);
                }
                catch (Exception e)
                {
                    Module.logException(e);
                }
            }

            // The return value depends on op.Succeeded alone, so an import whose operation failed
            // returns null even when an id was produced.
            if (!op.Succeeded)
            {
                return null;
            }

            return docId;

            #endregion
        }

        /// <summary>
        /// Runs inside the import operation. The template is imported into the chosen folder under
        /// the chosen name and item class; when AutoCheckInDraftVersion is set the new document is
        /// checked in at once, and a failing check-in is ignored so the import still returns its
        /// id. If the import itself throws, the message goes to the monitor and String.Empty is
        /// returned.
        /// </summary>
        private String doImportRCTemplateImpl(String folderId, String templatePath, String filename,
            String itemClassName, IOperationMonitor monitor)
        {
            if (monitor != null)
            {
                monitor.setStatus("Creating reusable component...");
            }

            // Starts as String.Empty, not null; the caller's IsNullOrEmpty test treats both as no
            // document.
            String docId = String.Empty;

            try
            {
                docId = Module.Instance.DataProvider.import(folderId, templatePath, filename, itemClassName);

                try
                {
                    if (Module.Instance.AutoCheckInDraftVersion)
                    {
                        Module.Instance.DataProvider.doCheckIn(docId, null);
                    }
                }
                catch (Exception e)
                {
                }
            }
            catch (Exception ex)
            {
                if (monitor != null)
                {
                    monitor.setErrors(new string[] { ex.Message });
                }
            }

            return docId;
        }

        #endregion

        #region Creating Document part of showChooser

        /// <summary>
        /// Three steps, each able to end the method with null: pick a template in TemplateBrowser,
        /// pick folder, name and item class in SaveAsDialog, then create the document from the
        /// template under a progress dialog. On success the id is converted with
        /// ConnectorIdFactory(...).toLatest(), associated with its repository path and registered
        /// in the path caches, and that converted id is returned.
        /// </summary>
        private String createDocument(Object mimeTypes, IList<string> resourceRoles, bool multipleSelection,
            string documentResourceId, string hintString, Object hintLocator)
        {
            String templateId = null;
            String templateName = null;
            String templateItemClassName = null;

            #region Select Template

            TemplateBrowser templateBrowser
                = new TemplateBrowser(Module.Instance.TemplateLocation);
            // A template browser that failed to load is disposed and the method ends without
            // showing anything.
            if (templateBrowser.IsLoadingFailed)
            {
                templateBrowser.Dispose();
                return null;
            }
            try
            {
                UIService.Instance.preWPFDialog(templateBrowser);
                // A cancelled browser returns null from inside the try; the finally still runs, so
                // the dialog is post-wrapped and disposed on every path.
                if (templateBrowser.ShowDialog() == true)
                {
                    templateId = templateBrowser.Result.TemplateId;
                    templateName = templateBrowser.Result.TemplateName;
                    templateItemClassName = templateBrowser.Result.TemplateItemClassName;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                UIService.Instance.postWPFDialog();
                templateBrowser.Dispose();
            }

            #endregion

            #region Select Folder and Filename to be Saved

            // The template's extension is passed on to the save dialog; for example, a template
            // named report.xml gives .xml.
            String ext = Path.GetExtension(templateName);

            String folderId = null;
            String newFileName = null;
            String fileRepoPath = null;
            String itemClassName = null;

            // A confirmed template browser with an empty template id ends the creation here,
            // without the save dialog.
            if (!string.IsNullOrEmpty(templateId))
            {
                SaveAsDialogParams creationParams
                    = new SaveAsDialogParams(
                        ext, Module.Instance.SupportsObjectType, Module.Instance.DefaultObjectType, templateItemClassName);

                SaveAsDialog saveAsDialog = new SaveAsDialog(creationParams);
                try
                {
                    UIService.Instance.preWPFDialog(saveAsDialog);
                    if (saveAsDialog.ShowDialog() == true)
                    {
                        SaveAsDialogResult result = saveAsDialog.Result;
                        folderId = result.FolderId;
                        newFileName = result.FileName;
                        fileRepoPath = result.FileRepoPath;
                        itemClassName = result.ItemClassName;
                    }
                    else
                    {
                        return null;
                    }                    
                }
                finally
                {
                    UIService.Instance.postWPFDialog();
                    saveAsDialog.Dispose();
                }
            }
            else
            {
                return null;
            }

            #endregion

            #region Do Document Creation

            // Order follows doCreateDocument's parameters: template id, item class, folder id, new
            // file name.
            CreateDocumentOperationParams opParams = new CreateDocumentOperationParams(
                templateId, itemClassName, folderId, newFileName
                );

            CreateDocumentOperation op = new CreateDocumentOperation(
                new CreateDocumentOperationDelegate(doCreateDocument), opParams);

            ProgressDialog progressDialog = new ProgressDialog(op);

            try
            {
                UIService.Instance.preWPFDialog(progressDialog);
                progressDialog.ShowDialog();
            }
            catch (Exception e)
            {
                Module.logException(e);
            }
            finally
            {
                UIService.Instance.postWPFDialog();                
            }

            // op.Result is the id from the import; docLocator stays null unless the operation
            // succeeded, so a failed creation returns null.
            String docId = (String)(op.Result);
            String docLocator = null;

            if (op.Succeeded)
            {
                // The id returned to the host, associated with the repository path and stored in
                // the caches is the latest form of the imported id, not the raw id.
                docLocator = Module.Instance.ConnectorIdFactory(docId).toLatest();

                Module.Instance.LinkValueConverter.associateIdWithAbsolutePath(
                    docLocator, fileRepoPath);

                // add doc to mementoMap
                try
                {
                    RepositoryFile repoFile = new RepositoryFile();
                    repoFile.Id = docLocator;
                    repoFile.Name = newFileName;
                    repoFile.loadNewRepoFileInfo(folderId);
                    Module.Instance.DataProvider.insertPathResolutionCacheEntry(folderId, repoFile);
                    MementoProvider.Instance.addRepoFile(folderId, repoFile);
                }
                catch (Exception e)
                {
                    Module.logException(e);
                }
            }

            return docLocator;

            #endregion
        }

        /// <summary>
        /// Runs inside the create operation. The template is fetched through the cache by id and
        /// its local file is then imported under the new name and item class. Auto check-in follows
        /// as in doImportRCTemplateImpl, with check-in errors ignored. A failure in the fetch or
        /// the import sends its message to the monitor and returns null.
        /// </summary>
        private String doCreateDocument(String templateId, String itemClassName, String folderId, String newFileName,
            IOperationMonitor monitor)
        {
            if (monitor != null)
            {
                monitor.setStatus("Fetching template...");
            }

            String newDocId = null;

            try
            {
                // openForEdit false and getLatest true: the template is requested read-only at its
                // latest version.
                ResourceInfo templateResourceInfo = fCache.getFileById(templateId, false, true);
                String templateFilePath = templateResourceInfo.FilePath;

                if (monitor != null)
                {
                    monitor.setStatus("Creating new document...");
                }

                newDocId = Module.Instance.DataProvider.import(folderId, templateFilePath,
                    newFileName, itemClassName);

                try
                {
                    if (Module.Instance.AutoCheckInDraftVersion)
                    {
                        Module.Instance.DataProvider.doCheckIn(newDocId, null);
                    }
                }
                catch (Exception e)
                {
                }
            }
            catch (Exception ex)
            {
                if (monitor != null)
                {
                    monitor.setErrors(new string[] { ex.Message });
                }
            }

            return newDocId;
        }

        #endregion

        #region Decoding hint locator

        /// <summary>
        /// Reads a public resourceId property from the hint object by late binding and succeeds
        /// only when it is non-empty and names an existing file. The out value holds whatever was
        /// read even when false is returned, such as a path whose file does not exist. Read errors
        /// are logged and give false. hintLocator must not be null, since GetType runs outside the
        /// try; the only caller checks this.
        /// </summary>
        private bool tryDecodeHintLocatorForRCTemplate(Object hintLocator,
            out string rcTemplatePath)
        {
            Type type = hintLocator.GetType();
            rcTemplatePath = string.Empty;
            try
            {
                rcTemplatePath = (String)(type.InvokeMember(
                "resourceId", BindingFlags.GetProperty | BindingFlags.Public,
                null, hintLocator, null));

                if (!string.IsNullOrEmpty(rcTemplatePath))
                {
                    return File.Exists(rcTemplatePath);
                }
            }
            catch (Exception e)
            {
                Module.logException(e);
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Runs inside the fetch operation. Before fetching it sets the provider's lock status with
        /// the fixed key shown and HE_LOCK, then shows the resource's path in the monitor and asks
        /// the cache for the file. A failure puts the message on the monitor and returns null.
        /// </summary>
        private ResourceInfo doGetFileFromCacheImpl(String id, bool openForEdit, bool getLatest, IOperationMonitor monitor)
        {
            ResourceInfo resourceInfo = null;
            try
            {
                Module.Instance.DataProvider.setLockStatus("..No..Cache..", LockStatus.HE_LOCK);
                if (monitor != null)
                {
                    monitor.setStatus("Fetching: "
                        + Module.Instance.LinkValueConverter.getAbsolutePathByIdForUI(id));
                }
                resourceInfo = fCache.getFileById(id, openForEdit, getLatest);                                
            }
            catch (Exception e)
            {
                if (monitor != null)
                {
                    monitor.setErrors(new string[] { e.Message });
                }
            }
            return resourceInfo;
        }

        /// <summary>
        /// Synchronous wrapper: the operation runs under a modal progress dialog, so its result is
        /// available once ShowDialog returns. Returns the ResourceInfo, or null when the fetch
        /// failed; the result's type name, or a null notice, is logged.
        /// </summary>
        private ResourceInfo doGetFileFromCache(String id, bool openForEdit, bool getLatest)
        {
            GetFileFromCacheOperationParams opParams
                = new GetFileFromCacheOperationParams(id, openForEdit, getLatest);
            GetFileFromCacheOperation op
                = new GetFileFromCacheOperation(
                        new GetFileFromCacheOperationDelegate(doGetFileFromCacheImpl),
                        opParams);
           
            ProgressDialog progressDialog = new ProgressDialog(op);
            progressDialog.InitStatus = "Fetching...";            

            try
            {
                UIService.Instance.preWPFDialog(progressDialog);
                progressDialog.ShowDialog();
            }
            catch (Exception e)
            {
                Module.logException(e);
            }
            finally
            {
                UIService.Instance.postWPFDialog();                
            }
	
	        if(op.Result == null)
	        {
		        Module.log("op.Result is NULL");
	        }
	        else
	        {
		        Module.log(op.Result.GetType().Name);
	        }
            return (ResourceInfo)(op.Result);
        }        

        #region doCheckIn, doCheckOut and doUndoCheckOut

        /// <summary>
        /// Undo checkout through the cache, reporting the resource's path and any error on the
        /// monitor when one is given.
        /// </summary>
        void doUndoCheckOutImpl(string resourceId, IOperationMonitor monitor)
        {
            try
            {
                if (monitor != null)
                {
                    monitor.setStatus("Undo Checkout: "
                        + Module.Instance.LinkValueConverter.getAbsolutePathByIdForUI(resourceId));
                }
                fCache.doUndoCheckOut(resourceId);
            }
            catch (Exception e)
            {
                if (monitor != null)
                {
                    monitor.setErrors(new string[] { e.Message });
                }
                // Rethrown so the operation, and so the version operation, counts as failed.
                throw;
            }
        }

        /// <summary>
        /// Check-in through the cache, with the same status and error reporting as the other
        /// version operations.
        /// </summary>
        void doCheckInImpl(string resourceId, IOperationMonitor monitor)
        {
            try
            {
                if (monitor != null)
                {
                    monitor.setStatus("Checkin: "
                        + Module.Instance.LinkValueConverter.getAbsolutePathByIdForUI(resourceId));
                }
                fCache.doCheckIn(resourceId);
            }
            catch (Exception e)
            {
                if (monitor != null)
                {
                    monitor.setErrors(new string[] { e.Message });
                }
                // Rethrown so the operation, and so the version operation, counts as failed.
                throw;
            }
        }

        /// <summary>
        /// Checkout through the cache, with the same status and error reporting as the other
        /// version operations.
        /// </summary>
        void doCheckOutImpl(string resourceId, IOperationMonitor monitor)
        {
            try
            {
                if (monitor != null)
                {
                    monitor.setStatus("Checkout: "
                        + Module.Instance.LinkValueConverter.getAbsolutePathByIdForUI(resourceId));
                }
                fCache.doCheckOut(resourceId);
            }
            catch (Exception e)
            {
                if (monitor != null)
                {
                    monitor.setErrors(new string[] { e.Message });
                }
                // Rethrown so the operation, and so the version operation, counts as failed.
                throw;
            }
        }

        /// <summary>
        /// Selects which of the three Impl methods doVersionOp wraps in its operation.
        /// </summary>
        private enum VersionOpType
        {
            CheckIn,
            CheckOut,
            UndoCheckOut
        }

        /// <summary>
        /// Common path for check-in, checkout and undo checkout: verify login, build the matching
        /// operation and progress title, run it modally, then call MementoProvider.resetRepoFile
        /// for the resource. Returns op.Succeeded, or false without showing anything when login
        /// fails.
        /// </summary>
        private bool doVersionOp(string resourceId, VersionOpType opType)
        {
            // make sure we're logged in before we start
            if (!ensureDataProviderLoggedIn(resourceId))
            {
                return false;
            }

            VersionOpOperation op = null;
            string title = string.Empty;
            VersionOpOperationParams opParams
                = new VersionOpOperationParams(resourceId);

            // The default branch covers values outside the enum's three members and returns false
            // before any dialog is created.
            switch(opType)
            {
                case VersionOpType.CheckIn:
                    op = new VersionOpOperation(new VersionOpOperationDelegate(doCheckInImpl), opParams);
                    title = "Checkin...";
                    break;
                case VersionOpType.CheckOut:
                    op = new VersionOpOperation(new VersionOpOperationDelegate(doCheckOutImpl), opParams);
                    title = "Checkout...";
                    break;
                case VersionOpType.UndoCheckOut:
                    op = new VersionOpOperation(new VersionOpOperationDelegate(doUndoCheckOutImpl), opParams);
                    title = "Undo Checkout...";
                    break;
                default:
                    return false;
            }

            ProgressDialog progressDialog = new ProgressDialog(op);
            progressDialog.InitStatus = title;                

            // resetRepoFile runs after the dialog closes whether or not the operation succeeded,
            // but it is skipped when showing the dialog throws, since it sits in the same try.
            try
            {
                UIService.Instance.preWPFDialog(progressDialog);
                progressDialog.ShowDialog();                

                // It's easier ot simpliy reset the repofile map
                MementoProvider.Instance.resetRepoFile(resourceId);
            }
            catch (Exception e)
            {
                Module.logException(e);
            }
            finally
            {
                UIService.Instance.postWPFDialog();    
            }

            return op.Succeeded;
        }

        #endregion

        #region Export / Import

        /// <summary>
        /// Exact, case-sensitive match on the role string Image File; a null list or no match gives
        /// false.
        /// </summary>
        private bool isImageRole(IList<String> resourceRoles)
        {
            if (resourceRoles != null)
            {
                foreach (string resourceRole in resourceRoles)
                {
                    if (resourceRole.Equals("Image File"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The selection result contains the new document id only when the dialog returns true, has
        /// a result and the id is non-empty; otherwise it is empty. Errors are logged, and the
        /// dialog is post-wrapped and disposed in every case.
        /// </summary>
        public virtual Object exportFileSystemFolderToCMS(Object resourceRoles)
        {
            CRALLib.ListOfStrings documents = core.createListOfStrings();

            AddToCMSDialog browser
                = new AddToCMSDialog(Module.Instance.DataProvider, convertResourceRolesToStrings(resourceRoles));
            try
            {
                UIService.Instance.preWPFDialog(browser);
                if (browser.ShowDialog() == true && browser.Result != null)
                {
                    if(browser.Result.DocumentId.Length > 0)
                    {
                        documents.add(browser.Result.DocumentId);
                    }

                }
            }
            catch (Exception e)
            {
                Module.logException(e);
            }
            finally
            {
                UIService.Instance.postWPFDialog();
                browser.Dispose();
            }

            return core.createSelectionBasicResult(null, documents);
        }

        /// <summary>
        /// Shows the export dialog and ignores its outcome; the returned selection is always empty.
        /// Exceptions are not caught here and reach the caller, which for chooser calls is
        /// showChooserWithContextEx's handlers.
        /// </summary>
        public virtual Object exportCMSToFileSystemFolder(Object resourceRoles)
        {
            CRALLib.ListOfStrings documents = core.createListOfStrings();

            ExportToFSDialog browser = new ExportToFSDialog(Module.Instance.DataProvider, convertResourceRolesToStrings(resourceRoles));
            try
            {
                UIService.Instance.preWPFDialog(browser);
                browser.ShowDialog();
            }
            finally
            {
                UIService.Instance.postWPFDialog();
                browser.Dispose();
            }

            return core.createSelectionBasicResult(null, documents);
        }

        #endregion

        #endregion

        #region Public Properties and Methods

        public string instanceLocation
        {
            get
            {
                return (fInstanceLocation);
            }
            set
            {
                fInstanceLocation = value;
            }
        }

        public string dirLocation
        {
            get
            {
                return (fDirLocation);
            }
            set
            {
                fDirLocation = value;
            }
        }

        public string privateData
        {
            get
            {
                return (fPrivateData);
            }
            set
            {
                fPrivateData = value;
            }
        }

        public int instanceId
        {
            get
            {
                return (fInstanceId);
            }
            set
            {
                fInstanceId = value;
            }
        }

        /// <summary>
        /// Set by setCoreInstance; every locator, string list and selection result this class
        /// returns is built through it.
        /// </summary>
        public CRALLib.ICRAbstractionLayer core
        {
            get
            {
                return (fCore);
            }
            set
            {
                fCore = value;
            }
        }

        public Object LastErrorExplanation
        {
            get
            {
                return fLastErrorExplanation;
            }
            set
            {
                fLastErrorExplanation = value;
            }
        }

        public long lastErrorCode
        {
            get
            {
                return fLastErrorCode;
            }
            set
            {
                fLastErrorCode = value;
            }
        }

       public String XMAppPath
        {
            get
            {
                return fXMAppPath;
            }

            set
            {
                fXMAppPath = value;
            }
        }

        /// <summary>
        /// Entry point after creation. AdapterInited is false while initialise runs and becomes
        /// true only if every step completes; an exception leaves it false and propagates to the
        /// host. Returns this instance.
        /// </summary>
        public virtual IAdapter configure(string instanceLocation, string URLdirLocation, string privateData)
        {
            Module.Instance.AdapterInited = false;
            this.instanceLocation = instanceLocation;
            this.dirLocation = URLdirLocation;
            this.privateData = privateData;
            initialise();
            Module.Instance.AdapterInited = true;
            return (this);
        }

        public virtual bool configureAdapter(string URLdirLocation)
        {
            return true;
        }

        /// <summary>
        /// Reconfigures the existing provider with a new URL, and only a reconfigure that reports
        /// success triggers MementoProvider.reset(). Returns false without calling anything when
        /// there is no provider or the URL is empty.
        /// </summary>
        public virtual bool reconfig(string url)
        {
            if (Module.Instance.DataProvider != null && !string.IsNullOrEmpty(url))
            {
                bool flag = Module.Instance.DataProvider.reconfigure(url);
                if (flag)
                {
                    MementoProvider.reset();
                }
                return flag;
            }
            return false;
        }

        public virtual void setAdapterInstanceID(int adapterInstanceId)
        {
            this.instanceId = adapterInstanceId;
        }

        public virtual int getAdapterInstanceID()
        {
            return instanceId;
        }

        /// <summary>
        /// The argument must implement ICRAbstractionLayer; any other object makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public virtual void setCoreInstance(Object core)
        {
            this.core = (CRALLib.ICRAbstractionLayer)core;
        }

        /// <summary>
        /// Delegates to the provider created during configure.
        /// </summary>
        public virtual void shutDown()
        {
            Module.Instance.DataProvider.shutdown();
        }

        /// <summary>
        /// ResourceId separates the part the repository works with from the DITAId part; only the
        /// former is checked in, and on success the two are joined again for the return value. An
        /// empty string signals failure to the caller.
        /// </summary>
        public virtual string doCheckIn(String resourceId, bool keepLock)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.doCheckIn resourceId:{0}", resourceId));

            ResourceId resId = new ResourceId(resourceId);
            resourceId = resId.id;

            // With keepLock, a check-in that succeeded is followed by a fresh check-out, and the
            // returned success reflects that second step.
            bool res = doVersionOp(resourceId, VersionOpType.CheckIn);
		    if(res && keepLock)
		    {
                res = doVersionOp(resourceId, VersionOpType.CheckOut);
		    }

            if (!res)
            {
                return string.Empty;
            }
            
            return resourceId + resId.DITAId;
        }

        /// <summary>
        /// The cached file is first looked up for edit, and a ConnectorException there ends with an
        /// empty string. A null path, which also comes back when login fails, or an empty one means
        /// the file is fetched into the cache for edit, succeeding when a ResourceInfo with a
        /// non-empty path comes back. Otherwise a checkout operation runs for the resource. Success
        /// returns the id with its DITAId part, failure an empty string.
        /// </summary>
        public virtual string doCheckOut(String resourceId, bool getLatest)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.doCheckOut resourceId:{0}", resourceId));

            ResourceId resId = new ResourceId(resourceId);
            resourceId = resId.id;

            bool needFetched = false;

            String filePath = string.Empty;
            try
            {
                filePath = this.getCachedFilePath(resourceId, true);
            }
            catch (ConnectorException e)
            {
                return string.Empty;
            }

            if (filePath == null || filePath.Length < 1)
            {
                // get file to cache
                ResourceInfo resourceInfo = doGetFileFromCache(resourceId, true, getLatest);
                needFetched = resourceInfo != null && resourceInfo.FilePath != "";
            }
            else
            {
                needFetched = doVersionOp(resourceId, VersionOpType.CheckOut);
            }

            if (!needFetched)
            {
                return string.Empty;
            }

            return resourceId + resId.DITAId;
        }

        /// <summary>
        /// Undo checkout of the id part; returns the id with its DITAId part on success and an
        /// empty string on failure.
        /// </summary>
        public virtual string revertCheckOut(String resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.revertCheckOut resourceId:{0}", resourceId));

            ResourceId resId = new ResourceId(resourceId);
            resourceId = resId.id;

            bool needFetched = doVersionOp(resourceId, VersionOpType.UndoCheckOut);

            if (!needFetched)
            {
                return string.Empty;
            }

            return resourceId + resId.DITAId;
        }

        /// <summary>
        /// Fetches read-only into the cache; the fetch runs only after login succeeds, and either
        /// failure returns an empty string.
        /// </summary>
        public virtual String doFetch(String resourceId, bool getLatest, bool getDependents)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.doFetch getLatest:{0} getDependents:{1} resourceId{2}",
                    getLatest, getDependents, resourceId));

            ResourceId resId = new ResourceId(resourceId);
            resourceId = resId.id;

            if (!ensureDataProviderLoggedIn(resourceId) || doGetFileFromCache(resourceId, false, getLatest) == null)
            {                
                return string.Empty;
            }
                
            return resourceId + resId.DITAId;
        }

        /// <summary>
        /// Lock queries go straight to the provider with the DITAId part removed.
        /// </summary>
        public virtual string getLockingAccount(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getLockingAccount resourceId:{0}", resourceId));

            ResourceId resId = new ResourceId(resourceId);

            return Module.Instance.DataProvider.getLockingAccount(resId.id);
        }

        public virtual int getLockStatus(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getLockStatus resourceId{0}", resourceId));

            ResourceId resId = new ResourceId(resourceId);
            string id = resId.id;

            return Module.Instance.DataProvider.getLockStatus(id);
        }

        public virtual void synchronizeRepository()
        {
        }

        public virtual long canRetrieveResource(String resouceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.canRetrieveResource resourceId:{0}", resouceId));

            return -1;
        }

        public virtual long doesResourceExistOffline(String resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.doesResourceExistOffline resourceId:{0}", resourceId));            

            return -1;
        }

        public virtual long getValidityStatus(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getValidityStatus resourceId:{0}", resourceId));

            return -1;
        }

        /// <summary>
        /// The converter rewrites the id relative to the referring document; the DITAId part is
        /// appended afterwards and the result wrapped in a locator tagged with this adapter's
        /// instanceId.
        /// </summary>
        public virtual Object convertDocResourceIDIntoResourceLocator(string resourceId, string documentResourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.convertDocResourceIDIntoResourceLocator resourceId:{0} documentResourceId:{1}",
                    resourceId, documentResourceId));

            ResourceId resourceIdObj = new ResourceId(resourceId);
            string covertedResourceId
                = Module.Instance.LinkValueConverter.convertDocResourceIDIntoResourceLocator(
                    resourceIdObj.id, documentResourceId);

            return createResourceLocator(covertedResourceId + resourceIdObj.DITAId, instanceId);
        }

        /// <summary>
        /// Same split and rejoin as convertDocResourceIDIntoResourceLocator, but returns the
        /// converted string instead of a locator.
        /// </summary>
        public virtual string internalizeResourceId(string resourceId, string documentResourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.internalizeResourceId resourceId:{0} documentResourceId:{1}",
                    resourceId, documentResourceId));

            ResourceId resourceIdObj = new ResourceId(resourceId);
            string iid = Module.Instance.LinkValueConverter.internalizeResourceId(
                    resourceIdObj.id, documentResourceId);
            return iid + resourceIdObj.DITAId;
        }

        public virtual Object getAcceptingAddressingForms()
        {
            Module.DebugConnectorOnly("SimpleConnector.getAcceptingAddressingForms");

            return null;
        }

        public virtual Object getExportingAddressingForms()
        {
            Module.DebugConnectorOnly("SimpleConnector.getExportingAddressingForms");

            return null;
        }

        public virtual Object newResource(Object resource, string suggestedId, string contextDocumentId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.newResource resource:{0} suggestedId:{1} contextDocumentId:{2}",
                    resource.ToString(), suggestedId, contextDocumentId));

            return null;         
        }

        public virtual string translateAddressingForm(string resourceId, int CRIdentifier)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.translateAddressingForm resourceId:{0} CRIdentifier:{1}",
                    resourceId, CRIdentifier));

            return string.Empty;
        }

        public virtual Object translateResource(string resourceId, int CRIdentifier)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.translateResource resourceId:{0} CRIdentifier:{1}",
                    resourceId, CRIdentifier));

            return null;
        }

        public virtual Object convertLocator(string resourceId, bool isSymbolic, string versionName)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.convertLocator resourceId:{0}",
                    resourceId));

            return null;
        }

        public virtual Object getAllSymbolicNames()
        {
            Module.DebugConnectorOnly("SimpleConnector.getAllSymblicNames");

            return null;
        }

        public virtual Object getAvailableVersions(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getAvailableVersions resourceId:{0}", resourceId));

            return null;
        }

        public virtual Object getRepositoryAddressType(string resourceId, string documentResourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getRepositoryAddressType resourceId:{0} documentResourceId:{1}",
                    resourceId, documentResourceId));

            return null;
        }

        public virtual Object getResourceRepositoryAddressType(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getResourceRepositoryAddressType resourceId:{0}", resourceId));

            return null;
        }

        public virtual bool isLatest(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.isLatest resourceId:{0}", resourceId));

            return false;
        }

        public virtual Object getGenericInfo(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getGenericInfo resourceId:{0}", resourceId));

            return null;
        }

        public virtual string getLastChangeTime(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getLastChangeTime resourceId:{0}", resourceId));

            return string.Empty;
        }

        public virtual string getResourceMimeType(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getResourceMimeType resourceId:{0}", resourceId));

            return string.Empty;
        }

        public virtual string getResourceName(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getResourceName resourceId:{0}", resourceId));

            return string.Empty;
        }

        public virtual Object getResourceRoles(string resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getResouceRoles resourceId:{0}", resourceId));

            return string.Empty;
        }

        public virtual Object showChooser(Int64 task, Object mimeTypes, Object resourceRoles,
            bool multipleSelection)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.showChooser task:{0} mimeTypes:{1} resourceRoles:{2} multipleSelection:{3}",
                    task, mimeTypes, resourceRoles, multipleSelection));

            // Forwards with null hint string and hint locator; the chain ends in
            // showChooserWithContextEx.
            return showChooserEx(task, mimeTypes, resourceRoles, multipleSelection, null, null);
        }

        public virtual Object showChooserEx(Int64 task, Object mimeTypes, Object resourceRoles,
                bool multipleSelection, String hintString, Object hintLocator)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.showChooserEx task:{0} mimeTypes:{1} resourceRoles:{2} " +
                    "multipleSelection:{3} hintString:{4} hintLocator:{5}",
                    task, mimeTypes, resourceRoles, multipleSelection, hintString, hintLocator));

            // Forwards with a null documentResourceId, keeping both hint values.
            return showChooserWithContextEx(task, mimeTypes, resourceRoles, multipleSelection,
                null, hintString, hintLocator);
        }

        

        public virtual Object showChooserWithContext(Int64 task, Object mimeTypes, Object resourceRoles,
            bool multipleSelection, String documentResourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.showChooserWithContext " +
                    "task:{0} mimeTypes:{1} resourceRoles:{2} multipleSelection:{3} documentResourceId:{4}",
                    task, mimeTypes, resourceRoles, multipleSelection, documentResourceId));

            // Forwards with null hint values, keeping the document context.
            return showChooserWithContextEx(task, mimeTypes, resourceRoles, multipleSelection,
                documentResourceId, null, null);
        }

        /// <summary>
        /// Central chooser. It checks provider initialization, dispatches on the task, and returns
        /// a selection result holding at most one id; the export, import and folder tasks can
        /// return earlier. Errors from the task handlers are reported through ConnectorService
        /// rather than thrown to the host.
        /// </summary>
        public virtual Object showChooserWithContextEx(Int64 task, Object mimeTypes, Object resourceRoles,
            bool multipleSelection, String documentResourceId, String hintString, Object hintLocator)
        {
            // The connector is stored in a thread-named data slot for the call's duration. The
            // slot is allocated before the try and freed in its finally, so each call that gets
            // past allocation leaves no slot of that name behind for the next one.
            System.Threading.Thread.AllocateNamedDataSlot("Connector");
            LocalDataStoreSlot slot = System.Threading.Thread.GetNamedDataSlot("Connector");
            System.Threading.Thread.SetData(slot, this);
            try
            {
                Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.showChooserWithContext " +
                    "task:{0} mimeTypes:{1} resourceRoles:{2} multipleSelection:{3} documentResourceId:{4} hintString:{5} hintLocator:{6}",
                    task, mimeTypes, resourceRoles, multipleSelection, documentResourceId, hintString, hintLocator));

                // An uninitialized provider gives a message box and an empty selection, and the
                // call is not counted toward the garbage threshold.
                if (!ensureDataProviderInitialized())
                {
                    MessageBox.Show("Unable to connect to the remote server.",
                               "Connection Error");
                    return core.createSelectionBasicResult(null, core.createListOfStrings());
                }
                ++sGarbageCount;
                CRALLib.ListOfStrings documents = core.createListOfStrings();

                string documentId = null;
                try
                {
                    // The raw Int64 from the host is cast to ShowChooserTasks; values without a
                    // case below fall to the repository browser branch.
                    switch (((ShowChooserTasks)task))
                    {
                        case ShowChooserTasks.Create:
                            {
                                try
                                {
                                    // Without a hint a new document is created from a template;
                                    // with a hint, only one naming an existing file leads to an
                                    // import, and any other hint leaves documentId null, giving an
                                    // empty selection.
                                    if (hintLocator == null)
                                    {
                                        documentId = createDocument(mimeTypes,
                                            convertResourceRolesToStrings(resourceRoles), multipleSelection,
                                            documentResourceId, hintString, hintLocator);
                                    }
                                    else
                                    {
                                        String rcTemplatePath;
                                        if (tryDecodeHintLocatorForRCTemplate(hintLocator,
                                                out rcTemplatePath))
                                        {
                                            documentId = doImportRCTemplate(rcTemplatePath);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Module.logException(e);
                                }
                                break;
                            }
                        // These two return the dialog's result directly; the finally below still
                        // runs the garbage check, and the outer finally frees the slot.
                        case ShowChooserTasks.ExportToRepository:
                            {                                
                                return exportFileSystemFolderToCMS(resourceRoles);
                            }
                        case ShowChooserTasks.ImportFromRepository:
                            {                                
                                return exportCMSToFileSystemFolder(resourceRoles);
                            }
                        case ShowChooserTasks.SelectFolder:
                            {
                                // Reuses the save dialog in its five-argument form with the fixed
                                // extension string shown; the chosen folder id becomes the single
                                // selected item.
                                SaveAsDialogParams creationParams
                                    = new SaveAsDialogParams("...NO FILE ONLY FOLDER...",
                                        Module.Instance.SupportsObjectType, Module.Instance.DefaultObjectType,
                                        null, true);

                                SaveAsDialog saveAsDialog = new SaveAsDialog(creationParams);
                                try
                                {
                                    UIService.Instance.preWPFDialog(saveAsDialog);
                                    // Cancelling returns null rather than an empty selection
                                    // result as the other tasks do.
                                    if (saveAsDialog.ShowDialog() == true)
                                    {
                                        SaveAsDialogResult result = saveAsDialog.Result;
                                        documentId = result.FolderId;
                                    }
                                    else
                                    {
                                        // Cancel this whole thing
                                        return null;
                                    }
                                }
                                finally
                                {
                                    UIService.Instance.postWPFDialog();
                                    saveAsDialog.Dispose();
                                }
                                break;
                            }
                        default:
                            {
                                // open repository browser instead
                                bool imageRole = isImageRole(convertResourceRolesToStrings(resourceRoles));
                                // The title follows the task, and any task without its own case
                                // keeps Select File; the image role flag computed above goes to
                                // the browser as well.
                                string dialogTitle = "Select File";
                                switch (((ShowChooserTasks)task))
                                {
                                    case ShowChooserTasks.Open:
                                        dialogTitle = "Open from Repository";
                                        break;
                                    case ShowChooserTasks.SelectTargetForElemWithContentRef:
                                        dialogTitle = "Select Target File for Element with Content Reference";
                                        break;
                                    case ShowChooserTasks.SelectTargetForConRef:
                                        dialogTitle = "Select Target File for Content Reference";
                                        break;
                                    case ShowChooserTasks.SelectTargetForXRef:
                                        dialogTitle = "Select Target File for Cross-Reference";
                                        break;
                                    case ShowChooserTasks.SelectTargetForFileRef:
                                        dialogTitle = "Select Target File for File Reference";
                                        break;
                                    case ShowChooserTasks.SelectTargetForRelatedLinkToTopic:
                                        dialogTitle = "Select Target File for Related Link to Topic";
                                        break;
                                    case ShowChooserTasks.SelectTargetForRelatedLinkToFile:
                                        dialogTitle = "Select Target File for Related Link to File";
                                        break;
                                    case ShowChooserTasks.SelectImageFile:
                                        dialogTitle = "Select Image File";
                                        break;
                                    case ShowChooserTasks.SelectObjectFile:
                                        dialogTitle = "Select Object File";
                                        break;
                                    case ShowChooserTasks.SelectFigureFile:
                                        dialogTitle = "Select Figure File";
                                        break;
                                    default:
                                        break;
                                }

                                RepositoryBrowser browser
                                    = new RepositoryBrowser(imageRole, dialogTitle);
                                if (browser.IsLoadingFailed)
                                {
                                    // If the browser fails to load, an empty selection is
                                    // returned. This exits before the try, so the dialog is
                                    // not pre/post-wrapped, only disposed.
                                    browser.Dispose();
                                    return core.createSelectionBasicResult(null, documents);
                                }
                                try
                                {
                                    UIService.Instance.preWPFDialog(browser);
                                    if (browser.ShowDialog() == true)
                                    {
                                        // create association between the resourceId and absolute file path,
                                        // so that later the connector can return the absolute file path.
                                        Module.Instance.LinkValueConverter.associateIdWithAbsolutePath(
                                            browser.Result.DocumentId, browser.Result.RepoPath);

                                        documentId = browser.Result.DocumentId;
                                    }
                                }
                                catch (Exception e)
                                {
                                    Module.logException(e);
                                }
                                finally
                                {
                                    UIService.Instance.postWPFDialog();
                                    browser.Dispose();
                                }
                                break;
                            }
                    }
                }
                catch (ConnectorException e)
                {
                    // Catch order matters: ConnectorException is caught first, and one whose
                    // message contains login cancelled is dropped silently so a cancelled login
                    // shows no error box; every other failure gets an error dialog.
                    if (!e.Message.Contains("login cancelled"))
                        ConnectorService.Instance.doError(e.Message, "Connector error showing repository browser");
                }
                catch (Exception e)
                {
                    ConnectorService.Instance.doError(e.Message, "Error showing repository browser");
                }
                finally
                {
                    #region check garbage count and trigger managed garbage collection
                    // A threshold of zero or less turns forced collection off. Example: with a
                    // threshold of 20, the 21st counted call resets the counter to 0, runs a full
                    // collection, waits for finalizers and collects again, so objects released by
                    // those finalizers are reclaimed as well.
                    int garbageThreshold = Module.Instance.GarbageThreshold;
                    if (garbageThreshold > 0 && sGarbageCount > garbageThreshold)
                    {
                        sGarbageCount = 0;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                    }
                    #endregion
                }

                // Null or empty ids are left out, so a cancelled or failed dialog produces an
                // empty selection.
                if (!string.IsNullOrEmpty(documentId))
                {
                    documents.add(documentId);
                }

                return core.createSelectionBasicResult(null, documents);
            }
            finally
            {                
                System.Threading.Thread.FreeNamedDataSlot("Connector");
            }
        }        

        /// <summary>
        /// After login the latest file is fetched read-only; if that yields nothing and the cache
        /// is a ConnectorCache, the static ConnectorCache.sResourceInfo is used instead. Its
        /// SpecificId drives doFetch2, whose FetchInfo feeds the properties dialog; a dialog that
        /// fails to load is disposed and reported as a ConnectorException. When login fails only
        /// the end log runs.
        /// </summary>
        public virtual void showDocumentProperties(String resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.showDocumentProperties resourceId:{0}", resourceId));

            if (ensureDataProviderLoggedIn(resourceId))
            {
                ResourceInfo info = doGetFileFromCache(resourceId, false, true);
                if(info == null && fCache is ConnectorCache)
                {
                    info = ConnectorCache.sResourceInfo;
                    Module.log(ConnectorCache.sResourceInfo == null?"sResourceInfo is NULL":"sResourceInfo Not NULL");
                }
                FetchInfo fi = Module.Instance.DataProvider.doFetch2(info.SpecificId, false);

                DocumentProperties docProperties = new DocumentProperties(fi);
                if (docProperties.IsLoadingFailed)
                {
                    docProperties.Dispose();
                    throw new ConnectorException("SimpleConnector.showDocumentProperties: loading failed for resourceId=" + resourceId);
                }

                try
                {
                    UIService.Instance.preWPFDialog(docProperties);
                    if (docProperties.ShowDialog() == true)
                    {
                    }
                }
                catch (Exception e)
                {
                    Module.logException(e);
                }
                finally
                {
                    UIService.Instance.postWPFDialog();
                    docProperties.Dispose();
                }
            }
            Module.log("SimpleConnector.showDocumentProperties: end");
        }

        public virtual void setOwnerWindowHandle(Int64 ownerWindowHandle)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.setOwnerWindowHandle ownerWindowHandle:{0}", ownerWindowHandle));

            // The Int64 from the host is converted to IntPtr and kept on UIService.
            UIService.Instance.OwnerWindowHandle = (IntPtr)ownerWindowHandle;
        }        

        /// <summary>
        /// Reads the host's XMAppPath property by late binding; a value that is not a string
        /// becomes null, and a null hostInfo leaves the current path. This must run before
        /// configure, which builds the help file path from it.
        /// </summary>
        public virtual void setHostInfo(Object hostInfo)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.setHostInfo hostInfo:{0}", hostInfo));

            if (hostInfo != null)
            {
                XMAppPath = hostInfo.GetType().InvokeMember(
                    "XMAppPath", BindingFlags.GetProperty, null, hostInfo, null) as String;
            }
        }

        /// <summary>
        /// The id part of the pseudo locator is treated as a local file path, and the cache decides
        /// whether a document can be recovered from it.
        /// </summary>
        public virtual bool canRecoverFromPseudoLocator(Object pseudoLocator)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.canRecoverFromPseudoLocator resourceId:{0}",
                    ((ICRresourceLocator)pseudoLocator).resourceID));

            ResourceId resId = new ResourceId(((ICRresourceLocator)pseudoLocator).resourceID);
            string filepath = resId.id;

            return fCache.canRecoverFromFilePath(filepath);
        }

        /// <summary>
        /// Maps the local path back to a document id through the cache and wraps that id in a
        /// locator for this adapter instance; only the cache's id is used, with no DITAId part
        /// added.
        /// </summary>
        public virtual Object recoverLocatorFromPseudoLocator(Object pseudoLocator)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.recoverLocatorFromPseudoLocator resourceId:{0}",
                    ((ICRresourceLocator)pseudoLocator).resourceID));

            ResourceId resId = new ResourceId(((ICRresourceLocator)pseudoLocator).resourceID);
            string filepath = resId.id;

            string docId = fCache.getIdFromFilePath(filepath);
            return createResourceLocator(docId, instanceId);
        }

        /// <summary>
        /// Returns a total resource location pairing a pseudo locator for the local file with a
        /// locator for the resource itself. An id that is an existing local file is used as the
        /// path directly and an empty id gives an empty path; any other id goes through the
        /// repository, where fetch info and lock status decide whether and how the file is fetched.
        /// </summary>
        public virtual Object prepareToOpenResource(Object resourceLocator, bool getLatest,
            bool fetch, Int64 openFor)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.prepareToOpenResource " +
                    "resourceLocator:{0} getLatest:{1} fetch:{2} openFor:{3}",
                    resourceLocator, getLatest, fetch, openFor));

            Module.log("SimpleConnector.prepareToOpenResource - start");
            // The argument is cast to CRresourceLocator and read through ICRresourceLocator; any
            // other type throws InvalidCastException.
            ResourceId resId = new ResourceId(((CRALLib.ICRresourceLocator)((CRresourceLocator)resourceLocator)).resourceID);
            String resourceId = resId.id;
            string filePathStr = string.Empty;
            ResourceInfo resourceInfo = null;

            if (File.Exists(resourceId))
            {
                filePathStr = resourceId;
                Module.log("PROD00030011 - " + filePathStr);
            }
            else if(string.IsNullOrEmpty(resourceId))
            {
                filePathStr = resourceId;
                Module.log("PROD00030011 - " + filePathStr);
            }
            else
            {
                // The lock status is read before the fetch and drives the possible downgrade to
                // view below.
                int lockStatus = Module.Instance.DataProvider.getLockStatus(resourceId);
                FetchInfo fi = Module.Instance.DataProvider.doFetch(resourceId);
                // Without fetch info or a version id nothing is fetched, filePathStr stays empty,
                // and the resource locator keeps the original id part.
                if (fi == null || string.IsNullOrEmpty(fi.VersionId))
                {
                    Module.log("PROD00031104 - " + resourceId);
                }
                else
                {
                    Module.Instance.DataProvider.setLockStatus("..No..Cache..", LockStatus.HE_LOCK);
                    // Example: status 1 with EDIT_OR_VIEW requested and IsUserSelectedReadOnly
                    // false shows a warning naming the locking account, then openFor becomes VIEW,
                    // so the file is fetched with openForEdit false and the memento reset below is
                    // skipped. With IsUserSelectedReadOnly true the downgrade happens without a
                    // warning.
                    if (lockStatus == 1 && openFor == (long)OpenForValues.EDIT_OR_VIEW)
                    {
                        if (Module.Instance.IsUserSelectedReadOnly == false)
                        {
                            String uname = getLockingAccount(resourceId);
                            StringBuilder message = new StringBuilder();
                            message.Append("The document has been checked out by another user - ")
                                    .Append(uname).Append(Environment.NewLine)
                                    .Append("It will be opened for view.");
                            ConnectorService.Instance.doError(
                                message.ToString(),
                                "Warning",
                                MessageBoxImage.Warning);
                        }
                        openFor = (long)OpenForValues.VIEW;
                    }                    

                    // If login fails resourceInfo stays null and the path ends up empty; otherwise
                    // a failed fetch falls back to the static ConnectorCache.sResourceInfo when
                    // the cache is a ConnectorCache.
                    if (ensureDataProviderLoggedIn(resourceId))
                    {
                        resourceInfo = doGetFileFromCache(resourceId, 
                            openFor == (long)OpenForValues.EDIT_OR_VIEW, getLatest);
                        if (resourceInfo == null && fCache is ConnectorCache)
                        {
                            resourceInfo = ConnectorCache.sResourceInfo;
                            Module.log(ConnectorCache.sResourceInfo == null
                                ? "sResourceInfo is NULL" : "sResourceInfo Not NULL");
                        }
                    }
                    // Only an open that is still for editing resets the memento entry for this
                    // resource.
                    if (openFor == (long)OpenForValues.EDIT_OR_VIEW)
                    {
                        MementoProvider.Instance.resetRepoFile(resourceId);
                    }
                    filePathStr = resourceInfo == null ? string.Empty : resourceInfo.FilePath;
                }
            }
            Module.log("resourceInfo.ResouceID -" + (resourceInfo == null?string.Empty:resourceInfo.LatestId));
            // The local path goes into a locator created with the CRpseudoResource code in place
            // of this adapter's instance id.
            CRresourceLocator filePathLocator
                = createResourceLocator(filePathStr, (int)CRLocCode.CRpseudoResource);
            Module.log("filePathLocator.resourceID - " + filePathLocator.resourceID);
            // The resource locator uses the latest id when a ResourceInfo exists and the original
            // id part otherwise, with the DITAId part appended in both cases.
            String newResourceId = resourceInfo == null?resourceId:resourceInfo.LatestId;
            newResourceId += resId.DITAId;
            Module.log("newResourceId - " + newResourceId);
            CRresourceLocator resultingResource
                = createResourceLocator(newResourceId, instanceId);
            Module.log("resultingResource.resourceID - " + resultingResource.resourceID);
            Object resultLoc = core.createTotalResourceLocation(resultingResource,
                filePathLocator, true);

            Module.log("SimpleConnector.prepareToOpenResource - end");
            return resultLoc;
        }

        public virtual int login(string userName, string password)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.login userName:{0}", userName));

            return 3;
        }

        public virtual void logout()
        {
            Module.DebugConnectorOnly("SimpleConnector.logout");
        }

        public virtual int getLoginStatus()
        {
            Module.DebugConnectorOnly("SimpleConnector.getLoginStatus");

            return -1;
        }

        /// <summary>
        /// Returns the stored code; nothing in this class assigns it except through the
        /// lastErrorCode setter.
        /// </summary>
        public virtual long getLastErrorCode()
        {
            Module.DebugConnectorOnly("SimpleConnector.getLastErrorCode");

            return lastErrorCode;
        }

        public virtual Object lastErrorExplanation(String languageTag)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.lastErrorExplanation languageTag:{0}", languageTag));

            // The explanation is taken from Module's last error when none is stored yet or a new
            // error is pending; otherwise the stored value is returned again.
            if (LastErrorExplanation == null || Module.Instance.HasError)
            {
                LastErrorExplanation = Module.Instance.LastError;
            }
            return LastErrorExplanation;
        }

        public virtual Object getData(Int64 task, Object args)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getData task:{0} args:{1}", task, args));

            // The dialog is built from args, and the task value is written to the debug log.
            CheckinFilesSelectionDialog dialog = new CheckinFilesSelectionDialog(args);
            try
            {
                UIService.Instance.preWPFDialog(dialog);
                // ShowDialog's nullable bool is returned as the result object. Exceptions are
                // logged and give null.
                return dialog.ShowDialog();
            }
            catch(Exception e)
            {
                Module.logException(e);
            }
            finally
            {
                UIService.Instance.postWPFDialog();
            }
            return null;
        }

        /// <summary>
        /// Login is checked with the full id, while the cache lookup uses the id without its DITAId
        /// part and always asks for the latest version. Returns null when login fails, otherwise
        /// the ResourceInfo's file path; doCheckOut treats that null like a missing cached file.
        /// </summary>
        public virtual String getCachedFilePath(String resourceId, bool openForEdit)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getCachedFilePath resourceId:{0} openForEdit:{1}", resourceId, openForEdit));

            Module.log("SimpleConnector.getCachedFilePath: resourceId=" + resourceId);
            if (!ensureDataProviderLoggedIn(resourceId))
            {
                return null;
            }

            ResourceId resourceIdObj = new ResourceId(resourceId);
            ResourceInfo resourceInfo = fCache.getFileById(resourceIdObj.id, openForEdit, true);
            return resourceInfo.FilePath;
        }        

        /// <summary>
        /// After a successful login the id is returned without its DITAId part; null means login
        /// failed.
        /// </summary>
        public virtual String normalizeToDocResourceId(String resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.normalizeToDocResouceId resourceId:{0}", resourceId));

            Module.log("SimpleConnector.normalizeToDocResourceId: resourceId=" + resourceId);
            if (!ensureDataProviderLoggedIn(resourceId))
            {
                return null;
            }            

            ResourceId resourceIdObj = new ResourceId(resourceId);            
            return resourceIdObj.id;
        }

        /// <summary>
        /// An id starting with { loses its first and last characters, so {abc} becomes abc; the
        /// last character is removed whatever it is. After login the provider's latest specific id
        /// is returned with the DITAId part appended.
        /// </summary>
        public virtual String getLatestResourceId(String resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getLatestResourceId resourceId:{0}", resourceId));

            Module.log("SimpleConnector.getLatestResourceId: resourceId=" + resourceId);

            if(resourceId.StartsWith("{"))
            {
                resourceId = resourceId.Substring(1, resourceId.Length - 2);
            }

            if (!ensureDataProviderLoggedIn(resourceId))
            {
                return null;
            }
            ResourceId resourceIdObj = new ResourceId(resourceId);
            string latest = Module.Instance.DataProvider.getLatestSpecificId(resourceIdObj.id);
            return latest + resourceIdObj.DITAId;
        }

        /// <summary>
        /// Like getLatestResourceId without the brace handling, but uses the provider's
        /// convertIdToLatest for the id part.
        /// </summary>
        public virtual String getChronicleResourceId(String resourceId)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.getChronicleResourceId resourceId:{0}", resourceId));

            Module.log("SimpleConnector.getChronicleResourceId: resourceId=" + resourceId);
            if (!ensureDataProviderLoggedIn(resourceId))
            {
                return null;
            }

            ResourceId resourceIdObj = new ResourceId(resourceId);
            string chronicle = Module.Instance.DataProvider.convertIdToLatest(resourceIdObj.id);
            return chronicle + resourceIdObj.DITAId;
        }

        /// <summary>
        /// Imports a local file with resourceId as the provider's first import argument, the
        /// position other callers use for the folder id, hintString as the file name and no item
        /// class. The provider's id is returned as it comes, or null when login fails.
        /// </summary>
        public virtual String doImport(String filepath, Object mimeTypes, Object resourceRoles,
            String resourceId, String hintString)
        {
            Module.DebugConnectorOnly(String.Format(
                    "SimpleConnector.doImport " +
                    "filepath:{0} mimeTypes:{1} resourceRoles:{2} resourceId:{3} hintString:{4}",
                    filepath, mimeTypes, resourceRoles, resourceId, hintString));

            Module.log("SimpleConnector.doImport: filepath=" + filepath + ", resourceId=" + resourceId);
            if (!ensureDataProviderLoggedIn(resourceId))
            {
                return null;
            }
            string docId = Module.Instance.DataProvider.import(
                resourceId, filepath, hintString, null);
            return docId;
        }

        #endregion
    }
}
