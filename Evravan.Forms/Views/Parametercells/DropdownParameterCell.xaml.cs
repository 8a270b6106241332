/*
 * Presents a DropdownParameterView (the XAML element DropdownView) as a list cell and exposes its
 * settings as bindable properties, so a view-model can bind to the cell rather than to the inner
 * view. Title, ItemSource and CanEdit travel one way: each has a changed callback that copies the
 * new value onto DropdownView. SelectedItem travels both ways through a binding that the
 * constructor sets up once InitializeComponent has created DropdownView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections;

namespace Evravan.Forms.Views.Parametercells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropdownParameterCell : CustomViewCell
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(propertyName: nameof(Title),
                                    returnType: typeof(string),
                                    declaringType: typeof(DropdownParameterCell),
                                    propertyChanged: TitlePropertyChanged,
                                    defaultValue: null);

        /// <summary>
        /// Xamarin.Forms calls this only when the stored value actually changes. Until Title is set
        /// to something other than null, DropdownView keeps its own title.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (DropdownParameterCell)bindable;
            view.DropdownView.Title = (string)newValue;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create(propertyName: nameof(ItemSource),
                                    returnType: typeof(IList),
                                    declaringType: typeof(DropdownParameterCell),
                                    propertyChanged: ItemSourcePropertyChanged);

        /// <summary>
        /// A null ItemSource is passed through as null, which clears the inner view's list instead
        /// of leaving the old items in place.
        /// </summary>
        private static void ItemSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (DropdownParameterCell)bindable;
            view.DropdownView.ItemSource = (IList)newValue;
        }

        public IList ItemSource
        {
            get => (IList)GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }

        /// <summary>
        /// There is no changed callback here. The value reaches DropdownView only through the
        /// binding made in the constructor, and the TwoWay default lets a choice made in the
        /// dropdown flow back to whatever is bound to this cell.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(propertyName: nameof(SelectedItem),
                                    returnType: typeof(object),
                                    declaringType: typeof(DropdownParameterCell),
                                    defaultBindingMode: BindingMode.TwoWay);

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// The default of true never raises the callback, so DropdownView keeps its own initial
        /// CanEdit until a different value is assigned here.
        /// </summary>
        public static readonly BindableProperty CanEditProperty =
            BindableProperty.Create(propertyName: nameof(CanEdit),
                                    returnType: typeof(bool),
                                    declaringType: typeof(DropdownParameterCell),
                                    defaultValue: true,
                                    propertyChanged: CanEditPropertyChanged);

        private static void CanEditPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (DropdownParameterCell)bindable;
            cell.DropdownView.CanEdit = (bool)newValue;
        }

        public bool CanEdit
        {
            get => (bool)GetValue(CanEditProperty);
            set => SetValue(CanEditProperty, value);
        }

        public DropdownParameterCell()
        {
            InitializeComponent();
            // The binding's source is this cell itself, given as the last argument, so it works
            // whatever the cell's BindingContext is. This line must follow InitializeComponent,
            // because DropdownView does not exist before that call.
            DropdownView.SetBinding(DropdownParameterView.SelectedItemProperty, new Binding("SelectedItem", BindingMode.TwoWay, null, null, null, this));
        }
    }
}
