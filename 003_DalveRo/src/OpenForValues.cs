namespace DalveRo
{
    /// <summary>
    /// The host's openFor codes for opening a document: for viewing only, or for editing when the
    /// lock allows and viewing otherwise.
    /// </summary>
    public enum OpenForValues
    {
        VIEW = 0,
        EDIT_OR_VIEW = 1
    }
}
