using System;
using System.Collections.Generic;

namespace DalveRo
{
    #region LinkValueConverter

    /// <summary>
    /// Stores links as repository ids, unchanged. The referenceMode setting picks the converter:
    /// "relative" stores a path relative to the document, "absolute" a path from the repository
    /// root, and anything else the id itself.
    /// </summary>
    internal class LinkValueConverter : ILinkValueConverter
    {
        protected IDataProvider fDataProvider;
        private Dictionary<string, string> fIdPathMap = new Dictionary<string, string>();

        public static ILinkValueConverter createLinkValueConvert(IDataProvider dataProvider, string referenceMode)
        {
            LinkValueConverter converter;
            switch ((referenceMode ?? String.Empty).ToLower())
            {
                case "relative":
                    converter = new RelativeLinkValueConverter();
                    break;
                case "absolute":
                    converter = new AbsoluteLinkValueConverter();
                    break;
                default:
                    converter = new IDLinkValueConverter();
                    break;
            }
            converter.fDataProvider = dataProvider;
            return converter;
        }

        public void associateIdWithAbsolutePath(string id, string absolutePath)
        {
            if (!String.IsNullOrEmpty(id))
            {
                fIdPathMap[id] = absolutePath;
            }
        }

        /// <summary>
        /// An id whose path was never recorded is shown as it is.
        /// </summary>
        public string getAbsolutePathByIdForUI(string id)
        {
            string absolutePath;
            if (id != null && fIdPathMap.TryGetValue(id, out absolutePath))
            {
                return absolutePath;
            }
            return id;
        }

        public virtual string convertDocResourceIDIntoResourceLocator(string resourceId, string documentResourceId)
        {
            return resourceId;
        }

        public virtual string internalizeResourceId(string resourceId, string documentResourceId)
        {
            return resourceId;
        }
    }

    #endregion
}
