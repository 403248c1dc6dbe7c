/*
 * Drives the administration client's stream-input editor and two of its event dialogs without
 * showing them, setting their controls and reading back what they report. The dialogs are built by
 * reflection from the client assembly, and their private controls are reached by field name. A
 * renamed type or field therefore fails the test with an exception. The editor tests pass a stored
 * property collection through the editor's load and retrieve calls. The dialog tests check whether
 * OK is enabled for group expressions and what the pattern tester's result label says.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using VideoOS.Transact.StreamInput;
using VideoOS.Transact.Webservice;
using Xunit;

namespace Transact.Tests
{
    /// <summary>
    /// The event dialogs and the stream-input editor of the administration client (001, 011),
    /// created but never shown: their controls are set and read as the user sets and reads them.
    /// </summary>
    public class EditorTests
    {
        /// <summary>
        /// Covers public and non-public instance members, so private control fields and non-public
        /// constructors are both reachable.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>The stream-input editor with the calls that EditConfigurationForm makes on load and on OK.</summary>
        private sealed class Editor : ConfigurationEditor
        {
            /// <summary>
            /// Loads stored into the controls, then clears Properties before retrieving, so the
            /// returned collection can only be what RetrieveProperties builds from the controls,
            /// not values carried over from stored.
            /// </summary>
            public NameValueCollection ShowAndRetrieve(NameValueCollection stored)
            {
                Properties = stored;
                ShowProperties();
                Properties = null;
                RetrieveProperties();
                return Properties;
            }
        }

        /// <summary>
        /// Reads an instance field by name; GetField yields null for an unknown name, so a renamed
        /// control ends the test with an exception.
        /// </summary>
        private static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, Members).GetValue(form);
        }

        /// <summary>
        /// Looks the dialog type up by name in the assembly that holds EventsControl, with
        /// throwOnError set so an unknown name throws; the arguments pick the constructor, which
        /// may be non-public.
        /// </summary>
        private static Form Dialog(string type, params object[] arguments)
        {
            return (Form)Activator.CreateInstance(typeof(VideoOS.Transact.ClientAdmin.EventsControl).Assembly.GetType("VideoOs.Transact.ClientAdmin." + type, true),
                Members, null, arguments, null);
        }

        [Fact]
        public void StoredMasksFiltersAndEncodingAreShownAndRetrievedUnchanged()
        {
            NameValueCollection stored = new NameValueCollection {
                { StreamInputConstants.STARTMASK_KEY, @"^RECEIPT \d+" }, { StreamInputConstants.STOPMASK_KEY, "^TOTAL" },
                { StreamInputConstants.ENCODING_KEY, "20127" }, { StreamInputConstants.ESCAPEFILTER_KEY, "1B,74,30;;0!0D,0A;;1" },
                { StreamInputConstants.SEARCHMETHOD_KEY, "RegularExpression" } };
            using (Editor editor = new Editor())
            {
                NameValueCollection retrieved = editor.ShowAndRetrieve(stored);

                // Only the stored keys are compared, so any further key the editor adds goes
                // unchecked.
                foreach (string key in stored.AllKeys)
                    Assert.Equal(stored[key], retrieved[key]);
            }
        }

        [Fact]
        public void AnUnknownEncodingAndMethodFallBackToUtf8AndWildcards()
        {
            using (Editor editor = new Editor())
            {
                NameValueCollection retrieved = editor.ShowAndRetrieve(new NameValueCollection {
                    { StreamInputConstants.ENCODING_KEY, "none" }, { StreamInputConstants.SEARCHMETHOD_KEY, "Soundex" },
                    { StreamInputConstants.STARTMASK_KEY, "RECEIPT*" } });

                // An encoding that is not a number and an unknown method are replaced by 65001 and
                // Wildcards, and the start mask passes unchanged. The escape filter was never
                // stored, yet it comes back as an empty string rather than missing.
                Assert.Equal("65001", retrieved[StreamInputConstants.ENCODING_KEY]);
                Assert.Equal("Wildcards", retrieved[StreamInputConstants.SEARCHMETHOD_KEY]);
                Assert.Equal("RECEIPT*", retrieved[StreamInputConstants.STARTMASK_KEY]);
                Assert.Equal("", retrieved[StreamInputConstants.ESCAPEFILTER_KEY]);
            }
        }

        [Theory]
        [InlineData("\"Voids\" AND NOT (\"Refunds\" OR \"Drawer\")", true)]
        [InlineData("\"Voids\" AND (\"Refunds\"", false)]
        [InlineData("\"Voids\" AND \"Nobody\"", false)]
        [InlineData("\"Voids\" OR", false)]
        public void EventGroupExpressionIsAcceptedOnlyWhenWellFormedOverExistingGroups(string expression, bool accepted)
        {
            // Three plain groups with empty combinations, for the expression to name.
            List<WSTransactEventGroup> groups = new List<WSTransactEventGroup>();
            foreach (string name in new[] { "Voids", "Refunds", "Drawer" })
                groups.Add(new WSTransactEventGroup { Name = name, EventGroupCombinationMatchDefinition = "" });
            using (Form dialog = Dialog("EventGroupForm", new List<string>(), new WSTransactEvent[0]))
            {
                // The constructor got an empty list and no events, so the groups are put into its
                // private field afterwards.
                dialog.GetType().GetField("_eventGroups", Members).SetValue(dialog, groups);
                // Name, address and the group radio button are set before the expression, so the
                // cases differ only in the expression typed last.
                Field<TextBox>(dialog, "_nameTextBox").Text = "Voids alone";
                Field<TextBox>(dialog, "_addressTextBox").Text = "127.0.0.1";
                Field<RadioButton>(dialog, "_eventGroupRadioButton").Checked = true;

                Field<TextBox>(dialog, "_eventGroupsMatchTextBox").Text = expression;

                // Known names with balanced parentheses enable OK. An unclosed parenthesis, the
                // unknown name Nobody or a trailing OR leave it disabled.
                Assert.Equal(accepted, Field<Button>(dialog, "_okButton").Enabled);
            }
        }

        [Theory]
        [InlineData("Simple", false, "void", "ITEM VOID 1.00", true)]
        [InlineData("Simple", true, "void", "ITEM VOID 1.00", false)]
        [InlineData("Exact", false, "TOTAL", "TOTAL 1.00", false)]
        [InlineData("Exact", false, "TOTAL (2)", "total (2)", true)]
        [InlineData("Wildcards", false, "RET*", "return 3", true)]
        [InlineData("Regex", false, "(", "(", false)]
        public void PatternTesterMatchesTheTestTextAsTheServerMatchesLines(string searchType, bool caseSensitive, string search, string text, bool matches)
        {
            // The label is compared with the client's own resource strings, so the test holds
            // whatever their wording.
            ResourceManager table = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", typeof(VideoOS.Transact.ClientAdmin.EventsControl).Assembly);
            using (Form dialog = Dialog("EventForm", new List<string>()))
            {
                // The search type is selected by its name, so the combo box must hold these
                // strings as items.
                Field<ComboBox>(dialog, "_searchTypeComboBox").SelectedItem = searchType;
                Field<CheckBox>(dialog, "_caseSensitiveCheckBox").Checked = caseSensitive;
                Field<TextBox>(dialog, "_searchStringTextBox").Text = search;

                // The test text is typed last, after search type, case and search string are in
                // place.
                Field<TextBox>(dialog, "_checkStringTextBox").Text = text;

                // Simple finds void in the line ignoring case, but not when case-sensitive. Exact
                // needs the whole line, so TOTAL misses TOTAL 1.00, while TOTAL (2) meets total
                // (2) with the parentheses taken literally. RET* meets return 3, and the invalid
                // regex ( reports no match.
                Assert.Equal(table.GetString(matches ? "EventMatch" : "EventNoMatch"), Field<Label>(dialog, "_checkResultLabel").Text);
            }
        }
    }
}
