/*
 * Uses the navigation parameter as its DataContext, so the markup binds to whatever object was
 * passed. On a save click, it hands the url of the flip view's selected PluginImage to
 * CommonHelper.SaveImage, then shows one message for success and another for failure.
 */
using VALLEMEX.Model;
using VALLEMEX.Util;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace VALLEMEX
{
    /// <summary>
    /// Shows the pictures that another app handed over (a LargeImageViewModel), and saves the one shown.
    /// </summary>
    public sealed partial class LargeImagePage : Page
    {
        public LargeImagePage()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            this.DataContext = e.Parameter;
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // If nothing is selected, or the selected item is not a PluginImage, the click does
            // nothing.
            var item = this.fv.SelectedItem as PluginImage;
            if (item != null)
            {
                bool isSaved = await CommonHelper.SaveImage(item.Url.ToString());
                CommonHelper.ShowMsg(isSaved ? "图片保存成功！" : "图片保存失败！", 3);
            }
        }
    }
}
