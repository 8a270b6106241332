/*
 * Checks two converters and the popup view apart from any page: a number in converter text read
 * under a German culture, the text for a missing time, and child markup loaded into a popup.
 */
using System.Globalization;
using Evravan.Forms.Converters;
using Evravan.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// Rules of the converters and views that the pages are built from.
    /// </summary>
    public class ViewRulesTests
    {
        [Fact]
        public void Converters_read_a_decimal_point_on_a_comma_device_and_show_no_time_as_zero()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes a half as 0,5, yet 0.5 from true:0.5 must still be read; the culture is
            // put back in finally so later tests keep theirs.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(0.5, new MapConverter(null).Convert(true, typeof(double), "true:0.5;_:1"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal("00:00:00", new TimestampConverter(null).Convert(null, typeof(string), null, null));
        }

        [Fact]
        public void Child_markup_of_a_popup_becomes_its_dialog_content()
        {
            // The app is started so that Forms runs and the view can be built on the main thread.
            var phone = TestPhone.Start();
            View content = null;
            phone.OnMain(() => content = new PopupContainer().LoadFromXaml(
                "<PopupContainer xmlns=\"clr-namespace:Evravan.Forms.Views;assembly=Evravan.Forms\" xmlns:f=\"http://xamarin.com/schemas/2014/forms\"><f:Label Text=\"Inside\" /></PopupContainer>").DialogContent);

            Assert.Equal("Inside", Assert.IsType<Label>(content).Text);
        }
    }
}
