/*
 * A lazily created single instance holds the busy flag. Setting the flag shows or hides the
 * current view's status bar progress indicator, and it starts that call without awaiting it, so
 * the setter returns before the indicator changes.
 */
using Windows.UI.ViewManagement;

namespace VALLEMEX.Common
{
    /// <summary>
    /// The app's busy state, shown as the status bar's progress indicator.
    /// </summary>
    public class GlobalIndicator
    {
        private static GlobalIndicator instance;
        private bool isBusy;

        public static GlobalIndicator Instance
        {
            get { return instance ?? (instance = new GlobalIndicator()); }
        }

        public bool IsBusy
        {
            get { return this.isBusy; }
            set
            {
                this.isBusy = value;
                var indicator = StatusBar.GetForCurrentView().ProgressIndicator;
                var task = value ? indicator.ShowAsync() : indicator.HideAsync();
            }
        }
    }
}
