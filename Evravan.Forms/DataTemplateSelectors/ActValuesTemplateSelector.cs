/*
 * Picks the cell template for a name/value item by its generic value type: string items get
 * StringTemplate, bool items get StatusTemplate, and any other item type throws an exception that
 * names the type.
 */
using Evravan.Forms.ViewModels.Models;
using System;
using Xamarin.Forms;

namespace Evravan.Forms.DataTemplateSelectors
{
    public class ActValuesTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StringTemplate { get; set; }
        public DataTemplate StatusTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case NameValueItemModel<string> stringItem:
                    return this.StringTemplate;
            }

            switch (item)
            {
                case NameValueItemModel<bool> stateItem:
                    return this.StatusTemplate;
            }

            throw new NotImplementedException($"No Template found for typ: {item.GetType()}");
        }
    }
}
