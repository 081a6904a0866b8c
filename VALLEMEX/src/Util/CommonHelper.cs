/*
 * Shared helpers for a Windows XAML app: a timed popup message, copying streams into byte arrays,
 * saving a downloaded image to the pictures library, fetching Bing image archive metadata, and
 * extension methods for animation, Canvas positioning, timers, HTTP strings and type conversion.
 * SaveImage passes redirected downloads through RandomAccessStreamToBytes and StreamToBytes, and
 * asks GifHelper which file extension to use. GetBingBgi downloads its JSON through the GetString
 * extension. Most network and conversion helpers swallow exceptions and return false, null or a
 * default value instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using VALLEMEX.Controls;
using Windows.UI.Popups;
using System.Net.Http;
using Windows.Storage.Streams;
using Windows.Graphics.Imaging;
using System.IO;
using Windows.Storage.Pickers;
using Windows.Phone.UI.Input;
using Windows.UI.Notifications;
using Newtonsoft.Json;
using Windows.Storage;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Controls;

namespace VALLEMEX.Util
{
    public class CommonHelper
    {
        /// <summary>
        /// Shows msg in a TipsControl popup for second seconds; the dispatcher call is not awaited,
        /// so the method returns before the popup appears, and any error while building it is
        /// swallowed.
        /// </summary>
        public static void ShowMsg(string msg, double second = 3)
        {
            Window.Current.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, async () =>
            {
                try
                {
                    var popup = new Windows.UI.Xaml.Controls.Primitives.Popup();
                    var tips = new TipsControl();

                    tips.Msg = msg;
                    popup.Margin = new Thickness(0, 31, 0, 0);
                    popup.Child = tips;
                    // The countdown starts only once the popup has opened; after it, the control's
                    // HideAsync runs before the popup is closed.
                    popup.Opened += async (sender, args) =>
                    {
                        await Task.Delay(TimeSpan.FromSeconds(second));
                        var p2 = sender as Windows.UI.Xaml.Controls.Primitives.Popup;
                        if (p2 == null) return;
                        var t = p2.Child as TipsControl;
                        if (t != null) await t.HideAsync();
                        p2.IsOpen = false;
                    };

                    // Puts the popup's left edge at the horizontal midpoint of the window.
                    popup.HorizontalOffset = Window.Current.Bounds.Width / 2;

                    // Opening the popup raises Opened, which starts the auto-close delay above.
                    popup.IsOpen = true;
                }
                catch { }
            });
        }

        /// <summary>
        /// Copies in 16 KB chunks until Read returns 0, starting from the stream's current
        /// position; the input stream is not disposed or rewound.
        /// </summary>
        public static byte[] StreamToBytes(Stream input)
        {
            byte[] buffer = new byte[0x4000];
            using (MemoryStream stream = new MemoryStream())
            {
                int num;
                while ((num = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, num);
                }
                return stream.ToArray();
            }
        }

        public static byte[] RandomAccessStreamToBytes(IRandomAccessStream randomstream)
        {
            // Always reads from offset 0, whatever the random-access stream's current position is.
            var stream = randomstream.GetInputStreamAt(0).AsStreamForRead();
            if (stream != null)
            {
                return StreamToBytes(stream);
            }
            return null;
        }




        /// <summary>
        /// Downloads an image into the VALLEMEX folder of the pictures library, returning false on any
        /// error rather than throwing.
        /// </summary>
        public async static Task<bool> SaveImage(string url)
        {
            try
            {
                byte[] image = null;
                // Redirects are handled by hand: a 302 response is followed through its Location
                // header instead of reading the response body.
                using var httpclient = new HttpClient();

                using var responseMessage = await httpclient.GetAsync(url);
                if (responseMessage.StatusCode == System.Net.HttpStatusCode.Found)//302
                {

                    var s = RandomAccessStreamReference.CreateFromUri(responseMessage.Headers.Location);
                    using var res = await s.OpenReadAsync();
                    image = RandomAccessStreamToBytes(res);
                }
                else if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK)//200
                {
                    image = await responseMessage.Content.ReadAsByteArrayAsync();

                }

                string fileext = ".jpg";
                if (GifHelper.IsGif(image))
                    fileext = ".gif";


                // Naming the file after the current tick count gives each save its own name;
                // ReplaceExisting only matters if two saves land on the same tick.
                var filename = DateTime.Now.Ticks + fileext;

                StorageFolder folder = await KnownFolders.PicturesLibrary.CreateFolderAsync("VALLEMEX",
         CreationCollisionOption.OpenIfExists);

                StorageFile sampleFile = await folder.CreateFileAsync(filename,
                    CreationCollisionOption.ReplaceExisting);

                await FileIO.WriteBytesAsync(sampleFile, image);
                return true;
            }
            catch (Exception) { return false; }


        }

        /// <summary>
        /// Returns the image list from the archive JSON, or null when the download, the parsing or
        /// the list itself fails.
        /// </summary>
        public async static Task<IList<BingModel.BImg>> GetBingBgi(int idx, int n, string mkt)
        {
            // The time parameter makes each request URL different; mkt, idx and n are inserted
            // without URL encoding.
            string jsValue = await ("http://global.bing.com/HPImageArchive.aspx?format=js&idx=" + idx + "&n=" + n + "&setmkt=" + mkt + "&time=" +
                                    DateTime.Now.ToFileTimeUtc()).GetString();



            try
            {
                var b = JsonConvert.DeserializeObject<BingModel.BList>(jsValue);
                IList<BingModel.BImg> imgs = null;
                if (b != null)
                    imgs = b.Images;

                return imgs;
            }
            catch (Exception)
            {
                return null;
            }

        }

    }


    /// <summary>
    /// Lower-case extension helpers used for loops, visibility, storyboards, Canvas position,
    /// timers, HTTP and conversion.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Walks the sequence by index with Count and ElementAt, so it is enumerated again on every
        /// step; a null sequence does nothing.
        /// </summary>
        public static void each<T>(this IEnumerable<T> arr, Action<T, int> action)
        {
            if (arr != null)
            {
                for (int i = 0; i < arr.Count(); i++)
                {
                    action(arr.ElementAt(i), i);
                }
            }

        }

        /// <summary>
        /// With a value, maps true to Visible and false to Collapsed; without one it only reads,
        /// returning whether the element is Visible.
        /// </summary>
        public static bool visible(this UIElement e,bool? b=null)
        {
            if(b.HasValue)
                e.Visibility = (b.Value ? Windows.UI.Xaml.Visibility.Visible : Windows.UI.Xaml.Visibility.Collapsed);

          return  e.Visibility == Windows.UI.Xaml.Visibility.Visible;
        }
        /// <summary>
        /// Adds a DoubleAnimation to sb; during is in milliseconds and target must look like
        /// "Name.Property", e.g. "box.Opacity" targets element box, property Opacity.
        /// </summary>
        public static Windows.UI.Xaml.Media.Animation.DoubleAnimation doubleanimation(this Windows.UI.Xaml.Media.Animation.Storyboard sb, double from, double to, double during, string target,Windows.UI.Xaml.Media.Animation.EasingFunctionBase easingFunc=null)
        {


            var animation = new Windows.UI.Xaml.Media.Animation.DoubleAnimation()
            {
                From = from,
                To = to,
                Duration = new Duration(TimeSpan.FromMilliseconds(during)),
                EasingFunction=easingFunc
            };

            // Splits at the first dot; a target without a dot gives -1, and Remove(-1) throws.
            int idx = target.IndexOf('.');
            Windows.UI.Xaml.Media.Animation.Storyboard.SetTargetName(animation, target.Remove(idx));
            Windows.UI.Xaml.Media.Animation.Storyboard.SetTargetProperty(animation, target.Substring(idx + 1));
            sb.Children.Add(animation);
            return animation;
        }

        /// <summary>
        /// Creates a storyboard and stores it in the element's resources under a fresh GUID key, so
        /// repeated calls never collide on the key.
        /// </summary>
        public static Storyboard storyboard(this FrameworkElement e)
        {
            var sb = new Storyboard();
            e.Resources.Add(Guid.NewGuid().ToString(), sb);
            return sb;
        }

        /// <summary>
        /// 位置
        /// </summary>
        public static Windows.Foundation.Point location(this UIElement element, double x, double y)
        {
            return location(element, new Windows.Foundation.Point(x, y));
        }
        /// <summary>
        /// 位置
        /// </summary>
        public static Windows.Foundation.Point location(this UIElement element, Windows.Foundation.Point? point = null)
        {
            // With no point it reads the Canvas.Left and Canvas.Top attached values; otherwise it
            // sets both and returns the point it was given.
            if (point == null) return new Windows.Foundation.Point(Windows.UI.Xaml.Controls.Canvas.GetLeft(element), Windows.UI.Xaml.Controls.Canvas.GetTop(element));
            x(element, point.Value.X);
            y(element, point.Value.Y);
            return point.Value;
        }
        /// <summary>
        /// 水平位置
        /// </summary>
        public static double x(this UIElement element, double? x = null)
        {
            if (x == null) return Windows.UI.Xaml.Controls.Canvas.GetLeft(element);
            Windows.UI.Xaml.Controls.Canvas.SetLeft(element, x.Value);
            return x.Value;
        }

        /// <summary>
        /// Turns an int of milliseconds into a timer, e.g. 500.tick(t =&gt; ...) fires every half
        /// second; the callback gets the timer so it can stop itself, and it only starts when
        /// isEnabled is true.
        /// </summary>
        public static DispatcherTimer tick(this int interval, Action<DispatcherTimer> todo, bool isEnabled = false)
        {
            var tmr = new DispatcherTimer();
            tmr.Interval = TimeSpan.FromMilliseconds(interval);
            tmr.Tick += delegate { todo(tmr); };
            if (isEnabled) tmr.Start();
            return tmr;
        }

        /// <summary>
        /// 垂直位置
        /// </summary>
        public static double y(this UIElement element, double? y = null)
        {
            if (y == null) return Windows.UI.Xaml.Controls.Canvas.GetTop(element);
            Windows.UI.Xaml.Controls.Canvas.SetTop(element, y.Value);
            return y.Value;
        }

        /// <summary>
        /// Downloads uri as a string, returning null on any failure, including a malformed URI.
        /// </summary>
        public static async Task<string> GetString(this string uri)
        {

            try
            {
                using var httpclient = new HttpClient();

                return await httpclient.GetStringAsync(new Uri(uri));
            }
            catch { }
            return null;

        }

        /// <summary>
        /// Converts with Convert.ChangeType and falls back to def on any failure, e.g.
        /// "12".to&lt;int&gt;() gives 12 and "abc".to&lt;int&gt;(-1) gives -1.
        /// </summary>
        public static T to<T>(this object obj, T def = default(T))
        {
            try
            {
                return (T)Convert.ChangeType(obj, typeof(T), null);
            }
            catch
            {
                return def;
            }
        }

    }
}
