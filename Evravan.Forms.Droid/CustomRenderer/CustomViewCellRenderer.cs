/*
 * Gives each custom view cell a background layer filled with the cell's SelectedBackgroundColor,
 * set on the native view that the base renderer returns.
 */
using Android.Graphics;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Evravan.Forms.Droid.CustomRenderer;
using Evravan.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomViewCell), typeof(CustomViewCellRenderer))]

namespace Evravan.Forms.Droid.CustomRenderer
{
    public class CustomViewCellRenderer : ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Xamarin.Forms.Cell item, Android.Views.View convertView,
            ViewGroup parent, Context context)
        {
            // The cast throws for any cell that is not a CustomViewCell.
            var cell = (CustomViewCell) item;

            // This runs for new and recycled views alike, so the background is replaced on every
            // call.
            var nativeCell = base.GetCellCore(item, convertView, parent, context);
             nativeCell.Background = CreateBackground(cell.SelectedBackgroundColor.ToAndroid());
            return nativeCell;
        }

        private static LayerDrawable CreateBackground(Android.Graphics.Color color)
        {
            var colorDrawable = new ShapeDrawable();
            colorDrawable.Paint.Color = color;
            // The shape is marked with the pressed state, and the zero inset on the single layer
            // makes it cover the whole cell.
            colorDrawable.SetState(new[] {Android.Resource.Attribute.StatePressed});
 
            var drawables = new Drawable[] {colorDrawable};

            var layerDrawable = new LayerDrawable(drawables);
            layerDrawable.SetLayerInset(0, 0, 0, 0, 0);

            return layerDrawable;
        }
    }
}
