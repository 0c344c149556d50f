/*
 * Declares a log sink: initialise takes a file path, and log takes a level and text.
 */
using System;

namespace DalveRo
{
    public interface ILogger
    {
        void initialise(string filePath);
        void log(int level, String text);
    }
}
