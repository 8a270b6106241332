/*
 * Bindable state for a gauge: its range, current value, unit and title. Each setter raises a
 * change notification only when the value differs, and nothing here keeps Value between Minimum
 * and Maximum.
 */
using Prism.Mvvm;

namespace Evravan.Forms.ViewModels.Models
{
    public class SpeedometerModel : BindableBase
    {
        private double _minimum;

        public double Minimum
        {
            get { return _minimum; }
            set { SetProperty(ref _minimum, value); }
        }

        private double _maximum;

        public double Maximum
        {
            get { return _maximum; }
            set { SetProperty(ref _maximum, value); }
        }

        private double _value;

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        private string _unit;

        public string Unit
        {
            get { return _unit; }
            set { SetProperty(ref _unit, value); }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

    }
}
