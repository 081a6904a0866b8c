// Stand-in for Brain.Animate, the animation library: AnimateAsync animates nothing on the screen; it completes when
// the animation would end and leaves the element as the animation ends it. A Forever animation never completes.
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml;

namespace Brain.Animate
{
    public class AnimationDefinition
    {
        public bool OpacityFromZero { get; set; }
        public bool Forever { get; set; }

        internal virtual double? EndOpacity
        {
            get { return this.OpacityFromZero ? 1 : (double?)null; }
        }
    }

    public class BounceOutRightAnimation : AnimationDefinition
    {
        internal override double? EndOpacity
        {
            get { return 0; }
        }
    }

    public static class AnimationExtensions
    {
        public static async Task AnimateAsync(this FrameworkElement element, AnimationDefinition animationDefinition)
        {
            if (animationDefinition.Forever)
            {
                await new TaskCompletionSource<bool>().Task;
            }
            await Task.Delay(500);
            if (animationDefinition.EndOpacity.HasValue)
            {
                element.Opacity = animationDefinition.EndOpacity.Value;
            }
        }
    }
}
