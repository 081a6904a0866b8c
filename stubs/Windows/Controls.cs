// Stand-in for the Windows Runtime XAML controls (Windows.UI.Xaml.Controls and its neighbours): panels, pages,
// the frame with its back stack, app bar buttons, the flip view and popups, as plain objects in the element tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// These args carry no AddedItems or RemovedItems, unlike WinRT's, which list the items that
    /// entered and left the selection.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            this.owner.Attach(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            FrameworkElement.Detach(item);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            items.ForEach(FrameworkElement.Detach);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            this.Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        internal override IEnumerable<UIElement> Kids
        {
            get { return this.Children; }
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));

        public static double GetLeft(UIElement element)
        {
            return (double)element.GetValue(LeftProperty);
        }

        public static void SetLeft(UIElement element, double length)
        {
            element.SetValue(LeftProperty, length);
        }

        public static double GetTop(UIElement element)
        {
            return (double)element.GetValue(TopProperty);
        }

        public static void SetTop(UIElement element, double length)
        {
            element.SetValue(TopProperty, length);
        }
    }

    public class Control : FrameworkElement
    {
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return this.content; }
            set { this.SetChild(ref this.content, value); }
        }

        internal override IEnumerable<UIElement> Kids
        {
            get { return new[] { this.content }.Where(k => k != null); }
        }
    }

    public class Page : UserControl
    {
        private AppBar bottomAppBar;

        public AppBar BottomAppBar
        {
            get { return this.bottomAppBar; }
            set { this.SetChild(ref this.bottomAppBar, value); }
        }

        public NavigationCacheMode NavigationCacheMode { get; set; }

        internal override IEnumerable<UIElement> Kids
        {
            get { return base.Kids.Concat(new[] { this.bottomAppBar }.Where(k => k != null)); }
        }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return this.content; }
            set { this.SetChild(ref this.content, value); }
        }

        internal override IEnumerable<UIElement> Kids
        {
            get { return new[] { this.content }.OfType<UIElement>(); }
        }
    }

    public class Frame : ContentControl
    {
        private readonly Stack<Tuple<Type, object>> backStack = new Stack<Tuple<Type, object>>();
        private readonly Dictionary<Type, Page> cache = new Dictionary<Type, Page>();
        private Tuple<Type, object> current;

        public bool CanGoBack
        {
            get { return this.backStack.Count > 0; }
        }

        /// <summary>
        /// Always returns true and offers no way to cancel, unlike WinRT, where Navigate gives
        /// false when the navigation is cancelled or fails.
        /// </summary>
        public bool Navigate(Type sourcePageType, object parameter = null)
        {
            if (this.current != null)
            {
                this.backStack.Push(this.current);
            }
            this.Show(Tuple.Create(sourcePageType, parameter), NavigationMode.New);
            return true;
        }

        public void GoBack()
        {
            // The page left behind is dropped, since this stub has no forward stack, unlike WinRT,
            // where GoForward can return to it.
            this.Show(this.backStack.Pop(), NavigationMode.Back);
        }

        private void Show(Tuple<Type, object> entry, NavigationMode mode)
        {
            var args = new NavigationEventArgs { NavigationMode = mode, Parameter = entry.Item2 };
            var oldPage = this.Content as Page;
            if (oldPage != null)
            {
                oldPage.OnNavigatedFrom(args);
            }
            Page page;
            if (!this.cache.TryGetValue(entry.Item1, out page))
            {
                page = (Page)Activator.CreateInstance(entry.Item1);
                // Required and Enabled pages are both kept here without limit, unlike WinRT, where
                // Enabled pages beyond the frame's CacheSize are dropped.
                if (page.NavigationCacheMode != NavigationCacheMode.Disabled)
                {
                    this.cache[entry.Item1] = page;
                }
            }
            this.current = entry;
            this.Content = page;
            page.OnNavigatedTo(args);
        }
    }

    public class AppBar : ContentControl
    {
    }

    public class CommandBar : AppBar
    {
        public CommandBar()
        {
            this.PrimaryCommands = new UIElementCollection(this);
        }

        public UIElementCollection PrimaryCommands { get; private set; }

        internal override IEnumerable<UIElement> Kids
        {
            get { return this.PrimaryCommands; }
        }
    }

    public class AppBarButton : Primitives.ButtonBase
    {
        public string Label { get; set; }

        internal override string Info
        {
            get { return this.Label; }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public TextBlock()
        {
            this.Text = "";
            this.Inlines = new List<Inline>();
        }

        /// <summary>
        /// Text and Inlines are unrelated here, while WinRT's TextBlock keeps them in step.
        /// </summary>
        public string Text { get; set; }

        public IList<Inline> Inlines { get; private set; }

        internal override string Info
        {
            get { return this.Text; }
        }
    }

    public class Image : FrameworkElement
    {
        public object Source { get; set; }

        internal override string Info
        {
            get { return "" + this.Source; }
        }
    }

    public class Border : FrameworkElement
    {
        private UIElement child;

        public UIElement Child
        {
            get { return this.child; }
            set { this.SetChild(ref this.child, value); }
        }

        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }

        internal override IEnumerable<UIElement> Kids
        {
            get { return new[] { this.child }.Where(k => k != null); }
        }
    }

    public class FlipView : FrameworkElement
    {
        private readonly List<FrameworkElement> containers = new List<FrameworkElement>();
        private object itemsSource;
        private DataTemplate itemTemplate;
        private int selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public object ItemsSource
        {
            get { return this.itemsSource; }
            set
            {
                if (this.itemsSource is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)this.itemsSource).CollectionChanged -= this.OnItemsChanged;
                }
                this.itemsSource = value;
                if (value is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)value).CollectionChanged += this.OnItemsChanged;
                }
                this.OnItemsChanged(null, null);
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return this.itemTemplate; }
            set
            {
                this.itemTemplate = value;
                this.OnItemsChanged(null, null);
            }
        }

        public int SelectedIndex
        {
            get { return this.selectedIndex; }
            set
            {
                if (this.selectedIndex == value)
                {
                    return;
                }
                this.selectedIndex = value;
                if (this.SelectionChanged != null)
                {
                    this.SelectionChanged(this, new SelectionChangedEventArgs());
                }
            }
        }

        public object SelectedItem
        {
            get { return this.selectedIndex >= 0 && this.selectedIndex < this.Items.Count ? this.Items[this.selectedIndex] : null; }
        }

        private IList Items
        {
            // An ItemsSource that is not an IList counts as empty here, while WinRT shows the
            // items of any IEnumerable.
            get { return this.itemsSource as IList ?? new object[0]; }
        }

        internal override IEnumerable<UIElement> Kids
        {
            get { return this.containers; }
        }

        internal IEnumerable<UIElement> Shown
        {
            get { return this.containers.Where((c, i) => i == this.selectedIndex); }
        }

        internal override string Info
        {
            get { return this.selectedIndex + "/" + this.Items.Count; }
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e != null && e.Action == NotifyCollectionChangedAction.Add)
            {
                for (var i = 0; i < e.NewItems.Count; i++)
                {
                    this.containers.Insert(e.NewStartingIndex + i, this.Container(e.NewItems[i]));
                }
            }
            else
            {
                this.containers.ForEach(Detach);
                this.containers.Clear();
                this.containers.AddRange(this.Items.Cast<object>().Select(this.Container));
            }
            if (this.selectedIndex >= this.Items.Count)
            {
                this.SelectedIndex = -1;
            }
            if (this.selectedIndex == -1 && this.Items.Count > 0)
            {
                this.SelectedIndex = 0;
            }
        }

        private FrameworkElement Container(object item)
        {
            // With no ItemTemplate, each item gets an empty Grid, whereas WinRT would show the
            // item's ToString text.
            var container = this.itemTemplate == null ? new Grid() : (FrameworkElement)this.itemTemplate.LoadContent();
            container.DataContext = item;
            this.Attach(container);
            return container;
        }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        public ICommand Command { get; set; }

        internal override void OnTapped()
        {
            base.OnTapped();
            if (this.Click != null)
            {
                this.Click(this, new RoutedEventArgs());
            }
            // The command always gets null, because this stub has no CommandParameter; WinRT
            // passes the button's CommandParameter.
            if (this.Command != null && this.Command.CanExecute(null))
            {
                this.Command.Execute(null);
            }
        }
    }

    public sealed class Popup : FrameworkElement
    {
        private UIElement child;

        public event EventHandler<object> Opened;

        public UIElement Child
        {
            get { return this.child; }
            set { this.SetChild(ref this.child, value); }
        }

        public double HorizontalOffset { get; set; }

        public bool IsOpen
        {
            get { return this.IsLoaded; }
            set
            {
                if (value == this.IsLoaded)
                {
                    return;
                }
                if (value)
                {
                    Window.Current.Popups.Add(this);
                }
                else
                {
                    Window.Current.Popups.Remove(this);
                }
                this.Load(value);
                if (value && this.Opened != null)
                {
                    this.Opened(this, null);
                }
            }
        }

        internal override IEnumerable<UIElement> Kids
        {
            get { return new[] { this.child }.Where(k => k != null); }
        }
    }
}

