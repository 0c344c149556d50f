/*
 * Read-only settings for the Create RC dialog: whether item class names are shown, and which item
 * class name is the default. Both values are fixed at construction.
 */
namespace DalveRo.UI.Dialogs
{
    public sealed class CreateRCDialogParams
    {
        private bool fIsShowItemClassNames;
        private string fDefaultItemClassName;
        
        public bool IsShowItemClassNames { get { return fIsShowItemClassNames; } }

        public string DefaultItemClassName { get { return fDefaultItemClassName; } }


        public CreateRCDialogParams(bool isShowItemClassNames, string defaultItemClassName)
        {
            fIsShowItemClassNames = isShowItemClassNames;
            fDefaultItemClassName = defaultItemClassName;
        }
    }
}
