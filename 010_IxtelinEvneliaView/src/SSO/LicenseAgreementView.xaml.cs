/*
 * Loads a license agreement from an RTF file into the License rich text box when the view loads,
 * and opens hyperlinks clicked inside it. The loaded text is restyled with the application's own
 * font and foreground brushes from app resources. A click is traced up from the clicked element to
 * an enclosing Hyperlink, whose address is handed to the shell, with relative addresses resolved
 * under the Licenses folder. Failures in loading or link opening are only logged.
 */
namespace Ixtelin.Evnelia.View.SSO
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Ixtelin.Evnelia.Model.System;
    using Ixtelin.Evnelia.Services;

    public partial class LicenseAgreementView : UserControl
    {
        public LicenseAgreementView()
        {
            this.InitializeComponent();

            this.Loaded += this.LicenseAgreementView_Loaded;
        }

        private void LicenseAgreementView_Loaded(object sender, RoutedEventArgs e)
        {
            Services.System.PlaySoundService.PlaySoundAsync(SoundType.FalseClick);
            try
            {
                // The path is relative, so it resolves against the process's current directory,
                // not necessarily the executable's folder.
                using (FileStream fs = new FileStream(@"Licenses\EULA.rtf", FileMode.Open, FileAccess.Read))
                {
                    this.License.Selection.Load(fs, DataFormats.Rtf);
                    // Selecting everything lets the next two calls override whatever fonts and
                    // colours the RTF carries.
                    this.License.SelectAll();
                    this.License.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, Application.Current.FindResource("IxtelinF5_Md"));
                    this.License.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, Application.Current.FindResource("Ixtelin.Foreground.Brush"));
                    // Collapsing the selection to its end keeps the whole text from showing as
                    // highlighted.
                    this.License.Selection.Select(this.License.Selection.End, this.License.Selection.End);
                }
            }
            catch (Exception ex)
            {
                // On failure the box simply stays without the agreement text.
                UtilityHelper.PrintLog(string.Format("Load EULA.rtf failed.\r\n{0}", ex), null, false);
            }
        }

        #region EventHandler
        private void License_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Hyperlink link = null;
            // The click's OriginalSource is usually a Run inside the link, so parents are walked
            // upward; the walk stops at the first parent that is not a content element.
            for (FrameworkContentElement fce = e.OriginalSource as FrameworkContentElement; fce != null; fce = fce.Parent as FrameworkContentElement)
            {
                if (fce is Hyperlink)
                {
                    link = fce as Hyperlink;
                    break;
                }
            }
            if (link != null && link.NavigateUri != null)
            {
                string url = link.NavigateUri.OriginalString;
                if (!link.NavigateUri.IsAbsoluteUri)
                {
                    // For example "Privacy.rtf" becomes the full path of Licenses\Privacy.rtf
                    // under the current directory.
                    url = System.IO.Path.GetFullPath(System.IO.Path.Combine("Licenses", url));
                }
                try
                {
                    // The event is not marked handled, so the mouse press still reaches the box.
                    System.Diagnostics.Process.Start(url);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("Open link failed, link:{0}.\r\n{1}", url, ex), null, false);
                }
            }
        }
        #endregion
    }
}
