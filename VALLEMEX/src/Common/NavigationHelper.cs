/*
 * Keeps one page's state between visits: OnNavigatedFrom fills a fresh dictionary through
 * SaveState handlers and keeps it, and OnNavigatedTo passes it with the navigation parameter to
 * LoadState handlers. A New navigation drops it first, so LoadState then gets a null PageState.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace VALLEMEX.Common
{
    /// <summary>
    /// Raises LoadState when its page is navigated to and SaveState when the page is left. A new navigation
    /// loads with no state; a back navigation gets the state saved when the page was left.
    /// </summary>
    public class NavigationHelper
    {
        /// <summary>
        /// Null before the first OnNavigatedFrom and after a New navigation.
        /// </summary>
        private Dictionary<String, Object> pageState;

        /// <summary>
        /// Keeps no reference to the page, so the page's own navigation overrides must call the two
        /// methods.
        /// </summary>
        public NavigationHelper(Page page)
        {
        }

        public event EventHandler<LoadStateEventArgs> LoadState;
        public event EventHandler<SaveStateEventArgs> SaveState;

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.New)
            {
                this.pageState = null;
            }
            if (this.LoadState != null)
            {
                this.LoadState(this, new LoadStateEventArgs(e.Parameter, this.pageState));
            }
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Fresh each time, so no earlier state carries over; with no SaveState handler an
            // empty dictionary, not null, is kept.
            var state = new Dictionary<String, Object>();
            if (this.SaveState != null)
            {
                this.SaveState(this, new SaveStateEventArgs(state));
            }
            this.pageState = state;
        }
    }

    public class LoadStateEventArgs : EventArgs
    {
        public LoadStateEventArgs(Object navigationParameter, Dictionary<String, Object> pageState)
        {
            this.NavigationParameter = navigationParameter;
            this.PageState = pageState;
        }

        public Object NavigationParameter { get; private set; }
        public Dictionary<String, Object> PageState { get; private set; }
    }

    public class SaveStateEventArgs : EventArgs
    {
        public SaveStateEventArgs(Dictionary<String, Object> pageState)
        {
            this.PageState = pageState;
        }

        public Dictionary<String, Object> PageState { get; private set; }
    }
}
