// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init and ExportRenderer: makes Xamarin.Forms run with no screen, on the main looper.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Sets Device.PlatformServices (main-thread calls and timers go to Looper.MainLooper),
        /// Device.Info (a phone screen) and the idiom (phone), registers the system resources
        /// provider that Application needs, and registers the exported renderers and effects.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            // On a phone all of the app's assemblies are loaded from its package; here they are
            // loaded from the activity's references, so that Xamarin.Forms finds what they export
            // (XAML resources, dependencies, renderers, effects).
            LoadReferences(activity.GetType().Assembly, new HashSet<string>());

            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        private static void LoadReferences(Assembly assembly, HashSet<string> loaded)
        {
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (loaded.Add(name.FullName))
                {
                    LoadReferences(Assembly.Load(name), loaded);
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
