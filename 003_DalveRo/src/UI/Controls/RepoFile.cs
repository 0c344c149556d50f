using System;
using System.Windows.Media.Imaging;

using DalveRo.UI.Commons;
using DalveRo.UI.Services;

namespace DalveRo.UI.Controls
{
  // Data portion of repository tree nodes representing a file
  //
  public sealed class RepoFile : RepoDataItem
  {
    public RepoFile(RepositoryNode repoNode, RepoDataItem parent) 
          : base(repoNode, parent) { }

    #region Properties
    //--------------------------------------------------------------------------------
    // Accessors for file properties follow.
    //--------------------------------------------------------------------------------
    public String MIMEType => File.MIMEType;
    public String Version
    {
      get
      {
        // Only this accessor triggers loading; the other properties read whatever the file object
        // already holds.
        populateContent();
        return File.Version;
      }
    }

    public LockStatus LockStatus
    {
      get
      {
        if (File.IsCheckedOut)
        {
          if (File.IsCheckedOutByMe)
          {
            //
            // If the connector has a local lock on this file, then I have the lock.
            // Otherwise, someone else has the lock.
            //
            return (Module.Instance.ConnectorCache.getLockStatus(File.Id) == -1)
                    ? LockStatus.MY_LOCK
                    : LockStatus.CMS_LOCK;
          }
          // A checkout by another user maps to HE_LOCK without consulting the connector cache.
          return LockStatus.HE_LOCK;
        }
        else
        {
          //
          // If the connector has a local lock on this file, then someone
          // else has the lock.  Otherwise, there is no lock.
          //
          return (Module.Instance.ConnectorCache.getLockStatus(File.Id) == -1)
                  ? LockStatus.LOCAL_LOCK
                  : LockStatus.NO_LOCK;
        }
      }
    }
     public String ItemClassName => File.ItemClassName;

    public String CreationDate => getDateDisplayString(File.CreationDate);
    public DateTime CreationDateTime => File.CreationDate;
    public String CheckoutDate => getDateDisplayString(File.CheckoutDate);
    public String RevisionDate => getDateDisplayString(File.RevisionDate);
    public DateTime RevisionDateTime => File.RevisionDate;
    public String CheckoutUser => File.CheckoutUser;
    public String RevisionUser => File.RevisionUser;
    public Boolean IsXML => File.IsXML;
    public Boolean IsImage => File.IsImage;
    /// <summary>
    /// XML takes precedence when a file reports both XML and image.
    /// </summary>
    public BitmapImage FileTypeImage =>
              IsXML ? ImageProvider.Instance.XMLDocumentImage
                    : (IsImage ? ImageProvider.Instance.ImageDocumentImage
                               : ImageProvider.Instance.GenericDocumentImage);

    public String RepoPath => File.RepoPath;
    #endregion

    #region Private Members  
    // The repository file object that contains
    // the implementation.
    //
    private RepositoryFile File => Data as RepositoryFile;
    private Boolean fLoaded;

    //
    // reset to empty.  populateContent() will recompute on demand
    //
    public void resetContent() { fLoaded = false; }
    //
    // fill with data if needed
    //
    public void populateContent()
    {
      if (!fLoaded)
      {
        using (XMWaitCursor wc = UIService.Instance.XMWaitCursor)
        {
          try
          {
            File.loadRepoFileInfo();
          }
          catch (Exception e)
          {
            Module.logException(e);
            // On failure fLoaded stays false, so the next access retries the load and no change
            // notification is raised; leaving the using block still disposes the wait cursor.
            return;
          }
        }
        // Set only after a successful load, so a cached failure never hides data.
        fLoaded = true;
        OnPropertyChanged("*");
      }
    }

    private String getDateDisplayString(DateTime date)
    {
      // Years before 1900 display as empty; DateTime.MinValue (year 1) therefore shows nothing.
      if (date.Year < 1900)
        return String.Empty;
      // ToUniversalTime treats Unspecified dates as local, so 10:00 at UTC+2 shows as 08:00 (UTC).
      return Module.Instance.EnableLocalTime
                    ? date.ToString()
                    : date.ToUniversalTime() + " (UTC)";
    }
    #endregion

  } //..... end of class RepoFile
} //..... end of namespace DalveRo.UI.Controls
