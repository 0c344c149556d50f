/*
 * Converts resource ids stored relative to their document into absolute locators, and absolute ids
 * back into relative ones, by wrapping the base converter's steps with FileService path
 * conversion.
 */
using System;

namespace DalveRo
{
    #region RelativeLinkValueConverter

    internal sealed class RelativeLinkValueConverter : AbsoluteLinkValueConverter
    {
        public RelativeLinkValueConverter() : base()
        {
        }

        public override string convertDocResourceIDIntoResourceLocator(string resourceId, string documentResourceId)
        {
            var docResId = documentResourceId;
            // A document id without a leading slash first goes through the base internalizing
            // step, and the relative resource id is then resolved against that form of the
            // document id.
            if (!docResId.StartsWith("/"))
            {
                docResId = base.internalizeResourceId(documentResourceId, documentResourceId);
            }
            var absResId = FileService.Instance.convertToAbsolutePath(resourceId, docResId);
            return base.convertDocResourceIDIntoResourceLocator(absResId, docResId);
        }

        public override string internalizeResourceId(string resourceId, string documentResourceId)
        {
            // Both ids are internalized against the same document id before the relative path is
            // taken, so the two paths are compared in one form.
            var internalDocResId = base.internalizeResourceId(documentResourceId, documentResourceId);
            var internalResId = base.internalizeResourceId(resourceId, documentResourceId);
            return FileService.Instance.convertToRelativePath(internalResId, internalDocResId);
        }
    }

    #endregion
}
