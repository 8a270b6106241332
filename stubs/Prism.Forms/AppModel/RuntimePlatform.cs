// Stand-in for Prism (Prism.Forms): the RuntimePlatform enum.
namespace Prism.AppModel
{
    /// <summary>
    /// The names equal Xamarin.Forms' Device platform strings.
    /// </summary>
    public enum RuntimePlatform
    {
        Android,
        iOS,
        GTK,
        macOS,
        Tizen,
        UWP,
        WPF,
        Unknown
    }
}
