/*
 * Starts the app and routes it to a page: a normal launch shows MainPage, while opening a file
 * shows LargeImagePage with the pictures restored from that file. Both paths go through
 * CreateRootFrame, which reuses the window's frame or puts a new one there. Because of that, a
 * launch onto a window that already has a page keeps it, and a file opened later is pushed on top
 * of what is shown. The phone's back button steps that same frame back while it has history; when
 * it has none, the press is left unhandled and the system deals with it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using VALLEMEX.Model;
using VALLEMEX.Plugin;
using VALLEMEX.ViewModels;
using Windows.ApplicationModel.Activation;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace VALLEMEX
{
    public sealed partial class App : Application
    {
        public App()
        {
            this.InitializeComponent();
            // Subscribed in the constructor, so the handler is in place before any page is shown.
            HardwareButtons.BackPressed += this.HardwareButtons_BackPressed;
        }

        /// <summary>
        /// Kept in the local settings, so the count lasts from one start to the next.
        /// </summary>
        public static int UseCount
        {
            // A key never written reads as null, so the first start yields 0; the ?? runs before
            // the cast, which would fail on a null value.
            get { return (int)(ApplicationData.Current.LocalSettings.Values["UseCount"] ?? 0); }
            set { ApplicationData.Current.LocalSettings.Values["UseCount"] = value; }
        }

        /// <summary>
        /// Set once the user has agreed to review the app, after which the prompt is not shown again.
        /// </summary>
        public static bool MarketIsShow
        {
            get { return (bool)(ApplicationData.Current.LocalSettings.Values["MarketIsShow"] ?? false); }
            set { ApplicationData.Current.LocalSettings.Values["MarketIsShow"] = value; }
        }

        protected override void OnLaunched(LaunchActivatedEventArgs e)
        {
            var rootFrame = this.CreateRootFrame();
            if (rootFrame.Content == null)
            {
                rootFrame.Navigate(typeof(MainPage));
            }
            Window.Current.Activate();
        }

        /// <summary>
        /// Opens the pictures that another app handed over in a photo.hffp file.
        /// </summary>
        protected override async void OnFileActivated(FileActivatedEventArgs args)
        {
            // Only the first handed-over item is read; the as-cast passes null to RestoreAsync
            // when that item is not a StorageFile.
            var data = await PluginHelper.RestoreAsync(args.Files[0] as StorageFile);
            if (data != null)
            {
                // Each stored url string is wrapped as a Uri in a PluginImage in the same order,
                // so data.Index still points at the same picture.
                var viewModel = new LargeImageViewModel
                {
                    ImgList = new ObservableCollection<PluginImage>(data.ImgList.Select(url => new PluginImage { Url = new Uri(url) })),
                    SelectedIndex = data.Index
                };
                // Navigating an existing frame keeps the page it showed on the back stack, so the
                // back button returns to it.
                this.CreateRootFrame().Navigate(typeof(LargeImagePage), viewModel);
            }
            // Activated even when nothing was restored, so the window still comes up.
            Window.Current.Activate();
        }

        private Frame CreateRootFrame()
        {
            var rootFrame = Window.Current.Content as Frame;
            if (rootFrame == null)
            {
                rootFrame = new Frame();
                Window.Current.Content = rootFrame;
            }
            return rootFrame;
        }

        private void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            var rootFrame = Window.Current.Content as Frame;
            if (rootFrame != null && rootFrame.CanGoBack)
            {
                // Handled must be set so that the system does not also act on this press.
                e.Handled = true;
                rootFrame.GoBack();
            }
        }
    }
}
