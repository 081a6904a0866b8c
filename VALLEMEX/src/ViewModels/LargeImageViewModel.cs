/*
 * Holds an observable list of PluginImage items and the index of the selected one. Each setter
 * raises a change notification through NotifyPropertyChange so bound views refresh; neither the
 * list nor the index is filled or checked against the other here.
 */
using System.Collections.ObjectModel;
using VALLEMEX.Model;
using Windows.Storage;
using Windows.Storage.Streams;
using VALLEMEX.Util;
using Windows.Graphics.Imaging;
using Windows.UI.Xaml.Media.Imaging;

namespace VALLEMEX.ViewModels
{
    public class LargeImageViewModel : BaseViewModel
    {
        private ObservableCollection<PluginImage> imgList;
        private int _selectedIndex;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // The notification fires on every set, even when the value is unchanged.
                _selectedIndex = value;
                NotifyPropertyChange("SelectedIndex");
            }
        }
        public ObservableCollection<PluginImage> ImgList
        {
            get { return imgList; }
            set
            {
                imgList = value;
                NotifyPropertyChange("ImgList");
            }
        }

        public LargeImageViewModel()
        {

        }
    }
}
