// Stand-in for Prism (Prism.Forms): the registration and resolve extension methods.
using System;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public static class ContainerExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry containerRegistry, TInterface instance)
        {
            return containerRegistry.RegisterInstance(typeof(TInterface), instance);
        }

        public static IContainerRegistry Register<T>(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.Register(typeof(T), typeof(T));
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry)
            where TTo : TFrom
        {
            return containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        /// <summary>
        /// Pages are registered under their name with the key type object; this overload links no
        /// view model.
        /// </summary>
        public static void RegisterForNavigation(this IContainerRegistry containerRegistry, Type viewType, string name)
        {
            containerRegistry.Register(typeof(object), viewType, name ?? viewType.Name);
        }

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name)
            where TView : Page
            where TViewModel : class
        {
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
            containerRegistry.RegisterForNavigation(typeof(TView), name);
        }

        public static T Resolve<T>(this IContainerProvider containerProvider)
        {
            return (T)containerProvider.Resolve(typeof(T));
        }

        /// <summary>
        /// The parameter overrides are ignored.
        /// </summary>
        public static object Resolve(this IContainerProvider containerProvider, Type type, params (Type Type, object Instance)[] parameters)
        {
            return containerProvider.Resolve(type);
        }

        /// <summary>
        /// The parameter overrides are ignored.
        /// </summary>
        public static object Resolve(this IContainerProvider containerProvider, Type type, string name, params (Type Type, object Instance)[] parameters)
        {
            return containerProvider.Resolve(type, name);
        }
    }
}
