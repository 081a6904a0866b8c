// Stand-in for the rest of the Windows Runtime API that the app calls: the UI thread's dispatcher, activation,
// the launcher, the Store's app id, the phone's back key, message dialogs and the status bar's busy indicator.
// Namespaces that the app names only in a using line hold one empty placeholder type.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml;

namespace Windows.Foundation
{
    public struct Point
    {
        public Point(double x, double y) : this()
        {
            this.X = x;
            this.Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height) : this()
        {
            this.Width = width;
            this.Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }
}

namespace Windows.Foundation.Collections
{
    public interface IPropertySet
    {
    }
}

namespace Windows.Globalization
{
    public static class ApplicationLanguages
    {
    }
}

namespace Windows.ApplicationModel.Resources
{
    public sealed class ResourceLoader
    {
    }
}

namespace Windows.Graphics.Imaging
{
    public sealed class BitmapDecoder
    {
    }
}

namespace Windows.UI.Notifications
{
    public static class ToastNotificationManager
    {
    }
}

namespace Windows.UI.Core
{
    public enum CoreDispatcherPriority
    {
        Idle = -2,
        Low = -1,
        Normal = 0,
        High = 1
    }

    public delegate void DispatchedHandler();

    /// <summary>
    /// The UI thread's queue, and its SynchronizationContext, so that awaits in UI code come back to it.
    /// </summary>
    public sealed class CoreDispatcher : SynchronizationContext
    {
        [ThreadStatic]
        internal static CoreDispatcher ForThread;

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public Task RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var done = new TaskCompletionSource<bool>();
            this.Post(_ =>
            {
                try
                {
                    agileCallback();
                }
                finally
                {
                    done.SetResult(true);
                }
            }, null);
            return done.Task;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                this.queue.Add(() => d(state));
            }
            catch (InvalidOperationException)
            {
            }
        }

        internal void Run()
        {
            ForThread = this;
            SetSynchronizationContext(this);
            foreach (var action in this.queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An unhandled exception crashes the app, as on the phone.
                    Console.Error.WriteLine(e);
                    return;
                }
            }
        }

        internal void Stop()
        {
            this.queue.CompleteAdding();
        }
    }
}

namespace Windows.ApplicationModel.Activation
{
    public sealed class LaunchActivatedEventArgs
    {
    }

    public sealed class FileActivatedEventArgs
    {
        internal FileActivatedEventArgs(IStorageItem file)
        {
            this.Files = new[] { file };
        }

        public IReadOnlyList<IStorageItem> Files { get; private set; }
    }
}

namespace Windows.ApplicationModel.Store
{
    public static class CurrentApp
    {
        /// <summary>
        /// The all-zero id of an app that was not installed from the Store.
        /// </summary>
        public static Guid AppId
        {
            get { return Guid.Empty; }
        }
    }
}

namespace Windows.System
{
    public sealed class LauncherOptions
    {
        public bool DisplayApplicationPicker { get; set; }
    }

    public static class Launcher
    {
        /// <summary>
        /// The addresses launched so far: the Store and the browser are not here.
        /// </summary>
        public static readonly List<Uri> LaunchedUris = new List<Uri>();

        public static Task<bool> LaunchUriAsync(Uri uri)
        {
            LaunchedUris.Add(uri);
            Console.WriteLine("launched " + uri);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Hands the file to the running app, the one that declares .hffp files.
        /// </summary>
        public static async Task<bool> LaunchFileAsync(IStorageFile file, LauncherOptions options)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }
            await Window.Current.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => Application.Current.OnFileActivated(new ApplicationModel.Activation.FileActivatedEventArgs(file)));
            return true;
        }
    }
}

namespace Windows.Phone.UI.Input
{
    public sealed class BackPressedEventArgs
    {
        public bool Handled { get; set; }
    }

    public static class HardwareButtons
    {
        public static event EventHandler<BackPressedEventArgs> BackPressed;

        /// <summary>
        /// The phone's back key: it dismisses an open dialog with no command; else, when no handler takes it, the app closes.
        /// </summary>
        internal static void Press()
        {
            var dialog = Window.Current.Dialog;
            if (dialog != null)
            {
                dialog.Close(null);
                return;
            }
            var args = new BackPressedEventArgs();
            if (BackPressed != null)
            {
                BackPressed(null, args);
            }
            if (!args.Handled)
            {
                Application.Current.Exit();
            }
        }

        internal static void Reset()
        {
            BackPressed = null;
        }
    }
}

namespace Windows.UI.Popups
{
    public interface IUICommand
    {
        string Label { get; set; }
    }

    public sealed class UICommand : IUICommand
    {
        public string Label { get; set; }
    }

    public sealed class MessageDialog
    {
        internal readonly TaskCompletionSource<IUICommand> Answer = new TaskCompletionSource<IUICommand>();

        public MessageDialog(string content, string title)
        {
            this.Content = content;
            this.Title = title;
            this.Commands = new List<IUICommand>();
        }

        public string Content { get; set; }
        public string Title { get; set; }
        public IList<IUICommand> Commands { get; private set; }

        /// <summary>
        /// Shows the dialog on the screen; it completes with the command that the user chooses.
        /// </summary>
        public Task<IUICommand> ShowAsync()
        {
            Window.Current.Dialog = this;
            return this.Answer.Task;
        }

        internal void Close(IUICommand command)
        {
            Window.Current.Dialog = null;
            this.Answer.SetResult(command);
        }
    }
}

namespace Windows.UI.ViewManagement
{
    public sealed class StatusBar
    {
        internal StatusBar()
        {
            this.ProgressIndicator = new StatusBarProgressIndicator();
        }

        public StatusBarProgressIndicator ProgressIndicator { get; private set; }

        public static StatusBar GetForCurrentView()
        {
            return Window.Current.StatusBar;
        }
    }

    public sealed class StatusBarProgressIndicator
    {
        internal bool IsShown;

        public Task ShowAsync()
        {
            this.IsShown = true;
            return Task.CompletedTask;
        }

        public Task HideAsync()
        {
            this.IsShown = false;
            return Task.CompletedTask;
        }
    }
}
