namespace DalveRo
{
    /// <summary>
    /// A raw repository error turned into the text shown to the user; built by
    /// Module.ConnectorErrorFactory.
    /// </summary>
    public interface IConnectorError
    {
        string Message { get; }
    }
}
