/*
 * Code-behind for a message popup's content that closes the hosting Popup with a short collapse
 * animation.
 */
using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace VALLEMEX.Controls
{
    public partial class MsgControl : UserControl
    {
        public MsgControl()
        {
            InitializeComponent();
        }

        public void HideMsg(Popup popup)
        {
            Storyboard sb1 = new Storyboard();
            // Shrinks the element named st along ScaleY from 1 to 0 over 300 ms, with a circle
            // ease-out, so it slows as it closes.
            DoubleAnimation doubleAnimation = new DoubleAnimation
                                              {
                                                  From = 1.00,
                                                  To = 0.00,
                                                  Duration = TimeSpan.FromMilliseconds(300),
                                                  EasingFunction = new CircleEase
                                                                   {
                                                                       EasingMode = EasingMode.EaseOut
                                                                   }
                                              };

            Storyboard.SetTarget(doubleAnimation, this.st);
            Storyboard.SetTargetProperty(doubleAnimation, "ScaleY");
            sb1.Children.Add(doubleAnimation);

            // Closing the popup waits for Completed, so the collapse is seen in full before the
            // popup disappears.
            sb1.Completed += (s1, e1) =>
            {
                popup.IsOpen = false;
                // Only clears the parameter captured by this lambda; the caller's reference to the
                // popup is unaffected.
                popup = null;
            };

            sb1.Begin();
        }
    }
}
