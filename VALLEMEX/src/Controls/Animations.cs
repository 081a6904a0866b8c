/*
 * Attached properties that let markup give a FrameworkElement a begin, idle or close animation,
 * each played through AnimateAsync. The begin and idle setters each hook Loaded; when both are
 * set, only the idle handler plays anything, running the begin animation first and then the idle
 * one forever. Close animations are not played on their own: loaded elements are kept in a shared,
 * locked list, and AnimateClose plays all their close animations together on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Brain.Animate;


namespace VALLEMEX.Controls
{
    public class Animations
    {
        #region BeginAction
        public static readonly DependencyProperty BeginAnimationProperty =
            DependencyProperty.RegisterAttached("BeginAnimation", typeof(AnimationDefinition), typeof(Animations), new PropertyMetadata(null));

        /// <summary>
        /// When OpacityFromZero is set, opacity is zeroed right away, so the element starts hidden
        /// before Loaded fires.
        /// </summary>
        public static void SetBeginAnimation(FrameworkElement element, AnimationDefinition animationDefinition)
        {
            element.SetValue(BeginAnimationProperty, animationDefinition);

            if (animationDefinition.OpacityFromZero)
            {
                element.Opacity = 0;
            }

            element.Loaded += async (sender, args) =>
            {
                // The idle property is read when Loaded fires, not when this setter runs, so
                // setting both properties in either order still plays the begin animation just
                // once, from the idle handler.
                var idleAnimation = GetIdleAnimation(element);

                if (idleAnimation != null)
                {
                    return;
                }

                await element.AnimateAsync(animationDefinition);
            };
        }

        public static AnimationDefinition GetBeginAnimation(FrameworkElement element)
        {
            return (AnimationDefinition)element.GetValue(BeginAnimationProperty);
        }
        #endregion

        #region IdleAction
        public static readonly DependencyProperty IdleAnimationProperty =
            DependencyProperty.RegisterAttached("IdleAnimation", typeof(AnimationDefinition), typeof(Animations), new PropertyMetadata(null));

        public static void SetIdleAnimation(FrameworkElement element, AnimationDefinition animationDefinition)
        {
            element.SetValue(IdleAnimationProperty, animationDefinition);

            element.Loaded += async (sender, args) =>
            {
                // Lets one Loaded handler play both animations in sequence: the begin animation is
                // awaited to finish before the idle loop starts.
                var beginAnimation = GetBeginAnimation(element);

                if (beginAnimation != null)
                {
                    if (beginAnimation.OpacityFromZero)
                    {
                        element.Opacity = 0;
                    }

                    await element.AnimateAsync(beginAnimation);
                }

                // Sets Forever on the passed definition object itself, so any other element that
                // shares that definition also sees Forever as true.
                animationDefinition.Forever = true;

                await element.AnimateAsync(animationDefinition);
            };
        }

        public static AnimationDefinition GetIdleAnimation(FrameworkElement element)
        {
            return (AnimationDefinition)element.GetValue(IdleAnimationProperty);
        }
        #endregion

        #region CloseAction

        /// <summary>
        /// Holds only elements given a close animation that are currently loaded; Loaded adds them
        /// and Unloaded removes them.
        /// </summary>
        internal static List<FrameworkElement> CloseElements = new List<FrameworkElement>(); 
        
        /// <summary>
        /// Guards every Add and Remove on CloseElements.
        /// </summary>
        private static readonly object _lockObject = new object();

        public static readonly DependencyProperty CloseAnimationProperty =
            DependencyProperty.RegisterAttached("CloseAnimation", typeof (AnimationDefinition), typeof (Animations), new PropertyMetadata(null));

        public static void SetCloseAnimation(FrameworkElement element, AnimationDefinition animationDefinition)
        {
            element.SetValue(CloseAnimationProperty, animationDefinition);

            element.Loaded += (sender, args) =>
            {
                lock (_lockObject)
                {
                    CloseElements.Add(element);
                }
            };

            element.Unloaded += (sender, args) =>
            {
                lock (_lockObject)
                {
                    CloseElements.Remove(element);
                }
            };
        }

        public static AnimationDefinition GetCloseAnimation(FrameworkElement element)
        {
            return (AnimationDefinition)element.GetValue(CloseAnimationProperty);
        }

        public static async Task AnimateClose()
        {
            var animateTasks = new List<Task>();

            // Iterates a ToList snapshot, so Loaded or Unloaded changing CloseElements during the
            // loop cannot break the enumeration.
            foreach (var element in CloseElements.ToList())
            {
                var closeAnimation = GetCloseAnimation(element);

                // Skips elements whose close property is null.
                if (closeAnimation == null)
                {
                    continue;
                }

                animateTasks.Add(element.AnimateAsync(closeAnimation));
            }

            // All close animations run at once, and the returned task ends when the last one
            // finishes. With no animations to play, it completes immediately.
            await Task.WhenAll(animateTasks.ToArray());
        }

        #endregion
    }
}
