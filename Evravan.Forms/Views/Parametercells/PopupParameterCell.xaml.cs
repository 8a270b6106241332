/*
 * Presents a PopupParameterView (the XAML element PopupParameterViewForCellView) as a list cell.
 * It exposes Title, Value, ItemTappedCommand and CanEdit as bindable properties, and each one's
 * changed callback copies the new value onto the inner view. Nothing is bound back, so this cell's
 * properties never change because of something that happens inside the inner view. User
 * interaction reaches the view-model only through ItemTappedCommand. All the callbacks rely on
 * PopupParameterViewForCellView, which exists only after InitializeComponent has run in the
 * constructor.
 */
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views.Parametercells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupParameterCell : CustomViewCell
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(propertyName: nameof(Title),
                                    returnType: typeof(string),
                                    declaringType: typeof(PopupParameterCell),
                                    propertyChanged: TitlePropertyChanged,
                                    defaultValue: null);

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (PopupParameterCell)bindable;
            view.PopupParameterViewForCellView.Title = (string)newValue;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Value is a plain display string that goes one way only. The caller updates it, typically
        /// after the tapped command has done its work, and the callback pushes the new text to the
        /// inner view.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(propertyName: nameof(Value),
                                    returnType: typeof(string),
                                    declaringType: typeof(PopupParameterCell),
                                    propertyChanged: ValuePropertyChanged,
                                    defaultValue: null);

        private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (PopupParameterCell)bindable;
            view.PopupParameterViewForCellView.Value = (string)newValue;
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly BindableProperty ItemTappedCommandProperty =
            BindableProperty.Create(propertyName: nameof(ItemTappedCommand),
                                    returnType: typeof(ICommand),
                                    declaringType: typeof(PopupParameterCell),
                                    propertyChanged: ItemTappedCommandPropertyChanged);

        /// <summary>
        /// Each time the bound command changes, the inner view's command is replaced. Binding null
        /// clears it, so tapping no longer runs anything.
        /// </summary>
        private static void ItemTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (PopupParameterCell)bindable;
            var command = (ICommand)newValue;
            view.PopupParameterViewForCellView.ItemTappedCommand = command;
        }

        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        /// <summary>
        /// The default of true raises no callback, so the inner view keeps its own CanEdit until a
        /// different value is assigned.
        /// </summary>
        public static readonly BindableProperty CanEditProperty =
            BindableProperty.Create(propertyName: nameof(CanEdit),
                                    returnType: typeof(bool),
                                    declaringType: typeof(PopupParameterCell),
                                    defaultValue: true,
                                    propertyChanged: CanEditPropertyChanged);

        private static void CanEditPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (PopupParameterCell)bindable;
            cell.PopupParameterViewForCellView.CanEdit = (bool)newValue;
        }

        public bool CanEdit
        {
            get => (bool)GetValue(CanEditProperty);
            set => SetValue(CanEditProperty, value);
        }

        /// <summary>
        /// Unlike the dropdown cell, this constructor creates no binding. Syncing with the inner
        /// view happens only through the four property-changed callbacks.
        /// </summary>
        public PopupParameterCell()
        {
            InitializeComponent();
        }
    }
}