namespace Windows.UI.Xaml.Documents
{
    public class Inline : DependencyObject
    {
    }

    public sealed class Run : Inline
    {
    }
}

namespace Windows.UI.Xaml.Shapes
{
    public sealed class Rectangle : FrameworkElement
    {
        public Brush Fill { get; set; }
    }
}

namespace Windows.UI.Xaml.Input
{
    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);

    public delegate void ManipulationCompletedEventHandler(object sender, ManipulationCompletedRoutedEventArgs e);

    public sealed class TappedRoutedEventArgs : RoutedEventArgs
    {
    }

    public sealed class ManipulationCompletedRoutedEventArgs : RoutedEventArgs
    {
    }
}

namespace Windows.UI.Xaml.Navigation
{
    public enum NavigationMode
    {
        New,
        Back,
        Forward,
        Refresh
    }

    public enum NavigationCacheMode
    {
        Disabled,
        Required,
        Enabled
    }

    public sealed class NavigationEventArgs : EventArgs
    {
        public NavigationMode NavigationMode { get; internal set; }
        public object Parameter { get; internal set; }
    }
}

namespace Windows.UI.Xaml.Media
{
    public class Brush : DependencyObject
    {
    }

    public sealed class SolidColorBrush : Brush
    {
    }

    public class Transform : DependencyObject
    {
    }

