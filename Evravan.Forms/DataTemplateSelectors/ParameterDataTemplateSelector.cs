/*
 * Gives drop-down parameter view models the dropdown template, and every other item, null
 * included, the popup template.
 */
using Evravan.Forms.ViewModels.Models;
using Xamarin.Forms;

namespace Evravan.Forms.DataTemplateSelectors
{
  public class ParameterDataTemplateSelector : DataTemplateSelector
  {
    public DataTemplate DropdownTemplate { get; set; }

    public DataTemplate PopupTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
      return item is DropDownParameterViewModel ? DropdownTemplate : PopupTemplate;
    }
  }
}
