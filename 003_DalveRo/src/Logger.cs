using System;

namespace DalveRo
{
    /// <summary>
    /// Helpers for building log lines.
    /// </summary>
    internal static class Logger
    {
        /// <summary>
        /// One "name=value" pair of a log line; moreFollows appends the separator for the next
        /// pair, so a line is built by concatenating the pairs.
        /// </summary>
        internal sealed class LogTuple
        {
            private string fName;
            private string fValue;
            private bool fMoreFollows;

            public LogTuple(string name, string value) : this(name, value, false)
            {
            }

            public LogTuple(string name, string value, bool moreFollows)
            {
                fName = name;
                fValue = value;
                fMoreFollows = moreFollows;
            }

            public override string ToString()
            {
                return fName + "=" + fValue + (fMoreFollows ? ", " : String.Empty);
            }
        }
    }
}
