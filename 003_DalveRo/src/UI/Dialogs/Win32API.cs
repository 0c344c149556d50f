/*
 * Declares P/Invoke entry points for user32 and shell32, with the structures, enums and COM
 * interface they need. They cover the active window, the shell folder-browser dialog and its
 * helpers, and SHFileOperation for shell copy, move, delete and rename. Nothing here runs logic;
 * callers fill the structures and call the externs directly. A typical folder lookup gets an item
 * ID list from SHGetSpecialFolderLocation or SHBrowseForFolder and turns it into a path with
 * SHGetPathFromIDList. It then frees the list through the IMalloc that SHGetMalloc returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DalveRo.UI.Dialogs
{
    class Win32API
    {
        // =========================================================================================
        // Get Foreground window
        //
        [DllImport("User32.DLL", EntryPoint = "GetActiveWindow")]
        public static extern IntPtr GetActiveWindow();

        // =========================================================================================
        // Shell.dll
        //
        public class Shell32
        {
            /// <summary>
            /// Returns an HRESULT as int, where 0 means success. The allocator received is the one
            /// that must free ID lists returned by the calls below.
            /// </summary>
            [DllImport("Shell32.DLL", EntryPoint = "SHGetMalloc")]
            public static extern int SHGetMalloc(out IMalloc ppMalloc);

            /// <summary>
            /// nFolder takes a FolderID value cast to int; ppidl receives an ID list the caller
            /// must later free.
            /// </summary>
            [DllImport("Shell32.DLL", EntryPoint = "SHGetSpecialFolderLocation")]
            public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, out IntPtr ppidl);

            /// <summary>
            /// Path must already have capacity for MAX_PATH (260) characters, and nonzero means
            /// success. With no CharSet given, the text is marshaled as ANSI.
            /// </summary>
            [DllImport("Shell32.DLL", EntryPoint = "SHGetPathFromIDList")]
            public static extern int SHGetPathFromIDList(IntPtr pidl, StringBuilder Path);

            /// <summary>
            /// Returns IntPtr.Zero when the user cancels; any other result is an ID list the caller
            /// must free.
            /// </summary>
            [DllImport("Shell32.DLL", EntryPoint = "SHBrowseForFolder", CharSet = CharSet.Auto)]
            public static extern IntPtr SHBrowseForFolder(ref BROWSEINFO bi);

            /// <summary>
            /// A delegate passed as lpfn must stay referenced until the dialog closes, or the
            /// garbage collector can reclaim it while native code still calls it.
            /// </summary>
            public delegate int BFFCALLBACK(IntPtr hwnd, uint uMsg, IntPtr lParam, IntPtr lpData);

            /// <summary>
            /// Combined with | and stored in BROWSEINFO.ulFlags as an int; RestrictToFilesystem |
            /// NewDialogStyle gives 0x41.
            /// </summary>
            [Flags]
            public enum BffStyles
            {
                RestrictToFilesystem = 0x00000001,
                RestrictToDomain = 0x00000002,
                RestrictToSubfolders = 0x00000008,
                ShowTextBox = 0x00000010,
                ValidateSelection = 0x00000020,
                NewDialogStyle = 0x00000040,
                BrowseForComputer = 0x00001000,
                BrowseForPrinter = 0x00002000,
                BrowseForEverything = 0x00004000,
                UiHint = 0x00000100,
                NoNewFolder = 0x00000200
            }

            /// <summary>
            /// Field order and types must match the native BROWSEINFO for marshaling to work.
            /// pszDisplayName must point to a caller-allocated buffer of MAX_PATH characters.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 8)]
            public struct BROWSEINFO
            {
                public IntPtr hwndOwner;
                public IntPtr pidlRoot;
                public IntPtr pszDisplayName;
                /// <summary>
                /// LPTStr follows the CharSet of the call, so with SHBrowseForFolder's Auto setting
                /// the title is sent as wide text on current Windows.
                /// </summary>
                [MarshalAs(UnmanagedType.LPTStr)]
                public string lpszTitle;
                public int ulFlags;
                [MarshalAs(UnmanagedType.FunctionPtr)]
                public BFFCALLBACK lpfn;
                public IntPtr lParam;
                public int iImage;
            }
        }
        #region Special Folders

        // For SHGetSpecialFolderLocation()
        // in Win32/shtypes.h
        public enum FolderID
        {
            Desktop = 0x0000,
            Printers = 0x0004,
            MyDocuments = 0x0005,       // MyDocuments might be equivalent to CSIDL::PERSONAL 
            Favorites = 0x0006,
            Recent = 0x0008,
            SendTo = 0x0009,
            StartMenu = 0x000b,
            MyComputer = 0x0011,
            NetworkNeighborhood = 0x0012,
            Templates = 0x0015,
            MyPictures = 0x0027,
            NetAndDialUpConnections = 0x0031
        }

        #endregion

        // =========================================================================================
        // IMalloc
        //
        [ComImport]
        [Guid("00000002-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IMalloc
        {
            /// <summary>
            /// Methods follow the native vtable order and must not be reordered. PreserveSig
            /// returns raw results instead of turning failures into exceptions, and Free is the
            /// call that releases shell ID lists.
            /// </summary>
            [PreserveSig]
            IntPtr Alloc([In] int cb);
            [PreserveSig]
            IntPtr Realloc([In] IntPtr pv, [In] int cb);
            [PreserveSig]
            void Free([In] IntPtr pv);
            [PreserveSig]
            int GetSize([In] IntPtr pv);
            [PreserveSig]
            int DidAlloc(IntPtr pv);
            [PreserveSig]
            void HeapMinimize();
        }

        // =========================================================================================
        // SHFileOperation
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);
        public delegate int SHFOCALLBACK(IntPtr hwnd, uint uMsg, IntPtr lParam, IntPtr lpData);

        /// <summary>
        /// pFrom and pTo point to caller-allocated Unicode path lists, each path ending in a null
        /// and the list ending in an extra null. wFunc takes an FO_Func value and fFlags a
        /// FILEOP_FLAGS combination cast to ushort. SHFileOperation returns 0 on success, and
        /// fAnyOperationsAborted becomes nonzero if the user cancels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public IntPtr pFrom;
            public IntPtr pTo;
            public ushort fFlags;
            public int fAnyOperationsAborted;
            public IntPtr hNameMappings;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszProgressTitle;
        }

        /// <summary>
        /// Each value is a single bit, combined with |: FOF_SILENT | FOF_NOCONFIRMATION |
        /// FOF_NOERRORUI gives 0x0414.
        /// </summary>
        public enum FILEOP_FLAGS
        {
            FOF_MULTIDESTFILES = 0x0001,
            FOF_CONFIRMMOUSE = 0x0002,
            FOF_SILENT = 0x0004,  // don't create prog UI
            FOF_RENAMEONCOLLISION = 0x0008,
            FOF_NOCONFIRMATION = 0x0010,
            FOF_WANTMAPPINGHANDLE = 0x0020,  // fill in lpszMappings
            FOF_ALLOWUNDO = 0x0040,
            FOF_FILESONLY = 0x0080,  // *.*
            FOF_SIMPLEPROGRESS = 0x100,  // means don't show names of files
            FOF_NOCONFIRMMKDIR = 0x0200,  // don't confirm making dirs
            FOF_NOERRORUI = 0x0400,  // don't put up error UI
            FOF_NOCOPYSECURITYATTRIBS = 0x0800,  // dont copy NT file Security info
            FOF_NORECURSION = 0x1000,  // dont recurse into directories.
            FOF_NO_CONNECTED_ELEMENTS = 0x2000,  // dont operate on connected file elements.
            FOF_WANTNUKEWARNING = 0x4000   // during delete operation, warn if nuking instead of recycling
        };

        /// <summary>
        /// Declared as uint to match SHFILEOPSTRUCT.wFunc, so a value casts directly into it.
        /// </summary>
        public enum FO_Func : uint
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004,
        }
    }
}
