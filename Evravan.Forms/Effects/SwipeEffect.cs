/*
 * Routes to the platform effect registered under the id "Evravan.SwipeEffect" and carries one
 * command per swipe direction for it to read.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Evravan.Forms.Effects
{
    /// <summary>
    /// Effect, welches sich nach einem Swipe verhält
    /// </summary>
    public class SwipeEffect : RoutingEffect
    {
        /// <summary>
        /// The id must match the name the platform side registers, or Xamarin.Forms resolves no
        /// platform effect.
        /// </summary>
        public SwipeEffect() : base("Evravan.SwipeEffect")
        {

        }

        public ICommand RightSwipeCommand
        {
            get;
            set;
        }

        public ICommand LeftSwipeCommand
        {
            get;
            set;
        }

        public ICommand UpSwipeCommand
        {
            get;
            set;
        }

        public ICommand DownSwipeCommand
        {
            get;
            set;
        }
    }
}
