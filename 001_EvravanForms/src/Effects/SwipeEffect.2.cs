using System.Windows.Input;

using Xamarin.Forms;

namespace Evravan.Forms.Effects
{
    /// <summary>
    /// Resolved at runtime to a platform effect registered under the same group and name; without
    /// such a registration it has no effect.
    /// </summary>
    public class SwipeEffect : RoutingEffect
    {
        public SwipeEffect() : base("Evravan.Forms.SwipeEffect")
        {
        }

        /// <summary>
        /// Any of the four commands may stay null, leaving that swipe direction unhandled.
        /// </summary>
        public ICommand RightSwipeCommand { get; set; }
        public ICommand LeftSwipeCommand { get; set; }
        public ICommand UpSwipeCommand { get; set; }
        public ICommand DownSwipeCommand { get; set; }
    }
}
