/*
 * Provides two shell helpers: deciding from a file name's extension whether it belongs to a fixed
 * set of executable or link-like types, and getting the shell's icon for a file type. The set is
 * built on the first isFileExtDangerous call and reused. GetFileIcon asks SHGetFileInfo for the
 * icon of a wildcard pattern such as "*.pdf", so no real file is needed. It copies the native icon
 * into a managed Icon and then frees the native handle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;

namespace MelveLin.util
{
    /// <summary>
    /// Методы оболочки Windows
    /// </summary>
    public class ShellUtils
    {
        /// <summary>
        /// Sequential layout passed by ref to SHGetFileInfo; its size from Marshal.SizeOf is sent
        /// as cbSizeFileInfo, and the two strings are marshalled as fixed character buffers of 260
        /// and 80.
        /// </summary>
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };
        /// <summary>
        /// Flags are combined with OR. SHGFI_LARGEICON is zero, so a large icon is requested simply
        /// by leaving out SHGFI_SMALLICON.
        /// </summary>
        public const uint SHGFI_ICON = 0x100;
        public const uint SHGFI_LARGEICON = 0x0; // 'Large icon
        public const uint SHGFI_SMALLICON = 0x1; // 'Small icon
        /// <summary>
        /// Makes the shell use the passed FILE_ATTRIBUTE_NORMAL instead of reading a file, which is
        /// why the path does not have to exist.
        /// </summary>
        public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        public const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        [DllImport("shell32.dll")]
        private static extern IntPtr SHGetFileInfo(string pszPath,
                                    uint dwFileAttributes,
                                    ref SHFILEINFO psfi,
                                    uint cbSizeFileInfo,
                                    uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);
        /// <summary>
        ///Закрытые расширения при помощи <see cref="isFileExtDangerous(string)"/>
        /// </summary>
        protected static Dictionary<string, string> dangerousExtensions = null;

        /// <summary>
        /// Проверка на расширение опасных файлов
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        public static bool isFileExtDangerous(string fname)
        {
            // The dictionary is filled on the first call only. Its values are null and only the
            // keys are used, as a set.
            if (dangerousExtensions == null)
            {
                dangerousExtensions = new Dictionary<string, string>();
                dangerousExtensions.Add("exe", null);
                dangerousExtensions.Add("com", null);
                dangerousExtensions.Add("bat", null);
                dangerousExtensions.Add("url", null);
                dangerousExtensions.Add("lnk", null);
                dangerousExtensions.Add("cmd", null);
                dangerousExtensions.Add("scr", null);
                dangerousExtensions.Add("dll", null);
                dangerousExtensions.Add("msi", null);
                dangerousExtensions.Add("msp", null);


            }
            // Only the last extension counts, without its dot and in lower case: "Setup.EXE" gives
            // "exe" and returns true, "a.exe.txt" gives "txt" and returns false, and a name with
            // no extension gives "" and returns false.
            string ext = Path.GetExtension(fname).TrimStart('.').ToLower();
            return dangerousExtensions.ContainsKey(ext);
        }

        /// <summary>
        /// Получить иконку для файла по его расширению
        /// Source: http://code.msdn.microsoft.com/windowsdesktop/Get-Icon-For-Given-File-77a76408/sourcecode?fileId=36243&pathId=428938649
        /// </summary>
        /// <param name="extension">Расширение - для скорости рекомендуется указывать только расширение (     .pdf, например) 
        /// или любой другой путь, не обязательно существующий</param>
        /// <param name="largeIcon">Набор из двух иконок используется - только большие (true) или маленькие (когда весь объект в мелкой версии левой колонки) </param>
        /// <returns></returns>
        public static Icon GetFileIcon(string extension, bool largeIcon)
        {
            // "pdf" and ".pdf" both become the pattern "*.pdf".
            if (!extension.StartsWith("."))
            {
                extension = "." + extension;
            }
            string pattern = "*" + extension;
            SHFILEINFO shininfo = new ShellUtils.SHFILEINFO();        
            IntPtr retval;
            if (largeIcon)
            {
                retval = SHGetFileInfo(pattern, FILE_ATTRIBUTE_NORMAL, ref shininfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(shininfo), SHGFI_ICON | SHGFI_USEFILEATTRIBUTES);
            }
            else
            {
                retval = SHGetFileInfo(pattern, FILE_ATTRIBUTE_NORMAL, ref shininfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(shininfo), SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | SHGFI_SMALLICON);
            }
            try
            {
                // Icon.FromHandle does not take ownership of the handle, so a clone is returned as
                // an independent copy for the caller to dispose, while the temporary wrapper is
                // disposed here.
                using (Icon tmp = Icon.FromHandle(shininfo.hIcon))
                {
                    return (Icon)tmp.Clone();
                }
            }
            catch
            {
                // Any exception while wrapping or cloning the handle makes the method return null
                // instead of an icon.
                return null;
            }
            finally
            {
                // Runs after the clone on both the success and the failure path and releases the
                // handle SHGetFileInfo created.
                if (shininfo.hIcon != IntPtr.Zero)
                {
                    DestroyIcon(shininfo.hIcon);
                }
            }
        }


    }
}
