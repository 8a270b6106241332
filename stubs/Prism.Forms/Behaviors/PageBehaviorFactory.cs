// Stand-in for Prism (Prism.Forms): the page behaviour factory; the app adds no behaviours to its pages.
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public interface IPageBehaviorFactory
    {
        void ApplyPageBehaviors(Page page);
    }

    public class PageBehaviorFactory : IPageBehaviorFactory
    {
        public void ApplyPageBehaviors(Page page)
        {
        }
    }
}
