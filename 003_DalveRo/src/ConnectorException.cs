using System;

namespace DalveRo
{
    /// <summary>
    /// An error of the connector or its repository that is reported to the user by its message.
    /// </summary>
    public class ConnectorException : Exception
    {
        public ConnectorException(string message) : base(message)
        {
        }
    }
}
