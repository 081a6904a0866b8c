// Stand-in for the Windows Runtime XAML core (Windows.UI.Xaml): dependency properties, the element tree with
// Loaded and Unloaded, Application and Window. No rendering and no layout: ActualWidth and ActualHeight stay 0.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public class ApplicationInitializationCallbackParams
    {
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom) : this()
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) : this()
        {
            this.TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }

        public static implicit operator Duration(TimeSpan timeSpan)
        {
            return new Duration(timeSpan);
        }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null)
        {
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            this.DefaultValue = defaultValue;
            this.Callback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }
        internal PropertyChangedCallback Callback { get; private set; }
    }

    public sealed class DependencyPropertyChangedEventArgs
    {
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public sealed class DependencyProperty
    {
        internal string Name;
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var defaultValue = propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            return new DependencyProperty { Name = name, Metadata = typeMetadata ?? new PropertyMetadata(defaultValue) };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        private readonly CoreDispatcher dispatcher = CoreDispatcher.ForThread;

        internal event Action<DependencyProperty> ValueChanged;

        public CoreDispatcher Dispatcher
        {
            get { return this.dispatcher; }
        }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return this.values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            var oldValue = this.GetValue(dp);
            this.values[dp] = value;
            if (Equals(oldValue, value))
            {
                return;
            }
            if (dp.Metadata.Callback != null)
            {
                dp.Metadata.Callback(this, new DependencyPropertyChangedEventArgs { OldValue = oldValue, NewValue = value });
            }
            if (this.ValueChanged != null)
            {
                this.ValueChanged(dp);
            }
        }
    }

    public class UIElement : DependencyObject
    {
        public UIElement()
        {
            this.Opacity = 1;
        }

        public event Input.TappedEventHandler Tapped;
        public event Input.ManipulationCompletedEventHandler ManipulationCompleted;

        public Visibility Visibility { get; set; }
        /// <summary>
        /// Visibility, Opacity and RenderTransform are plain properties in this stub, while in
        /// Windows.UI.Xaml they are dependency properties, so GetValue, SetValue and change
        /// callbacks never see them here.
        /// </summary>
        public double Opacity { get; set; }
        public Transform RenderTransform { get; set; }

        internal virtual void OnTapped()
        {
            if (this.Tapped != null)
            {
                this.Tapped(this, new Input.TappedRoutedEventArgs());
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(""));

        private object dataContext;
        private bool hasDataContext;
        private ResourceDictionary resources;
        internal Dictionary<string, object> NameScope;
        internal readonly List<Binding> Bindings = new List<Binding>();
        internal bool IsLoaded;

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        public string Name
        {
            get { return (string)this.GetValue(NameProperty); }
            set { this.SetValue(NameProperty, value); }
        }

        public DependencyObject Parent { get; private set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Thickness Margin { get; set; }
        public object Tag { get; set; }

        public double ActualWidth
        {
            get { return 0; }
        }

        public double ActualHeight
        {
            get { return 0; }
        }

        public ResourceDictionary Resources
        {
            get { return this.resources ?? (this.resources = new ResourceDictionary()); }
        }

        public object DataContext
        {
            get { return this.hasDataContext ? this.dataContext : this.Parent is FrameworkElement ? ((FrameworkElement)this.Parent).DataContext : null; }
            set
            {
                var changed = !this.hasDataContext || !Equals(this.dataContext, value);
                this.dataContext = value;
                this.hasDataContext = true;
                if (changed)
                {
                    this.ContextChanged();
                }
            }
        }

        public object FindName(string name)
        {
            return this.NameScope == null ? null : this.NameScope.GetValueOrDefault(name);
        }

        internal virtual IEnumerable<UIElement> Kids
        {
            get { return Enumerable.Empty<UIElement>(); }
        }

        internal virtual string Info
        {
            get { return null; }
        }

        internal void SetChild<T>(ref T field, T value) where T : class
        {
            Detach(field);
            field = value;
            this.Attach(value);
        }

        internal void Attach(object child)
        {
            var element = child as FrameworkElement;
            if (element != null)
            {
                element.Parent = this;
                element.ContextChanged();
                element.Load(this.IsLoaded);
            }
        }

        internal static void Detach(object child)
        {
            var element = child as FrameworkElement;
            if (element != null)
            {
                element.Parent = null;
                element.Load(false);
            }
        }

        internal void Load(bool loaded)
        {
            if (this.IsLoaded == loaded)
            {
                return;
            }
            this.IsLoaded = loaded;
            foreach (var kid in this.Kids.OfType<FrameworkElement>().ToList())
            {
                kid.Load(loaded);
            }
            var handler = loaded ? this.Loaded : this.Unloaded;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }

        private void ContextChanged()
        {
            foreach (var binding in this.Bindings.ToList())
            {
                binding.Update();
            }
            foreach (var kid in this.Kids.OfType<FrameworkElement>().Where(k => !k.hasDataContext).ToList())
            {
                kid.ContextChanged();
            }
        }
    }

    /// <summary>
    /// Ticks on the UI thread that started it.
    /// </summary>
    public class DispatcherTimer
    {
        private int generation;

        public event EventHandler<object> Tick;

        public TimeSpan Interval { get; set; }

        public async void Start()
        {
            var started = ++this.generation;
            while (true)
            {
                await Task.Delay(this.Interval);
                if (started != this.generation)
                {
                    return;
                }
                if (this.Tick != null)
                {
                    this.Tick(this, null);
                }
            }
        }

        public void Stop()
        {
            this.generation++;
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class DataTemplate : DependencyObject
    {
        internal global::System.Xml.Linq.XElement Markup;

        public DependencyObject LoadContent()
        {
            return (DependencyObject)XamlReader.Create(this.Markup, null, new Dictionary<string, object>());
        }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            this.Resources = new ResourceDictionary();
            this.Resources["PhoneForegroundBrush"] = new SolidColorBrush();
            this.Resources["PhoneBackgroundBrush"] = new SolidColorBrush();
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; private set; }

        public static void Start(ApplicationInitializationCallback callback)
        {
            Windows.Phone.PhoneHost.RunConsole(callback);
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlReader.Load(component, resourceLocator);
        }

        public void Exit()
        {
            Window.Current.Dispatcher.Stop();
        }

        protected internal virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }

        protected internal virtual void OnFileActivated(FileActivatedEventArgs args)
        {
        }
    }

    public sealed class Window
    {
        private UIElement content;
        internal readonly List<Controls.Primitives.Popup> Popups = new List<Controls.Primitives.Popup>();
        internal readonly ViewManagement.StatusBar StatusBar = new ViewManagement.StatusBar();
        internal Popups.MessageDialog Dialog;

        public static Window Current { get; internal set; }

        public CoreDispatcher Dispatcher { get; internal set; }

        public Rect Bounds
        {
            // Always 0, 0, 480, 800 in this stub, whereas Windows.UI.Xaml reports the window's
            // real size.
            get { return new Rect(0, 0, 480, 800); }
        }

        public UIElement Content
        {
            get { return this.content; }
            set
            {
                FrameworkElement.Detach(this.content);
                this.content = value;
                var element = value as FrameworkElement;
                if (element != null)
                {
                    // Loaded is raised synchronously inside this setter in the stub, whereas
                    // Windows.UI.Xaml raises it asynchronously once the element is in the live
                    // tree.
                    element.Load(true);
                }
            }
        }

        /// <summary>
        /// Does nothing in this stub; in Windows.UI.Xaml, Activate shows the window and gives it
        /// focus.
        /// </summary>
        public void Activate()
        {
        }
    }
}
