/*
 * Static helpers for a WPF client: shell and associated icons turned into frozen BitmapSource
 * objects, a game icon chosen from an icon file or executable, a background colour taken from an
 * icon's palette, PNG saving, and small file and folder tasks. The icon paths share one pattern:
 * get a Win32 or System.Drawing icon, convert it with Imaging, then Freeze it so WPF can use it
 * from any thread. Most methods catch their own exceptions and return null, false or nothing
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.WPF.Library.Helper;
using Color = System.Windows.Media.Color;
using System.Diagnostics;
using System.Security;
using System.Reflection;
using Path = System.IO.Path;

namespace Ixtelin.Evnelia.Services
{
    public static class SystemFileHelper
    {
        /// <summary>
        /// Win32 flag values: ask the shell for an icon handle, let ShellExecuteEx run a shell
        /// verb, and show the window normally.
        /// </summary>
        private const int SHGFI_ICON = 0x100;
        private const uint SEE_MASK_INVOKEIDLIST = 0x0C;
        private const int SW_SHOW = 5;

        /// <summary>
        /// Entries are lowercase, so callers must lowercase an extension before looking it up.
        /// </summary>
        public static readonly string[] ImageFileExt = new string[] { ".bmp", ".jpg", ".png", ".ico", ".jpeg", ".gif" };

        #region get method

        public static BitmapSource GetDirectoryIcon(string path)
        {
            // Struct filled by the shell call; its marshalled size goes with the call so the
            // native side knows how large it is.
            FileInfomation infos = new FileInfomation();

            try
            {
                WinApi.GetFileInfo(path, 0, ref infos, Marshal.SizeOf(infos), SHGFI_ICON);
                // Converts the shell icon handle through a System.Drawing bitmap into a WPF
                // BitmapSource at its own size.
                BitmapSource result = Imaging.CreateBitmapSourceFromHBitmap(global::System.Drawing.Icon.FromHandle(infos.hIcon).ToBitmap().GetHbitmap(), IntPtr.Zero, Int32Rect.Empty,
                                                                            BitmapSizeOptions.FromEmptyOptions());
                result.Freeze();

                return result;
            }
            catch
            {
                // Any failure in the call or the conversion gives null, not an exception.
                return null;
            }
        }

        public static BitmapSource GetFileIcon(string path)
        {
            // A missing or empty path returns null before any icon work is tried.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            try
            {
                // Uses the icon Windows links to this file's type or content.
                BitmapSource result = Imaging.CreateBitmapSourceFromHIcon(global::System.Drawing.Icon.ExtractAssociatedIcon(path).Handle, Int32Rect.Empty,
                                                                            BitmapSizeOptions.FromEmptyOptions());
                result.Freeze();

                return result;
            }
            catch
            {
                return null;
            }
        }

        public static BitmapSource GetGameIcon(string path)
        {
            if (String.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            try
            {
                // The extension is lowercased, so ".EXE" and ".exe" take the same branch.
                string ext = (new FileInfo(path).Extension ?? String.Empty).ToLower();
                if (ext != ".ico" && ext != ".exe")
                {
                    // Any other file type is treated as an image and returned as a 96 by 96
                    // thumbnail.
                    return Ixtelin.WPF.Library.Helper.ImageHelper.CreateThumbnail(path, 96, 96, BitmapCacheOption.OnLoad);
                }

                global::System.Drawing.Icon icon = null;
                switch (ext)
                {
                    case ".ico":
                        icon = new global::System.Drawing.Icon(path);
                        break;
                    case ".exe":
                        // For executables only the first embedded icon, index 0, is used; with no
                        // icons, icon stays null and the method returns null.
                        IconExtractor extractor = new IconExtractor(path);
                        if (extractor.Count > 0)
                        {
                            icon = extractor.GetIcon(0);
                        }
                        break;
                }
                if (icon != null)
                {
                    // Splits the icon into its separate images so one size and colour depth can be
                    // picked.
                    global::System.Drawing.Icon[] icons = IconUtil.Split(icon);

                    global::System.Drawing.Icon selected = null;
                    int bpp = 0;
                    foreach (global::System.Drawing.Icon i in icons)
                    {
                        // Reads a non-public field through reflection; if the field is not found,
                        // bitDepth stays 0 and only width decides.
                        FieldInfo fld = i.GetType().GetField("bestBitDepth", BindingFlags.Instance | BindingFlags.NonPublic);
                        int bitDepth = 0;
                        if (fld != null)
                        {
                            bitDepth = (int)fld.GetValue(i);
                        }

                        // A higher bit depth always wins; a wider image also wins when the current
                        // depth is not below its own. Example: with a 16px 32bpp image chosen, a
                        // 48px 8bpp image replaces it, and bpp drops to 8.
                        if (selected == null ||
                            (bpp < bitDepth) ||
                            (selected.Width < i.Width && bpp >= bitDepth))
                        {
                            selected = i;
                            bpp = bitDepth;
                        }
                    }

                    // The chosen image is scaled to 96 by 96, matching the thumbnail size used for
                    // non-icon files.
                    BitmapSource result = Imaging.CreateBitmapSourceFromHIcon(selected.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(96, 96));
                    result.Freeze();
                    return result;
                }
                return null;
            }
            catch (Exception e)
            {
                // Errors are logged before null is returned.
                UtilityHelper.PrintLog(String.Format("GetGameIcon failed: {0}", e));
                return null;
            }
        }

        public static SolidColorBrush GetGameIconBackground(BitmapSource icon)
        {
            SolidColorBrush background = null;
            // Builds a palette of at most 16 colours from the icon and takes the first one that is
            // neither pure white nor pure black.
            BitmapPalette palette = new BitmapPalette(icon, 16);
            foreach (Color clr in palette.Colors)
            {
                if (clr != Colors.White && clr != Colors.Black)
                {
                    background = new SolidColorBrush(clr);
                    break;
                }
            }

            if (background == null)
            {
                // If every palette colour is white or black, the background falls back to black.
                background = new SolidColorBrush(Colors.Black);
            }

            background.Freeze();
            return background;
        }

        #endregion

        #region save method
        public static void SavePngImage(string filePath, BitmapSource image)
        {
            if (string.IsNullOrEmpty(filePath) || image == null) return;

            try
            {
                // FileMode.Create replaces any existing file at this path.
                using (FileStream stream = new FileStream(filePath, FileMode.Create))
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(image));
                    encoder.Save(stream);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region file method

        public static bool CheckFileIsImage(string fileName)
        {
            // A name without an extension gives an empty string, which is not in the list, so the
            // result is false.
            if (ImageFileExt.Contains(Path.GetExtension(fileName).ToLower()))
            {
                return true;
            }

            return false;
        }

        public static Boolean IsSystemHidden(DirectoryInfo dirInfo)
        {
            // A directory with no parent, such as a drive root, never counts as system-hidden.
            if (dirInfo.Parent == null)
            {
                return false;
            }

            String attr = dirInfo.Attributes.ToString();
            // Checks the flags' text form for both names; "Hidden, System, Directory" is true,
            // while "Hidden, Directory" is false.
            if ((attr.IndexOf("Hidden") > -1) && (attr.IndexOf("System") > -1))
            {
                return true;
            }
            return false;
        }

        public static void ShowFileProperties(string filename)
        {
            try
            {
                if (File.Exists(filename) == false)
                    return;

                SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
                // The shell needs cbSize set to the struct's marshalled size before the call.
                info.cbSize = Marshal.SizeOf(info);
                info.fMask = SEE_MASK_INVOKEIDLIST;
                // The "properties" verb together with the invoke-ID-list mask opens the file's
                // Properties dialog.
                info.lpVerb = "properties";
                info.lpFile = filename;
                info.nShow = SW_SHOW;
                WinApi.ShellExecuteEx(ref info);
            }
            catch
            {
            }
        }

        public static void ShowFileWorkDirectory(string fileName)
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    UtilityHelper.PrintLog(String.Format("ShowFileWorkDirectory failed file not exist."));
                    return;
                }
                // Starts the folder that holds the file, not the file itself.
                Process.Start(Path.GetDirectoryName(fileName));
            }
            catch (Exception e)
            {
                
                    UtilityHelper.PrintLog(String.Format("ShowFileWorkDirectory: {0}", e));
            }
        }

        public static string ConvertStorageSize(double size)
        {
            if (size < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (size >= 1024 * 1024 * 1000) // GB
            {
                return string.Format("{0:N1} GB", (double)size / (1024 * 1024 * 1024));
            }
            else if (size >= 1024 * 1000) // MB
            {
                return string.Format("{0:N1} MB", (double)size / (1024 * 1024));
            }
            else if (size >= 1000) // KB
            {
                return string.Format("{0:N1}...", (double)size / (1024));
            }
            else
            {
                // Values below 1000 are shown with two decimals, such as "512.00 bytes".
                return string.Format("{0:0.00} bytes", size);
            }
        }

        public static bool CheckFileIsInUse(string fileName)
        {
            FileStream fs = null;
            try
            {
                // Opening for write with no sharing fails if another handle is open, but also for
                // a missing file or denied access; every such failure returns true.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Write, FileShare.None);
            }
            catch
            {
                return true;
            }
            finally
            {
                if (fs != null)
                {
                    // The stream is closed in finally so the check itself holds no lock
                    // afterwards.
                    fs.Close();
                }
            }
            return false;
        }
        #endregion

        #region folder method
        public static void CopyAllFilesToDestinationDirectory(string orginalDir, string destDir)
        {
            if (!Directory.Exists(destDir))
            {
                // Each recursion level creates its own target folder, so nested folders appear as
                // they are reached.
                Directory.CreateDirectory(destDir);
            }
            DirectoryInfo dirInfo = new DirectoryInfo(orginalDir);
            foreach (FileInfo fileInfo in dirInfo.EnumerateFiles())
            {
                var targetPath = string.Format(@"{0}\{1}", destDir, fileInfo.Name);
                //if file already exist, delete it
                try
                {
                    if (File.Exists(targetPath))
                    {
                        // Errors from deleting are ignored; CopyTo with overwrite set then
                        // replaces any file still there.
                        File.Delete(targetPath);
                    }
                }
                catch
                {
                }
                fileInfo.CopyTo(targetPath, true);
            }

            foreach (DirectoryInfo subDirInfo in dirInfo.EnumerateDirectories())
            {

                var targetPath = string.Format(@"{0}\{1}", destDir, subDirInfo.Name);
                // Recurses into each subfolder, copying the whole tree under destDir.
                CopyAllFilesToDestinationDirectory(subDirInfo.FullName, targetPath);
            }
        }
        #endregion
    }
}
