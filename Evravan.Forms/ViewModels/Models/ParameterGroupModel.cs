/*
 * Bindable holder for a parameter group's title and number. Setters raise a change notification
 * only on a new value, and ToString returns the title, so list controls that fall back to ToString
 * display it.
 */
using Prism.Mvvm;

namespace Evravan.Forms.ViewModels.Models
{
    public class ParameterGroupModel : BindableBase
    {
        private string _title;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private int _groupNumber;

        public int GroupNumber
        {
            get { return _groupNumber; }
            set { SetProperty(ref _groupNumber, value); }
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
