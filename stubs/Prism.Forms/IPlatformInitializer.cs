// Stand-in for Prism (Prism.Forms): the platform hook that adds registrations during start-up.
using Prism.Ioc;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
