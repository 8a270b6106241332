/*
 * Holds a generic title and value pair that raises change notifications when either one differs
 * from its current value.
 */
using Prism.Mvvm;

namespace Evravan.Forms.ViewModels.Models
{
    public class NameValueItemModel<T> : BindableBase, INameValueItemModel
    {
        private string _title;
        public string Title { get => _title; set => SetProperty(ref _title, value); }

        private T _value;
        public T Value { get => _value; set => SetProperty(ref _value, value); }
    }
}
