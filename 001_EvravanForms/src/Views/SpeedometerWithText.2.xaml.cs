using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeedometerWithText : ContentView
    {
        private Thickness minMarigin;
        private Thickness maxMarigin;

        public SpeedometerWithText()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Layout, including the base call, only runs when width and height differ by more than
            // 0 and less than 10. An exactly square size or a larger difference is ignored.
            if (Math.Abs(width - height) != 0 && Math.Abs(width - height) < 10)
            {
                base.OnSizeAllocated(width, height);
                SetMinMaxLabelMarigin();
            }
        }

        private void SetMinMaxLabelMarigin()
        {
            // Example: Height 100 gives marginVal 20 and scaledMargin 4, so the bottom margin is
            // 80 × (20 × 4) = 6400.
            var marginVal = Height / 5;

            double defaultHeight = 80;
            double scaledMargin = marginVal * 0.2; // using 20% of scale factor applied

            minMarigin = new Thickness(0, 0, 0, defaultHeight * (marginVal * scaledMargin));
            maxMarigin = new Thickness(0, 0, 0, defaultHeight * (marginVal * scaledMargin));
            Lbl_Min.Margin = minMarigin;
            Lbl_Max.Margin = maxMarigin;

            // The middle label only gets a margin when the middle mark is enabled.
            if ((bool)GetValue(MarkMiddleProperty))
            {
                Lbl_Middle.Margin = minMarigin;
            }
        }

        #region properties

        public String Unit
        {
            set
            {
                lblUnit.Text = value;
                // The unit label is hidden for null, empty or whitespace-only units.
                lblUnit.IsVisible = !string.IsNullOrWhiteSpace(value);
            }
        }

        public string Title
        {
            set { Lbl_Title.Text = value; }
        }

        /// <summary>
        /// Forwards the value to the inner gauge, updates the min label and recomputes the middle
        /// label.
        /// </summary>
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(propertyName: nameof(Minimum), returnType: typeof(double), declaringType: typeof(Speedometer), defaultValue: default(double), propertyChanged: (newBit, oldBit, newValue) => {(newBit as SpeedometerWithText).speedometer.Minimum = (double)newValue; (newBit as SpeedometerWithText).Lbl_Min.Text = Convert.ToString(newValue); UpdateMiddleValue((newBit as SpeedometerWithText)); });
        public double Minimum { set { SetValue(MinimumProperty, value); } }

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(propertyName: nameof(Maximum), returnType: typeof(double), declaringType: typeof(Speedometer), defaultValue: default(double), propertyChanged: (newBit, oldBit, newValue) => { (newBit as SpeedometerWithText).speedometer.Maximum = (double)newValue; (newBit as SpeedometerWithText).Lbl_Max.Text = Convert.ToString(newValue); UpdateMiddleValue((newBit as SpeedometerWithText)); });
        public double Maximum { set { SetValue(MaximumProperty, value); } }

        /// <summary>
        /// Only the inner gauge is updated, which raises its ValueChanged.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(propertyName: nameof(Value), returnType: typeof(double), declaringType: typeof(Speedometer), defaultValue: default(double),propertyChanged:(bindable,oldValue,newValue)=>(bindable as SpeedometerWithText).speedometer.Value = (double)newValue);
        public double Value { set { SetValue(ValueProperty, value); } }

        public static readonly BindableProperty MarkMiddleProperty =
            BindableProperty.Create(propertyName: nameof(MarkMiddle), returnType: typeof(bool), declaringType: typeof(Speedometer), defaultValue: true,propertyChanged:(bindabel,oldValue,newValue)=> (bindabel as SpeedometerWithText).speedometer.MarkMiddle = (bool)newValue);
        public bool MarkMiddle { set { SetValue(MarkMiddleProperty, value); } }
        #endregion

        #region private methods
        /// <summary>
        /// The label fields are null before InitializeComponent, and property defaults may be
        /// applied then.
        /// </summary>
        private static void UpdateMiddleValue(SpeedometerWithText control)
        {
            if (control.Lbl_Min != null && control.Lbl_Max != null && control.Lbl_Middle != null)
            {
                // Example: min 0 and max 100 give a middle label of "50".
                control.Lbl_Middle.Text = Convert.ToString(((double)control.GetValue(MaximumProperty) + (double)control.GetValue(MinimumProperty)) / 2);
                if ((bool)control.GetValue(MarkMiddleProperty))
                {
                    control.Lbl_Middle.Margin = control.minMarigin;
                }
            }
        }
        #endregion
    }
}
