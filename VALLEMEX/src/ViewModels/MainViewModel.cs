/*
 * Fetches batches of BImg items for a region, fills an observable list for binding, and offers a
 * command that navigates the current window's Frame to AboutPage. LoadAsync asks
 * CommonHelper.GetBingBgi for 8 items using the current Index and Region, so callers set those two
 * properties before each call. While the request runs, the shared GlobalIndicator is marked busy.
 */
using BingModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using VALLEMEX.Util;
using Windows.UI.Xaml.Media.Imaging;
using VALLEMEX.Common;

namespace VALLEMEX.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private ObservableCollection<BImg> list = new ObservableCollection<BImg>();
        private string region = "zh-CN";
        private Windows.UI.Xaml.Controls.Frame frame;
        public Windows.UI.Xaml.Controls.Frame Frame
        {
            get
            {
                // The Frame is looked up on first use and cached; if the window content is not a
                // Frame, the lookup repeats on each access.
                if (frame == null)
                {
                    frame = Windows.UI.Xaml.Window.Current.Content as Windows.UI.Xaml.Controls.Frame;
                }
                return frame;
            }
        }

        private RelayCommand aboutCmd;
        public RelayCommand AboutCmd
        {
            get
            {
                if (aboutCmd == null)
                {
                    // The command is built on first access and then reused.
                    aboutCmd = new RelayCommand(() =>
                    {
                        Frame.Navigate(typeof(AboutPage));
                    });
                }
                return aboutCmd;
            }
        }

        public ObservableCollection<BImg> List
        {
            get { return list; }
        }

        private int index;
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        public string Region
        {

            get { return region; }
            // Index and Region raise no change notification, so bound views are not told of
            // updates.
            set { region = value; }
        }
        public async Task LoadAsync()
        {
            GlobalIndicator.Instance.IsBusy = true;
            try
            {
                IList<BImg> imgs = await CommonHelper.GetBingBgi(Index, 8, Region);
                if (imgs != null)
                {
                    // When Index is 0 the list is reset first; any other Index appends after the
                    // existing items.
                    if (Index == 0)
                    {
                        List.Clear();
                    }
                    foreach (BImg item in imgs)
                    {
                        List.Add(item);
                    }
                }
            }
            catch (Exception)
            {

            }
            // Runs after success and after a caught exception alike, so the busy flag is always
            // cleared.
            GlobalIndicator.Instance.IsBusy = false;
        }
    }
}
