using System;

namespace DalveRo
{
  /// <summary>
  /// The SharePoint site the provider is configured for. Id is the site URL with no trailing
  /// '/', the prefix of every document id; Hostname is shown as the address in the login dialog.
  /// </summary>
  internal sealed class SPRepository
  {
    public SPRepository(string url)
    {
      Id = url.TrimEnd('/');
      Hostname = new Uri(Id).Host;
    }

    public string Id { get; private set; }

    public string Hostname { get; private set; }
  }
}
