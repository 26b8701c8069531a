/*
 * Drives MainForm's handlers and the Functions, SqliteDB and Log helpers on fresh settings. UI
 * tests run inside Ui.Run, trigger handlers by name with Ui.Call, wait with Ui.Until or Ui.Settle
 * for their asynchronous work and check dialog texts in Ui.Messages. Stored reads the settings row
 * back, so checks see what was saved rather than what is in memory.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PelneRel.Api.License;
using PelneRel.Database;
using PelneRel.Database.Models;
using Xunit;

namespace PelneRel.Tests
{
    /// <summary>
    /// The licence, application type, settings, logs and tray jobs, and the rules printing rests on.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Single throws unless the settings table holds exactly one row, so a test that leaves a
        /// second row fails here.
        /// </summary>
        private static async Task<UserSettings> Stored() => (await SqliteDB.ReadData<UserSettings>()).Single();

        [Fact]
        public void Licence_an_empty_key_is_refused_before_anything_is_saved()
        {
            Ui.Run(async () =>
            {
                // The stored key lets the last check show that refusing the empty key left the
                // saved value untouched.
                await Env.FreshSettings(s => s.LicenseKey = "stored-key");
                var form = await Ui.ShownMainForm();
                Ui.Field<TextBox>(form, "tLicenseKey").Text = "";

                Ui.Call(form, "bCheckLicense_Click");

                Assert.Equal(new[] { "Podaj klucz licencyjny!" }, Ui.Messages);
                Assert.Equal("stored-key", (await Stored()).LicenseKey);
            });
        }

        [Fact]
        public void Licence_without_an_answer_from_the_server_is_not_valid()
        {
            Assert.False(new LicenseApi().IsLicenseValid(ModulesEnum.PelneRelClassic));
        }

        [Fact]
        public void Choosing_Shoper_stores_it_hides_the_licence_and_unlocks_the_token()
        {
            Ui.Run(async () =>
            {
                await Env.FreshSettings();
                var form = await Ui.ShownMainForm();

                Ui.Field<ComboBox>(form, "cbAppType").SelectedItem = ApplicationType.Shoper;
                // Waiting until the token box is enabled lets the handler's work run before the
                // store is read.
                await Ui.Until(() => Ui.Field<TextBox>(form, "tToken").Enabled);

                Assert.Equal(ApplicationType.Shoper, (await Stored()).ApplicationType);
                Assert.False(Ui.Field<TextBox>(form, "tLicenseKey").Visible);
                Assert.False(Ui.Field<Button>(form, "bCheckLicense").Visible);
            });
        }

        [Fact]
        public void Settings_controls_store_their_values_and_an_address_without_a_port_is_refused()
        {
            using (var server = new ShopServer())
            {
                Ui.Run(async () =>
                {
                    await server.Settings(ApplicationType.Sellasist);
                    var form = await Ui.ShownMainForm();
                    Ui.Call(form, "bCheckToken_Click");
                    // The test waits for the settings group to be enabled after the token check
                    // against ShopServer before it changes any control.
                    await Ui.Until(() => Ui.Field<GroupBox>(form, "gbAllSettings").Enabled);

                    Ui.Field<ComboBox>(form, "cbFooter").SelectedValue = 1;
                    Ui.Field<NumericUpDown>(form, "nudInterval").Value = 9;
                    Ui.Field<ComboBox>(form, "cbPrinterProtocol").SelectedValue = "Thermal";
                    // With Thermal chosen the connection list holds a single entry; choosing Elzab
                    // next lets the value 1 be chosen and stored as ConnectionProtocol 1.
                    Assert.Single(Ui.Field<ComboBox>(form, "cbConnectionProtocol").Items);
                    Ui.Field<ComboBox>(form, "cbPrinterProtocol").SelectedValue = "Elzab";
                    Ui.Field<ComboBox>(form, "cbConnectionProtocol").SelectedValue = 1;
                    var address = Ui.Field<TextBox>(form, "tIpAddress");
                    address.Text = "127.0.0.1";
                    Ui.Call(form, "tIpAddress_Leave");
                    await Ui.Settle();
                    // The address without a port is refused with a message and not saved, so the
                    // connection read here is still COM1, as the tuple below expects.
                    var beforeGoodAddress = (await Stored()).Connection;
                    address.Text = "127.0.0.1:9100";
                    Ui.Call(form, "tIpAddress_Leave");
                    await Ui.Settle();

                    var stored = await Stored();
                    // Footer 1, interval 9, Elzab and connection type 1 were stored, and only the
                    // address with a port replaced COM1.
                    Assert.Equal((1, 9, "Elzab", 1, "COM1", "127.0.0.1:9100"),
                        (stored.Stopka, stored.Interwal, stored.Protocol, stored.ConnectionProtocol, beforeGoodAddress, stored.Connection));
                    Assert.StartsWith("Adres IP nie jest poprawny", Ui.Messages.Single());
                });
            }
        }

        [Fact]
        public void Logs_are_stored_only_when_logging_is_on_and_listed_newest_first()
        {
            Ui.Run(async () =>
            {
                await Env.FreshSettings(s => s.Logi = 1);
                Functions.Logs("first entry");
                Functions.Logs("second entry");
                // Only the in-memory setting changes, which is enough to keep the third entry out
                // of the store.
                UserSettings.CurrentSettings.Logi = 0;
                Functions.Logs("not stored");

                var logs = (await Log.GetLogsToFile(1000)).Select(l => l.Info).ToList();
                Assert.Equal(new[] { "second entry", "first entry" }, logs);

                var window = new LogsForm();
                window.Show();
                // The list view is the only control the form adds, hence Controls[0]; its items
                // load asynchronously, so the test waits for both, and SubItems[1] is the Info
                // column.
                var list = (ListView)window.Controls[0];
                await Ui.Until(() => list.Items.Count == 2);
                Assert.Equal("second entry", list.Items[0].SubItems[1].Text);
            });
        }

        [Fact]
        public async Task A_log_entry_that_cannot_be_stored_does_not_escape_to_the_program()
        {
            await Env.FreshSettings(s => s.Logi = 1);
            // Dropping the table makes the insert inside Functions.Logs fail.
            await SqliteDB.ExecuteSql("DROP TABLE Logs");
            var caller = new CallerContext();
            var previous = SynchronizationContext.Current;

            // An async void method registers with the current context at its start, reports its
            // end through OperationCompleted and posts an unhandled exception to it, so installing
            // CallerContext only around the call catches both.
            SynchronizationContext.SetSynchronizationContext(caller);
            Functions.Logs("lost entry");
            SynchronizationContext.SetSynchronizationContext(previous);

            // The wait is capped at five seconds; a null Error means the failure stayed inside
            // Logs.
            Assert.True(caller.Done.Wait(5000));
            Assert.Null(caller.Error);
        }

        /// <summary>
        /// The context an async void method hands its exception to; tells when the method is done.
        /// </summary>
        private sealed class CallerContext : SynchronizationContext
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public Exception Error;

            /// <summary>
            /// Runs each posted callback inline on the posting thread instead of queuing it,
            /// recording what it throws.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state)
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    Error = e;
                }
            }

            public override void OperationCompleted() => Done.Set();
        }

        [Fact]
        public void Minimising_hides_to_the_tray_and_a_double_click_restores()
        {
            Ui.Run(async () =>
            {
                await Env.FreshSettings(s => s.MinimizeToTray = true);
                // Without a window manager under Xvfb a shown window cannot be minimised, so the
                // window is minimised before it is shown and the handler is called as Resize would.
                var form = new MainForm { WindowState = FormWindowState.Minimized };
                var tray = Ui.Field<NotifyIcon>(form, "notifyIcon");

                Ui.Call(form, "MainForm_Resize");
                Assert.Equal((false, true), (form.Visible, tray.Visible));

                // A left-button event with a click count of 2, as a double click gives.
                Ui.Call(form, "notifyIcon_MouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                // Settle lets pending work from the handler run before the window state is read.
                await Ui.Settle();
                Assert.Equal((FormWindowState.Normal, false), (form.WindowState, tray.Visible));
            });
        }

        /// <summary>
        /// 1234563218 is the valid case; the others differ from it only in the last digit, by
        /// having nine digits or by a letter, and null is refused too.
        /// </summary>
        [Theory]
        [InlineData("1234563218", true)]
        [InlineData("1234563217", false)]
        [InlineData("123456321", false)]
        [InlineData("12345632A8", false)]
        [InlineData(null, false)]
        public void Nip_is_checked_by_length_digits_and_check_digit(string nip, bool valid)
        {
            Assert.Equal(valid, Functions.ValidateNip(nip));
        }
    }
}
