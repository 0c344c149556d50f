namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Immutable options passed to the Save As dialog: the new file's extension, whether item
    /// class names are shown and which one is preselected, and whether only a folder is chosen.
    /// </summary>
    public sealed class SaveAsDialogParams
    {
        private string fExtension;
        private bool fIsShowItemClassNames;
        private string fDefaultItemClassName;
        private string fTemplateItemClassName;
        private bool fIsSelectFolderOnly;

        public string Extension { get { return fExtension; } }

        public bool IsShowItemClassNames { get { return fIsShowItemClassNames; } }

        public string DefaultItemClassName { get { return fDefaultItemClassName; } }

        public string TemplateItemClassName { get { return fTemplateItemClassName; } }

        public bool IsSelectFolderOnly { get { return fIsSelectFolderOnly; } }

        public SaveAsDialogParams(string extension, bool isShowItemClassNames, string defaultItemClassName, string templateItemClassName)
            : this(extension, isShowItemClassNames, defaultItemClassName, templateItemClassName, false)
        {
        }

        public SaveAsDialogParams(string extension, bool isShowItemClassNames, string defaultItemClassName, string templateItemClassName, bool isSelectFolderOnly)
        {
            fExtension = extension;
            fIsShowItemClassNames = isShowItemClassNames;
            fDefaultItemClassName = defaultItemClassName;
            fTemplateItemClassName = templateItemClassName;
            fIsSelectFolderOnly = isSelectFolderOnly;
        }
    }
}
