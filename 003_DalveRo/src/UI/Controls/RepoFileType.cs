using System;

namespace DalveRo.UI.Controls
{
    /// <summary>
    /// A kind of file the file list can be limited to, by its filter.
    /// </summary>
    public sealed class RepoFileType
    {
        public static readonly RepoFileType AllFileType = new RepoFileType(item => true);

        public RepoFileType(Predicate<object> filter)
        {
            Filter = filter;
        }

        public Predicate<object> Filter { get; private set; }
    }
}
