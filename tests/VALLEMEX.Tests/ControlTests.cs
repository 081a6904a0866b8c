/*
 * Tests the app's own helpers and controls: GIF header detection, MsgControl closing its popup,
 * and the Animations attached properties. Begin and idle animations must play once an element is
 * loaded, and AnimateClose must run close animations only on loaded elements. Controls are built
 * inside host.Invoke on a started app and attached to an opened Popup.
 */
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brain.Animate;
using VALLEMEX.Controls;
using VALLEMEX.Util;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Xunit;

namespace VALLEMEX.Tests
{
    public class ControlTests
    {
        [Fact]
        public void GifHeadersAreTold()
        {
            Assert.True(GifHelper.IsGif(Encoding.ASCII.GetBytes("GIF89a...")));
            Assert.True(GifHelper.IsGif(Encoding.ASCII.GetBytes("GIF87a")));
            // Encoding.ASCII turns each char above 0x7F into '?', so these bytes start with four
            // '?'; the case still shows that a non-GIF prefix is rejected.
            Assert.False(GifHelper.IsGif(Encoding.ASCII.GetBytes("\xFF\xD8\xFF\xE0JFIF")));
            // Five bytes are too short for the six-byte GIF signature.
            Assert.False(GifHelper.IsGif(Encoding.ASCII.GetBytes("GIF89")));
        }

        [Fact]
        public void HideMsgClosesThePopupOnceCollapsed()
        {
            using (var phone = new Phone())
            {
                var host = phone.Start();
                var popup = host.Invoke(() =>
                {
                    var msg = new MsgControl();
                    var opened = new Popup { Child = msg, IsOpen = true };
                    // HideMsg returns with the popup still open; it closes later, within a second.
                    msg.HideMsg(opened);
                    Assert.True(opened.IsOpen);
                    return opened;
                });
                Assert.True(SpinWait.SpinUntil(() => !host.Invoke(() => popup.IsOpen), 1000));
            }
        }

        [Fact]
        public void BeginAndIdleAnimationsPlayOnLoad()
        {
            using (var phone = new Phone())
            {
                var host = phone.Start();
                // Created on the test thread so its Forever flag can be polled from there until it
                // turns true.
                var idle = new AnimationDefinition();
                var popup = new Popup();
                var shown = host.Invoke(() =>
                {
                    var panel = new StackPanel();
                    var fading = new Grid();
                    Animations.SetBeginAnimation(fading, new AnimationDefinition { OpacityFromZero = true });
                    // A begin animation with OpacityFromZero drops Opacity to 0 at once, before
                    // the element is loaded.
                    Assert.Equal(0, fading.Opacity);
                    var looping = new Grid();
                    Animations.SetIdleAnimation(looping, idle);
                    Animations.SetBeginAnimation(looping, new AnimationDefinition { OpacityFromZero = true });
                    panel.Children.Add(fading);
                    panel.Children.Add(looping);
                    popup.Child = panel;
                    popup.IsOpen = true;
                    return new[] { fading, looping };
                });
                Assert.True(SpinWait.SpinUntil(() => idle.Forever, 2000));
                // After loading, both elements end at full opacity, including the one that also
                // has an idle animation.
                Assert.True(host.Invoke(() => shown.All(e => e.Opacity == 1)));
            }
        }

        [Fact]
        public void AnimateCloseHidesTheLoadedElementsWithACloseAnimation()
        {
            using (var phone = new Phone())
            {
                var host = phone.Start();
                var popup = new Popup();
                var elements = host.Invoke(() =>
                {
                    var panel = new StackPanel();
                    var listed = new Grid();
                    Animations.SetCloseAnimation(listed, new BounceOutRightAnimation());
                    var unloaded = new Grid();
                    Animations.SetCloseAnimation(unloaded, new BounceOutRightAnimation());
                    var cleared = new Grid();
                    Animations.SetCloseAnimation(cleared, null);
                    panel.Children.Add(listed);
                    panel.Children.Add(unloaded);
                    panel.Children.Add(cleared);
                    popup.Child = panel;
                    popup.IsOpen = true;
                    // Removed before AnimateClose runs, so it is no longer loaded.
                    panel.Children.Remove(unloaded);
                    return new[] { listed, unloaded, cleared };
                });
                Assert.True(host.Invoke(() => Animations.AnimateClose()).Wait(2000));
                // Only the loaded element with a close animation fades to 0; the removed one and
                // the one set to null keep Opacity 1.
                Assert.Equal(new double[] { 0, 1, 1 }, host.Invoke(() => elements.Select(e => e.Opacity).ToArray()));

                host.Invoke(() => popup.IsOpen = false);
                // With the popup closed nothing is loaded, so the returned task is already
                // complete.
                Assert.True(host.Invoke(() => Animations.AnimateClose()).IsCompleted);
            }
        }
    }
}
