/*
 * Shows a flip view of image items from MainViewModel and lets the user save or reload them. On
 * navigation, LoadState either loads the list fresh or copies a saved list back into it, and the
 * selection handler marks only the shown item through IsShow. Save passes the selected item's Url
 * to CommonHelper and reports the result on the UI thread. Each new instance also bumps a shared
 * use counter and may show a rating prompt that can open the store review page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using VALLEMEX.Util;
using VALLEMEX.ViewModels;

namespace VALLEMEX
{
    public sealed partial class MainPage : Page
    {
        /// <summary>
        /// Created in the constructor. The navigation overrides forward to it, and it raises
        /// LoadState and SaveState.
        /// </summary>
        private VALLEMEX.Common.NavigationHelper navigationHelper;
        private MainViewModel defaultViewModel = new MainViewModel();

        public MainViewModel DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        public MainPage()
        {
            this.InitializeComponent();
            Init();
            // With a required cache the same instance is reused, so the constructor and Init run
            // only when a new page is built, and the view model's list survives back navigation.
            this.NavigationCacheMode = NavigationCacheMode.Required;
            this.navigationHelper = new VALLEMEX.Common.NavigationHelper(this);
            this.navigationHelper.LoadState += this.navigationHelper_LoadState;
            this.navigationHelper.SaveState += this.navigationHelper_SaveState;
        }

        private async void Init()
        {
            try
            {
                // Wraps before incrementing, so the count stays between 1 and 10001. For example,
                // 10001 becomes 0 and then 1.
                if (App.UseCount > 10000)
                {
                    App.UseCount = 0;
                }
                App.UseCount++;
                // The prompt is due on counts 3, 6, 9 and so on while MarketIsShow is false.
                // Task.Run keeps its two-second delay off the UI thread.
                if (App.UseCount % 3 == 0 && !App.MarketIsShow)
                {
                    await Task.Run(ShowMarkMsg);
                }
            }
            catch { }

        }

        private void navigationHelper_SaveState(object sender,VALLEMEX.Common.SaveStateEventArgs e)
        {
        }

        private async void navigationHelper_LoadState(object sender, VALLEMEX.Common.LoadStateEventArgs e)
        {
            // A null PageState means there is nothing to restore, so the list is fetched.
            if (e.PageState == null)
            {
                await this.DefaultViewModel.LoadAsync();
            }
            else
            {
                try
                {
                    // 将上一个选定的索引还原
                    var index = this.fv.SelectedIndex;
                    // Clearing the selection and setting it back makes SelectionChanged fire even
                    // though the index is unchanged, so IsShow is reapplied.
                    this.fv.SelectedIndex = -1;
                    this.fv.SelectedIndex = index;

                    if (e.PageState.ContainsKey("List"))
                    {
                        //复制到集合
                        if (this.DefaultViewModel.List.Count == 0)
                        {
                            ObservableCollection<BingModel.BImg> oc = e.PageState["List"] as ObservableCollection<BingModel.BImg>;
                            if (oc != null)
                            {
                                this.DefaultViewModel.List.Clear();
                                foreach (var item in oc)
                                {
                                    this.DefaultViewModel.List.Add(item);
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            this.navigationHelper.OnNavigatedFrom(e);
            // Paired with TrackPageStart in OnNavigatedTo, so analytics time each visit to the
            // page.
            UmengSDK.UmengAnalytics.TrackPageEnd("MainPage");
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            this.navigationHelper.OnNavigatedTo(e);
            UmengSDK.UmengAnalytics.TrackPageStart("MainPage");
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            var item = this.fv.SelectedItem as BingModel.BImg;
            // Does nothing when nothing is selected.
            if (item != null)
            {
                bool isSaved = await CommonHelper.SaveImage(item.Url);
                // The message is shown through the dispatcher, and any exception from showing it
                // is discarded.
                Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    try
                    {
                        if (isSaved)
                        {
                            CommonHelper.ShowMsg("图片保存成功！", 3);
                        }
                        else
                        {
                            CommonHelper.ShowMsg("图片保存失败！", 3);
                        }
                    }
                    catch { }
                });
            }
        }

        private void fv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.DefaultViewModel.List != null)
                {
                    // Sets exactly one item's IsShow when an index is selected. With three items
                    // and index 1 the flags are false, true, false; with -1 all are false.
                    for (int i = 0; i < this.DefaultViewModel.List.Count; i++)
                    {
                        var item = this.DefaultViewModel.List[i];
                        if (i == this.fv.SelectedIndex) { item.IsShow = true; }
                        else
                        {
                            item.IsShow = false;
                        }
                    }

                }
            }
            catch { }
        }

        private async void Refresh_Click(object sender, RoutedEventArgs e)
        {
            await DefaultViewModel.LoadAsync();
        }

        private async Task ShowMarkMsg()
        {
            await Task.Delay(2000);
            // The reset comes before the dialog, so the three-use cycle restarts whether or not
            // the user accepts.
            App.UseCount = 0;
            Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, async () =>
            {
                MessageDialog msgbox = new MessageDialog("如果您喜欢\"花纷飞\"，希望您能给予好评鼓励，您的支持是让我们开发最大的动力，谢谢！", "提示");
                msgbox.Commands.Add(new UICommand() { Label = "确定" });
                msgbox.Commands.Add(new UICommand() { Label = "取消" });
                var d = await msgbox.ShowAsync();
                var msgboxUIcommand = d as UICommand;
                // Matching by label ties this check to the text given to the first command;
                // dismissing with the back key yields no command.
                if (msgboxUIcommand != null && msgboxUIcommand.Label == "确定")
                {
                    // Accepting opens the store review page for this app's id and sets
                    // MarketIsShow, which stops Init from prompting again.
                    Windows.System.Launcher.LaunchUriAsync(new Uri(@"ms-windows-store:reviewapp?appid=" + Windows.ApplicationModel.Store.CurrentApp.AppId));
                    App.MarketIsShow = true;
                }
            });
        }
    }
}
