// Stand-in for Prism (Prism.Forms): ViewModelLocationProvider, which maps views to view models and creates them.
using System;
using System.Collections.Generic;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> ViewModelTypes = new Dictionary<string, Type>();

        private static Func<object, Type, object> _defaultViewModelFactory = (view, viewModelType) => Activator.CreateInstance(viewModelType);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory)
        {
            _defaultViewModelFactory = viewModelFactory;
        }

        /// <summary>
        /// The key is the view's full type name; registering the same view again replaces the
        /// earlier view model type.
        /// </summary>
        public static void Register(string viewTypeName, Type viewModelType)
        {
            lock (ViewModelTypes)
            {
                ViewModelTypes[viewTypeName] = viewModelType;
            }
        }

        /// <summary>
        /// Views without a registered view model, and factories that return null, leave the view
        /// untouched.
        /// </summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            Type viewModelType;
            lock (ViewModelTypes)
            {
                ViewModelTypes.TryGetValue(view.GetType().ToString(), out viewModelType);
            }

            if (viewModelType == null)
            {
                return;
            }

            var viewModel = _defaultViewModelFactory(view, viewModelType);
            if (viewModel != null)
            {
                setDataContextCallback(view, viewModel);
            }
        }
    }
}
