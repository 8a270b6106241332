// Stand-in for Prism (Prism.Forms): the Prism.Events namespace only; the app imports it but uses none of its types.
namespace Prism.Events
{
    /// <summary>
    /// A namespace exists only through a type, so this empty class keeps `using Prism.Events;`
    /// compiling without adding any public type.
    /// </summary>
    internal static class EventsNamespace
    {
    }
}
