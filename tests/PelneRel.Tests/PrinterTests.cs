/*
 * Runs each printer driver against the controls and native library in the stubs folder and checks
 * the journal they write. Print stores fresh settings with the chosen protocol and connection,
 * builds the driver from them, connects and prints; the assertions then search Env.JournalText for
 * the frames or calls sent.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace PelneRel.Tests
{
    /// <summary>
    /// The printer drivers against their stand-ins, handed a receipt as the printing job hands it:
    /// Connect, then PrintReceipt.
    /// </summary>
    public class PrinterTests
    {
        /// <summary>
        /// change runs after protocol and connection are set, so a test can override them and other
        /// options; Connect is asserted so a failed connection is not mistaken for a failed print.
        /// </summary>
        private static async Task<(int ret, string id)> Print(string protocol, Receipt receipt, string connection = "COM1", System.Action<UserSettings> change = null)
        {
            await Env.FreshSettings(s =>
            {
                s.Protocol = protocol;
                s.Connection = connection;
                change?.Invoke(s);
            });
            UserSettings.CurrentSettings.SetPrinterImplementation();
            var printer = UserSettings.CurrentSettings.Printer;
            Assert.True(printer.Connect());
            return printer.PrintReceipt(receipt.Products, receipt);
        }

        /// <summary>
        /// The stub counters are static and shared by every test, so the expected number is read
        /// from the last "receipt closed, number N" line for that printer: "Posnet: receipt closed,
        /// number 3" gives 3.
        /// </summary>
        private static int LastClosedNumber(string printer) =>
            int.Parse(Regex.Matches(Env.JournalText, printer + @": .*receipt closed, number (\d+)").Cast<Match>().Last().Groups[1].Value);

        [Theory]
        [InlineData("Posnet", "COM1")]
        [InlineData("Posnet", "127.0.0.1:6666")]
        [InlineData("Elzab", "com2")]
        [InlineData("Thermal", "COM3")]
        public async Task Each_driver_prints_a_receipt_and_returns_the_printers_number(string protocol, string connection)
        {
            var (ret, id) = await Print(protocol, Env.SampleReceipt(), connection);

            Assert.Equal(1, ret);
            // Only the part of the id before any slash is compared with that number.
            Assert.Equal(LastClosedNumber(protocol), int.Parse(id.Split('/')[0]));
            Assert.Contains("Kubek", Env.JournalText);
            // The Thermal control logs its connection as "open", so it is renamed before the
            // check.
            Assert.Contains(protocol + ": connect", Env.JournalText.Replace("Thermal: open", "Thermal: connect"));
        }

        [Theory]
        [InlineData("Gotówka", "trpayment ty0 | wa1950")]
        [InlineData("Karta płatnicza", "trpayment ty2 | wa1950")]
        [InlineData("Przelew", "trpayment ty6 | wa1950 | naPrzelew")]
        public async Task Posnet_sends_line_discount_receipt_discount_footer_and_payment_type(string payment, string paymentLine)
        {
            var receipt = Env.SampleReceipt(
                new Product { Name = "Kubek", Quantity = 2, Tax_rate = "23", Price_brutto = 1250, RebatePercentage = 10 },
                new Product { Name = "Rabat", Quantity = 1, Tax_rate = "23", Price_brutto = -300 });
            receipt.MetodaPlatnosci = payment;

            await Print("Posnet", receipt);

            var journal = Env.JournalText;
            // Posnet amounts are in hundredths: two Kubek at 1250 with 10% off (rp1000) make 2250,
            // and the Rabat line of -300 appears as the subtotal discount rw300, leaving 1950
            // paid; the journal shows tabs as " | ".
            Assert.Contains("trline naKubek | il2 | vt0 | pr1250 | rp1000", journal);
            Assert.Contains("trdiscntsubtot rd1 | rw300", journal);
            Assert.Contains("ftrcfg snZAM-1", journal);
            Assert.Contains(paymentLine, journal);
        }

        /// <summary>
        /// Cash and card go by type with an empty name; PayU goes as type 4 with its name.
        /// </summary>
        [Theory]
        [InlineData("gotówka", "payment 0  22.00")]
        [InlineData("karta", "payment 1  22.00")]
        [InlineData("PayU", "payment 4 PayU 22.00")]
        public async Task Thermal_sends_line_discount_receipt_discount_footer_and_payment_type(string payment, string paymentLine)
        {
            var receipt = Env.SampleReceipt(
                new Product { Name = "Kubek", Quantity = 2, Tax_rate = "8", Price_brutto = 1250, RebatePercentage = 10 },
                new Product { Name = "Rabat", Quantity = 1, Tax_rate = "8", Price_brutto = -50 });
            receipt.MetodaPlatnosci = payment;
            receipt.NrZamowienia = "ZAM-2026-12-13-0000000000001234567";

            await Print("Thermal", receipt, change: s => s.Stopka = 1);

            var journal = Env.JournalText;
            Assert.Contains("begin, 1 lines", journal);
            // Thermal amounts are in units: 2 × 12.50 = 25.00 with 10% off, less the 0.50 Rabat,
            // leaves 22.00 paid; 8% is the letter B, and the order number is cut to its first 30
            // characters between # marks.
            Assert.Contains("line 1: Kubek x 2 B 12.50 = 25.00, discount 10.00", journal);
            Assert.Contains("discount 0.50", journal);
            Assert.Contains("footer #ZAM-2026-12-13-000000000000123#", journal);
            Assert.Contains(paymentLine, journal);
        }

        [Fact]
        public async Task Elzab_sends_nip_receipt_discount_footer_and_payment_name()
        {
            var receipt = Env.SampleReceipt(
                new Product { Name = "Kubek", Quantity = 2, Tax_rate = "5", Price_brutto = 1250 },
                new Product { Name = "Ser", Quantity = 0.75m, Tax_rate = "5", Price_brutto = 4000 },
                new Product { Name = "Rabat", Quantity = 1, Tax_rate = "5", Price_brutto = -300 });
            receipt.NIP = "1234563218";

            await Print("Elzab", receipt, change: s => s.Stopka = 2);

            var journal = Env.JournalText;
            Assert.Contains("NIP 1234563218", journal);
            // Elzab gets 5% as rate 3, prices in hundredths and quantities with three decimals
            // (0.75 as 0.750); the -300 Rabat becomes a receipt discount of 300.
            Assert.Contains("line Kubek x 2 rate 3 price 1250", journal);
            Assert.Contains("line Ser x 0.750 rate 3 price 4000", journal);
            Assert.Contains("footer line 12: PAR/1", journal);
            Assert.Contains("footer line 2: Gotówka", journal);
            Assert.Contains("discount 300 type 1", journal);
        }

        [Theory]
        [InlineData("Posnet", "naKubek A")]
        [InlineData("Elzab", "line Kubek A x")]
        [InlineData("Thermal", "line 1: Kubek A x")]
        public async Task PTU_letter_is_added_to_the_name(string protocol, string line)
        {
            // With the sample receipt each protocol puts the letter A after the name.
            await Print(protocol, Env.SampleReceipt(), change: s => s.AddPtuLetter = true);

            Assert.Contains(line, Env.JournalText);
        }
    }
}
