/*
 * Chooses a navigation list cell template by item type, testing image, switch and button items in
 * that order so the first match wins; every other item gets the multilink template.
 */
using Evravan.Forms.ViewModels.Models;
using Xamarin.Forms;

namespace Evravan.Forms.DataTemplateSelectors
{
	public class NavigationItemModelTemplateSelector : DataTemplateSelector
	{
        public DataTemplate ImageItemTemplate { get; set; }
        public DataTemplate SwitchItemTemplate { get; set; }
        public DataTemplate ButtonItemTemplate { get; set; }
        public DataTemplate MultilinkItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case ImageNavigationItemModel imageNavigationItem:
                    return this.ImageItemTemplate;
            }

            switch (item)
            {
                case SwitchNavigationItemModel switchNavigationItem:
                    return this.SwitchItemTemplate;
            }

            switch (item)
            {
                case ButtonNavigationItemModel buttonNavigationItem:
                    return this.ButtonItemTemplate;
            }

            // Reached by anything not matched above, including null, since a type pattern never
            // matches null.
            return this.MultilinkItemTemplate;
        }
    }
}
