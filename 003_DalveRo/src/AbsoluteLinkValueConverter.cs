using System;

namespace DalveRo
{
    #region AbsoluteLinkValueConverter

    /// <summary>
    /// Stores links as paths from the repository root: the id "http://host/sites/dev/Docs/a.xml"
    /// of the repository "http://host/sites/dev" is stored as "/Docs/a.xml". Links outside the
    /// repository are stored as they are.
    /// </summary>
    internal class AbsoluteLinkValueConverter : LinkValueConverter
    {
        public AbsoluteLinkValueConverter() : base()
        {
        }

        public override string convertDocResourceIDIntoResourceLocator(string resourceId, string documentResourceId)
        {
            if (!String.IsNullOrEmpty(resourceId) && resourceId.StartsWith("/"))
            {
                return repositoryRoot() + resourceId;
            }
            return resourceId;
        }

        public override string internalizeResourceId(string resourceId, string documentResourceId)
        {
            string root = repositoryRoot();
            if (!String.IsNullOrEmpty(resourceId) && !String.IsNullOrEmpty(root)
                && resourceId.StartsWith(root + "/", StringComparison.OrdinalIgnoreCase))
            {
                return resourceId.Substring(root.Length);
            }
            return resourceId;
        }

        private string repositoryRoot()
        {
            return (fDataProvider.RepositoryUrl ?? String.Empty).TrimEnd('/');
        }
    }

    #endregion
}
