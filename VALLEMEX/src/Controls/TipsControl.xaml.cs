/*
 * Shows a message string bound through the Msg property and can hide itself with a bounce-out
 * animation.
 */
using Brain.Animate;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace VALLEMEX.Controls
{
    public partial class TipsControl : UserControl
    {
        public static readonly DependencyProperty MsgProperty = DependencyProperty.Register("Msg", typeof(string), typeof(TipsControl), null);

        public string Msg
        {
            get { return (string)GetValue(MsgProperty); }
            set { SetValue(MsgProperty, value); }
        }

        public TipsControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The task completes when the animation on grid completes, so callers can await removal.
        /// </summary>
        public async System.Threading.Tasks.Task HideAsync()
        {
            await this.grid.AnimateAsync(new BounceOutRightAnimation());
        }
    }
}
