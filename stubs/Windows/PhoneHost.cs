// Stand-in for the phone that hosts the app: runs it on its own UI thread as the phone does (OnLaunched, or
// OnFileActivated with a file), shows the window as numbered lines, and takes the user's taps, swipes, back key
// and dialog answers, from the console (screen, tap N, select N I, back, choose LABEL, quit) or from tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Windows.ApplicationModel.Activation;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Windows.Phone
{
    public sealed class PhoneHost
    {
        private readonly List<UIElement> shown = new List<UIElement>();
        private readonly CoreDispatcher dispatcher = new CoreDispatcher();
        private Thread thread;

        public bool IsClosed
        {
            get { return !this.thread.IsAlive; }
        }

        /// <summary>
        /// Starts the app on a thread of its own, with its local folder and pictures library in the given directories.
        /// </summary>
        public static PhoneHost Start(ApplicationInitializationCallback callback, string localFolder, string picturesFolder, string file = null)
        {
            UseFolders(localFolder, picturesFolder);
            var host = new PhoneHost();
            host.thread = new Thread(() => host.Run(callback, file));
            host.thread.Start();
            host.Invoke(() => 0);
            return host;
        }

        public static void UseFolders(string localFolder, string picturesFolder)
        {
            ApplicationData.LocalPath = localFolder;
            KnownFolders.PicturesPath = picturesFolder;
        }

        internal static void RunConsole(ApplicationInitializationCallback callback)
        {
            var args = Environment.GetCommandLineArgs();
            var host = new PhoneHost { thread = Thread.CurrentThread };
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null && line != "quit")
                {
                    try
                    {
                        Console.WriteLine(string.Join(Environment.NewLine, host.Command(line.Trim())));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                host.Close();
            }) { IsBackground = true }.Start();
            host.Run(callback, args.Length > 1 ? Path.GetFullPath(args[1]) : null);
        }

        public T Invoke<T>(Func<T> func)
        {
            var result = default(T);
            Exception error = null;
            var done = this.dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                try
                {
                    result = func();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            if (!done.Wait(TimeSpan.FromSeconds(30)))
            {
                throw new TimeoutException("The app's UI thread did not answer.");
            }
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        public void Invoke(Action action)
        {
            this.Invoke(() =>
            {
                action();
                return 0;
            });
        }

        public IList<string> Screen()
        {
            return this.Invoke(() => this.Print());
        }

        public void Tap(int n)
        {
            this.Invoke(() => this.shown[n].OnTapped());
        }

        public void Select(int n, int index)
        {
            this.Invoke(() => ((FlipView)this.shown[n]).SelectedIndex = index);
        }

        public void Back()
        {
            this.Invoke(HardwareButtons.Press);
        }

        public void Choose(string label)
        {
            this.Invoke(() =>
            {
                var dialog = Window.Current.Dialog;
                dialog.Close(dialog.Commands.First(c => c.Label == label));
            });
        }

        public void Close()
        {
            if (!this.IsClosed)
            {
                this.dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => Application.Current.Exit());
            }
            this.thread.Join();
        }

        private void Run(ApplicationInitializationCallback callback, string file)
        {
            Window.Current = new Window { Dispatcher = this.dispatcher };
            HardwareButtons.Reset();
            this.dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                callback(new ApplicationInitializationCallbackParams());
                if (file == null)
                {
                    Application.Current.OnLaunched(new LaunchActivatedEventArgs());
                }
                else
                {
                    Application.Current.OnFileActivated(new FileActivatedEventArgs(new StorageFile(file)));
                }
            });
            this.dispatcher.Run();
        }

        private IEnumerable<string> Command(string line)
        {
            var words = line.Split(' ');
            switch (words[0])
            {
                case "screen":
                    return this.Screen();
                case "tap":
                    this.Tap(int.Parse(words[1]));
                    break;
                case "select":
                    this.Select(int.Parse(words[1]), int.Parse(words[2]));
                    break;
                case "back":
                    this.Back();
                    break;
                case "choose":
                    this.Choose(line.Substring(7));
                    break;
                default:
                    return new[] { "commands: screen, tap N, select N I, back, choose LABEL, quit" };
            }
            return new string[0];
        }

        private List<string> Print()
        {
            var lines = new List<string>();
            this.shown.Clear();
            this.Walk(Window.Current.Content, 0, lines);
            foreach (var popup in Window.Current.Popups)
            {
                this.Walk(popup, 0, lines);
            }
            if (Window.Current.StatusBar.ProgressIndicator.IsShown)
            {
                lines.Add("ProgressIndicator");
            }
            var dialog = Window.Current.Dialog;
            if (dialog != null)
            {
                lines.Add("MessageDialog " + dialog.Title + ": " + dialog.Content + " [" + string.Join("] [", dialog.Commands.Select(c => c.Label)) + "]");
            }
            return lines;
        }

        private void Walk(UIElement element, int depth, List<string> lines)
        {
            var framework = element as FrameworkElement;
            if (framework == null || framework.Visibility == Visibility.Collapsed)
            {
                return;
            }
            var parts = new[] { this.shown.Count + " " + new string(' ', 2 * depth) + framework.GetType().Name, framework.Name, framework.Info };
            var line = string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
            if (framework.Parent is Canvas)
            {
                line += " (" + Canvas.GetLeft(framework) + ", " + Canvas.GetTop(framework) + ")";
            }
            lines.Add(line);
            this.shown.Add(framework);
            var flipView = framework as FlipView;
            foreach (var kid in flipView != null ? flipView.Shown : framework.Kids)
            {
                this.Walk(kid, depth + 1, lines);
            }
        }
    }
}
