/*
 * End-to-end tests of the app, driven through Phone and its PhoneHost. Each test reads the screen
 * as text lines, waits with Until and taps or selects by line index. They check five things:
 * starting and closing, browsing and refreshing the archive, saving the shown picture, hotspots,
 * and the rating prompt. Pictures are named by date, so the list order can be checked against the
 * names.
 */
using System.IO;
using System.Linq;
using System.Threading;
using BingModel;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace VALLEMEX.Tests
{
    public class AppTests
    {
        [Fact]
        public void StartOpensMainPageAndBackCloses()
        {
            using (var phone = new Phone())
            {
                var host = phone.Start();
                // The frame's page is read through host.Invoke rather than directly from the test
                // thread; a fresh start lands on MainPage.
                Assert.IsType<MainPage>(host.Invoke(() => ((Frame)Window.Current.Content).Content));
                // Screen() gives one text line per element, so the app bar is checked by its
                // button's label text.
                Assert.Contains(host.Screen(), l => l.Contains("AppBarButton About 关于"));
                host.Back();
                // Back on the first page ends the app; IsClosed is polled for up to 5 seconds.
                Assert.True(SpinWait.SpinUntil(() => host.IsClosed, 5000));
            }
        }

        [Fact]
        public void BrowseNewestFirstAndRefreshKeepsWhatIsShownWhenUnreachable()
        {
            using (var phone = new Phone("20261211.jpg", "20261212.jpg", "20261213.jpg"))
            {
                phone.Start();
                // A FlipView line reads name, selected index and item count: 0/3 is the first of
                // three wallpapers, as the 1/3 after Select(…, 1) elsewhere confirms.
                var screen = phone.Until("FlipView fv 0/3");
                // The list is newest first, so item 0 is 20261213.jpg, the latest of the three
                // dates.
                Assert.Contains(screen, l => l.Contains("Image " + Phone.Url("20261213.jpg")));
                Assert.DoesNotContain("ProgressIndicator", screen);

                // The archive gains a later picture, so a refresh should grow the list to four
                // with it in front.
                phone.AddPicture("20261214.jpg");
                phone.Tap(screen, "刷新");
                screen = phone.Until("FlipView fv 0/4");
                Assert.Contains(screen, l => l.Contains("Image " + Phone.Url("20261214.jpg")));

                // With the archive server stopped, the proxy leads nowhere and this refresh fails;
                // the sleep lets it fail before the screen is read.
                phone.Archive.Dispose();
                phone.Tap(screen, "刷新");
                Thread.Sleep(1000);
                screen = phone.Until("FlipView fv 0/4");
                // A failed refresh keeps the four wallpapers and leaves no progress indicator
                // behind.
                Assert.DoesNotContain("ProgressIndicator", screen);
            }
        }

        [Fact]
        public void SaveWritesTheShownPictureAndTellsHowItWent()
        {
            using (var phone = new Phone())
            {
                // Newest first gives index 0 = 20261213.jpg, index 1 = the GIF, index 2 =
                // 20261211.jpg, the order the later Select calls rely on.
                var jpeg = phone.AddPicture("20261213.jpg");
                phone.AddPicture("20261212.gif");
                phone.AddPicture("20261211.jpg");
                phone.Start();
                var screen = phone.Until("FlipView fv 0/3");
                var saved = Path.Combine(phone.PicturesFolder, "VALLEMEX");

                phone.Tap(screen, "保存");
                phone.Until("TextBlock 图片保存成功！");
                var file = Directory.GetFiles(saved).Single();
                Assert.Matches(@"^\d+\.jpg$", Path.GetFileName(file));
                // The saved copy gets a digits-only .jpg name and exactly the bytes AddPicture
                // wrote.
                Assert.Equal(jpeg, File.ReadAllBytes(file));
                // The success popup is still up after two seconds and must then go away by itself.
                Thread.Sleep(2000);
                Assert.Contains(phone.Host.Screen(), l => l.Contains("Popup"));
                phone.Until(s => !s.Any(l => l.Contains("Popup")));

                // Select takes the FlipView's line index on the screen and the item to show, here
                // the GIF.
                phone.Host.Select(screen.ToList().FindIndex(l => l.Contains("FlipView")), 1);
                phone.Tap(screen, "保存");
                phone.Until("TextBlock 图片保存成功！");
                Assert.Single(Directory.GetFiles(saved, "*.gif"));

                // Removing the third picture from the archive makes saving it fail, so the count
                // of saved files stays at two.
                File.Delete(Path.Combine(phone.ArchiveFolder, "20261211.jpg"));
                phone.Host.Select(screen.ToList().FindIndex(l => l.Contains("FlipView")), 2);
                phone.Tap(screen, "保存");
                phone.Until("TextBlock 图片保存失败！");
                Assert.Equal(2, Directory.GetFiles(saved).Length);
            }
        }

        [Fact]
        public void HotspotsAppearOpenAndCloseAndFollowTheShownWallpaper()
        {
            using (var phone = new Phone())
            {
                // Hotspots come four values at a time (desc, query, locx, locy): two on this
                // picture, five on the other.
                phone.AddPicture("20261213.jpg", "小路，", "通向哪里？", 15, 40, "湖，", "叫什么？", 60, 10);
                phone.AddPicture("20261212.jpg", "一", "1", 0, 0, "二", "2", 0, 0, "三", "3", 0, 0, "四", "4", 0, 0, "五", "5", 0, 0);
                phone.Start();
                phone.Until("FlipView fv 0/2");
                var screen = phone.Until(s => s.Count(l => l.Contains("Border")) == 2);
                Assert.Contains(screen, l => l.EndsWith("Border (45, 70)"));

                // Tapping a hotspot shows desc and query joined in tbh and leaves a single Border.
                // Right after the Canvas come an Image and a Rectangle named mask.
                phone.Tap(screen, "Border");
                screen = phone.Host.Screen();
                Assert.Contains(screen, l => l.Contains("TextBlock tbh 小路，通向哪里？"));
                Assert.Single(screen, l => l.Contains("Border"));
                var canvas = screen.SkipWhile(l => !l.Contains("Canvas")).Take(3).ToList();
                Assert.Contains("Image", canvas[1]);
                Assert.Contains("Rectangle mask", canvas[2]);

                // Tapping the mask closes the hotspot: both Borders return and tbh again starts
                // with a parenthesis.
                phone.Tap(screen, "Rectangle mask");
                screen = phone.Until(s => s.Count(l => l.Contains("Border")) == 2);
                Assert.DoesNotContain(screen, l => l.Contains("mask"));
                Assert.Contains(screen, l => l.Contains("TextBlock tbh ("));

                // A hotspot is opened, then the wallpaper is changed while it is open; back on the
                // first, no mask remains.
                phone.Tap(screen, "Border");
                var flipView = screen.ToList().FindIndex(l => l.Contains("FlipView"));
                phone.Host.Select(flipView, 1);
                phone.Until(s => s.Count(l => l.Contains("Border")) == 4);
                phone.Host.Select(flipView, 0);
                screen = phone.Host.Screen();
                Assert.DoesNotContain(screen, l => l.Contains("mask"));
                Assert.Contains(screen, l => l.Contains("TextBlock tbh ("));
            }
        }

        [Fact]
        public void AboutAndBackKeepTheWallpapers()
        {
            using (var phone = new Phone("20261211.jpg", "20261212.jpg", "20261213.jpg"))
            {
                var host = phone.Start();
                var screen = phone.Until("FlipView fv 0/3");
                // The page object is kept to check that Back returns to the same instance.
                var mainPage = host.Invoke(() => ((Frame)Window.Current.Content).Content);
                host.Select(screen.ToList().FindIndex(l => l.Contains("FlipView")), 1);
                // Added without a refresh, so the 1/3 checked after Back also shows the list kept
                // its three items and its selection.
                phone.AddPicture("20261214.jpg");

                phone.Tap(screen, "关于");
                Assert.Contains(phone.Until("AboutPage"), l => l.Contains("TextBlock VALLEMEX"));
                host.Back();
                phone.Until("FlipView fv 1/3");
                Assert.Same(mainPage, host.Invoke(() => ((Frame)Window.Current.Content).Content));
                Assert.True(host.Invoke(() => ((MainPage)mainPage).DefaultViewModel.List[1].IsShow));
            }
        }

        [Fact]
        public void RatingPromptEveryThirdStartUntilAgreed()
        {
            using (var phone = new Phone())
            {
                // LaunchedUris is static and can hold launches from other tests.
                Launcher.LaunchedUris.Clear();
                // The six starts share one Phone and its folders, so the app's start count carries
                // over; the prompt comes on the third.
                for (var start = 1; start <= 6; start++)
                {
                    phone.Start();
                    if (start == 3)
                    {
                        Assert.Contains(phone.Until("MessageDialog"), l => l.EndsWith("[确定] [取消]"));
                        phone.Host.Choose("确定");
                    }
                    if (start == 6)
                    {
                        // The wait gives a prompt time to show, if one would; agreeing on the
                        // third start stops later prompts.
                        Thread.Sleep(2500);
                    }
                    Assert.DoesNotContain(phone.Host.Screen(), l => l.Contains("MessageDialog"));
                    phone.Host.Close();
                }
                // Agreeing launches exactly one store review link.
                Assert.Equal("ms-windows-store:reviewapp?appid=00000000-0000-0000-0000-000000000000", Launcher.LaunchedUris.Single().ToString());
                Assert.True(App.MarketIsShow);
            }
            // A new Phone has fresh folders, so counting starts over; declining or pressing Back
            // keeps the prompt on starts 3 and 6.
            using (var phone = new Phone())
            {
                for (var start = 1; start <= 6; start++)
                {
                    phone.Start();
                    if (start % 3 == 0)
                    {
                        phone.Until("MessageDialog");
                        if (start == 3)
                        {
                            phone.Host.Choose("取消");
                        }
                        else
                        {
                            // Back dismisses the dialog, just as choosing Cancel does.
                            phone.Host.Back();
                            Assert.DoesNotContain(phone.Host.Screen(), l => l.Contains("MessageDialog"));
                        }
                    }
                    phone.Host.Close();
                }
                Assert.False(App.MarketIsShow);
            }
        }
    }
}
