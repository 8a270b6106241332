// Stand-in for Prism (Prism.Forms): EventToCommandBehavior, which runs a command when an event of the attached view fires.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// Attaches to views only (the app uses it on list views). It takes the binding context of its
    /// view, so that Command can bind to the view model. The command parameter is CommandParameter
    /// if set, otherwise the event args, passed through EventArgsConverter if there is one.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), propertyChanged: OnEventNameChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        /// <summary>
        /// Prism also has EventArgsParameterPath and EventArgsConverterParameter; this stub has
        /// neither, so the command parameter cannot be taken from a property path of the event
        /// args.
        /// </summary>
        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        private View _associatedObject;
        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IValueConverter EventArgsConverter
        {
            get { return (IValueConverter)GetValue(EventArgsConverterProperty); }
            set { SetValue(EventArgsConverterProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnAssociatedObjectBindingContextChanged;
            AddEventHandler();
        }

        protected override void OnDetachingFrom(View bindable)
        {
            RemoveEventHandler();
            bindable.BindingContextChanged -= OnAssociatedObjectBindingContextChanged;
            BindingContext = null;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            if (behavior._associatedObject == null)
            {
                return;
            }

            behavior.RemoveEventHandler();
            behavior.AddEventHandler();
        }

        private void OnAssociatedObjectBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _associatedObject.BindingContext;
        }

        private void AddEventHandler()
        {
            if (string.IsNullOrEmpty(EventName))
            {
                return;
            }

            _eventInfo = _associatedObject.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{_associatedObject.GetType().Name} has no event '{EventName}'.");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised));
            _handler = method.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(_associatedObject, _handler);
        }

        private void RemoveEventHandler()
        {
            if (_handler == null)
            {
                return;
            }

            _eventInfo.RemoveEventHandler(_associatedObject, _handler);
            _eventInfo = null;
            _handler = null;
        }

        /// <summary>
        /// Private in this stub, so a subclass cannot override it, unlike Prism, where it is
        /// protected virtual.
        /// </summary>
        private void OnEventRaised(object sender, EventArgs eventArgs)
        {
            var parameter = CommandParameter;
            if (parameter == null)
            {
                // The converter always gets null as its parameter, where Prism passes
                // EventArgsConverterParameter.
                parameter = EventArgsConverter == null
                    ? eventArgs
                    : EventArgsConverter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture);
            }

            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
