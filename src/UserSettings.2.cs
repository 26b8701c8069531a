/*
 * Holds the application's settings as one row of a SQLite table and keeps that row in the static
 * CurrentSettings. ReadFromDatabase must run first: it fills CurrentSettings, adds a default row
 * if the table is empty, and adds missing columns when the stored table lacks newer fields.
 * ConnectionProtocols and SetPrinterImplementation then read CurrentSettings.Protocol, and
 * SaveToDatabase writes the shared instance back. The static lookup dictionaries supply choice
 * lists and carry Write(false), which keeps them out of the stored columns.
 */
using Dapper.Contrib.Extensions;
using PelneRel.Database;
using PelneRel.Database.Models;
using PelneRel.Printers;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace PelneRel
{
    /// <summary>
    /// Dapper.Contrib maps this class to the Settings table, one column per writable property.
    /// </summary>
    [Table("Settings")]
    public class UserSettings
    {
        /// <summary>
        /// The database assigns Id when a row is inserted. For this reason ReadFromDatabase reads
        /// the row again after inserting instead of keeping the new object.
        /// </summary>
        [Key]
        public int Id { get; set; }

        public int ConnectionProtocol { get; set; }

        /// <summary>
        /// The initial values here become the stored defaults when ReadFromDatabase inserts a fresh
        /// UserSettings.
        /// </summary>
        public string TokenAPI { get; set; } = "";

        public bool MinimizeToTray { get; set; }

        public string ApiBaseUrl { get; set; }

        public string Protocol { get; set; } = "Posnet";

        public string Connection { get; set; } = "COM1";

        public string SeriesId { get; set; } = "";

        /// <summary>
        /// Holds a key of FlowControls, so the default 1 selects its middle entry.
        /// </summary>
        public int FlowControl { get; set; } = 1;

        /// <summary>
        /// Stored as a string so it matches a key of ComPortsSpeed directly.
        /// </summary>
        public string ComPortSpeed { get; set; } = "9600";

        /// <summary>
        /// Holds a key of Footers, and the default 3 selects its last entry.
        /// </summary>
        public int Stopka { get; set; } = 3;

        public int Interwal { get; set; } = 5;

        public string NazwaKasjera { get; set; } = "";

        public string NumerKasy { get; set; } = "";

        public string LicenseKey { get; internal set; }

        public int Logi { get; set; } = 1;

        public int NrWydruku { get; set; } = 1;

        public int ProductLength { get; set; } = 40;

        /// <summary>
        /// A newly created row records the moment the object was built.
        /// </summary>
        public DateTime LastReceiptDate { get; set; } = DateTime.Now;

        public bool AddPtuLetter { get; set; } = false;

        public bool Always23Vat { get; set; } = false;

        public bool DontUpdateNumberInOms { get; set; } = false;

        public bool AddSkuToName { get; set; } = false;

        public bool VatExempt { get; set; } = false;

        public bool NewDocsSellasist { get; set; } = false;

        public ApplicationType ApplicationType { get; set; }

        /// <summary>
        /// Each read builds a new dictionary, so a caller that changes the returned copy does not
        /// affect later reads.
        /// </summary>
        [Write(false)]
        public static Dictionary<int, string> Footers =>
            new Dictionary<int, string>
            {
                { 0, "Wyłączona" },
                { 1, "kod kreskowy = nr zamówienia" },
                { 2, "nr sys = numer paragonu" },
                { 3, "nr sys = nr zamówienia" }
            };

        [Write(false)]
        public static Dictionary<string, string> PrinterProtocols =>
            new Dictionary<string, string>
            {
                { "Elzab","Elzab" },
                { "Posnet","Posnet" },
                { "Novitus","Novitus" },
                { "Thermal","Thermal" },
            };
        /// <summary>
        /// Asks the system for serial port names on every read. When no ports exist, the dictionary
        /// is empty.
        /// </summary>
        [Write(false)]
        public static Dictionary<string, string> SystemComPorts =>
            SerialPort.GetPortNames().ToDictionary(x => x, x => x);

        /// <summary>
        /// Splitting the list gives eight entries, each with the same key and value, for example
        /// "9600" to "9600".
        /// </summary>
        [Write(false)]
        public static Dictionary<string, string> ComPortsSpeed =>
            $"1200,2400,4800,9600,19200,38400,57600,115200".Split(',').ToDictionary(x => x, x => x);

        [Write(false)]
        public static Dictionary<int, string> YesNoEntries =>
            new Dictionary<int, string>
            {
                { 0, "Nie" },
                { 1, "Tak" }
            };

        /// <summary>
        /// Needs CurrentSettings to be loaded. The protocol match is case-sensitive: "Novitus" or
        /// "Thermal" offers only key 0, while "Posnet" or "Elzab" also offers key 1.
        /// </summary>
        public static Dictionary<int, string> ConnectionProtocols()
        {
            if (new string[] { "Thermal", "Novitus" }.Contains(CurrentSettings.Protocol))
            {
                return new Dictionary<int, string> { { 0, "COM/USB" } };
            }
            else
            {
                return new Dictionary<int, string> { { 0, "COM/USB" }, { 1, "TCP/IP" } };
            }
        }

        [Write(false)]
        public static Dictionary<int, string> FlowControls =>
            new Dictionary<int, string>
            {
                { 0, "brak" },
                { 1, "Xon/Xoff" },
                { 2, "Rts/CTS" }
            };

        /// <summary>
        /// A single instance shared by the whole program. It is null until ReadFromDatabase
        /// succeeds.
        /// </summary>
        public static UserSettings CurrentSettings;

        /// <summary>
        /// Kept out of the table because it is an object built at run time by
        /// SetPrinterImplementation, not a stored value.
        /// </summary>
        [Write(false)]
        public IPrinter Printer { get; set; }

        /// <summary>
        /// Works on CurrentSettings rather than on the instance it is called on. "Novitus" and
        /// "Thermal" both get a Thermal object. Any other protocol leaves Printer as it was, which
        /// may be null.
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
                    CurrentSettings.Printer = new Thermal();
                    break;
                case "Thermal":
                    CurrentSettings.Printer = new Thermal();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the first stored row, inserting a default row when none exists, then writes the
        /// row back. A failure in any of these steps goes to the catch block.
        /// </summary>
        public static async Task ReadFromDatabase()
        {
            try
            {
                await SqliteDB.CreateDBIfNotExist();

                CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                if (CurrentSettings == null)
                {
                    await SqliteDB.InsertData(new UserSettings());

                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                }

                await SqliteDB.UpdateData(CurrentSettings);
            }
            catch (Exception ex)
            {
                // A message naming a missing column is matched against the newer fields, in the
                // order they are declared. Each branch adds the named column and every field
                // declared after it. For example, a message naming VatExempt adds VatExempt and
                // NewDocsSellasist, then reloads or inserts the row. More than one branch can run
                // if the message contains several names.
                if (ex.Message.Contains("AddPtuLetter"))
                {
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD AddPtuLetter integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD Always23Vat integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD DontUpdateNumberInOms integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD AddSkuToName integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD VatExempt integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD NewDocsSellasist integer");
                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                    if (CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());

                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    }
                }

                if (ex.Message.Contains("Always23Vat"))
                {
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD Always23Vat integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD DontUpdateNumberInOms integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD AddSkuToName integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD VatExempt integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD NewDocsSellasist integer");
                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                    if (CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());

                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    }
                }

                if (ex.Message.Contains("DontUpdateNumberInOms"))
                {
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD DontUpdateNumberInOms integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD AddSkuToName integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD VatExempt integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD NewDocsSellasist integer");
                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                    if (CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());

                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    }
                }

                if (ex.Message.Contains("AddSkuToName"))
                {
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD AddSkuToName integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD VatExempt integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD NewDocsSellasist integer");
                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                    if (CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());

                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    }
                }

                if (ex.Message.Contains("VatExempt"))
                {
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD VatExempt integer");
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD NewDocsSellasist integer");
                    CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();

                    if (CurrentSettings == null)
                    {
                        await SqliteDB.InsertData(new UserSettings());

                        CurrentSettings = (await SqliteDB.ReadData<UserSettings>()).FirstOrDefault();
                    }
                }

                if (ex.Message.Contains("NewDocsSellasist"))
                {
                    await SqliteDB.ExecuteSql($"ALTER TABLE Settings ADD NewDocsSellasist integer");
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
                    throw;
                }
            }
        }

        /// <summary>
        /// Updates the stored row whose key equals CurrentSettings.Id with every property not
        /// marked Write(false).
        /// </summary>
        public static async Task SaveToDatabase()
        {
            await SqliteDB.UpdateData(CurrentSettings);
        }
    }
}
