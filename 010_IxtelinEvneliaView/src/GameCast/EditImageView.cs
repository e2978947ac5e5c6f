/*
 * Lets the user pick an image file for a game-cast overlay, and turns stored paths and edit modes
 * into values the XAML can show. EditImageView reads its VMEditImage DataContext. On Loaded it
 * adjusts the layout for watermark mode. Its button handler opens a file picker whose filter
 * depends on the edit type, then writes the chosen path back to the view model only if the file
 * passes an image check. ImagePathToSourceConverter loads a path into a BitmapSource, and
 * EditImageTypeToTextConverter gives the localized title for the edit type; both converters work
 * one way only.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.ViewModel.GameCast;
using Ixtelin.WPF.Library;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Windows.Data;
using System.IO;
using Ixtelin.Evnelia.Toolkit;
using Ixtelin.Evnelia.Toolkit.Controls;

namespace Ixtelin.Evnelia.View.GameCast
{
    /// <summary>
    /// EditImageView.xaml 的交互逻辑
    /// </summary>
    public partial class EditImageView : UserControl
    {
        public EditImageView()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(EditImageView_Loaded);

            // Marking left clicks on ContentHost as handled stops the routed event from bubbling
            // further up to the ancestors of this control.
            this.ContentHost.MouseLeftButtonDown += (ms, me) =>
            {
                me.Handled = true;
            };
        }

        private void EditImageView_Loaded(object sender, RoutedEventArgs e)
        {
            VMEditImage vm = DataContext as VMEditImage;
            if (vm != null)
            {
                // Only watermark mode changes the layout: it caps the preview at 145
                // device-independent pixels high and shows bd. Every other mode, and a missing
                // view model, keeps the XAML defaults.
                if (vm.EditImageType == EditImageTypes.WaterMark)
                {
                    this.img.MaxHeight = 145.0;
                    bd.Visibility = Visibility.Visible;
                }
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Stays empty if the user cancels either dialog, so the image check below decides
            // whether anything reaches the view model.
            string path = string.Empty;
            if (CommonFileDialog.IsPlatformSupported)
            {
                CommonOpenFileDialog folderDialog = new CommonOpenFileDialog();
                // The starting location is given in shell-namespace form rather than as a drive
                // path, and the fallback browser below uses the same string.
                folderDialog.InitialDirectory = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
                folderDialog.IsFolderPicker = false;

                VMEditImage vm = DataContext as VMEditImage;
                // BRB mode leaves .gif out of the filter. Any other mode, or a DataContext that is
                // not a VMEditImage, also accepts .gif.
                if (vm != null && vm.EditImageType == EditImageTypes.BRB)
                {
                    folderDialog.Filters.Add(new CommonFileDialogFilter("Image Files", ".bmp,.jpg,.png,.ico,.jpeg"));
                }
                else
                {
                    folderDialog.Filters.Add(new CommonFileDialogFilter("Image Files", ".bmp,.jpg,.png,.ico,.jpeg,.gif"));
                }

                folderDialog.ShowHiddenItems = true;
                folderDialog.Title = UtilityHelper.GetStringResources("GameCast_ImageSelectLocationTip");
                if (folderDialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    path = folderDialog.FileName;
                }
                folderDialog.Dispose();
            }
            else
            {
                // Fallback when the common file dialog is not supported. IncludeFiles lets this
                // browser return a file rather than only a folder.
                FolderBrowser folderBrowser = new FolderBrowser();
                folderBrowser.IncludeFiles = true;
                folderBrowser.InitialDirectory = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
                folderBrowser.Description = UtilityHelper.GetStringResources("GameCast_ImageSelectLocationTip");
                if (folderBrowser.ShowDialog())
                {
                    path = folderBrowser.SelectedPath;
                }
            }

            // Only a path that passes the image check is written to ImagePath; a rejected or
            // cancelled choice leaves the current image unchanged.
            if (SystemFileHelper.CheckFileIsImage(path))
            {
                VMEditImage vm = DataContext as VMEditImage;
                if (vm != null)
                {
                    vm.ImagePath = path;
                }
            }

        }
    }

    public class ImagePathToSourceConverter : IValueConverter
    {
        /// <summary>
        /// Returns null for a non-string value, a path that does not exist, or bytes that cannot be
        /// decoded. The whole file is read into memory first, so decoding works from a byte array
        /// rather than from the file.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is string)
            {
                string fullImgPath = value.ToString();
                BitmapSource imgSource;
                if (File.Exists(fullImgPath))
                {
                    var imgFile = File.ReadAllBytes(fullImgPath);
                    try
                    {
                        imgSource = new ImageSourceConverter().ConvertFrom(imgFile) as BitmapSource;
                    }
                    catch
                    {
                        imgSource = null;
                    }
                }
                else
                {
                    return null;
                }

                return imgSource;
            }

            return null;
        }

        /// <summary>
        /// One-way only; any attempt to write the image back to a path throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class EditImageTypeToTextConverter : IValueConverter
    {
        /// <summary>
        /// Maps BRB and WaterMark to their localized title strings. Any other value, including a
        /// non-enum value, is passed back unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is EditImageTypes)
            {
                switch ((EditImageTypes)value)
                {
                    case EditImageTypes.BRB:
                        return UtilityHelper.GetStringResources("GameCast_Ingame_ChangeBRB_upper");
                    case EditImageTypes.WaterMark:
                        return UtilityHelper.GetStringResources("GameCast_Ingame_ChangeWaterMark_upper");
                    default:
                        return value;
                }
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
