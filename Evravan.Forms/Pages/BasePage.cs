/*
 * Builds a shared page layout: an outer grid layers a three-row content grid under a popup layer
 * that starts hidden. The navigation bar goes in row 0, toasts are added to row 1, and page
 * content fills row 2. The bindable Content and NavigationBar properties route assigned views into
 * those slots through their change callbacks. When the page appears, it registers itself with the
 * current-page service and passes the event on to its view model.
 */
using Evravan.Forms.Services;
using Evravan.Forms.ViewModels;
using Evravan.Forms.Views;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Evravan.Forms.Pages
{
    public abstract class BasePage : ContentPage, Prism.Navigation.IDestructible, IToastPage, IPopupPage
    {
        private Grid BaseGrid { get; set; }

        private Grid Popup { get; set; }

        private ContentView PageContentView { get; set; }

        private ContentView NavigationView { get; set; }

        /// <summary>
        /// This hides ContentPage's Content property, so the change callback places the view inside
        /// PageContentView and leaves the page's root grid in place.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content),
            typeof(View),
            typeof(BasePage),
            null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: ContentPropertyChanged);

        public static readonly BindableProperty NavigationBarProperty = BindableProperty.Create(nameof(NavigationBar),
            typeof(View),
            typeof(BasePage),
            null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: NavigationBarPropertyChanged);

        protected BasePage() : base()
        {
            this.On<iOS>().SetUseSafeArea(true);

            // Row 1 is Auto, so it takes no height when it holds no toast.
            BaseGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                }
            };

            NavigationView = new ContentView();
            PageContentView = new ContentView();

            BaseGrid.Children.Add(NavigationView, 0, 0);
            BaseGrid.Children.Add(PageContentView, 0, 2);

            Popup = new Grid
            {
                IsVisible = false
            };

            // BaseGrid and Popup share the single cell, and Popup is added later, so the popup
            // layer draws on top of the page when it is visible.
            var mainGrid = new Grid
            {
                Children =
                {
                    BaseGrid,
                    Popup,
                },
            };

            // The base property must be used here, because the hiding Content property would put
            // the root grid into PageContentView.
            base.Content = mainGrid;
        }

        protected override void OnAppearing()
        {
            IoC.Get<ICurrentPageService>().Current = this;
            (BindingContext as BaseViewModel)?.OnAppearing();
            base.OnAppearing();
        }

        private static void ContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (BasePage)bindable;
            page.PageContentView.Content = (View)newValue;
        }

        /// <summary>
        /// Because this property uses new, code that holds the page as a ContentPage sets the root
        /// content instead and replaces the whole grid layout.
        /// </summary>
        public new View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        private static void NavigationBarPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (BasePage)bindable;
            page.NavigationView.Content = (View)newValue;
        }

        public View NavigationBar
        {
            get { return (View)GetValue(NavigationBarProperty); }
            set { SetValue(NavigationBarProperty, value); }
        }

        /// <summary>
        /// This only logs; derived pages can override it.
        /// </summary>
        public virtual void Destroy()
        {
            IoC.Get<ILogger>().LogDebug($"{GetType().Name} destoryed");
        }

        public virtual void AddToast(View toast)
        {
            // A repeated add is ignored. Different toasts all go into row 1 and overlap there.
            if (BaseGrid.Children.Contains(toast))
            {
                return;
            }

            BaseGrid.Children.Add(toast, 0, 1);
        }

        public virtual void RemoveToast(View toast)
        {
            if (!BaseGrid.Children.Contains(toast))
            {
                return;
            }

            BaseGrid.Children.Remove(toast);
        }

        public virtual void AddPopup(PopupContainer popup)
        {
            if (Popup.Children.Contains(popup))
            {
                return;
            }

            // More than one popup stacks in the same cell, with later popups on top.
            Popup.IsVisible = true;
            this.Popup.Children.Add(popup);
            popup.ShowDialog();
        }

        public virtual void RemovePopup(PopupContainer popup)
        {
            if (!Popup.Children.Contains(popup))
            {
                return;
            }

            popup.HideDialog();
            this.Popup.Children.Remove(popup);
            // The layer is hidden only after the last popup is removed, so it stays visible while
            // other popups remain.
            if (!Popup.Children.Any())
                Popup.IsVisible = false;
        }
    }
}
