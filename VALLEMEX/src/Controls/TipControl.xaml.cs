/*
 * Shows the hotspots of the ItemSource image as small bordered squares over a parent Canvas and
 * animates them. Setting IsShow to true rebuilds the hotspots, giving each square its own scale
 * storyboard, then starts a repeating tick that reveals hidden squares one at a time. Tapping a
 * square shows its text in tbh, covers the page with a fading mask and hides the other squares.
 * Tapping the mask, or setting IsShow to false, removes the mask and clears the text.
 */
using VALLEMEX.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;

namespace VALLEMEX.Controls
{
    public sealed partial class TipControl : UserControl
    {
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register("ItemSource", typeof(BingModel.BImg), typeof(TipControl),
            new PropertyMetadata(null, ItemSourceChanged));

        private static void ItemSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TipControl).OnSourceChanged(e.NewValue as BingModel.BImg, e.OldValue as BingModel.BImg);
        }

        /// <summary>
        /// Base offsets as x,y pairs for four positions; hotspot i reads points[2i] and
        /// points[2i+1].
        /// </summary>
        int[] points;

        /// <summary>
        /// Storyboards kept in the same order as the children of ph, so an index in one is the
        /// matching index in the other; both lists are always cleared together.
        /// </summary>
        List<Storyboard> sbs;
        public TipControl()
        {
            this.InitializeComponent();
            points = new int[8] { 30, 30, 200, 30, 30, 200, 200, 200 };
            sbs = new List<Storyboard>();
        }

        public static readonly DependencyProperty IsShowProperty = DependencyProperty.Register("IsShow", typeof(bool), typeof(TipControl),
    new PropertyMetadata(false, IsShowChanged));

        private static void IsShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TipControl).IsShowChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        /// <summary>
        /// Null when the control is not placed directly in a Canvas; the mask logic needs this
        /// Canvas.
        /// </summary>
        public Canvas RootParent
        {
            get
            {
                return this.Parent as Canvas;
            }
        }

        private void IsShowChanged(bool newValue, bool oldValue)
        {
            try
            {
                // Any earlier squares and storyboards are dropped first, so showing twice does not
                // duplicate hotspots.
                if (newValue)
                {
                    //生成
                    if (ItemSource == null) return;
                    ph.Children.Clear();
                    sbs.Clear();
                    var hs = ItemSource.Hs;
                    try
                    {
                        for (var i = 0; i < hs.Count; i++)
                        {
                            var h = hs[i];
                            // Each square starts collapsed; showhotspot reveals it later.
                            var hsborder = new Border() { Visibility = Visibility.Collapsed, BorderBrush = Application.Current.Resources["PhoneForegroundBrush"] as Brush, Opacity = 0.45, BorderThickness = new Thickness(1.5, 1.5, 1.5, 1.5) };
                            var ht = new ScaleTransform() { CenterX = 23, CenterY = 23 };
                            hsborder.RenderTransform = ht;
                            var innerminirec = new Rectangle() { Width = 45, Height = 45, Fill = Application.Current.Resources["PhoneBackgroundBrush"] as Brush };
                            hsborder.Child = innerminirec;

                            // The for variable i is shared by every lambda, so each handler needs
                            // its own copy to keep its index.
                            var tagIndex = i;
                            hsborder.Tag = tagIndex;
                            // The transform is named "hs"+i so the storyboard below can target it
                            // by that name.
                            ht.SetValue(FrameworkElement.NameProperty, "hs" + i);

                            // Example: for i = 1 the square goes to x = 200 + Locx and y = 30 +
                            // Locy.
                            hsborder.location(
                                points[i + i] + h.Locx,
                                points[i + i + 1] + h.Locy);



                            hsborder.Tapped += (a, b) =>
                            {
                                // Non-empty text means a hotspot is already open, so a tap only
                                // replays that square's pulse.
                                if (tbh.Text != "")
                                {
                                    sbs[tagIndex].Begin();
                                    return;
                                }
                                else
                                {
                                    tbh.Text = h.Desc + h.Query;
                                    // Places the text so that its bottom edge sits 100 above the
                                    // square's y plus the square's height offset, i.e. at y()+100.
                                    tbh.y(hsborder.y() + 100 - tbh.ActualHeight);
                                    var mask = new Rectangle() { Name = "mask", Width = 480, Height = Window.Current.Bounds.Height, Fill = Application.Current.Resources["PhoneBackgroundBrush"] as Brush };
                                    mask.y(80);
                                    mask.Tapped += unload;
                                    mask.ManipulationCompleted += unload;
                                    // Inserted at index 1 so the mask lies above the first child
                                    // but under later ones; its name "mask" lets the IsShow false
                                    // branch find it.
                                    RootParent.Children.Insert(1, mask);

                                    var maskSb = mask.storyboard();
                                    // Fades the mask from 0 to 0.3 over 200.
                                    maskSb.doubleanimation(0, 0.3, 200, "mask.Opacity");

                                    this.ht.CenterX = tbh.ActualWidth / 2;
                                    this.ht.CenterY = tbh.ActualHeight / 2;
                                    // Leaves only the tapped square visible.
                                    ph.Children.each((child, index) => child.visible(index == tagIndex));
                                    sbs[tagIndex].Begin();
                                    maskSb.Begin();
                                    ShowText.Begin();
                                }
                            };
                            ph.Children.Add(hsborder);

                            var sb = hsborder.storyboard();
                            // Scales from 1 to 1.5 around the square's centre; AutoReverse then
                            // scales it back, giving one pulse.
                            sb.doubleanimation(1, 1.5, 170, "hs" + i + ".ScaleX");
                            sb.doubleanimation(1, 1.5, 170, "hs" + i + ".ScaleY");
                            sb.AutoReverse = true;
                            sbs.Add(sb);
                        }
                    }
                    catch { }
                    showhotspot();
                }
                else
                {
                    // Only the first Rectangle named "mask" is removed; the text is cleared only
                    // when a mask was found.
                    if (null != RootParent)
                    {
                        Rectangle mask = null;
                        foreach (UIElement o in RootParent.Children)
                        {
                            if (o is Rectangle && (o as Rectangle).Name == "mask")
                            {
                                mask = o as Rectangle;
                                break;
                            }
                        }
                        if (mask != null)
                        {
                            RootParent.Children.Remove(mask);
                            tbh.Text = "";
                        }
                    }
                    ph.Children.Clear();
                    sbs.Clear();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles both Tapped and ManipulationCompleted on the mask: it clears the text, removes
        /// the mask and starts showhotspot again, which shows the squares that were hidden.
        /// </summary>
        private void unload(object sender, object e)
        {
            tbh.Text = "";
            RootParent.Children.Remove(sender as UIElement);
            showhotspot();
        }

        public bool IsShow
        {
            get { return (bool)GetValue(IsShowProperty); }
            set { SetValue(IsShowProperty, value); }
        }


        public BingModel.BImg ItemSource
        {
            get { return GetValue(ItemSourceProperty) as BingModel.BImg; }
            set { SetValue(ItemSourceProperty, value); }
        }

        private void OnSourceChanged(BingModel.BImg newValue, BingModel.BImg oldValue)
        {
        }

        /**
         * 自动播放热点，
         * 定时显示下一个隐藏的热点，播放它的缩放动画
         * 全部显示之后，自动终止定时器
         * 
         */
        private void showhotspot()
        {
            // On each tick, the first hidden child of ph is shown and its storyboard is started.
            // The timer stops once every child is visible or a text is open, because a non-empty
            // tbh.Text stops the reveal.
            50.tick((t) =>
            {
                var nextbtn = ph.Children.Where(o => !o.visible());
                if (nextbtn.Count() > 0 && this.tbh.Text == "")
                {
                    var next = nextbtn.ElementAt(0);
                    next.visible(true);

                    sbs[ph.Children.IndexOf(next)].Begin();

                }
                else t.Stop();
            }, true);
        }
    }
}
