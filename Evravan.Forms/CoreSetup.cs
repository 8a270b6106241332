/*
 * Fills the Prism container registry with a console logger, the converters, the shared services
 * and drive simulator, and pairs each view model with its page for navigation. Pages and view
 * models are found by scanning this assembly for non-abstract types whose names end in "Page" or
 * "PageViewModel". RegisterTypes also hooks a process-wide handler that logs unhandled exceptions
 * and passes them to the crash reporting service, resolving both services from IoC only when a
 * crash happens.
 */
using System;
using System.Linq;
using System.Reflection;
using Evravan.Forms.Converters;
using Evravan.Forms.Services;
using Microsoft.Extensions.Logging;
using Prism;
using Prism.Ioc;
using Xamarin.Forms.Internals;

namespace Evravan.Forms
{
    /// <summary>
    /// Abstract, so a subclass supplies the instance Prism calls; an override of the virtual
    /// RegisterTypes can add registrations around a call to the base method.
    /// </summary>
    public abstract class CoreSetup : IPlatformInitializer
    {
        public virtual void RegisterTypes(IContainerRegistry ioc)
        {
            // register container just in case a service requires it
            ioc.RegisterInstance<IContainerProvider>(IoC.Singleton);

            // register Logger
            var loggerFactory = LoggerFactory.Create(builder => { builder.AddConsole(); });

            // The logger category is the concrete subclass's full name, since GetType runs on the
            // derived instance.
            var logger = loggerFactory.CreateLogger(GetType().FullName);
            // CreateLogger returns ILogger, so the instance is registered under ILogger, which
            // OnUnhandledException later resolves.
            ioc.RegisterInstance(logger);

            // Pages are paired with view models before the service registrations below.
            FindAllPagesAndViewModelsAndRegisterThem(ioc);

            // converters
            ioc.Register<LanguageConverter>();
            ioc.Register<MapConverter>();
            ioc.Register<TimestampConverter>();

            // services
            ioc.RegisterSingleton<ISchedulerProvider, SchedulerProvider>();
            ioc.RegisterSingleton<ILanguageService, LanguageService>();
            ioc.RegisterSingleton<ICurrentPageService, CurrentPageService>();
            ioc.RegisterSingleton<IToastService, ToastService>();
            ioc.RegisterSingleton<IPopupService, PopupService>();
            ioc.RegisterSingleton<IIntervalService, IntervalService>();
            ioc.RegisterSingleton<IParameterFactory, ParameterFactory>();
            ioc.RegisterSingleton<IInputValidationFactory, InputValidationFactory>();
            ioc.RegisterSingleton<IErrorService, ErrorService>();
            ioc.RegisterSingleton<IDriveControlService, DriveControlService>();
            ioc.RegisterSingleton<IControllerTypeService, ControllerTypeService>();
            ioc.RegisterSingleton<IControlWarningService, ControlWarningService>();
            ioc.RegisterSingleton<IInveorFileService, InveorFileService>();
            ioc.RegisterSingleton<IZipService, ZipService>();
            ioc.RegisterSingleton<IScrambleService, ScrambleService>();
            ioc.RegisterSingleton<IDataSetService, DataSetService>();
            ioc.RegisterSingleton<IHeaderService, HeaderService>();
            ioc.RegisterSingleton<IInveorFileHelperService, InveorFileHelperService>();
            ioc.RegisterSingleton<ILangFileDeserializerService, LangFileDeserializerService>();
            ioc.RegisterSingleton<IProcessValueCalculatorService, ProcessValueCalculatorService>();
            ioc.RegisterSingleton<IExpertModeStatefulService, ExpertModeStatefulService>();

            // customer services
            ioc.RegisterSingleton<IParameterHelperService, ObriTiaParameterHelperService>();
            ioc.RegisterSingleton<IMachineStateService, ObriTiaMachineStateService>();
            ioc.RegisterSingleton<ICustomNavigationService, ObriTiaNavigationService>();
            ioc.RegisterSingleton<INavigationBuilderService, ObriTiaNavigationBuilderService>();
            // IProcessValueCalculatorService is also registered above; this registration names the
            // customer class.
            ioc.RegisterSingleton<IProcessValueCalculatorService, ObriTiaProcessValueCalculatorService>();

            // drive simulator
            ioc.RegisterSingleton<IDriveControlTwin, DriveControlTwin>();

            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        private void FindAllPagesAndViewModelsAndRegisterThem(IContainerRegistry ioc)
        {
            // Types ending in "PageViewModel" never end in "Page", so the two scans below yield
            // separate sets.
            var viewModels = typeof(CoreSetup)
                .Assembly.GetTypes()
                .Where(x => x.Name.EndsWith("PageViewModel", StringComparison.InvariantCulture))
                .Where(x => !x.IsAbstract)
                .ToArray();

            var pages = typeof(CoreSetup)
                .Assembly.GetTypes()
                .Where(x => x.Name.EndsWith("Page", StringComparison.InvariantCulture))
                .Where(x => !x.IsAbstract)
                .ToArray();

            // Each view model type is passed to IoC.SetType as both arguments.
            viewModels.ForEach(vm => IoC.SetType(vm, vm));

            // Looks up the two-type-argument generic LinkViewModelToView on the registry's
            // concrete runtime type; First throws if no such method exists.
            var linkGeneric = ioc.GetType().GetMethods().First(x =>
                x.Name == nameof(IoC.LinkViewModelToView) &&
                x.IsGenericMethod &&
                x.GetGenericArguments().Length == 2);

            pages.ForEach(p =>
            {
                // Pairing is by name prefix: page "HomePage" matches "HomePageViewModel". The
                // first match in GetTypes order wins, so "HomePageExtraPageViewModel" could be
                // chosen if listed earlier.
                var viewModel = viewModels.FirstOrDefault(x => x.Name.StartsWith(p.Name, StringComparison.InvariantCulture));

                // A page without a view model is still registered for navigation under its class
                // name.
                if (viewModel == null)
                {
                    IoC.Get<ILogger>().LogWarning("WARNING: No ViewModel found for " + p.FullName);
                    ioc.RegisterForNavigation(p, p.Name);
                    return;
                }

                var method = linkGeneric.MakeGenericMethod(p, viewModel);
                // Closes the generic method over the page and view model types, then invokes it
                // with the page's class name as the navigation key.
                method.Invoke(ioc, new object[] { p.Name });
            });
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var logger = IoC.Get<ILogger>();
            var firebaseService = IoC.Get<IFirebaseService>();

            logger.LogError($"UNHANDLED EXCEPTION (Terminating={e.IsTerminating}   Sender={sender})");

            // ExceptionObject is typed as object, so a thrown value that is not an Exception is
            // logged and reported through its ToString text instead.
            if (e.ExceptionObject is Exception exception)
            {
                logger.LogError(exception, "Unhandled exception!");
                firebaseService.ReportCrash(exception);
            }
            else
            {
                logger.LogError(e.ToString());
                firebaseService.LogCrash(e.ToString());
            }
        }
    }
}
