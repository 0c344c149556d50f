/*
 * The mutable result of the template browser, holding the chosen template's id, name and item
 * class name. All three start as null and are filled by their setters.
 */
namespace DalveRo.UI.Dialogs
{
    public sealed class TemplateBrowserResult
    {
        private string fTemplateId;
        private string fTemplateName;
        private string fTemplateItemClassName;
        
        public string TemplateId { get { return fTemplateId; } set { fTemplateId = value; } }

        public string TemplateName { get { return fTemplateName; } set { fTemplateName = value; } }

        public string TemplateItemClassName { get { return fTemplateItemClassName; } set { fTemplateItemClassName = value; } }

    }
}
