namespace DalveRo
{
    /// <summary>
    /// The host's chooser tasks, passed to showChooser as a number. A number that names no task
    /// opens the plain file browser.
    /// </summary>
    public enum ShowChooserTasks
    {
        Open = 0,
        Create,
        ExportToRepository,
        ImportFromRepository,
        SelectFolder,
        SelectTargetForElemWithContentRef,
        SelectTargetForConRef,
        SelectTargetForXRef,
        SelectTargetForFileRef,
        SelectTargetForRelatedLinkToTopic,
        SelectTargetForRelatedLinkToFile,
        SelectImageFile,
        SelectObjectFile,
        SelectFigureFile
    }
}
