/*
 * Holds one language choice for a picker-style list, pairing a SupportedLanguage with its image
 * and title. Selected raises change notification, so the view can reflect which item is chosen.
 */
using Evravan.Forms.Services;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Evravan.Forms.ViewModels.Models
{
    public class LanguageItemModel : BindableBase
    {
        private SupportedLanguage _language;
        public SupportedLanguage Language { get => _language; set => SetProperty(ref _language, value); }

        private ImageSource _image;
        public ImageSource Image { get => _image; set => SetProperty(ref _image, value); }

        private string _title;
        public string Title { get => _title; set => SetProperty(ref _title, value); }

        private bool _selected;
        /// <summary>
        /// The model does not keep Selected exclusive across items; each item tracks only its own
        /// flag.
        /// </summary>
        public bool Selected { get => _selected; set => SetProperty(ref _selected, value); }
    }
}
