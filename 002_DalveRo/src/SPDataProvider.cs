/*
 * Connects a host application to a SharePoint site through the IDataProvider interface, which is
 * exposed to COM, and passes every server call to the shared SharePointWebServices.Instance.
 * configure stores the URL. ensureLoggedIn then builds the repository object on first use and
 * shows a login dialog, whose delegate is login. Most operations follow one path: translate the id
 * through Module hooks, ensure login, call the web service, then drop the parent folder's cached
 * listing so the next read goes back to the server. Two caches are shared: a per-folder listing
 * cache filled by doGetFilesAndFolders, and a one-entry lock-status cache that many calls reset
 * before reading. Searches live in local virtual folders whose SearchInfo is held on node Data.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DalveRo.Commons;
using DalveRo.Search;
using DalveRo.UI.Dialogs;
using Microsoft.Win32;

namespace DalveRo
{
  /// <summary>
  /// The class interface is None, so COM clients reach it only through IDataProvider;
  /// IDataProviderEvents is declared as the interface for the events it raises.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  [ComSourceInterfaces(typeof(IDataProviderEvents))]
  [Guid("BD7C48B9-F96F-4320-9116-5B6DFCFDCC49")]
  public class SPDataProvider : IDataProvider
  {
    /// <summary>
    /// Every id is treated as pointing at the latest version, and getIdType returns only Latest.
    /// </summary>
    private enum IdType { Latest, Specific };
    /// <summary>
    /// Set by initialize and cleared by configure and shutdown; ensureLoggedIn calls initialize
    /// whenever this is false.
    /// </summary>
    private bool fInitialized;
    private string fUrl;
    /// <summary>
    /// Built from fUrl in initialize. Its Hostname is shown in the login dialog, and its Id is the
    /// URL prefix stripped from absolute ids.
    /// </summary>
    private SPRepository fRepository;
    /// <summary>
    /// Null while logged out; login sets it. Its Name is compared with checkout users and passed to
    /// searches, and its Id must parse as an int for searches.
    /// </summary>
    private SPUserInfo fUserInfo;
    /// <summary>
    /// fSearchResultsNode is created the first time doGetFilesAndFolders fetches a listing from the
    /// server, and is appended to the root listing; its Data holds the current SearchInfo.
    /// fUnsavedSearchNode is a local-only node created and reused by createFolder.
    /// </summary>
    private RepositoryNode fSearchResultsNode, fUnsavedSearchNode;
    /// <summary>
    /// A one-entry lock cache: one document id, its status and when it was stored. Calls that
    /// change server state write the dummy id "..No..Cache.." so that the next getLockStatus for a
    /// real id misses and asks the server.
    /// </summary>
    private string fSavedDocId;
    private LockStatus fSavedLockStatus = LockStatus.InitialSavedValue;
    private DateTime fSavedLockStatusLastGetTime = DateTime.MinValue;
    /// <summary>
    /// Maps a folder id to its full unfiltered child listing. doGetFilesAndFolders stores the id as
    /// received; invalidate and insert first strip one leading "/" (the root "/" itself is kept).
    /// </summary>
    private IDictionary<string, RepositoryNodeList> fIdChildCache = new Dictionary<string, RepositoryNodeList>();

    #region Utility Methods
    
    /// <summary>
    /// Builds a throwaway node carrying only the id, so RepositoryNode's own IsSpecialNode rule
    /// decides from the id alone.
    /// </summary>
    private bool isSpecialFolder(string folderId)
    {
      RepositoryNode repoNode = new RepositoryNode { Id = folderId };
      return repoNode.IsSpecialNode;
    }
    
    /// <summary>
    /// Only "#CURRENT_SEARCH#" produces a listing: the query stored on fSearchResultsNode is run
    /// again against the server on every call. Any other special id, or a search node whose Data is
    /// not a SearchInfo, returns null.
    /// </summary>
    private RepositoryNodeList doGetSpecialFilesAndFolders(string folderId, object listOfRoles)
    {
      RepositoryNodeList repoNodeColl = null;
      SearchInfo searchInfo = null;
      
      // A false result means ensureLoggedIn caught and reported an error; a cancelled login throws
      // out of ensureLoggedIn instead of reaching here.
      if (!ensureLoggedIn(folderId))
        return repoNodeColl;

      RepositoryNodeList filteredColl = null;

      if (folderId.Equals("#CURRENT_SEARCH#"))
      {
        searchInfo = fSearchResultsNode.Data as SearchInfo;
        if (searchInfo != null)
        {
          var query = searchInfo.Query as BuiltinQuery;
          // The query is cast to BuiltinQuery to reach StartFolder. int.Parse throws
          // FormatException when the user id is not numeric.
          filteredColl = SharePointWebServices.Instance.searchListItems(query.StartFolder, fUserInfo.Name, int.Parse(fUserInfo.Id), searchInfo.Query.Criterion, searchInfo.Query.OrderByFields, searchInfo.Query.Recursive, true);
        }
      }

      if (filteredColl == null)
        return null;

      // Copies the results into a new list, so the caller never holds the list object returned by
      // the web service.
      repoNodeColl = new RepositoryNodeList(filteredColl != null ? filteredColl.Count : 0);
      foreach (RepositoryNode node in filteredColl)
        repoNodeColl.add(node);

      return repoNodeColl;
    }
    
    #endregion

    #region IDataProvider Members

    public string UserName
    {
      get 
      { 
        // Returns an empty string rather than null while no user is logged in.
        if (fUserInfo == null)
          return string.Empty;

        return fUserInfo.UserName; 
      }
    }

    public string RepositoryUrl
    {
      get { return fUrl; }
    }

    /// <summary>
    /// Always returns an empty string, even after showing an error. Clearing fInitialized makes the
    /// next ensureLoggedIn build a new SPRepository for the new URL; the old URL's cached listings
    /// are dropped.
    /// </summary>
    public string configure(string privateData, string url, object objectFactory)
    {
      try
      {
        // fUrl is assigned before the steps that may throw, so RepositoryUrl reports the new URL
        // even when configuration fails.
        fUrl = url;

        // Set the Module's IdType and ErrorType
        Module.Instance.ConnectorIdType = typeof(SPId);
        Module.Instance.ConnectorErrorType = typeof(SPError);
        
        // The shared web-service singleton gets the URL here, so every later server call from this
        // provider targets it.
        SharePointWebServices.Instance.Url = fUrl;
        fInitialized = false;
        fIdChildCache.Clear();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Error configuring the SharePoint data provider");
      }

      return string.Empty;
    }

    /// <summary>
    /// Must run after configure, because the repository object is built from whatever fUrl holds at
    /// this moment.
    /// </summary>
    public void initialize()
    {
      fRepository = new SPRepository(fUrl);
      fInitialized = true;
    }

    /// <summary>
    /// Shuts down first only when initialized; shutdown logs off and disposes the shared
    /// web-service instance. configure always returns an empty string, so the result is true unless
    /// configure throws past its own catch.
    /// </summary>
    public bool reconfigure(string url)
    {
      try
      {
        if (fInitialized)
          shutdown();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Error shutting down the SharePoint data provider");
      }

      try
      {
        // The empty private data and null factory are passed as-is; configure does not read them.
        return this.configure(String.Empty, url, null) == String.Empty;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Error reconfiguring the SharePoint data provider");
      }

      return false;
    }

    public bool isInitialized()
    {
      return fInitialized;
    }

    public void shutdown()
    {
      try
      {
        // logoff runs first and does nothing while uninitialized, so credentials are cleared
        // before the web-service instance is disposed.
        this.logoff();

        if (fInitialized)
        {
          Module.log("SharePoint Services: free instances - start");
          SharePointWebServices.Instance.Dispose();
          fInitialized = false;
          Module.log("SharePoint Services: free instances - end");
        }
      }
      catch (Exception ex)
      {
        Module.logException(ex);
      }
    }

    /// <summary>
    /// Called by the login dialog through a LoginDelegate. SPUserInfo parses the typed name, and an
    /// invalid one fails at once. Otherwise the credential is built from the parsed user and
    /// domain, and getUserInfo fills fUserInfo from the server. Any failure leaves fUserInfo null.
    /// While Module.Instance.IgnoreLoginError is set, exceptions are swallowed and true is returned
    /// whatever the outcome.
    /// </summary>
    public bool login(string userName, string password, string optional)
    {
      Module.log("SPDataProvider.login: started for user '" + userName + "'");

      fUserInfo = new SPUserInfo(userName);
      if (!fUserInfo.IsValid)
      {
        fUserInfo = null;
        return false;
      }

      bool result = false;
      try
      {
        // The credential is set on the shared instance before getUserInfo, so the user lookup is
        // itself the authenticated check of the password.
        SharePointWebServices.Instance.Credentials = new NetworkCredential(fUserInfo.UserName, password, fUserInfo.DomainName);
        result = SharePointWebServices.Instance.getUserInfo(fUserInfo);
        if (!result)
          fUserInfo = null;
      }
      catch (Exception ex)
      {
        fUserInfo = null;
        Module.log("SPDataProvider.login: " + ex.Message);
        if (!Module.Instance.IgnoreLoginError)
          throw ex;
      }

      Module.log("SPDataProvider.login: ended for user '" + userName + "', result=" + result);

      // While ensureLoggedIn() is called for login, we need to return true.
      if (Module.Instance.IgnoreLoginError)
        return true;

      return result;
    }
    
    public void logoff()
    {
      // Does nothing until initialize has run.
      if (!fInitialized)
        return;

      try
      {
        Module.log("SharePoint: logoff - start");

        // Clearing both values makes isLoggedIn false, so the next ensureLoggedIn shows the dialog
        // again.
        SharePointWebServices.Instance.Credentials = null;
        fUserInfo = null;

        Module.log("SharePoint: logoff - end");
      }
      catch (Exception ex)
      {
        Module.logException(ex);
      }
    }

    /// <summary>
    /// Returns false whenever EnableLoginStatusCache is off, which makes ensureLoggedIn show the
    /// dialog on every call. Otherwise the urn must resolve to a valid SPId, and the user counts as
    /// logged in while both user info and credentials are set.
    /// </summary>
    public bool isLoggedIn(string urn)
    {
      if (!Module.Instance.EnableLoginStatusCache)
        return false;

      string repoUrl = (urn.StartsWith("http:") || urn.StartsWith("https:")) ? "" : this.fUrl + (urn.StartsWith("/") ? "" : "/");
      SPId id = new SPId(repoUrl + urn);
      if (!id.isValid())
        throw new Exception("Cannot resolve reference: '" + urn + "'");

      if (fUserInfo == null)
        return false;

      return SharePointWebServices.Instance.Credentials != null;
    }

    /// <summary>
    /// Returns true when already logged in or when the dialog reports success. Returns false only
    /// when an exception escapes to the outer catch, which reports it through doError. Throws
    /// ConnectorException("login cancelled") when the dialog is dismissed, reports failure, or
    /// throws.
    /// </summary>
    public bool ensureLoggedIn(string urn)
    {
      try
      {
        if (!isInitialized())
          initialize();

        if (isLoggedIn(urn))
          return true;

        bool handleLogin = true;
        bool loggedIn = false;

        // Loops only to handle switch-user requests: after the SwitchUserDialog closes, the login
        // dialog is shown again. Any other dialog outcome ends the loop.
        while (handleLogin)
        {
          var loginDialogParams = new LoginDialogParams(Module.Instance.ConnectorName, fRepository.Hostname,
            Module.Instance.OptionalLoginInfoLabel, (LoginDelegate) this.login);

          if (Module.Instance.UseWindowsUsername)
            loginDialogParams.DefaultUserName = Environment.UserName;
          var loginDialog = new LoginDialog(loginDialogParams);
          try
          {
            // Each preWPFDialog is matched by a postWPFDialog in a finally block: the inner one
            // for the switch-user dialog and the outer one for the login dialog.
            UIService.Instance.preWPFDialog(loginDialog);
            // ShowDialog returns a nullable bool; a null result counts as cancel.
            if (loginDialog.ShowDialog().GetValueOrDefault())
            {
              if (loginDialog.Result.RequestSwitchUser)
              {
                var switchUserDialog = new SwitchUserDialog();
                UIService.Instance.preWPFDialog(switchUserDialog);
                try
                {
                  switchUserDialog.ShowDialog();
                }
                finally
                {
                  UIService.Instance.postWPFDialog();
                }
              }
              else
              {
                // The postLogin hook runs whenever the dialog was accepted without a switch
                // request, and it receives the credentials now set on the shared web-service
                // instance.
                loggedIn = loginDialog.Result.LoggedIn;
                if (Module.Instance.Hooks != null)
                  Module.Instance.Hooks.postLogin(SharePointWebServices.Instance.Credentials, fUserInfo.UserName, fUserInfo.DomainName, fRepository.Id);
                handleLogin = false;
              }
            }
            else
              handleLogin = false;
          }
          catch (Exception ex)
          {
            Module.logException(ex);
            // Subscribers to LoginFailed hear only about exceptions thrown by the dialog; a
            // declined password does not raise the event.
            OnLoginFailed();
            handleLogin = false;
          }
          finally
          {
            UIService.Instance.postWPFDialog();
          }
        }

        if (loggedIn)
          return true;
      }
      catch (Exception ex)
      {
        ConnectorService.Instance.doError(ex.Message, "ensureLoggedIn");
        return false;
      }

      throw new ConnectorException("login cancelled");
    }

    /// <summary>
    /// With versions collapsed, each id is its own latest and version-specific id.
    /// </summary>
    public string convertIdToLatest(string versionSpecificId)
    {
      return versionSpecificId;
    }

    public int getIdType(string versionSpecificId)
    {
      return (int) IdType.Latest;
    }

    public bool isLatestId(string versionSpecificId)
    {
      return true;
    }

    public string getLatestSpecificId(string latestId)
    {
      return latestId;
    }

    /// <summary>
    /// Special folders are always readable. Any other folder is readable when the server returns
    /// document data for it.
    /// </summary>
    public bool canReadFolder(string folderId)
    {
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(folderId, out folderId);

      if (!this.ensureLoggedIn(folderId))
        throw new ConnectorException("canReadFolder: not logged in");

      setLockStatus("..No..Cache..", LockStatus.Locked);
      if (isSpecialFolder(folderId))
        return true;

      Hashtable docData = SharePointWebServices.Instance.getDocData(folderId);
      return docData != null;
    }

    public bool canCreateFolder(string containingFolderId)
    {
      return this.canCreateFolder(containingFolderId, null);
    }

    /// <summary>
    /// Decided locally without a server call: creation is refused in special folders and in the
    /// root "/", where the SharePoint lists sit, and allowed everywhere else.
    /// </summary>
    public bool canCreateFolder(string containingFolderId, string newFolderName)
    {
      if (!this.ensureLoggedIn(containingFolderId))
        throw new ConnectorException("canCreateFolder: not logged in");

      if (isSpecialFolder(containingFolderId))
        return false;

      if (containingFolderId == "/")
        return false;

      return true;
    }

    /// <summary>
    /// "#UNSAVED_SEARCH#" creates nothing on the server. It returns one reusable local node whose
    /// query start folder becomes the containing folder. Other special names return null. For a
    /// real folder, failure is reported through doError and null is returned.
    /// </summary>
    public RepositoryNode createFolder(string containingFolderId, string newFolderName)
    {
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(containingFolderId, out containingFolderId);

      if (newFolderName.Equals("#UNSAVED_SEARCH#"))
      {
        if (fUnsavedSearchNode == null)
        {
          var query = new BuiltinQuery();
          var searchInfo = new SearchInfo { Query = query };

          // Built once; later calls only refresh CreatedBy and StartFolder on the same SearchInfo
          // and its query.
          fUnsavedSearchNode = new RepositoryNode { Id = newFolderName, Data = searchInfo };
        }
        
        SearchInfo info = fUnsavedSearchNode.Data as SearchInfo;
        info.CreatedBy = fUserInfo.UserName;
        var builtinQuery = (info.Query as BuiltinQuery);
        builtinQuery.StartFolder = containingFolderId;
        
        return fUnsavedSearchNode;
      }

      if (isSpecialFolder(newFolderName))
        return null;
      
      if (!ensureLoggedIn(containingFolderId))
        throw new ConnectorException("createFolder: not logged in");

      setLockStatus("..No..Cache..", LockStatus.Locked);

      string folderUrl;
      // Builds a repository-relative path: the root gives just the name, and "Docs" with "Reports"
      // gives "Docs/Reports".
      if (containingFolderId == "/")
        folderUrl = newFolderName;
      else
        folderUrl = containingFolderId + "/" + newFolderName;

      bool success = SharePointWebServices.Instance.createFolder(folderUrl);
      if (!success)
      {
        ConnectorService.Instance.doError("Cannot create folder '" + folderUrl + "'",
          "Error #" + SharePointWebServices.Instance.ErrorId + ": " + SharePointWebServices.Instance.ErrorMsg);
        return null;
      }

      // Invalidate the cache of the parent folder
      invalidPathResolutionCache(containingFolderId);

      RepositoryNode repoNode = new RepositoryNode();
      repoNode.Name = newFolderName;
      repoNode.Id = folderUrl;

      return repoNode;
    }

    /// <summary>
    /// Always positive: the configured number of seconds when it is greater than zero, otherwise 10
    /// seconds.
    /// </summary>
    protected TimeSpan SavedLockStatusExpiryPeriodInSecond
    {
      get
      {
        if (Module.Instance.LockStatusCacheExpiryPeriod.HasValue && 
            Module.Instance.LockStatusCacheExpiryPeriod.Value > 0)
        {
          return new TimeSpan(0, 0, Module.Instance.LockStatusCacheExpiryPeriod.Value);
        }
        else
        {
          return new TimeSpan(0, 0, 10);
        }
      }
    }

    /// <summary>
    /// Force the LockStatus of an item in the cache.
    /// </summary>
    /// <param name="docId">ID of the item.</param>
    /// <param name="lockStatus">The LockStatus to set.</param>
    public void setLockStatus(string docId, LockStatus lockStatus)
    {
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(docId, out docId);
      
      // Overwrites the single entry. The id is translated first so it matches the form that
      // getSavedLockStatus compares.
      fSavedDocId = docId;
      fSavedLockStatus = lockStatus;
      fSavedLockStatusLastGetTime = System.DateTime.Now;
    }

    /// <summary>
    /// Get cached LockStatus value if this is cached (after the previous getLockStatus() call) for that item, otherwise
    /// return null.
    /// </summary>
    /// <param name="docId">The ID of the item that caller wants to get the LockStatus of.</param>
    /// <returns>cached LockStatus or else null value.</returns>
    private LockStatus? getSavedLockStatus(string docId)
    {
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(docId, out docId);

      LockStatus? result = null;
      // A hit needs the same id and an entry younger than the expiry. With 10 seconds and a store
      // at 12:00:00, a read at 12:00:09 hits and a read at 12:00:10 misses.
      if (fSavedDocId == docId)
      {
        if (SavedLockStatusExpiryPeriodInSecond.Ticks >= 0)
        {
          if (SavedLockStatusExpiryPeriodInSecond.Ticks == 0 ||
              System.DateTime.Now.Subtract(fSavedLockStatusLastGetTime) < SavedLockStatusExpiryPeriodInSecond)
          {
            result = fSavedLockStatus;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// An empty id gives NoLock without logging in. A cache miss splits the absolute id into folder
    /// and file name, finds the file through the folder listing (which may itself be cached), and
    /// compares the checkout user with the logged-in user's Name. The status is then cached.
    /// </summary>
    public int getLockStatus(string id)
    {
      if (string.IsNullOrEmpty(id))
        return (int)LockStatus.NoLock;

      if (Module.Instance.Hooks != null)
      {
        Module.Instance.Hooks.translateResourceId(id, out id);
      }

      if (!ensureLoggedIn(id))
        throw new ConnectorException("getLockStatus: not logged in");

      LockStatus? cachedLockStatus = getSavedLockStatus(id);
      if (cachedLockStatus.HasValue)
        return (int)cachedLockStatus.Value;

      string folderId, fileName;
      getFolderIdAndFileName(id, out folderId, out fileName);

      RepositoryFile repoFile = getRepositoryFile(getRelativeId(folderId), fileName);
      // A file missing from the listing reports NoLock, and that result is not cached.
      if (repoFile == null)
        return (int)LockStatus.NoLock;

      // The mapping is: not checked out gives NoLock, checked out by this user gives LockedByMe,
      // and checked out by anyone else gives Locked.
      LockStatus lockStatus = LockStatus.Locked;
      if (!repoFile.IsCheckedOut)
        lockStatus = LockStatus.NoLock;
      else if (repoFile.CheckoutUser == fUserInfo.Name)
        lockStatus = LockStatus.LockedByMe;

      setLockStatus(id, lockStatus);
      return (int)lockStatus;
    }

    /// <summary>
    /// Reads the file through the folder listing. A login is requested only inside
    /// doGetFilesAndFolders, and only when that folder's listing is not cached. Returns an empty
    /// string when the file is not checked out.
    /// </summary>
    public string getLockingAccount(string id)
    {
      if (string.IsNullOrEmpty(id))
        throw new ConnectorException("getLockingAccount: null id");

      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(id, out id);

      string folderId, fileName;
      getFolderIdAndFileName(id, out folderId, out fileName);
      
      RepositoryFile repoFile = getRepositoryFile(getRelativeId(folderId), fileName);      
      if (repoFile == null)
        throw new ConnectorException("getLockingAccount: invalid id: " + id);

      if (!repoFile.IsCheckedOut)
        return string.Empty;
      else
        return repoFile.CheckoutUser;
    }

    public void loadNewRepoFileInfo(string folderURN, RepositoryFile repoFile)
    {
      if (string.IsNullOrEmpty(folderURN) || repoFile == null)
        return;
      
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(folderURN, out folderURN);
      
      if (!ensureLoggedIn(folderURN))
        throw new ConnectorException("loadNewRepoFileInfo: not logged in");

      // Drops the folder's cached listing so the lookup below reads the file's current state from
      // the server.
      invalidPathResolutionCache(folderURN);
      RepositoryFile newRepoFile = getRepositoryFile(folderURN, repoFile.Name);
      if (newRepoFile == null)
        throw new ConnectorException("loadNewRepoFileInfo: cannot find file '" + repoFile.Name + "' in folder " + folderURN);

      // Updates the caller's object in place, keeping its own Name and Id.
      copyRepoFileInfo(newRepoFile, repoFile);
    }

    public void loadRepoFileInfo(RepositoryFile repoFile)
    {
      if (repoFile == null)
        return;

      // Only fills in a missing version and never overwrites one that is already set.
      if (string.IsNullOrEmpty(repoFile.Version))
        repoFile.Version = SharePointWebServices.Instance.getLatestVersion(repoFile.Id);
    }

    /// <summary>
    /// Only special folders are modifiable. Saved searches never are, and the current-search folder
    /// is modifiable only while it holds search data.
    /// </summary>
    public bool canModifyFolder(string folderId)
    {
      if (!ensureLoggedIn(folderId))
        throw new ConnectorException("canModifyFolder: not logged in");

      if (!isSpecialFolder(folderId))
        return false;

      if (folderId.Equals("#SAVED_SEARCHES#"))
        return false;
      
      if (folderId.Equals("#CURRENT_SEARCH#") && fSearchResultsNode.Data == null)
        return false;

      return true;
    }

    public void modifyFolder(string folderId, string op, object[] args)
    {
      if (!ensureLoggedIn(folderId))
        throw new ConnectorException("modifyFolder: not logged in");

      // also modify unsaved-search folder, that's not a special folder being accessible from the repository, 
      // but it's a special folder being local only.
      if (!canModifyFolder(folderId) && !folderId.Equals("#UNSAVED_SEARCH#"))
        throw new ConnectorException("modifyFolder: cannot modify folder '" + folderId + "'");
      
      // Only a "save" with exactly one RepositoryNode argument has an effect. A search without a
      // name turns that node into the current-results node and installs its SearchInfo, so the
      // next listing of "#CURRENT_SEARCH#" runs this query. Other operations do nothing.
      if (op.Equals("save") && args.Length == 1 && args[0] is RepositoryNode)
      {
        var node = args[0] as RepositoryNode;
        var data = node.Data as SearchInfo;

        if (string.IsNullOrEmpty(data.Name))
        {
          data.Id = null;
          node.Name = "Search Results";
          node.Id = "#CURRENT_SEARCH#";
          fSearchResultsNode.Data = data;
        }
      }
    }

    /// <summary>
    /// Uses the same rules as canModifyFolder, except that "#SAVED_SEARCHES#" is not excluded here.
    /// </summary>
    public bool canDeleteFolder(string folderId)
    {
      if (!this.ensureLoggedIn(folderId))
        throw new ConnectorException("canDeleteFolder: not logged in");
      
      if (!isSpecialFolder(folderId))
        return false;

      if (folderId.Equals("#CURRENT_SEARCH#") && fSearchResultsNode.Data == null)
        return false;

      return true;
    }

    public void deleteFolder(string folderId)
    {
      if (!this.ensureLoggedIn(folderId))
        throw new ConnectorException("deleteFolder: not logged in");

      if (!canDeleteFolder(folderId))
        throw new ConnectorException("deleteFolder: cannot delete folder '" + folderId + "'");

      // Clearing the current search data is the only deletion this performs; other special folders
      // pass the checks but nothing changes.
      if (fSearchResultsNode.Data != null && (folderId.Equals("#CURRENT_SEARCH#")))
        fSearchResultsNode.Data = null;
    }

    public void doCheckIn(string id, Byte[] fileAsStream)
    {
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(id, out id);

      if (!this.ensureLoggedIn(id))
        throw new ConnectorException("doCheckIn: not logged in");

      Module.log("SPDataProvider.doCheckIn - start: " + id);

      // Resetting the one-entry lock cache forces the getLockStatus below to read the checkout
      // state from the server.
      setLockStatus("..No..Cache..", LockStatus.Locked);

      int lockStatus = getLockStatus(id);
      if (lockStatus != (int)LockStatus.LockedByMe)
      {
        string msg = String.Format("doCheckIn: Cannot checkin for id: {0}.  Resource is not checked out by current user.", id);
        Module.log(msg);
        throw new ConnectorException(msg);
      }

      bool commitUsingMajorVersion = Module.Instance.CommitUsingMajorVersion;
      string commitMessage = "Checked in by DalveRo Author Enterprise - SP Edition";
      // The hook may replace both the commit message and the major-version flag, and the replaced
      // values are passed to postCheckin.
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.preCheckin(id, fileAsStream, out commitMessage, out commitUsingMajorVersion);

      string result = SharePointWebServices.Instance.uploadData(id, fileAsStream);
      if (result == null)
      {
        Module.log("doCheckIn: Cannot upload data");
        throw new ConnectorException("doCheckIn: cannot upload data for id: " + id);
      }

      bool success = SharePointWebServices.Instance.checkInFile(id, commitMessage, commitUsingMajorVersion);
      if (!success)
      {
        Module.log("doCheckIn: Cannot checkin");
        throw new ConnectorException("doCheckIn: cannot checkin for id: " + id);
      }

      string folderId = id.Replace(fRepository.Id, string.Empty);
      folderId = folderId.Substring(0, folderId.LastIndexOf("/"));
      invalidPathResolutionCache(folderId);

      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.postCheckin(id, fileAsStream, commitMessage, commitUsingMajorVersion);

      Module.log("SPDataProvider.doCheckIn - end: " + id);
    }

    public void doCheckOut(string id)
    {
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(id, out id);

      if (!this.ensureLoggedIn(id))
        throw new ConnectorException("doCheckOut: not logged in");

      Module.log("SPDataProvider.doCheckOut - start: " + id);

      setLockStatus("..No..Cache..", LockStatus.Locked);

      // A false result is taken as a possible existing checkout. It is accepted only when the
      // fresh lock status shows the file as checked out by the current user.
      bool success = SharePointWebServices.Instance.checkOutFile(id);
      try
      {
        if (!success)
        {
          Module.log(id + " is already checkedout");
          int lockStatus = getLockStatus(id);
          if (lockStatus != (int)LockStatus.LockedByMe)
          {
            Module.log(id + " not checked out by me");
            throw new ConnectorException("doCheckout: cannot checkout for id: " + id);
          }
        }

        string folderId = id.Replace(fRepository.Id, string.Empty);
        folderId = folderId.Substring(0, folderId.LastIndexOf("/"));

        invalidPathResolutionCache(folderId);
      }
      finally
      {
        // The end line is logged even when the checkout throws.
        Module.log("SPDataProvider.doCheckOut - end: " + id);
      }
    }

    public void doUndoCheckOut(string id)
    {
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(id, out id);

      if (!this.ensureLoggedIn(id))
        throw new ConnectorException("doUndoCheckOut: not logged in");

      Module.log("SPDataProvider.doUndoCheckOut - start: " + id);

      setLockStatus("..No..Cache..", LockStatus.Locked);

      // Undo is allowed only for the current user's own checkout; the lock cache reset just above
      // makes this a fresh server read.
      int lockStatus = getLockStatus(id);
      if (lockStatus != (int)LockStatus.LockedByMe)
      {
        string msg = String.Format("doUndoCheckout: Cannot undo checkout for id: {0}.  Resource is not checked out by current user.", id);
        Module.log(msg);
        throw new ConnectorException(msg);
      }
      
      bool success = SharePointWebServices.Instance.undoCheckOutFile(id);
      if (!success)
      {
        Module.log("doUndoCheckOut: Cannot undo checkout for: " + id);
        throw new ConnectorException("doUndoCheckout: cannot undo checkout for id: " + id);
      }

      string folderId = id.Replace(fRepository.Id, string.Empty);
      folderId = folderId.Substring(0, folderId.LastIndexOf("/"));

      invalidPathResolutionCache(folderId);

      Module.log("SPDataProvider.doUndoCheckOut - end: " + id);
    }

    public string import(string folderId, string localFileName, string contentName, string itemClassName)
    {
      // Resets the lock cache before the arguments are validated, so even a rejected call clears
      // the entry.
      setLockStatus("..No..Cache..", LockStatus.Locked);
      
      if (string.IsNullOrEmpty(folderId) || string.IsNullOrEmpty(localFileName) || string.IsNullOrEmpty(contentName))
        throw new ConnectorException("import: params cannot null or empty");

      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(folderId, out folderId);

      if (!this.ensureLoggedIn(folderId))
        throw new ConnectorException("import: not logged in");
      
      string fileId = fRepository.Id + "/" + folderId + "/" + contentName;

      string result = SharePointWebServices.Instance.uploadFile(fileId, localFileName);
      if (result == null)
      {
        Module.log("import: Cannot upload file: " + localFileName + " to: " + fileId);
        throw new ConnectorException("import: cannot upload file: " + fileId);
      }

      // check-in file after import
      bool bResult = SharePointWebServices.Instance.checkInFile(fileId, 
              "Checked in by DalveRo Author Enterprise - SP Edition", Module.Instance.CommitUsingMajorVersion);
      // A failed check-in is only logged; the uploaded file's id is still returned.
      if (!bResult)
        Module.log("import: cannot checkin file: " + fileId);

      invalidPathResolutionCache(folderId);
      
      return fileId;
    }

    public FetchInfo doFetch(string urn)
    {
      return doFetch2(urn, true);
    }

    /// <summary>
    /// With withContent false, no download happens and Data stays unset. A failed download returns
    /// null rather than throwing. Any exception inside the try, including one from
    /// doFetchInfoExtra, is rethrown as a ConnectorException that keeps only the message.
    /// </summary>
    public FetchInfo doFetch2(string urn, bool withContent)
    {
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(urn, out urn);

      if (!ensureLoggedIn(urn))
        throw new ConnectorException("doFetch: not logged in");

      Module.log("SPDataProvider.doFetch - start");
      setLockStatus("..No..Cache..", LockStatus.Locked);

      try
      {
        var fetchInfo = new FetchInfo();

        byte[] docData = null;

        if (withContent)
        {
          using (new TimerLogger("SharePointWebServices.downloadData -- begin"))
          {
            docData = SharePointWebServices.Instance.downloadData(urn);
            fetchInfo.Data = docData;
          }

          Module.log("SharePointWebServices.downloadData -- end");

          if (docData == null)
          {
            Module.log("Cannot fetch file at '" + urn + "': " + SharePointWebServices.Instance.ErrorMsg);
            return null;
          }
        }

        // Splits the name from the last segment: "…/Docs/report.v2.xml" gives FileName "report.v2"
        // and FileExtension ".xml".
        int lastSlashPos = urn.LastIndexOf('/');
        string fileName = urn.Substring(lastSlashPos + 1);
        System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
        fetchInfo.FileName = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name);
        fetchInfo.FileExtension = fileInfo.Extension;
        // All three ids are the urn itself, because versions are not told apart.
        fetchInfo.LatestId = urn;
        fetchInfo.SpecificId = urn;
        fetchInfo.ItemId = urn;

        SharePointWebServices.Instance.doFetchInfoExtra(fetchInfo, urn, fUserInfo.Name);

        Module.log("SPDataProvider.doFetch - end");

        return fetchInfo;
      }
      catch (Exception ex)
      {
        throw new ConnectorException(ex.Message);
      }
    }

    /// <summary>
    /// Returns a single fixed root node with no login or server call; its ExternalId is the
    /// configured URL.
    /// </summary>
    public RepositoryNodeList getRepositoryList()
    {
      RepositoryNodeList nodeList = new RepositoryNodeList();
      RepositoryNode node = new RepositoryNode();
      node.Name = "SharePoint";
      node.Id = "/";
      node.ExternalId = fUrl;
      nodeList.add(node);
      return nodeList;
    }

    public RepositoryNodeList getFolders(string folderId)
    {
      return doGetFilesAndFolders(folderId, null, ConnectorItemType.Folder);
    }

    public RepositoryNodeList getFiles(string folderId, object listOfRoles)
    {
      return doGetFilesAndFolders(folderId, listOfRoles, ConnectorItemType.File);
    }

    public RepositoryNodeList getFilesAndFolders(string folderId, object listOfRoles)
    {
      return doGetFilesAndFolders(folderId, listOfRoles, ConnectorItemType.All);
    }

    /// <summary>
    /// Resolves a path to the folder node it names, or, with isDocument, to the folder that holds
    /// the document. "/SharePoint/Docs/Reports/a.xml" with isDocument drops "a.xml", takes
    /// "Reports" as the target, and lists the folders of "Docs". "/SharePoint/Docs" lists the root
    /// "/" and looks for "Docs". Returns false when a needed "/" is missing or no folder of that
    /// name is found.
    /// </summary>
    public bool getRepoNodeFromPath(string path, bool isDocument, object listOfRoles, ref RepositoryNode targetRepoNode)
    {
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(path, out path);

      // To resolve the path, the path resolution cache of the parent folder is invalidated
      // and the complete repository node is retrieved again.
      string currentUrn = null;

      string folderPath = path;
      if (isDocument)
      {
        // Strip document name.
        int lastSlash = path.LastIndexOf('/');
        if (lastSlash < 0)
          return false;
        folderPath = path.Substring(0, lastSlash);
      }

      // Extract parent folder last component name
      int pfLastSlash = folderPath.LastIndexOf('/');
      if (pfLastSlash < 0)
        return false;
      currentUrn = folderPath.Substring(pfLastSlash + 1);

      // Strip last component
      folderPath = folderPath.Substring(0, pfLastSlash);
      
      // Strip potential leading "SharePoint" root component; the bare root is the root folder "/"
      string rootPath = "/SharePoint/";
      if (folderPath.StartsWith(rootPath))
        folderPath = folderPath.Substring(rootPath.Length);
      else if (folderPath + "/" == rootPath)
        folderPath = "/";

      invalidPathResolutionCache(folderPath);
      targetRepoNode = getRepositoryFolder(folderPath, currentUrn);
      if (targetRepoNode == null)
        return false;
      return true;
    }

    /// <summary>
    /// Every item is given the single class "Document", whatever the urn or content type.
    /// </summary>
    public string[] getItemClassNames(string urn, string contentType)
    {
      string[] itemClassNames = { "Document" };
      return itemClassNames;
    }

    public void invalidPathResolutionCache(string folderId)
    {
      try
      {
        if (Module.Instance.Hooks != null)
          Module.Instance.Hooks.translateResourceId(folderId, out folderId);

        // "/Docs" and "Docs" drop the same entry, while "/" stays the root's key.
        if (folderId.StartsWith("/") && folderId.Length > 1)
          folderId = folderId.Substring(1);

        if (!string.IsNullOrEmpty(folderId))
        {
          fIdChildCache.Remove(folderId);
        }
      }
      catch (Exception ex)
      {
        // Errors, such as a null id reaching StartsWith, are only logged, because invalidation
        // runs after server changes that have already succeeded.
        Module.logException(ex);
      }
    }

    /// <summary>
    /// Does nothing when either argument is missing or EnableRepoCache is off. The node replaces an
    /// entry with the same Name or is appended. The cached list is changed in place, and it is the
    /// same object that doGetFilesAndFolders hands out for ConnectorItemType.All.
    /// </summary>
    public void insertPathResolutionCacheEntry(string folderId, RepositoryNode repoNode)
    {
      if (string.IsNullOrEmpty(folderId) || repoNode == null)
        return;

      if (!(Module.Instance.EnableRepoCache))        
        return;

      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(folderId, out folderId);

      if (folderId.StartsWith("/") && folderId.Length > 1)
        folderId = folderId.Substring(1);

      // If we haven't cached anything for the target folder, we do not want to create
      // an entry that contains only the newly created repo node.
      if (!fIdChildCache.ContainsKey(folderId))
        return;

      RepositoryNodeList repoNodeColl = fIdChildCache[folderId];
      for (int itemIndex = 0; itemIndex < repoNodeColl.Count; itemIndex++)
      {
        if (repoNodeColl[itemIndex].Name.Equals(repoNode.Name))
        {
          repoNodeColl[itemIndex] = repoNode;
          return;
        }
      }

      repoNodeColl.add(repoNode);
    }

    /// <summary>
    /// Runs the query straight against the server and leaves fSearchResultsNode unchanged. It needs
    /// a BuiltinQuery, a logged-in user and a numeric user id.
    /// </summary>
    public RepositoryNodeList searchFiles(Query query)
    {
      var builtinQuery = query as BuiltinQuery;
      RepositoryNodeList curSearchResults = SharePointWebServices.Instance.searchListItems(builtinQuery.StartFolder, 
        fUserInfo.Name, 
        int.Parse(fUserInfo.Id), 
        query.Criterion, 
        query.OrderByFields, 
        query.Recursive, true);

      return curSearchResults;
    }

    public object getCompleteFile(object file)
    {
      return null; // Not used, use doFetch* APIs below to avoid search overhead.
    }

    public object getCustomProperties(string id)
    {
      return null;
    }

    public void work(bool isOnline)
    {

    }

    #endregion

    #region Event handling

    /// <summary>
    /// Raised by ensureLoggedIn when the login dialog throws.
    /// </summary>
    public event EventHandler LoginFailed;

    private void OnLoginFailed()
    {
      // Copying the delegate to a local first means a handler removed between the null check and
      // the call cannot cause a null invocation.
      EventHandler evt = LoginFailed;
      if (evt != null)
        evt(this, EventArgs.Empty);
    }
    #endregion

    #region Internal search/retrieve methods

    private void getFolderIdAndFileName(string id, out string folderId, out string fileName)
    {
      folderId = id;
      fileName = "";

      int position = id.IndexOf("://");
      if (position < 0)
        return;

      string platformFriendlyId = id.Substring(position + 3);
      int lastSlashPos = platformFriendlyId.LastIndexOf('/');
      if (lastSlashPos < 0)
        return;

      folderId = id.Substring(0, lastSlashPos + position + 3);
      fileName = id.Substring(lastSlashPos + 1 + position + 3);
    }

    private RepositoryFile getRepositoryFile(string folderId, string fileName)
    {
      RepositoryNodeList repoNodeColl = this.doGetFilesAndFolders(folderId, null, ConnectorItemType.File);
      // Each element can be cast, because the File filter keeps only nodes whose exact type is
      // RepositoryFile. Names are compared exactly and case-sensitively, and the first match wins.
      foreach (RepositoryFile repoFile in repoNodeColl)
      {
        if (repoFile.Name == fileName)
          return repoFile;
      }

      return null;
    }

    private RepositoryNode getRepositoryFolder(string folderId, string folderName)
    {
      RepositoryNodeList repoNodeColl = this.doGetFilesAndFolders(folderId, null, ConnectorItemType.Folder);
      foreach (RepositoryNode repoNode in repoNodeColl)
      {
        // Compares the exact, case-sensitive name among nodes that are not files, which includes
        // the virtual search node at the root.
        if (repoNode.Name == folderName)
        {
          return repoNode;
        }
      }

      return null;
    }

    /// <summary>
    /// Copies checkout, revision, creation, class and version fields; Name and Id are not copied.
    /// </summary>
    private void copyRepoFileInfo(RepositoryFile src, RepositoryFile dest)
    {
      dest.CheckoutDate = src.CheckoutDate;
      dest.CheckoutUser = src.CheckoutUser;
      dest.CreationDate = src.CreationDate;
      dest.IsCheckedOut = src.IsCheckedOut;
      dest.IsCheckedOutByMe = src.IsCheckedOutByMe;
      dest.ItemClassName = src.ItemClassName;
      dest.RevisionDate = src.RevisionDate;
      dest.RevisionUser = src.RevisionUser;
      dest.Version = src.Version;
    }

    /// <summary>
    /// The central listing routine. Special folders bypass the cache. Otherwise a cached listing is
    /// used only while EnableRepoCache is on, but each fetched listing is stored whatever that flag
    /// is. The root "/" lists the SharePoint lists; other folders list their items for the current
    /// user. A null server result throws with the service's error id and message.
    /// </summary>
    private RepositoryNodeList doGetFilesAndFolders(string folderId, object listOfRoles, ConnectorItemType itemType)
    {
      if (Module.Instance.Hooks != null)
        Module.Instance.Hooks.translateResourceId(folderId, out folderId);

      setLockStatus("..No..Cache..", LockStatus.Locked);

      if (isSpecialFolder(folderId))
        return this.doGetSpecialFilesAndFolders(folderId, listOfRoles);

      RepositoryNodeList repoNodeColl = null;
      
      if (Module.Instance.EnableRepoCache && fIdChildCache.ContainsKey(folderId))
      {
        repoNodeColl = fIdChildCache[folderId];
      }
      else
      {
        if (!this.ensureLoggedIn(folderId))
          return repoNodeColl;

        if (folderId == "/")
          repoNodeColl = SharePointWebServices.Instance.getListCollection();
        else
          repoNodeColl = SharePointWebServices.Instance.getListItems(folderId, fUserInfo.Name);

        if (repoNodeColl == null)
          throw new ConnectorException("doGetFilesAndFolders: Cannot retrieve list items for '" + folderId +
            "'\nError #" + SharePointWebServices.Instance.ErrorId + ": " + SharePointWebServices.Instance.ErrorMsg);

        if (fSearchResultsNode == null)
        {
          fSearchResultsNode = new RepositoryNode { Name = "Search Results", Id = "#CURRENT_SEARCH#", NodeType = RepositoryNodeType.Virtual };
        }

        // The root listing gains the search node on each fetch, and the cache then holds it as
        // part of that listing.
        if (folderId == "/")
          repoNodeColl.add(fSearchResultsNode);

        if (fIdChildCache.ContainsKey(folderId))
          fIdChildCache[folderId] = repoNodeColl;
        else
          fIdChildCache.Add(folderId, repoNodeColl);
      }

      // File keeps nodes whose exact type is RepositoryFile; Folder keeps everything else. All
      // returns the cached list object itself rather than a copy.
      if (itemType != ConnectorItemType.All)
      {
        var filteredRepNodeColl = new RepositoryNodeList();        
        for (int i = 0; i < repoNodeColl.Count; i++)
        {
          RepositoryNode node = repoNodeColl[i];
          if (itemType == ConnectorItemType.File && node.GetType() == typeof(RepositoryFile))
            filteredRepNodeColl.add(node);
          if (itemType == ConnectorItemType.Folder && node.GetType() != typeof(RepositoryFile))
            filteredRepNodeColl.add(node);
        }
        repoNodeColl = filteredRepNodeColl;
      }

      return repoNodeColl;
    }

    private string getRelativeId(string id)
    {
      if (!id.StartsWith(this.fRepository.Id))
        return id;

      return id.Substring(this.fRepository.Id.Length + 1);
    }
    #endregion
  }
}
