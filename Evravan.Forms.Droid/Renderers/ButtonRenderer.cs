/*
 * Recolors a custom button by state and drives its press feedback by hand. OnElementChanged takes
 * four color sets from the element's properties, subscribes the touch handler and applies the
 * current state. Touches and changes to IsEnabled or IsHighlighted then call UpdateColors, which
 * writes the chosen set back onto the element. Because the colors are written to the element
 * itself, its TextColor, BorderColor and BackgroundColor properties change as the state changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Evravan.Forms.Droid.Renderers;
using Evravan.Forms.Droid.Utils;
using Evravan.Forms.Styles;
using Evravan.Forms.Views;
using Xamarin.Forms;
using ButtonRenderer = Xamarin.Forms.Platform.Android.ButtonRenderer;

[assembly: ExportRenderer(typeof(Evravan.Forms.Views.Button), typeof(Evravan.Forms.Droid.Renderers.ButtonRenderer))]
namespace Evravan.Forms.Droid.Renderers
{
    /// <summary>
    /// Text, border and background colors for one button state.
    /// </summary>
    internal class ButtonColorCollection
    {
        public Color BorderColor {get;set;}
        public Color TextColor {get;set;}
        public Color BackgroundColor {get;set;}
    }
    
    public class ButtonRenderer : Xamarin.Forms.Platform.Android.ButtonRenderer
    {
        /// <summary>
        /// True between a Down and the following Up or Cancel.
        /// </summary>
        private bool _isPressed;
        /// <summary>
        /// One color set per button state, all null until OnElementChanged fills them.
        /// </summary>
        private readonly Dictionary<ButtonStates, ButtonColorCollection> _colorDic =
            new Dictionary<ButtonStates, ButtonColorCollection>();

        public ButtonRenderer(Context context) : base(context)
        {
            // Every state key exists from construction, so the indexer assignments later replace
            // entries instead of adding them.
            _colorDic.Add(ButtonStates.NotPressed, null);
            _colorDic.Add(ButtonStates.Pressed, null);
            _colorDic.Add(ButtonStates.NotEnabled, null);
            _colorDic.Add(ButtonStates.Highlited, null);
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;

            // Keeps the button text in the casing the element gives it.
            Control.SetAllCaps(false);

            // The cast throws if the element is not this project's Button.
            var button = (Views.Button) Element;
            // The disabled set keeps the normal background but uses DisabledColor for both text
            // and border.
            _colorDic[ButtonStates.NotEnabled] = new ButtonColorCollection
            {
                BackgroundColor = button.BackgroundColor,
                BorderColor = button.DisabledColor,
                TextColor = button.DisabledColor
            };
            _colorDic[ButtonStates.NotPressed] = new ButtonColorCollection
            {
                BackgroundColor = button.BackgroundColor,
                BorderColor = button.BorderColor,
                TextColor = button.TextColor
            };
            // The pressed set uses PressingColor for border and background alike.
            _colorDic[ButtonStates.Pressed] = new ButtonColorCollection
            {
                BackgroundColor = button.PressingColor,
                BorderColor = button.PressingColor,
                TextColor = button.PressingTextColor
            };
            _colorDic[ButtonStates.Highlited] = new ButtonColorCollection
            {
                BackgroundColor = button.HighlightBackgroundColor,
                BorderColor = button.HighlightBorderColor,
                TextColor = button.HighlightTextColor
            };
            
            // Touch is handled manually, so clicks are raised from the Up event below. The handler
            // is removed first, so a renderer reused for a new element adds it only once.
            Control.Touch -= Control_Touch;
            Control.Touch += Control_Touch;
            
            // Applies the state right away, so a button created disabled or highlighted shows
            // those colors before any touch.
            UpdateColors();
        }
        
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Pressing is tracked only through touch, so only these two properties need a recolor
            // here.
            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName ||
                e.PropertyName == Views.Button.IsHighlightedProperty.PropertyName)
                UpdateColors();
        }

        protected override void Dispose(bool disposing)
        {
            // The touch handler is removed before the base disposes the control; any exception
            // from base.Dispose is caught and dropped.
            if (Control != null)
            {
                Control.Touch -= Control_Touch;
            }

            try
            {
                base.Dispose(disposing);
            }
            catch
            {                
            }
        }

        private void Control_Touch(object sender, TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    // Move events are not handled, so sliding off the button keeps the pressed
                    // colors until the release or cancel.
                    _isPressed = true;
                    UpdateColors();
                    break;
                // On a 200-pixel-wide button, a release at x = 210 restores the colors but raises
                // no click.
                case MotionEventActions.Up:
                    _isPressed = false;
                    UpdateColors();
                    // The click is raised on release because this handler takes over the touch, and
                    // only when the release is on the button.
                    if (e.Event.GetX() >= 0 && e.Event.GetX() < Control.Width &&
                        e.Event.GetY() >= 0 && e.Event.GetY() < Control.Height)
                        Control.CallOnClick();
                    break;
                case MotionEventActions.Cancel:
                    // A parent such as a scroll view took over the touch: no release follows.
                    _isPressed = false;
                    UpdateColors();
                    break;
            }
        }

        private void UpdateColors()
        {
            var button = (Views.Button) Element;
            // The order sets priority: disabled beats pressed, pressed beats highlighted, and the
            // normal set is the fallback. For example, a highlighted button held down shows the
            // pressed colors.
            if (!button.IsEnabled)
            {
                button.TextColor = _colorDic[ButtonStates.NotEnabled].TextColor;
                button.BorderColor = _colorDic[ButtonStates.NotEnabled].BorderColor;
                button.BackgroundColor = _colorDic[ButtonStates.NotEnabled].BackgroundColor;
            }
            else if (_isPressed)
            {
                button.TextColor = _colorDic[ButtonStates.Pressed].TextColor;
                button.BorderColor = _colorDic[ButtonStates.Pressed].BorderColor;
                button.BackgroundColor = _colorDic[ButtonStates.Pressed].BackgroundColor;
            }
            else if (button.IsHighlighted)
            {
                button.TextColor = _colorDic[ButtonStates.Highlited].TextColor;
                button.BorderColor = _colorDic[ButtonStates.Highlited].BorderColor;
                button.BackgroundColor = _colorDic[ButtonStates.Highlited].BackgroundColor;
            }
            else
            {
                button.TextColor = _colorDic[ButtonStates.NotPressed].TextColor;
                button.BorderColor = _colorDic[ButtonStates.NotPressed].BorderColor;
                button.BackgroundColor = _colorDic[ButtonStates.NotPressed].BackgroundColor;
            }
        }
    }
}
