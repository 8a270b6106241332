/*
 * Holds direct references to Prism, logging and options types so that the Xamarin linker keeps
 * their constructors when it trims unused code. The Preserve attribute keeps this class itself
 * from being removed. CreateLogger builds a console logger named after the calling object's
 * runtime type.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Console;
using Microsoft.Extensions.Options;
using Prism.Behaviors;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms.Internals;

namespace Evravan.Forms
{
    [Preserve]
    public class LinkerPleaseInclude

    {
        public void IncludePrismDefaultConstructors()
        {
            // The array is never read; it exists only so that each listed constructor is
            // referenced in compiled code. The null arguments just pick a constructor overload.
            var includes = new object[] {
                new ApplicationProvider(),
                new Prism.AppModel.ApplicationStore(),
                new EventAggregator(),
                new PageDialogService(null),
                new DeviceService(),
                new PageDialogService(null),
                new PageBehaviorFactory(),
                new ModuleCatalog(),
                new ModuleInitializer(null),
                new ModuleManager(null,null),
                new PageNavigationService(null, null, null),
                new LoggerFactory(),
                new Logger<object>(null),
                new ConsoleLoggerProvider(null),
                new ConsoleLoggerProvider(null, null),
                new ConsoleLoggerOptions(),
                new OptionsMonitor<object>(null, null, null),
                new OptionsFactory<object>(null, null,null),
                new ConfigureFromConfigurationOptions<object>(null),
                new OptionsCache<object>(),
                new OptionsManager<object>(null)
            };
        }

        public Microsoft.Extensions.Logging.ILogger CreateLogger()
        {
            // GetType() returns the runtime type, so in a derived class the logger category is the
            // derived type's full name.
            var logger = LoggerFactory.Create(builder =>
            {
                builder.AddConsole();
            }).CreateLogger(GetType().FullName);
            return logger;
        }
    }
}
