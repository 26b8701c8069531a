/*
 * Holds the program's settings as one row of the SQLite Settings table, mapped through
 * Dapper.Contrib, and shares them through the static CurrentSettings. ReadFromDatabase must run
 * first: it creates the database, loads the first row or inserts one with the property defaults,
 * and writes it back. When loading fails because a newer column is missing, it adds that column
 * and every later one, then reads again. SetPrinterImplementation, ConnectionProtocols and
 * SaveToDatabase all work on CurrentSettings rather than on the instance. The static dictionaries
 * map stored values to display labels for choice lists.
 */
using Dapper.Contrib.Extensions;
using PelneRel.Database;
using PelneRel.Database.Models;
using PelneRel.Printers;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelneRel
{
    [Table("Settings")]
    public class UserSettings
    {
        /// <summary>
        /// Null until ReadFromDatabase has run. Every static helper here dereferences it.
        /// </summary>
        public static UserSettings CurrentSettings;

        /// <summary>
        /// Dapper.Contrib uses Id as the key, so UpdateData finds the row by it.
        /// </summary>
        [Key]
        public int Id { get; set; }

        public int ConnectionProtocol { get; set; }
        public bool MinimizeToTray { get; set; }
        public string ApiBaseUrl { get; set; }
        public string LicenseKey { get; internal set; }
        public bool AddPtuLetter { get; set; }
        public bool Always23Vat { get; set; }
        public bool DontUpdateNumberInOms { get; set; }
        public bool AddSkuToName { get; set; }
        public bool VatExempt { get; set; }
        public ApplicationType ApplicationType { get; set; }

        /// <summary>
        /// Not stored in the database. It is rebuilt from Protocol by SetPrinterImplementation.
        /// </summary>
        [Write(false)]
        public IPrinter Printer { get; set; }

        /// <summary>
        /// Reads and writes CurrentSettings, not this, so calling it on any instance changes the
        /// shared settings. A Protocol value not listed here leaves Printer unchanged.
        /// </summary>
        public void SetPrinterImplementation()
        {
            switch (CurrentSettings.Protocol)
            {
                case "Elzab":
                    CurrentSettings.Printer = new Elzab();
                    break;
                case "Posnet":
                    CurrentSettings.Printer = new Posnet();
                    break;
                case "Novitus":
                // Novitus and Thermal share the same Thermal implementation.
                case "Thermal":
                    CurrentSettings.Printer = new Thermal();
                    break;
            }
        }

        /// <summary>
        /// The initialisers below are the defaults stored when ReadFromDatabase inserts a new row.
        /// </summary>
        public string TokenAPI { get; set; } = "";
        public string Protocol { get; set; } = "Posnet";
        public string Connection { get; set; } = "COM1";
        public string SeriesId { get; set; } = "";
        public int FlowControl { get; set; } = 1;
        public string ComPortSpeed { get; set; } = "9600";
        /// <summary>
        /// The default 3 matches the last key in Footers.
        /// </summary>
        public int Stopka { get; set; } = 3;
        public int Interwal { get; set; } = 5;
        public string NazwaKasjera { get; set; } = "";
        public string NumerKasy { get; set; } = "";
        public int Logi { get; set; } = 1;
        public int NrWydruku { get; set; } = 1; //do druku fiskalnego
        public int ProductLength { get; set; } = 40; //szerokołc produktu na wydruku
        public bool NewDocsSellasist { get; set; } = true;
        public DateTime LastReceiptDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Each of these properties builds a new dictionary on every read. The keys are the values
        /// stored in the matching settings, and the values are the labels shown.
        /// </summary>
        [Write(false)]
        public static Dictionary<int, string> Footers => new Dictionary<int, string>
        {
            { 0, "Wyłączona" },
            { 1, "kod kreskowy = nr zamówienia" },
            { 2, "nr sys = numer paragonu" },
            { 3, "nr sys = nr zamówienia" }
        };

        [Write(false)]
        public static Dictionary<string, string> PrinterProtocols => new Dictionary<string, string>
        {
            { "Elzab", "Elzab" },
            { "Posnet", "Posnet" },
            { "Novitus", "Novitus" },
            { "Thermal", "Thermal" }
        };

        /// <summary>
        /// Queries the ports on each read, so the list reflects devices present at that moment.
        /// ToDictionary throws if the system reports the same port name twice.
        /// </summary>
        [Write(false)]
        public static Dictionary<string, string> SystemComPorts => SerialPort.GetPortNames()
            .ToDictionary(x => x, x => x);

        /// <summary>
        /// Kept as strings to match ComPortSpeed. The default "9600" is one of the keys.
        /// </summary>
        [Write(false)]
        public static Dictionary<string, string> ComPortsSpeed => "1200,2400,4800,9600,19200,38400,57600,115200".Split(',')
            .ToDictionary(x => x, x => x);

        [Write(false)]
        public static Dictionary<int, string> YesNoEntries => new Dictionary<int, string>
        {
            { 0, "Nie" },
            { 1, "Tak" }
        };

        /// <summary>
        /// For Thermal or Novitus only key 0 (COM/USB) is offered. Any other protocol, such as the
        /// default Posnet, also gets key 1 (TCP/IP). The keys match ConnectionProtocol.
        /// </summary>
        public static Dictionary<int, string> ConnectionProtocols()
        {
            if (new[] { "Thermal", "Novitus" }.Contains(CurrentSettings.Protocol))
                return new Dictionary<int, string>
                {
                    { 0, "COM/USB" }
                };

            return new Dictionary<int, string>
            {
                { 0, "COM/USB" },
                { 1, "TCP/IP" }
            };
        }


        /// <summary>
        /// The FlowControl default of 1 maps to Xon/Xoff.
        /// </summary>
        [Write(false)]
        public static Dictionary<int, string> FlowControls =>
            new Dictionary<int, string> { { 0, "brak" }, { 1, "Xon/Xoff" }, { 2, "Rts/CTS" } };
    

        public static async Task ReadFromDatabase()
        {
            try
            {
                await SqliteDB.CreateDBIfNotExist();
                // FirstOrDefault takes the first row, so any further rows are ignored.
                CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                if (CurrentSettings == null)
                {
                    await SqliteDB.InsertData(new UserSettings());
                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                }

                // The loaded object is written straight back by its Id.
                await SqliteDB.UpdateData(CurrentSettings);
            }


            catch (Exception ex)
            {
                // Each block matches the missing column's name in the exception message. The
                // columns were added in this order, so a missing column implies that every later
                // one is missing too. For example, a message naming VatExempt adds VatExempt and
                // NewDocsSellasist, then reads again.
                if (ex.Message.Contains("AddPtuLetter"))
                {
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD AddPtuLetter integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD Always23Vat integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD DontUpdateNumberInOms integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD AddSkuToName integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD VatExempt integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD NewDocsSellasist integer");

                    // After the schema change the row is read again, and a default row is inserted
                    // if the table was empty.
                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    if(CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());
                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                    }
                }
                if (ex.Message.Contains("Always23Vat"))
                {
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD Always23Vat integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD DontUpdateNumberInOms integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD AddSkuToName integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD VatExempt integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD NewDocsSellasist integer");

                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    if (CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());
                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                    }
                }
                if (ex.Message.Contains("DontUpdateNumberInOms"))
                {
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD DontUpdateNumberInOms integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD AddSkuToName integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD VatExempt integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD NewDocsSellasist integer");

                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    if (CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());
                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                    }
                }

                if (ex.Message.Contains("AddSkuToName"))
                {
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD AddSkuToName integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD VatExempt integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD NewDocsSellasist integer");

                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    if (CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());
                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    }
                }
                if (ex.Message.Contains("VatExempt"))
                {
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD VatExempt integer");
                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD NewDocsSellasist integer");

                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    if (CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());
                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                    }
                }
                if (ex.Message.Contains("NewDocsSellasist"))
                {

                    await SqliteDB.ExecuteSql("ALTER TABLE Settings ADD NewDocsSellasist integer");

                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    if (CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());
                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                    }
                }

                // Any other failure, such as a locked or unreadable file, that left no settings is
                // passed on rather than leaving CurrentSettings empty.
                if (CurrentSettings == null)
                {
                    // throw; passes on the original exception with its stack trace.
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes the shared CurrentSettings to the row matching its Id. It needs ReadFromDatabase
        /// to have set CurrentSettings first.
        /// </summary>
        public static async Task SaveToDatabase()
        {
            await SqliteDB.UpdateData(CurrentSettings);
        }
    }

}
