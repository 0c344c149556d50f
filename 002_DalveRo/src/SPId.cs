using System;

namespace DalveRo
{
  /// <summary>
  /// A SharePoint document id: the document's absolute URL. SharePoint ids carry no version, so
  /// an id is always its own latest id.
  /// </summary>
  public class SPId : IConnectorId
  {
    private string fUrl;

    public SPId(string url)
    {
      fUrl = url;
    }

    /// <summary>
    /// True when the id is an absolute http or https URL.
    /// </summary>
    public bool isValid()
    {
      Uri uri;
      return Uri.TryCreate(fUrl, UriKind.Absolute, out uri)
        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    public string toLatest()
    {
      return fUrl;
    }
  }
}
