namespace DalveRo
{
  /// <summary>
  /// An error reported by SharePoint, as the login dialogs show it.
  /// </summary>
  public class SPError : IConnectorError
  {
    public SPError(string message)
    {
      Message = message;
    }

    public string Message { get; private set; }
  }
}
