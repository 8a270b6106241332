/*
 * Draws a picker with a stroked border and a right-aligned icon, keeps its text on one ellipsized
 * line, and swaps in a disabled text color. OnElementChanged builds the background from
 * BorderDrawable and ImageDrawable, widens the right padding to fit the icon and records the
 * starting text color. Property changes then recolor on IsEnabled, and fill in the text when the
 * selected item is outside ItemsSource. The cast to CustomPicker means the renderer works only for
 * that element type.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using Evravan.Forms.Styles;
using Evravan.Forms.Utils;
using Evravan.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Picker = Xamarin.Forms.Picker;
using PickerRenderer = Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer;

namespace Evravan.Forms.Droid.CustomRenderer
{
    public class CustomPickerRenderer : PickerRenderer
    {
        private CustomPicker _element;
        private Color _oldTextColor;

        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // The cast happens before the null check, so a null element leaves _element null and
            // an element that is not a CustomPicker throws.
            _element = (CustomPicker) Element;

            if (Control == null || Element == null) return;

            Control.Background = AddPickerStyles(_element.Image);

            // The extra right padding is 20 dp for the icon width set in ImageDrawable plus a 5 dp
            // gap, so the text does not run under the icon.
            Control.SetPadding(Control.PaddingLeft, Control.PaddingTop,
                Control.PaddingRight + (int) this.Context.ToPixels(20) + (int) this.Context.ToPixels(5),
                Control.PaddingBottom);

            Control.SetSingleLine();
            Control.Ellipsize = TextUtils.TruncateAt.End;

            // UpdateDisabledColors restores this captured color when the picker is enabled again.
            _oldTextColor = Element.TextColor;
            UpdateDisabledColors();
        }

        private Drawable AddPickerStyles(string imagePath)
        {
            var drawables = new Drawable[] {BorderDrawable(), ImageDrawable(imagePath)};

            var layerDrawable = new LayerDrawable(drawables);
            layerDrawable.SetLayerInset(0, 0, 0, 0, 0);

            return layerDrawable;
        }

        private ShapeDrawable BorderDrawable()
        {
            var border = new ShapeDrawable();
            border.Paint.Color = _element.BorderColor.ToAndroid();
            var padding = (int) this.Context.ToPixels(12);
            // Horizontal padding is 12 dp converted to pixels; vertical padding is 10 raw pixels.
            border.SetPadding(padding, 10, padding, 10);
            border.Paint.AntiAlias = true;
            border.Paint.SetStyle(Paint.Style.Stroke);
            border.Paint.StrokeWidth = 5f;
            return border;
        }

        private BitmapDrawable ImageDrawable(string imagePath)
        {
            // The image path without its extension must match a field name in Resource.Drawable; a
            // missing field makes GetField return null and the next call throw.
            var resName = System.IO.Path.ChangeExtension(imagePath, null);

            var drawableId = (int)typeof(Resource.Drawable).GetField(resName).GetValue(null);
            
            var drawable = ContextCompat.GetDrawable(Context, drawableId);
            var bitmap = ((BitmapDrawable) drawable).Bitmap;


            var maxWidth = (int) this.Context.ToPixels(20);
            // The height keeps the bitmap's aspect ratio at a 20 dp width: a 40x60 bitmap gives
            // 20/40*60 = 30 dp.
            var maxHeight =(int) this.Context.ToPixels(20d / bitmap.Width * bitmap.Height);

            var imgDrawable = new BitmapDrawable(Resources,
                Bitmap.CreateScaledBitmap(bitmap, maxWidth, maxHeight, true));
            imgDrawable.Gravity = GravityFlags.Right;

            return imgDrawable;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
                UpdateDisabledColors();
            else if (e.PropertyName == Picker.SelectedItemProperty.PropertyName)
                SetTextForNotChooseableItems();
        }

        private void UpdateDisabledColors()
        {
            if (!_element.IsEnabled)
                Control.SetTextColor(_element.DisabledTextColor.ToAndroid());
            else
                Control.SetTextColor(_oldTextColor.ToAndroid());
        }

        private void SetTextForNotChooseableItems()
        {
            if (Element?.ItemsSource != null)
            {
                if (Element?.SelectedItem != null && Control != null)
                {
                    var notContains = !Element.ItemsSource.Contains(Element.SelectedItem);

                    // Only an item missing from ItemsSource gets its ToString text written
                    // directly into the control.
                    if (notContains)
                    {
                        Control.Text = Element.SelectedItem.ToString();
                    }
                }
            }
        }
    }
}
