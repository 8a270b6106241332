/*
 * Drives the app through its demo on a phone driver and checks parameter editing, unit choice,
 * service hours, censoring, dropdown items and unit texts. Each screen test starts afresh through
 * Demo, which enters demo mode and opens one menu page. Steps are text commands given to the
 * phone, and the screen is read back as text. Values the app wrote are read from the drive twin on
 * the main thread through Value. The rule tests call the helper service and the parameter factory
 * directly.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Evravan.Forms;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// Parameters, units and service on the demo data; then the rules they rest on: censoring,
    /// dropdown items and the unit a parameter is shown with.
    /// </summary>
    public class ParameterJobTests
    {
        /// <summary>
        /// Each call restarts the app through TestPhone.Start and waits for Next service on the
        /// home page with a wait of 30, since demo mode has to load first; then it taps the menu
        /// item named page.
        /// </summary>
        private static Phone.Phone Demo(string page)
        {
            var phone = TestPhone.Start();
            Assert.True(phone.WaitFor("Demo mode"), phone.Show());
            phone.Do("tap Demo mode");
            Assert.True(phone.WaitFor("Next service", 30), phone.Show());
            phone.Do("tap menu");
            Assert.True(phone.WaitFor(page), phone.Show());
            phone.Do("tap " + page);
            return phone;
        }

        /// <summary>The value the twin holds; to be read on the main thread.</summary>
        private static float Value(int index) => IoC.Get<IDriveControlTwin>().Parameter.FirstAsync().Wait()[index].ValueAct;

        [Fact]
        public void Numeric_parameter_is_edited_in_its_popup_which_refuses_bad_values()
        {
            var phone = Demo("Parameters");
            // 1.000 is the group and number shown in front of the first parameter; group 23 is not
            // listed here because it shows up only once expert mode is on.
            Assert.True(phone.WaitFor("1.000 Min frequency"), phone.Show());
            Assert.Contains("( Group 16 )", phone.Show());
            Assert.DoesNotContain("( Group 23 )", phone.Show());

            phone.Do("tap 20 Hz");
            Assert.True(phone.WaitFor("Range: 0 to 120 Hz"), phone.Show());
            // -500 lies below the range 0 to 120 Hz, so the popup shows Invalid value and disables
            // OK.
            phone.Do("type - 500");
            Assert.True(phone.WaitFor("Invalid value"), phone.Show());
            Assert.Contains("[OK] (disabled)", phone.Show());
            // 1-2 is not a number, so OK stays disabled.
            phone.Do("type - 1-2");
            Assert.Contains("[OK] (disabled)", phone.Show());
            // An empty entry is no error: the field shows its placeholder of 0 Hz and the message
            // goes away.
            phone.Do("type - ");
            Assert.True(phone.WaitFor("<: 0 Hz>"), phone.Show());
            Assert.DoesNotContain("Invalid value", phone.Show());
            phone.Do("type - 30");
            phone.Do("tap OK");

            // The popup is gone once Range: is no longer rendered; Value(0) then checks that 30
            // reached the twin and not just the screen.
            Assert.True(phone.WaitFor(() => !phone.Screen.Render().Contains("Range:") && phone.Screen.Render().Contains("30 Hz")), phone.Show());
            Assert.Equal(30, phone.OnMain(() => Value(0)));
        }

        [Fact]
        public void Dropdown_parameter_change_is_written_and_the_boost_switch_shows_in_group_5_only()
        {
            var phone = Demo("Parameters");
            Assert.True(phone.WaitFor("( Group 2 )"), phone.Show());
            phone.Do("tap Group 2");
            Assert.True(phone.WaitFor("( 3: MMC direction of rotation )"), phone.Show());
            // Boost is absent from group 2; it is looked for again in group 5 below.
            Assert.DoesNotContain("Boost", phone.Show());

            // A dropdown takes a choice once its subscription, made on a thread of its own, is in place.
            phone.Do("wait 1");
            phone.Do("tap 3: MMC direction of rotation");

            Assert.True(phone.WaitFor(": 3: MMC direction of rotation"), phone.Show());
            // Parameter 41, behind this dropdown, now holds 3, the number in front of the chosen
            // item's text.
            Assert.Equal(3, phone.OnMain(() => Value(41)));
            phone.Do("tap Group 5");
            Assert.True(phone.WaitFor("Boost"), phone.Show());
            Assert.Contains("(off)", phone.Show());
        }

        [Fact]
        public void Unit_change_is_written_and_shown_with_the_parameters_that_follow_it()
        {
            var phone = Demo("Units");
            // The last of the three dropdowns shows its choice once all items are in.
            Assert.True(phone.WaitFor($"PV2 unit{Environment.NewLine}: 0: bar"), phone.Show());

            // A dropdown takes a choice once its subscription, made on a thread of its own, is in place.
            phone.Do("wait 1");
            phone.Do("tap 1: psi");

            // psi is item 1, so the inlet pressure unit, parameter 103, turns to 1, and a pressure
            // in group 4 is then shown in psi.
            Assert.True(phone.WaitFor(() => Value(103) == 1), phone.Show());
            phone.Do("tap menu");
            phone.Do("tap Parameters");
            Assert.True(phone.WaitFor("( Group 4 )"), phone.Show());
            phone.Do("tap Group 4");
            Assert.True(phone.WaitFor("10 psi"), phone.Show());
        }

        [Fact]
        public void Service_shows_the_hours_and_a_new_next_service_changes_the_hours_left()
        {
            var phone = Demo("Service");
            // 3000 h is the next service and 2070 h the hours run, so 3000 − 2070 leaves 930 h;
            // with 4000 the hours left become 4000 − 2070 = 1930.
            Assert.True(phone.WaitFor("930 h"), phone.Show());
            Assert.Contains("2070 h", phone.Show());

            phone.Do("tap 3000 h");
            Assert.True(phone.WaitFor("Range: 0 to 100000 h"), phone.Show());
            phone.Do("type - 4000");
            phone.Do("tap OK");

            Assert.True(phone.WaitFor("1930 h"), phone.Show());
            Assert.Equal(4000, phone.OnMain(() => Value(152)));
        }

        [Fact]
        public void Censored_parameters_are_left_out_of_their_group()
        {
            var helper = new ObriTiaParameterHelperService(null);
            // IsCensored needs no app, so it runs on a helper built with null; each censored index
            // is checked beside a neighbour that is not, 164 by 165, 357 by 358 and 362 by 361.
            Assert.All(new[] { 165, 358, 361 }, i => Assert.True(helper.IsCensored(i)));
            Assert.All(new[] { 164, 357, 362 }, i => Assert.False(helper.IsCensored(i)));

            var phone = Demo("Parameters");
            Assert.True(phone.WaitFor("( Group 18 )"), phone.Show());
            phone.Do("tap Group 18");

            // The numbering keeps its gap: 164 is 18.036 and 166 is 18.038, so censoring drops the
            // row but not its place.
            Assert.True(phone.WaitFor("18.038 Parameter 166"), phone.Show());
            Assert.Contains("18.036 Parameter 164", phone.Show());
            Assert.DoesNotContain("Parameter 165", phone.Show());
        }

        [Fact]
        public void Dropdown_items_come_from_the_value_texts_and_values_without_a_text_are_left_out()
        {
            var phone = Demo("Parameters");
            // For these arguments the helper yields a pair for each value 0 to 3, with a null text
            // where the value has none.
            var items = phone.OnMain(() => IoC.Get<IParameterHelperService>().GetDropDownItemStrings(0, 3, 5).ToList().Wait());
            Assert.Equal(new[] { ((string)null, 0), ("1: Analog input 1", 1), (null, 2), ("3: MMI/PC", 3) }, items);

            var dropdown = phone.OnMain(() => IoC.Get<IParameterFactory>().CreateDropdownViewModel(
                IoC.Get<IDriveControlTwin>().Parameter.FirstAsync().Wait()[5]));

            // SelectedItem is set some time after the dropdown is created, so it is polled for
            // before anything is read.
            Assert.True(phone.WaitFor(() => dropdown.SelectedItem != null), phone.Show());
            // Only values 1 and 3, the ones with a text, become items.
            Assert.Equal(new[] { 1, 3 }, phone.OnMain(() => dropdown.Items.Select(x => x.Index).ToArray()));
            Assert.Equal(1, dropdown.SelectedItem.Index);
            // The dropdown is disposed on the main thread, where it was built.
            phone.OnMain(dropdown.Dispose);
        }

        [Fact]
        public void Unit_comes_from_the_unit_texts_the_chosen_pressure_unit_or_the_parameter()
        {
            var phone = Demo("Parameters");
            var helper = phone.OnMain(() => IoC.Get<IParameterHelperService>());
            // Unit builds a bare parameter with only an index and a unit text; 152 and 150 give h
            // and an empty text whatever text is passed, while for 200 int16 gives an empty text
            // and Hz passes through.
            string Unit(ushort index, string unit) => helper.GetPhyUnit(new Parameter { Index = index, PhyUnit = unit });
            // The set is waited on, so 144 is read after the outlet unit has changed.
            phone.OnMain(() => IoC.Get<IDriveControlTwin>().SetParameter(
                IoC.Get<IDriveControlTwin>().Parameter.FirstAsync().Wait()[106], Paraset.ActValue, 3).Wait());

            // 70 follows the inlet pressure unit (103, bar), 144 the outlet one (106, now mbar), 104 is mapped by the base rules.
            Assert.Equal(new[] { "h", "", "bar", "mbar", "bar", "", "Hz" }, phone.OnMain(() => new[]
            {
                Unit(152, "x"), Unit(150, "x"), Unit(70, "x"), Unit(144, "x"), Unit(104, "x"), Unit(200, "int16"), Unit(200, "Hz"),
            }));
        }
    }
}
