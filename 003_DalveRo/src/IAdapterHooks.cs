using System;
using System.Net;

namespace DalveRo
{
    /// <summary>
    /// Customer hooks, created from the adapterHooksAssembly and adapterHooksClassName settings,
    /// that the data provider calls around id resolution, login and check-in.
    /// </summary>
    public interface IAdapterHooks
    {
        void translateResourceId(string resourceId, out string translatedResourceId);
        void postLogin(ICredentials credentials, string userName, string domainName, string repositoryId);
        void preCheckin(string id, byte[] data, out string commitMessage, out bool commitUsingMajorVersion);
        void postCheckin(string id, byte[] data, string commitMessage, bool commitUsingMajorVersion);
    }
}
