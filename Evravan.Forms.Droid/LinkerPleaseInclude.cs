/*
 * Keeps Prism and Microsoft.Extensions types that are only created through reflection from being
 * stripped by the Android linker. The Preserve attribute keeps this class, and its method calls
 * each constructor with default arguments, which makes those constructors referenced. CreateLogger
 * likewise references the console logging setup.
 */
using Prism.AppModel;
using Prism.Behaviors;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;
using Prism.Services;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Console;
using System.Collections.Generic;

namespace Evravan.Forms.Droid
{
    [Xamarin.Forms.Internals.Preserve]
    public class LinkerPleaseInclude
    {
        public void IncludePrismDefaultConstructors()
        {
            // The array is never read. Only the constructor references matter, so entries can be
            // added here when another reflected type goes missing at run time.
            object[] part_obj = new object[]
            {
                new ApplicationProvider(),
                new ApplicationStore(),
                new EventAggregator(),
                new PageDialogService(default(IApplicationProvider)),
                new DeviceService(),
                new PageDialogService(default(IApplicationProvider)),
                new PageBehaviorFactory(),
                new ModuleCatalog(),
                new ModuleInitializer(default(IContainerExtension)),
                new ModuleManager(default(IModuleInitializer), default(IModuleCatalog)),
                new PageNavigationService(default(IContainerProvider), default(IApplicationProvider), default(IPageBehaviorFactory)),

                new Microsoft.Extensions.Logging.LoggerFactory(),
                new Logger<object>(default),
                new ConsoleLoggerProvider(default(IOptionsMonitor<ConsoleLoggerOptions>)),
                new ConsoleLoggerProvider(default(IOptionsMonitor<ConsoleLoggerOptions>), default(IEnumerable<ConsoleFormatter>)),
                new ConsoleLoggerOptions(),
                new OptionsMonitor<object>(default, default, default),
                new OptionsFactory<object>(default, default, default),
                new ConfigureFromConfigurationOptions<object>(default),
                new OptionsCache<object>(),
                new OptionsManager<object>(default)
            };
        }

        public Microsoft.Extensions.Logging.ILogger CreateLogger()
        {
            // The factory sends log output only to the console.
            var loggerFactory = LoggerFactory.Create(
                builder =>
                {
                    builder.AddConsole();
                });
            // The logger's category is the class's full name,
            // Evravan.Forms.Droid.LinkerPleaseInclude.
            var logger = loggerFactory.CreateLogger(this.GetType().FullName);
            return logger;
        }
    }
}
