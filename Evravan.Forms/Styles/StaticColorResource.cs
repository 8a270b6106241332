using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Styles
{
    /// <summary>
    /// XAML markup extension that gives the colour of the same name from <see cref="Colors"/>.
    /// </summary>
    [ContentProperty(nameof(Name))]
    public class StaticColorResource : IMarkupExtension<Color>
    {
        public string Name { get; set; }

        public Color ProvideValue(IServiceProvider serviceProvider) =>
            (Color)typeof(Colors).GetProperty(Name).GetValue(null);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