    public sealed class ScaleTransform : Transform
    {
        public ScaleTransform()
        {
            this.ScaleX = 1;
            this.ScaleY = 1;
        }

        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class BitmapImage : DependencyObject
    {
    }
}

namespace Windows.UI.Xaml.Media.Animation
{
    public enum EasingMode
    {
        EaseOut,
        EaseIn,
        EaseInOut
    }

    public class EasingFunctionBase : DependencyObject
    {
        public EasingMode EasingMode { get; set; }
    }

    public sealed class CircleEase : EasingFunctionBase
    {
    }

    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public bool AutoReverse { get; set; }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public EasingFunctionBase EasingFunction { get; set; }
    }

    /// <summary>
    /// Animates no value, so its targets are not kept: Begin raises Completed once the longest child's Duration has passed, twice that with
    /// AutoReverse.
    /// </summary>
    public sealed class Storyboard : Timeline
    {
        public Storyboard()
        {
            this.Children = new List<Timeline>();
        }

        public event EventHandler<object> Completed;

        public IList<Timeline> Children { get; private set; }

        public static void SetTarget(Timeline timeline, DependencyObject target)
        {
        }

        public static void SetTargetName(Timeline element, string name)
        {
        }

        public static void SetTargetProperty(Timeline element, string path)
        {
        }

        /// <summary>
        /// Neither the storyboard's own Duration nor any child's AutoReverse is used; only the
        /// longest child Duration and the storyboard's AutoReverse set the wait, whereas WinRT
        /// takes both into account.
        /// </summary>
        public async void Begin()
        {
            var longest = this.Children.Select(c => c.Duration.TimeSpan).DefaultIfEmpty().Max();
            await Task.Delay(this.AutoReverse ? longest + longest : longest);
            if (this.Completed != null)
            {
                this.Completed(this, null);
            }
        }
    }
}
