// Stand-in for Prism (Prism.Forms): ContainerProvider<T>, which lets XAML resources resolve T from the app's container.
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Declared as a XAML resource; assigning it to a property of type T resolves a new T each time.
    /// </summary>
    public class ContainerProvider<T>
    {
        public static implicit operator T(ContainerProvider<T> provider)
        {
            var container = ContainerLocator.Container
                ?? throw new InvalidOperationException("The application's container is not created yet.");
            return (T)container.Resolve(typeof(T));
        }
    }

    /// <summary>
    /// Set by PrismApplicationBase as soon as it has created the container.
    /// </summary>
    internal static class ContainerLocator
    {
        public static IContainerProvider Container { get; set; }
    }
}
