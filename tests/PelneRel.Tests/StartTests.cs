/*
 * Checks the settings lifecycle: MainForm showing the stored settings, a stored Shoper token being
 * checked when the form is shown, an unreadable database making ReadFromDatabase throw, settings
 * surviving a save and read, and an older Settings table being upgraded in place. Tests use Env to
 * delete or rebuild the database file. Before a read, they set UserSettings.CurrentSettings to
 * null so the values checked can only come from the database.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Data.Sqlite;
using PelneRel.Database;
using PelneRel.Database.Models;
using Xunit;

namespace PelneRel.Tests
{
    public class StartTests
    {
        [Fact]
        public void Shown_main_window_loads_the_stored_settings_into_its_controls()
        {
            Ui.Run(async () =>
            {
                // The settings are saved before the form exists, so the form can only get these
                // values by reading them when it is shown.
                await Env.FreshSettings(s =>
                {
                    s.ApplicationType = ApplicationType.Apilo;
                    s.TokenAPI = "stored-token";
                    s.ApiBaseUrl = "https://shop.test";
                });

                // ShownMainForm returns only once the platform box is bound and the started
                // handlers have had time to run.
                var form = await Ui.ShownMainForm();

                Assert.Equal("stored-token", Ui.Field<TextBox>(form, "tToken").Text);
                Assert.Equal("https://shop.test", Ui.Field<TextBox>(form, "tApiBaseUrl").Text);
                // SelectedItem is compared with the enum value itself, so the platform box's items
                // are expected to be ApplicationType values.
                Assert.Equal(ApplicationType.Apilo, Ui.Field<ComboBox>(form, "cbAppType").SelectedItem);
            });
        }

        [Fact]
        public void Shown_main_window_checks_a_stored_Shoper_token_without_a_licence_key_and_unlocks_the_settings()
        {
            using (var server = new ShopServer())
            {
                Ui.Run(async () =>
                {
                    await server.Settings(ApplicationType.Shoper);

                    var form = await Ui.ShownMainForm();

                    // Nothing is clicked: showing the form alone must check the stored token and
                    // enable the settings group.
                    await Ui.Until(() => Ui.Field<GroupBox>(form, "gbAllSettings").Enabled);
                    Assert.Equal("Zmień token", Ui.Field<Button>(form, "bCheckToken").Text);
                });
            }
        }

        [Fact]
        public async Task Settings_that_cannot_be_read_fail_the_read_instead_of_leaving_no_settings()
        {
            Env.DeleteDb();
            // A file that is not SQLite is put where the database is expected.
            File.WriteAllText(Env.DbFile, "not a database");
            // Clearing the current settings means a read that failed silently would leave them
            // null instead of raising the expected exception.
            UserSettings.CurrentSettings = null;

            await Assert.ThrowsAnyAsync<Exception>(UserSettings.ReadFromDatabase);
            // The broken file is removed again so later tests start from no database.
            Env.DeleteDb();
        }

        [Fact]
        public async Task Settings_are_stored_and_read_back()
        {
            await Env.FreshSettings(s =>
            {
                s.Protocol = "Elzab";
                s.Connection = "127.0.0.1:9100";
                s.VatExempt = true;
                s.NewDocsSellasist = false;
                s.ApplicationType = ApplicationType.Shoper;
            });
            // With the in-memory settings cleared, every asserted value has to come back from the
            // file.
            UserSettings.CurrentSettings = null;

            await UserSettings.ReadFromDatabase();

            var read = UserSettings.CurrentSettings;
            Assert.Equal(("Elzab", "127.0.0.1:9100", true, false, ApplicationType.Shoper),
                (read.Protocol, read.Connection, read.VatExempt, read.NewDocsSellasist, read.ApplicationType));
        }

        [Fact]
        public async Task An_older_settings_table_gets_the_later_columns_and_keeps_its_row()
        {
            Env.DeleteDb();
            // The current schema is created first; then Settings is replaced by an older column
            // set that lacks columns such as AddSkuToName, VatExempt and NewDocsSellasist, with
            // one row.
            await SqliteDB.CreateDBIfNotExist();
            using (var db = new SqliteConnection("Data Source=" + Env.DbFile))
            {
                db.Open();
                var command = db.CreateCommand();
                command.CommandText = "DROP TABLE Settings; CREATE TABLE Settings (Id INTEGER PRIMARY KEY AUTOINCREMENT, TokenAPI TEXT, " +
                    "Protocol TEXT, Connection TEXT, SeriesId TEXT, FlowControl INTEGER, ComPortSpeed TEXT, Stopka INTEGER, Interwal INTEGER, " +
                    "NazwaKasjera TEXT, NumerKasy TEXT, Logi INTEGER, NrWydruku INTEGER, ConnectionProtocol INTEGER, MinimizeToTray INTEGER, " +
                    "ProductLength INTEGER, ApplicationType INTEGER, ApiBaseUrl TEXT, LastReceiptDate TEXT, LicenseKey TEXT); " +
                    "INSERT INTO Settings (TokenAPI, Protocol, Connection, Interwal, ProductLength, Stopka, Logi, NazwaKasjera, NumerKasy, ComPortSpeed) " +
                    "VALUES ('old-token', 'Thermal', 'COM3', 7, 40, 3, 1, '', '', '9600');";
                command.ExecuteNonQuery();
            }

            // The read is expected to add the missing columns. The save that follows writes
            // AddSkuToName, which needs that column.
            await UserSettings.ReadFromDatabase();
            UserSettings.CurrentSettings.AddSkuToName = true;
            await UserSettings.SaveToDatabase();

            var rows = (await SqliteDB.ReadData<UserSettings>()).ToList();
            // A single row shows that the upgrade and the save updated the old row rather than
            // adding one.
            Assert.Single(rows);
            Assert.Equal(("old-token", "Thermal", 7, true), (rows[0].TokenAPI, rows[0].Protocol, rows[0].Interwal, rows[0].AddSkuToName));
        }
    }
}
