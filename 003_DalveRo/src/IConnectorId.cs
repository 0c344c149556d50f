namespace DalveRo
{
    /// <summary>
    /// A repository id as the data provider understands it; built by Module.ConnectorIdFactory.
    /// </summary>
    public interface IConnectorId
    {
        string toLatest();
    }
}
