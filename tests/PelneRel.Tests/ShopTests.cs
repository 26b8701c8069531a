/*
 * Drives the program's Functions, PrintingJob and MainForm against a local shop server process,
 * covering token checks, receipt fetching, status reports and printing for Sellasist, Apilo and
 * Shoper. Each test first calls server.Settings, which rebuilds the settings database so it points
 * at that server's URL with a token for the chosen platform. The test then calls program code and
 * checks either the returned objects or the server's captured output, where the server logs each
 * report it receives. Reports are checked by polling server.Output with Ui.Until rather than
 * reading it once. Tests that build MainForm run inside Ui.Run so their controls live on the
 * shared UI thread.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using PelneRel.Api.Models;
using PelneRel.Database;
using PelneRel.Database.Models;
using Xunit;

namespace PelneRel.Tests
{
    /// <summary>
    /// The token, receipt and printing jobs against the shop platforms' stand-in.
    /// </summary>
    public class ShopTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own
        /// server process on its own port, and Dispose kills it afterwards.
        /// </summary>
        private readonly ShopServer server = new ShopServer();

        public void Dispose() => server.Dispose();

        [Theory]
        [InlineData(ApplicationType.Sellasist, "statuses")]
        [InlineData(ApplicationType.Apilo, "")]
        [InlineData(ApplicationType.Shoper, "getNewReceipts")]
        public async Task Token_is_accepted_and_a_wrong_one_refused(ApplicationType type, string checkPath)
        {
            await server.Settings(type);
            // A non-null result means the server accepted the stored token on checkPath; for Apilo
            // the empty path requests the base URL itself.
            Assert.NotNull(await Functions.API(checkPath, null, HttpMethod.Get, true));

            // Only the in-memory setting is changed, with no save, so the test expects the next
            // call to use the current token and to return null when the server refuses it.
            UserSettings.CurrentSettings.TokenAPI = "wrong";
            Assert.Null(await Functions.API(checkPath, null, HttpMethod.Get, true));
        }

        [Theory]
        [InlineData(true, "101 103", "102", 2500)]
        [InlineData(false, "201 203", "202", 250)]
        public async Task Sellasist_receipts_are_fetched_and_a_foreign_currency_suspended(bool newDocuments, string fetched, string suspended, int firstPrice)
        {
            // The InlineData rows show that NewDocsSellasist selects which sample set comes back:
            // receipts 101–103 when true and 201–203 when false.
            await server.Settings(ApplicationType.Sellasist, s => { s.NewDocsSellasist = newDocuments; s.SeriesId = "null"; });

            var receipts = await Functions.GetNewReceipts();

            // Of the three receipts on the server, the middle one is expected to be left out of
            // the result and reported as suspended, so only two are returned.
            Assert.Equal(fetched, string.Join(" ", receipts.Select(r => r.IdParagonu)));
            Assert.Single(receipts[0].Products);
            // Price_brutto is an integer here: 2500 for the first receipt of one sample set and
            // 250 for the other.
            Assert.Equal(firstPrice, receipts[0].Products[0].Price_brutto);
            Assert.Equal("1234563218", receipts[1].NIP);
            await Ui.Until(() => server.Output.Contains($"Sellasist receipt {suspended}: "));
            // The suspension report must carry print_suspended set to 1, with the currency error
            // text later in the same logged line.
            Assert.Matches($"Sellasist receipt {suspended}: .*\"print_suspended\": 1.*Zła waluta", server.Output);
            // A second fetch again yields exactly two receipts, so the suspended one stays out
            // while the unreported ones are offered again.
            Assert.Equal(2, (await Functions.GetNewReceipts()).Count);
        }

        [Fact]
        public async Task Apilo_receipt_is_fetched_with_its_payment_name()
        {
            await server.Settings(ApplicationType.Apilo, s => s.SeriesId = "5");
            // Payment names are loaded before the fetch, and the fetched receipt's MetodaPlatnosci
            // is expected to hold one of those names.
            await Functions.InitPaymentNames();

            var receipt = (await Functions.GetNewReceipts()).Single();

            Assert.Equal(("301", "Gotówka", "1234563218"), (receipt.IdParagonu, receipt.MetodaPlatnosci, receipt.NIP));
            Assert.Equal(5999, receipt.Products.Single().Price_brutto);
        }

        [Fact]
        public async Task Shoper_receipt_is_fetched()
        {
            await server.Settings(ApplicationType.Shoper);

            var receipt = (await Functions.GetNewReceipts()).Single();

            Assert.Equal(("401", "SH/401/2026"), (receipt.IdParagonu, receipt.NumerParagonu));
            // The 1.5m literal keeps the expected tuple's type as (int, decimal), so it matches
            // Quantity exactly; fractional quantities must pass through unchanged.
            Assert.Equal((3990, 1.5m), (receipt.Products.Single().Price_brutto, receipt.Products.Single().Quantity));
        }

        /// <summary>
        /// The two expected bodies differ only in the number field: when DontUpdateNumberInOms is
        /// true, the printed number 00077 is left out of the report.
        /// </summary>
        [Theory]
        [InlineData(false, "{\"number\": \"00077\", \"is_printed\": 1, \"print_suspended\": 0, \"comments\": \"\"}")]
        [InlineData(true, "{\"is_printed\": 1, \"print_suspended\": 0, \"comments\": \"\"}")]
        public async Task Sellasist_report_keeps_the_number_out_when_asked(bool keepOmsNumber, string report)
        {
            await server.Settings(ApplicationType.Sellasist, s => s.DontUpdateNumberInOms = keepOmsNumber);

            await Functions.SetReceipt(new Receipt { IdParagonu = "101", NumerParagonu = "00077" }, 1);

            await Ui.Until(() => server.Output.Contains("Sellasist receipt 101: "));
            // Contains is matched against the whole expected body, so field order, spacing and
            // values must match the server's log exactly.
            Assert.Contains("Sellasist receipt 101: " + report, server.Output);
        }

        [Theory]
        [InlineData(ApplicationType.Sellasist, "101")]
        [InlineData(ApplicationType.Apilo, "301")]
        [InlineData(ApplicationType.Shoper, "401")]
        public async Task A_refused_report_is_sent_again_while_printing_runs_and_given_up_once_it_stops(ApplicationType type, string id)
        {
            await server.Settings(type);
            var token = UserSettings.CurrentSettings.TokenAPI;
            // The server refuses this token, so the first report attempts fail.
            UserSettings.CurrentSettings.TokenAPI = "revoked";
            // A new, unstarted Timer is enough here: the test treats a non-null printReceiptTimer
            // as printing still running, which keeps SetReceipt retrying.
            MainForm.printReceiptTimer = new Timer();
            try
            {
                var reporting = Functions.SetReceipt(new Receipt { IdParagonu = id, NumerParagonu = "7" }, 1);
                // After about 1.5 s of refused attempts, the working token is put back so that a
                // later retry succeeds and the awaited task completes.
                await Task.Delay(1500);
                UserSettings.CurrentSettings.TokenAPI = token;
                await reporting;
                await Ui.Until(() => server.Output.Contains($"receipt {id}: "));
                Assert.Contains($"receipt {id}: ", server.Output);

                UserSettings.CurrentSettings.TokenAPI = "revoked";
                // With the timer null and the token refused again, SetReceipt must give up.
                // WhenAny returning reporting rather than the 5 s delay proves it finished first.
                MainForm.printReceiptTimer = null;
                reporting = Functions.SetReceipt(new Receipt { IdParagonu = id, NumerParagonu = "8" }, 1);
                Assert.Same(reporting, await Task.WhenAny(reporting, Task.Delay(5000)));
            }
            finally
            {
                // The timer is static, so it is reset in finally; otherwise later tests would
                // start with printing seen as running.
                MainForm.printReceiptTimer = null;
            }
        }

        [Fact]
        public async Task Apilo_report_is_sent_for_a_positive_id_only()
        {
            await server.Settings(ApplicationType.Apilo);

            // A negative id must produce no report. The second receipt's report is awaited so that
            // the absence of -301 is checked only after a later report has arrived.
            await Functions.SetReceipt(new Receipt { IdParagonu = "-301", NumerParagonu = "5" }, 1);
            await Functions.SetReceipt(new Receipt { IdParagonu = "302", NumerParagonu = "", Error = "Brak papieru" }, 0);

            await Ui.Until(() => server.Output.Contains("Apilo receipt 302: "));
            Assert.DoesNotContain("receipt -301", server.Output);
            // A status of 0 with an Error set is expected to go out as Apilo status 4, with an
            // empty number and the error text under preferences.message.
            Assert.Contains("Apilo receipt 302: {\"idExternal\": 302, \"number\": \"\", \"status\": 4, \"type\": 1, \"preferences\": {\"message\": \"Brak papieru\"}}", server.Output);
        }

        [Fact]
        public void Apilo_code_is_exchanged_for_tokens_that_replace_the_stored_ones()
        {
            Ui.Run(async () =>
            {
                await server.Settings(ApplicationType.Apilo);
                // An older token row is stored first; the exchange must replace it so that exactly
                // one Apilo row remains.
                await SqliteDB.InsertData(new OauthToken { AccessToken = "old", RefreshToken = "old", ApplicationType = ApplicationType.Apilo });
                var form = await Ui.ShownMainForm();
                Ui.Field<TextBox>(form, "tClientId").Text = "7";
                Ui.Field<TextBox>(form, "tClientSecret").Text = "apilo-secret";
                Ui.Field<TextBox>(form, "tAuthCode").Text = "apilo-code";
                Ui.Field<TextBox>(form, "tApiUrlOauth").Text = server.Url;

                Ui.Call(form, "bOauthLogin_Click");
                // tToken starts with the token that Settings stored, so a change in its text shows
                // the handler has put in the newly issued token.
                await Ui.Until(() => Ui.Field<TextBox>(form, "tToken").Text != "apilo-access");

                var stored = (await SqliteDB.GetTokensByAppType(ApplicationType.Apilo)).Single();
                // The new access token must be both stored in the database and made current, and
                // the client id and secret from the form must be saved with it.
                Assert.Equal((stored.AccessToken, "7", "apilo-secret"), (UserSettings.CurrentSettings.TokenAPI, stored.ClientId, stored.ClientSecret));
                Assert.True(stored.AccessTokenExpireAt > DateTime.Now.AddDays(20));
                // After login, the API base URL box is expected to take the address used for
                // OAuth.
                Assert.Equal(server.Url, Ui.Field<TextBox>(form, "tApiBaseUrl").Text);
                Assert.NotNull(await Functions.API("", null, HttpMethod.Get, true));
            });
        }

        [Fact]
        public void Apilo_login_at_an_address_without_a_scheme_warns_instead_of_failing()
        {
            Ui.Run(async () =>
            {
                await server.Settings(ApplicationType.Apilo);
                var form = await Ui.ShownMainForm();
                Ui.Field<TextBox>(form, "tClientId").Text = "7";
                Ui.Field<TextBox>(form, "tClientSecret").Text = "apilo-secret";
                Ui.Field<TextBox>(form, "tAuthCode").Text = "apilo-code";
                Ui.Field<TextBox>(form, "tApiUrlOauth").Text = server.Url.Substring("http://".Length);

                Ui.Call(form, "bOauthLogin_Click");
                // The error surfaces as a message box, which Ui's timer closes and records in
                // Messages, not as an exception.
                await Ui.Until(() => Ui.Messages.Count > 0);

                Assert.StartsWith("Błąd przy logowaniu", Ui.Messages.Single());
                // A failed login must leave the token that Settings stored unchanged.
                Assert.Equal("apilo-access", UserSettings.CurrentSettings.TokenAPI);
            });
        }

        [Fact]
        public void Token_check_refreshes_an_expiring_Apilo_token_and_lists_the_series()
        {
            Ui.Run(async () =>
            {
                await server.Settings(ApplicationType.Apilo, s => s.SeriesId = "5");
                // The access token expires in one day while the refresh token has thirty days
                // left, so the check is expected to refresh the access token.
                await SqliteDB.InsertData(new OauthToken
                {
                    AccessToken = "apilo-access", AccessTokenExpireAt = DateTime.Now.AddDays(1), RefreshToken = "apilo-refresh",
                    RefreshTokenExpireAt = DateTime.Now.AddDays(30), ClientId = "7", ClientSecret = "apilo-secret", ApplicationType = ApplicationType.Apilo
                });
                var form = await Ui.ShownMainForm();

                Ui.Call(form, "bCheckToken_Click");
                // The button's text changing to this value marks the end of a successful check.
                await Ui.Until(() => Ui.Field<Button>(form, "bCheckToken").Text == "Zmień token");

                Assert.NotEqual("apilo-access", (await SqliteDB.GetTokensByAppType(ApplicationType.Apilo)).Single().AccessToken);
                // SelectedItem is read through dynamic and its Value is compared. The stored
                // SeriesId of 5 is expected to select the series with this display value.
                Assert.Equal("Paragony Apilo", ((dynamic)Ui.Field<ComboBox>(form, "cbReciptSeries").SelectedItem).Value);
                // The server logs the refresh exchange separately, so the test waits for that line
                // rather than reading Output once.
                await Ui.Until(() => server.Output.Contains("refresh_token exchanged"));
                Assert.Contains("refresh_token exchanged", server.Output);
            });
        }

        [Fact]
        public void Token_check_lists_the_Sellasist_receipt_series_with_all_first()
        {
            Ui.Run(async () =>
            {
                await server.Settings(ApplicationType.Sellasist);
                var form = await Ui.ShownMainForm();

                Ui.Call(form, "bCheckToken_Click");
                await Ui.Until(() => Ui.Field<Button>(form, "bCheckToken").Text == "Zmień token");
                // The series list can fill after the button text changes, so it gets its own wait.
                await Ui.Until(() => Ui.Field<ComboBox>(form, "cbReciptSeries").Items.Count > 0);

                var series = Ui.Field<ComboBox>(form, "cbReciptSeries").Items.Cast<dynamic>().Select(i => (string)i.Value);
                // An all-series entry is expected first, followed by the server's single series.
                Assert.Equal("Wszystkie|Paragony sklep", string.Join("|", series));
                // A successful check enables the settings group.
                Assert.True(Ui.Field<GroupBox>(form, "gbAllSettings").Enabled);
            });
        }

        [Fact]
        public void Changed_token_is_checked_at_the_new_address_and_platform_and_printing_reports_there()
        {
            // The second server receives the changed address. The using block disposes it only
            // after Ui.Run has returned.
            using (var second = new ShopServer())
            {
                Ui.Run(async () =>
                {
                    // A printer protocol is set so that the print tick at the end has a printer
                    // implementation to use.
                    await server.Settings(ApplicationType.Sellasist, s => s.Protocol = "Posnet");
                    var form = await Ui.ShownMainForm();
                    var check = Ui.Field<Button>(form, "bCheckToken");
                    Ui.Call(form, "bCheckToken_Click");
                    await Ui.Until(() => check.Text == "Zmień token");

                    // After a successful check, another click lets the platform, token and address
                    // be edited before the third click checks them.
                    Ui.Call(form, "bCheckToken_Click");
                    Ui.Field<ComboBox>(form, "cbAppType").SelectedItem = ApplicationType.Shoper;
                    // Changing the platform starts handlers. Settle lets them finish before the
                    // token and address boxes are filled, so nothing they do to those boxes comes
                    // afterwards.
                    await Ui.Settle();
                    Ui.Field<TextBox>(form, "tToken").Text = "shoper-test-token";
                    Ui.Field<TextBox>(form, "tApiBaseUrl").Text = second.Url;
                    Ui.Call(form, "bCheckToken_Click");
                    await Ui.Until(() => check.Text == "Zmień token");

                    Assert.DoesNotContain("Token jest niepoprawny lub nieaktywny", Ui.Messages);
                    // The printer implementation is rebuilt from the current settings before the
                    // tick is run.
                    UserSettings.CurrentSettings.SetPrinterImplementation();
                    // The timer's tick handler is called directly with a null sender, with no
                    // timer running.
                    PrintingJob.Print(null, EventArgs.Empty);
                    // Reports reaching the second server show that printing uses the newly checked
                    // address and platform.
                    await Ui.Until(() => second.Output.Contains("Shoper receipt"));
                });
            }
        }

        [Fact]
        public void Printing_tick_prints_each_receipt_and_reports_the_printers_number_or_its_error()
        {
            Ui.Run(async () =>
            {
                // Two Ui.Run blocks each start from fresh settings: first Posnet with the
                // new-documents data, then Elzab with the other sample set.
                await server.Settings(ApplicationType.Sellasist, s => { s.SeriesId = "null"; s.Protocol = "Posnet"; });
                UserSettings.CurrentSettings.SetPrinterImplementation();

                PrintingJob.Print(null, EventArgs.Empty);
                // The test waits for the report on the last receipt and then checks the first one.
                await Ui.Until(() => server.Output.Contains("receipt 103"));

                // The number reported to the shop must equal the one the printer gave, which is
                // read from the printout journal.
                var number = Regex.Match(Env.JournalText, @"receipt closed, number (\d+)").Groups[1].Value;
                Assert.Contains($"Sellasist receipt 101: {{\"number\": \"{number}\", \"is_printed\": 1, \"print_suspended\": 0", server.Output);
                Assert.Equal("trnipset ni1234563218", Regex.Match(Env.JournalText, "trnipset.*").Value);
                // Exactly one journal line carries the NIP command, for the one printed receipt
                // that has a NIP.
                Assert.Single(Regex.Matches(Env.JournalText, "trnipset"));
            });

            Ui.Run(async () =>
            {
                await server.Settings(ApplicationType.Sellasist, s =>
                {
                    s.SeriesId = "null"; s.NewDocsSellasist = false; s.Protocol = "Elzab"; s.NumerKasy = "K1"; s.NazwaKasjera = "Jan";
                });
                UserSettings.CurrentSettings.SetPrinterImplementation();

                PrintingJob.Print(null, EventArgs.Empty);
                await Ui.Until(() => server.Output.Contains("receipt 203"));

                // With Elzab and the cashier settings, receipt 201 is reported with printed 0,
                // print_suspended 1 and some non-empty add_informations text.
                Assert.Matches("Sellasist receipt 201: .*\"printed\": 0, \"print_suspended\": 1, \"add_informations\": \".+\"", server.Output);
            });
        }
    }
}
