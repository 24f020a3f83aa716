/*
 * Calls shell32 and User32 icon functions through P/Invoke to get Windows icons for files and file
 * types. GetSmallIcon asks SHGetFileInfo for a path's small icon and returns a managed copy after
 * destroying the native handle. GetExtsIconAndDescription follows HKEY_CLASSES_ROOT from an
 * extension to its type key. There it reads the type description and the DefaultIcon "file,index"
 * value and extracts that icon with ExtractIconExW. When the extension key has no default value,
 * it falls back to GetDefaultIcon, the first icon in shell32.dll.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;


namespace CaldeRia.Utility
{
    public class SystemFileInfo
    {
        private SystemFileInfo() { }
        /// <summary>
        /// Sequential layout matching the shell's SHFILEINFO: icon handle, icon index, attributes,
        /// then inline fixed buffers of 260 and 80 characters for display and type names.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct FileInfomation
        {
            public IntPtr hIcon;
            public int iIcon;
            public int dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        /// <summary>
        /// Win32 file attribute bits, combined with bitwise OR when more than one applies.
        /// </summary>
        public enum FileAttributeFlags : int
        {
            FILE_ATTRIBUTE_READONLY = 0x00000001,
            FILE_ATTRIBUTE_HIDDEN = 0x00000002,
            FILE_ATTRIBUTE_SYSTEM = 0x00000004,
            FILE_ATTRIBUTE_DIRECTORY = 0x00000010,
            FILE_ATTRIBUTE_ARCHIVE = 0x00000020,
            FILE_ATTRIBUTE_DEVICE = 0x00000040,
            FILE_ATTRIBUTE_NORMAL = 0x00000080,
            FILE_ATTRIBUTE_TEMPORARY = 0x00000100,
            FILE_ATTRIBUTE_SPARSE_FILE = 0x00000200,
            FILE_ATTRIBUTE_REPARSE_POINT = 0x00000400,
            FILE_ATTRIBUTE_COMPRESSED = 0x00000800,
            FILE_ATTRIBUTE_OFFLINE = 0x00001000,
            FILE_ATTRIBUTE_NOT_CONTENT_INDEXED = 0x00002000,
            FILE_ATTRIBUTE_ENCRYPTED = 0x00004000
        }

        /// <summary>
        /// SHGFI_* bits OR-ed into uFlags. SHGFI_LARGEICON is 0, so the large icon is what comes
        /// back whenever SHGFI_SMALLICON is not set.
        /// </summary>
        public enum GetFileInfoFlags : int
        {
            SHGFI_ICON = 0x00000100, // get icon
            SHGFI_DISPLAYNAME = 0x00000200, // get display name
            SHGFI_TYPENAME = 0x00000400, // get type name
            SHGFI_ATTRIBUTES = 0x00000800, // get attributes
            SHGFI_ICONLOCATION = 0x00001000, // get icon location
            SHGFI_EXETYPE = 0x00002000, // return exe type
            SHGFI_SYSICONINDEX = 0x00004000, // get system icon index
            SHGFI_LINKOVERLAY = 0x00008000, // put a link overlay on icon
            SHGFI_SELECTED = 0x00010000, // show icon in selected state
            SHGFI_ATTR_SPECIFIED = 0x00020000, // get only specified attributes
            SHGFI_LARGEICON = 0x00000000, // get large icon
            SHGFI_SMALLICON = 0x00000001, // get small icon
            SHGFI_OPENICON = 0x00000002, // get open icon
            SHGFI_SHELLICONSIZE = 0x00000004, // get shell size icon
            SHGFI_PIDL = 0x00000008, // pszPath is a pidl
            SHGFI_USEFILEATTRIBUTES = 0x00000010, // use passed dwFileAttribute
            SHGFI_ADDOVERLAYS = 0x00000020, // apply the appropriate overlays
            SHGFI_OVERLAYINDEX = 0x00000040, // Get the index of the overlay
        }

        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern int GetFileInfo(string pszPath, int dwFileAttributes, ref FileInfomation psfi, int cbFileInfo, int uFlags);

        [DllImport("User32.dll")]
        public static extern int DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// With nIcons 1, this fills one large and one small icon handle taken from lpszFile at
        /// nIconIndex.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint ExtractIconExW([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lpszFile, int nIconIndex, ref IntPtr phiconLarge, ref IntPtr phiconSmall, uint nIcons);

        public static Icon GetSmallIcon(string path)
        {
            FileInfomation finfo = new FileInfomation();
            // The flags combine to 0x100 | 0x1 = 0x101, asking for an icon handle in the small
            // size.
            GetFileInfo(path, 0, ref finfo, Marshal.SizeOf(finfo), (int)GetFileInfoFlags.SHGFI_ICON | (int)GetFileInfoFlags.SHGFI_SMALLICON);
            try
            {
                // Cloning gives the returned Icon its own handle, so the native handle can be
                // destroyed right away. If the shell returned a zero handle, Icon.FromHandle
                // throws ArgumentException and the catch below turns that into null.
                Icon icon = Icon.FromHandle(finfo.hIcon).Clone() as Icon;
                DestroyIcon(finfo.hIcon);
                return icon;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// The out values start as null and "", and they stay that way when the extension or its
        /// type key is not registered.
        /// </summary>
        public static void GetExtsIconAndDescription(string ext, out Icon largeIcon, out Icon smallIcon, out string description)
        {
            largeIcon = smallIcon = null;
            description = "";
            Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.ClassesRoot;
            Microsoft.Win32.RegistryKey reg = root.OpenSubKey(ext);
            if (reg != null)
            {
                string typeRoot = (string)reg.GetValue(null);
                // An extension key with no default value names no type, so the shell32 default
                // icons are returned and the description stays "".
                if (typeRoot == null)
                {
                    GetDefaultIcon(out largeIcon, out smallIcon);
                    return;
                }
                else
                {
                    Microsoft.Win32.RegistryKey typeKey = root.OpenSubKey(typeRoot);
                    if (typeKey != null)
                    {
                        description = (string)typeKey.GetValue(null);
                        Microsoft.Win32.RegistryKey icon = typeKey.OpenSubKey("DefaultIcon");
                        if (icon != null && icon.GetValue(null) != null)
                        {
                            string iconStr = (string)icon.GetValue(null);
                            // The DefaultIcon value is split at commas into path and index. For
                            // example, "\"C:\\a\\b.dll\",-3" yields path C:\a\b.dll and index -3.
                            // A missing or unparsable index leaves 0.
                            string[] iconParts = iconStr.Split(',');
                            int index = 0;
                            if (iconParts.Length > 1)
                                int.TryParse(iconParts[1], out index);
                            IntPtr large = new IntPtr(), small = new IntPtr();
                            ExtractIconExW(iconParts[0].Trim('\"'), index, ref large, ref small, 1);
                            // Only positive handle values are wrapped, and the Icons wrap the
                            // extracted handles directly rather than cloning them.
                            if (large.ToInt32() > 0)
                                largeIcon = Icon.FromHandle(large);
                            if (small.ToInt32() > 0)
                                smallIcon = Icon.FromHandle(small);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extracts icon index 0 of shell32.dll in the system directory, one large and one small; a
        /// size that fails stays null.
        /// </summary>
        public static void GetDefaultIcon(out Icon largeIcon, out Icon smallIcon)
        {
            largeIcon = smallIcon = null;
            IntPtr large = new IntPtr(), small = new IntPtr();
            ExtractIconExW(Path.Combine(Environment.SystemDirectory, "shell32.dll"), 0, ref large, ref small, 1);
            if (large.ToInt32() > 0)
                largeIcon = Icon.FromHandle(large);
            if (small.ToInt32() > 0)
                smallIcon = Icon.FromHandle(small);
        }
    }
}
