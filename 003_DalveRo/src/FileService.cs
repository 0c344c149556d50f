using System;
using System.Linq;
using DalveRo.FileDirPath;
namespace DalveRo
{
    sealed public class FileService
    {
        private static FileService sInstance = new FileService();

        private FileService() { }

        public static FileService Instance { get { return sInstance; } }

        /// <summary>
        /// Conert a relative path to Absolute path, the absolutte path of "relFilePath" can be got from
        /// the absolute path of "absFilePath". e.g. convertToAbsolutePath("./test/test.xml","D:/docs/abc.xml")
        /// will get the result D:/docs/test/test.xml
        /// </summary>
        /// <param name="relFilePath">(in) relative path string to be converted</param>
        /// <param name="absFilePath">(in) an absolute path used start calculation</param>
        /// <returns>absolute path of "relFilePath"</returns>
        public string convertToAbsolutePath(string relFilePath, string absFilePath)
        {
            // Null or empty input is returned unchanged rather than throwing.
            if (string.IsNullOrEmpty(relFilePath) || string.IsNullOrEmpty(absFilePath))
                return relFilePath;

            // The path is given an explicit "./" or ".\" prefix before FilePathRelative parses it.
            FilePathRelative fpRel = new FilePathRelative(normalizeRelFilePath(relFilePath));

            // Only the directory of the base file is used, so "D:/docs/abc.xml" resolves against
            // "D:/docs".
            string dir = System.IO.Path.GetDirectoryName(normalizeAbsFilePath(absFilePath));

            DirectoryPathAbsolute dpAbs = new DirectoryPathAbsolute(dir);

            FilePathAbsolute fpAbs = fpRel.GetAbsolutePathFrom(dpAbs);
            if (fpAbs != null)
                return normalizeRetAbsFilePath(fpAbs.Path);

            // If no absolute path can be computed, the relative input is returned as given.
            return relFilePath;
        }

        /// <summary>
        /// Convert an absolute path to a relative path, the relative path of the file can be calculated
        /// from the starting absolute path "absFilePath2". e.g. convertToRelativePath("D:/docs/test/test.xml","D:/docs/abc.xml")
        /// will get the result ./test/test.xml
        /// </summary>
        /// <param name="absFilePath">(in) the abolute path string to be converted</param>
        /// <param name="absFilePath2">(in) an absolute path used start calculation</param>
        /// <returns>the relative path calculated from the start path</returns>
        public string convertToRelativePath(string absFilePath, string absFilePath2)
        {
            if (string.IsNullOrEmpty(absFilePath) || string.IsNullOrEmpty(absFilePath2))
                return absFilePath;

            FilePathAbsolute fpAbs = new FilePathAbsolute(normalizeAbsFilePath(absFilePath));

            string dir = System.IO.Path.GetDirectoryName(normalizeAbsFilePath(absFilePath2));

            DirectoryPathAbsolute dpAbs = new DirectoryPathAbsolute(dir);

            FilePathRelative fpRel = fpAbs.GetPathRelativeFrom(dpAbs);
            if (fpRel != null)
                return normalizeRetRelFilePath(fpRel.Path);

            // If no relative path can be computed, the absolute input is returned as given.
            return absFilePath;
        }

        /// <summary>
        /// A relative path stating with a "." will be normlized to start with ".\" or "./"
        /// </summary>
        /// <param name="relFilePath">(in) a relative path string</param>
        /// <returns>normalized path string</returns>
        private string normalizeRelFilePath(string relFilePath)
        {
            string retStr = relFilePath;
            // Any path not starting with "./" or "../" gets "./", so "test.xml" becomes
            // "./test.xml" and ".\a.xml" becomes "./.\a.xml"; the ".\" branch is reached only for
            // paths already starting with "./" or "../".
            if (!retStr.StartsWith("./") && !retStr.StartsWith("../"))
            {
                retStr = "./" + relFilePath;
            }
            else if (!retStr.StartsWith(".\\") && !retStr.StartsWith("..\\"))
            {
                retStr = ".\\" + relFilePath;
            }
            return retStr;
        }

        /// <summary>
        /// A normalized return relative path stating with ".\" will be stripped from the string and convert "\" to "/"
        /// </summary>
        /// <param name="retRelFilePath">(in) a normalized retrun relative path string</param>
        /// <returns>normalized path string</returns>
        private string normalizeRetRelFilePath(string retRelFilePath)
        {
            if (retRelFilePath.StartsWith("./") || retRelFilePath.StartsWith(".\\"))
            {
                // Drops the leading two characters, so "./test/test.xml" is returned as
                // "test/test.xml".
                return retRelFilePath.Substring(2).Replace('\\', '/');
            }
            return retRelFilePath.Replace('\\', '/');
        }

        /// <summary>
        /// A absoulte path without drive letter "C:/..." will be normlized to "$:/..."
        /// </summary>
        /// <param name="absFilePath">(in) a absolute path string</param>
        /// <returns>normalized path string</returns>
        private string normalizeAbsFilePath(string absFilePath)
        {
            string retStr = absFilePath;
            int index = retStr.IndexOf(':');
            // A drive letter is recognised only when the first colon is at index 1; "/docs/a.xml"
            // becomes "$:/docs/a.xml" so it parses as absolute.
            if (index != 1)
            {
                retStr = "$:" + retStr;
            }
            return retStr;
        }

        /// <summary>
        /// A normalized return absoulte path stating with "$:" will be converted to part of couse the string
        /// without the drive letter and convert "\" to "/"
        /// </summary>
        /// <param name="retAbsFilePath">(in) a normalized retrun absolute path string</param>
        /// <returns>normalized path string</returns>
        private string normalizeRetAbsFilePath(string retAbsFilePath)
        {
            // Undoes the "$:" placeholder added by normalizeAbsFilePath so drive-less input yields
            // drive-less output.
            if (retAbsFilePath.StartsWith("$:"))
            {
                return retAbsFilePath.Substring(2).Replace('\\', '/');
            }
            return retAbsFilePath.Replace('\\', '/');
        }
    }
}
