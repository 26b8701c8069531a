/*
 * Drives an Elzab fiscal printer through native functions of elzabdr.dll, declared here as StdCall
 * P/Invoke imports. Connect reads the connection setting as either a COM port name or an IPv4
 * host:port and opens the link. PrintReceipt then sends optional cashier and buyer NIP data and
 * opens a receipt. It adds one line per positive-priced product, writes footer and payment lines,
 * and closes the receipt with or without a total discount, returning a receipt/day identifier.
 * ConnectionNumber holds the return code of the last call that set it, with 0 meaning success.
 * GetPTU and GetPTULetter map tax-rate strings to the device's rate index and letter, and
 * PrintReceipt calls Disconnect in its finally block whether it succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Text;
using static PelneRel.Functions;
using static PelneRel.UserSettings;

namespace PelneRel.Printers
{
    /// <summary>
    /// Apart from ConnectionNumber, an instance holds no state; every device call goes through the
    /// static imports below.
    /// </summary>
    class Elzab : IPrinter
    {
        /// <summary>
        /// Starts at -1 and is overwritten by the init call in Connect and by ReceiptBegin, item
        /// and end calls in PrintReceipt, so afterwards it holds the last of those return codes
        /// rather than a handle.
        /// </summary>
        public int ConnectionNumber { get; set; } = -1;

        /// <summary>
        /// Metoda łączy z fiskalnikiem
        /// </summary>
        /// <returns>true / false</returns>
        public bool Connect()
        {
            // Any exception, including a FormatException from parsing ComPortSpeed or the port, is
            // logged and turned into false, so Connect never throws.
            try
            {
                // Accepts "COMn" in any letter case, where n has no leading zero, or
                // "a.b.c.d:port"; the IP pattern checks only digit counts, so each octet may be up
                // to three digits and the port up to five.
                var regexport = Regex.Match(CurrentSettings.Connection, @"^COM[1-9][0-9]*$", RegexOptions.IgnoreCase);
                var regexip = Regex.Match(CurrentSettings.Connection, @"^(?<host>(\d{1,3}(\.\d{1,3}){3})):(?<port>\d{1,5})$");

                // The same value is passed as the timeout to both init calls.
                int timeout = 5;
                if (regexport.Success)
                {
                    // Drops the three letters of "COM", in whatever case the match accepted.
                    ConnectionNumber = CommunicationInit(int.Parse(regexport.Value.Substring(3)), int.Parse(CurrentSettings.ComPortSpeed), timeout);
                }
                else if (regexip.Success)
                {
                    // The host string and the parsed port go to the TCP variant; the port fills
                    // the parameter declared as Szybkosc.
                    ConnectionNumber = CommunicationInit2(regexip.Groups["host"].Value, int.Parse(regexip.Groups["port"].Value), timeout);
                }
                else
                {
                    // An unrecognised setting reaches the catch below, is logged, and Connect
                    // returns false.
                    throw new Exception("Nieznana metoda połączenia z drukarką!");
                }
                // Only 0 from the init call counts as connected; any other code returns false
                // without a log entry.
                if (ConnectionNumber == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Logs comes from Functions through the using static directive.
                Logs("Elzab->Connect: " + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Połaczenie i dostęp do portu
        /// </summary>
        /// <param name="PortNo"></param>
        /// <param name="Speed">Wartość jednej z szybkości: 1200 , 2400 , 4800 , 9600 , 19200 , 38400 , 57600 , 115200</param>
        /// <param name="Timeout"></param>
        /// <returns>0 - powodzenie połączenia</returns>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CommunicationInit(int PortNo, int Speed, int Timeout);

        /// <summary>
        /// Called by Connect for the host:port form of the connection setting.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CommunicationInit2(string Port, int Szybkosc, int Timeout);

        /// <summary>
        /// Called only from Disconnect.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CommunicationEnd();

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReceiptConditions();

        /// <summary>
        /// PrintReceipt stores this result in ConnectionNumber and adds items only when it is 0.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReceiptBegin();

        /// <summary>
        /// Used for each positive-priced item; MP gives the number of decimal places carried by the
        /// integer Ilosc, and Cena is passed as an integer.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pReceiptItemEx(int Sprzed, string Nazwa, int Stawka, int Komunikat, int Ilosc, int MP, string Jedn, int Cena);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int pReceiptItem(int Sprzed, string Nazwa, int Stawka, int Komunikat, int Ilosc, int MP, string Jedn, int Cena, int* Wartosc);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int fillAdditionalReceiptBarcode(string text, int* remainingLines);

        /// <summary>
        /// Used with 0 when no whole-receipt discount applies.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReceiptEnd(int Disc);

        /// <summary>
        /// Used with the summed negative lines as RabatNarzut and type 1.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReceiptEndEx(int RabatNarzut, int TypRabatuNarzutu);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PrintSubtotal();

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int OpenDrawer(int Number);

        /// <summary>
        /// Called from PrintReceipt's catch block on any failure.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReceiptCancel();

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PrintControl(int BeforePrinting);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PrintResume();

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int DailyReport(int Unconditionally);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PeriodReport(int Fiscal, int yy1, int mm1, int dd1, int yy2, int mm2, int dd2);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LockedArticlesReport();

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int MonthlyReport(int Fiscal, int Year, int Month);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int NumberReport(int Fiscal, int FirstNumber, int LastNumber);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int ReceiptNumber(int* Number);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int DailyReportNumber(int* Number);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int WriteLineFeed(int Number);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PrinterStatusReport();

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int SetVAT(int* Ile, int A, int B, int C, int D, int E, int F, int G);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int ReadVAT(int* Ile, int* A, int* B, int* C, int* D, int* E, int* F, int* G);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ErasePayments();

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int EraseLines();

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pDeviceName(StringBuilder Name);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pSendPayment(int Number, string Name, int Total, int Rest);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pFillPayment(int Number, string Name, int Total, int Rest);

        /// <summary>
        /// The caller passes the address of a stack local for FreeLines, which is valid only for
        /// the duration of the call.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int pFillLines(int Number, string Line, int* FreeLines);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pDllVersion(StringBuilder Ver);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pDllAuthor(StringBuilder Auth);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pErrMessage(int Number, StringBuilder Message);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pCharsInArticleName(string Name);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pReadClock(StringBuilder Time);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pReadUniqueNumber(StringBuilder Number);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pReadTotal(StringBuilder Total);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pReadSelTotal(string Rate, StringBuilder Total);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern int pDisplayFP600(int Number, char* Caption);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ChangeTime(int Hour, int Minute); //Parameters: (Przymuje as godzin), (Przymuje as minut)

        // Akcept towaru
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PackageItem(int Param, int Number, int Quantity, int Price);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pControlPrintout(int Oper, string Name, int TaxRate);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetDebugMode();

        /// <summary>
        /// Returns the number directly rather than through a pointer; PrintReceipt pads it to five
        /// digits.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int xReceiptNumber();

        /// <summary>
        /// PrintReceipt adds one to this value and pads it to four digits.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int xDailyReportNumber();

        /// <summary>
        /// Sent before ReceiptBegin when both the register number and the cashier name are set.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pWriteECRCashierCode(int ECRCode, string CashierCode);

        /// <summary>
        /// Sent before ReceiptBegin whenever the receipt carries a NIP.
        /// </summary>
        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int pReceiptPurchaserNIP(string NIP);

        [DllImport("elzabdr.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int  ClearDebugMode();

        /// <summary>
        /// Metoda obsługująca drukowanie przekazanych produktów
        /// </summary>
        /// <param name="products"></param>
        /// <param name="receipt"></param>
        /// <returns>(1, "paragon_nr/dzien_nr") lub rzuca wyjątek</returns>
        public (int ret, string id) PrintReceipt(List<Product> products, Receipt receipt)
        {
            // Outcomes: (1, id) once the receipt is closed, (0, null) when ReceiptBegin returns
            // non-zero, or a rethrown exception after the receipt is cancelled.
            try
            {
                // Convert.ToInt32 throws on a non-numeric NumerKasy, which sends control to the
                // catch, so ReceiptCancel runs before any receipt has been opened. The return code
                // of pWriteECRCashierCode does not affect the flow.
                if (CurrentSettings.NumerKasy.Length > 0 && CurrentSettings.NazwaKasjera.Length > 0)
                {
                    pWriteECRCashierCode(Convert.ToInt32(CurrentSettings.NumerKasy), CurrentSettings.NazwaKasjera);
                }

                // Only null skips the NIP; an empty string is still sent.
                if (receipt.NIP != null)
                {
                    pReceiptPurchaserNIP(receipt.NIP);
                }

                // A non-zero result skips the whole body and returns (0, null), with Disconnect
                // still running in finally.
                this.ConnectionNumber = ReceiptBegin();
                int ret;
                if (this.ConnectionNumber == 0)
                {
                    // Both totals are kept in the same integer unit as Price_brutto.
                    decimal productsTotal = 0;
                    decimal rebateTotal = 0;
                    int linesremain;

                    // Names are shortened in place, so the caller's Product objects keep the
                    // edited names.
                    foreach (Product p in products)
                    {
                        // Example with ProductLength 20 and AddPtuLetter set: a 25-character name
                        // is cut to 20, then to 19, and since 19 is not below 18 the letter is
                        // appended directly, giving 20 characters.
                        if (p.Name.Length > CurrentSettings.ProductLength)
                        {
                            p.Name = p.Name.Substring(0, CurrentSettings.ProductLength);
                        }

                        if (CurrentSettings.AddPtuLetter)
                        {
                            // A 17-character name gets " B" for rate 8, giving 19 characters. An
                            // unknown rate makes GetPTULetter return "", so a short name ends in a
                            // bare space.
                            if (p.Name.Length > CurrentSettings.ProductLength - 1)
                            {
                                p.Name = p.Name.Substring(0, CurrentSettings.ProductLength - 1);
                            }
                            if (p.Name.Length < CurrentSettings.ProductLength - 2)
                            {
                                p.Name += " " + GetPTULetter(p.Tax_rate);
                            }
                            else
                            {
                                p.Name += GetPTULetter(p.Tax_rate);
                            }
                        }

                        // Items priced at zero are skipped entirely. Negative items are never sent
                        // as lines and only add to rebateTotal.
                        if (p.Price_brutto > 0)
                        {
                            // Quantity and price are passed as integers, so Price_brutto is
                            // expected in the smallest currency unit. A fractional quantity goes
                            // with three decimal places (MP): 0.75 is sent as 750.
                            int mp = p.Quantity % 1 == 0 ? 0 : 3;
                            // GetPTU returns "" for an unknown rate, so int.Parse throws and the
                            // receipt is cancelled. Convert.ToInt32 rounds a decimal half to even,
                            // so quantity 1.2345 becomes 1234.5 and is sent as 1234.
                            this.ConnectionNumber = ret = pReceiptItemEx(1, p.Name, int.Parse(GetPTU(p.Tax_rate)), 0, Convert.ToInt32(p.Quantity * (mp == 0 ? 1 : 1000)), mp, "", Convert.ToInt32(p.Price_brutto));
                            if (ret != 0)
                            {
                                // The message lists the item fields in frame-like two-letter form.
                                throw new Exception("Błąd pozycji: 'na" + p.Name + "\til" + p.Quantity.ToString() + "\tvt" + GetPTU(p.Tax_rate) + "\tpr" + p.Price_brutto.ToString() + "'");

                            }
                            // Example: 2 × 1299 adds 2598.
                            productsTotal += (p.Quantity * p.Price_brutto);
                        }
                        else if (p.Price_brutto < 0)
                        {
                            // A line of quantity 1 at -500 adds 500.
                            rebateTotal += (p.Quantity * Math.Abs(p.Price_brutto));
                        }
                    }

                    // The receipt number is cut to 32 characters on the caller's Receipt object
                    // before it may be used as a footer line.
                    if (receipt.NumerParagonu.Length > 32)
                    {
                        receipt.NumerParagonu = receipt.NumerParagonu.Substring(0, 32);
                    }
                    // Stopka chooses which reference goes into the footer. Case 1 sends the order
                    // number under code 17, case 2 the receipt number under 12, case 3 the order
                    // number under 12, and case 4 the order number under both 17 and 12. Any other
                    // value adds no footer line.
                    switch (CurrentSettings.Stopka)
                    {
                        case 1:
                            unsafe
                            {
                                ret = pFillLines(17, receipt.NrZamowienia, &linesremain);
                            }
                            break;
                        case 2:
                            unsafe
                            {
                                ret = pFillLines(12, receipt.NumerParagonu, &linesremain);
                            }
                            break;
                        case 3:
                            unsafe
                            {
                                ret = pFillLines(12, receipt.NrZamowienia, &linesremain);
                            }
                            break;
                        case 4:
                            unsafe
                            {
                                ret = pFillLines(17, receipt.NrZamowienia, &linesremain);
                            }
                            unsafe
                            {
                                ret = pFillLines(12, receipt.NrZamowienia, &linesremain);
                            }
                            break;
                    }

                    // The payment method is cut to 22 characters before it is sent under code 2.
                    if (receipt.MetodaPlatnosci.Length > 22)
                    {
                        receipt.MetodaPlatnosci = receipt.MetodaPlatnosci.Substring(0, 22);
                    }
                    unsafe
                    {
                        ret = pFillLines(2, receipt.MetodaPlatnosci, &linesremain);
                    }
                    // A discount is applied only when it lies strictly between 0 and the product
                    // total. With products at 2598 and rebates at 500, ReceiptEndEx(500, 1) is
                    // called. Rebates of 2598 or more close the receipt with ReceiptEnd(0), so the
                    // negative lines then leave no trace on the printout.
                    if (rebateTotal > 0 && rebateTotal < productsTotal)
                    {
                        this.ConnectionNumber = ret = ReceiptEndEx(Convert.ToInt32(rebateTotal), 1);
                        if (ret != 0)
                        {
                            throw new Exception("Błąd zakończenia: " + receipt.NumerParagonu + " (" + receipt.NrZamowienia + ")");
                        }
                    }
                    else
                    {
                        this.ConnectionNumber = ret = ReceiptEnd(0);
                        if (ret != 0)
                        {
                            throw new Exception("Błąd zakończenia: " + receipt.NumerParagonu + " (" + receipt.NrZamowienia + ")");
                        }
                    }
                    // Example: receipt 42 and daily counter 7 give "00042" and "0008", so the id
                    // is "00042/0008".
                    ret = xReceiptNumber();
                    string nn = ret.ToString("D5"); // numer paragonu
                    ret = xDailyReportNumber() + 1;
                    string dnn = ret.ToString("D4"); // numer dnia paragonu
                    string id = nn + "/" + dnn;
                    return (1, id);
                }
                // Reached only when ReceiptBegin returned non-zero; no exception is raised.
                return (0, null);
            }
            catch (Exception ex)
            {
                // ReceiptCancel runs for every failure, including ones raised before ReceiptBegin,
                // and throw; keeps the original stack trace for the caller.
                Logs("Elzab->PrintReceipt: " + ex.Message);
                ReceiptCancel();
                throw;
            }
            finally
            {
                // Runs after the return value has been produced and after a rethrow alike.
                Disconnect();
            }
        }
        /// <summary>
        /// Uses exact string matches, so "23.0" or a lowercase "a" fall to the default. The device
        /// indices run from 1 to 6 for letters A to F; "-1" and "-1.00" map to 5.
        /// </summary>
        public string GetPTU(string tax_rate)
        {
            switch (tax_rate)
            {
                case "23":
                case "23.00":
                case "A":
                    return "1";
                case "8.00":
                case "8":
                case "B":
                    return "2";
                case "5.00":
                case "5":
                case "C":
                    return "3";
                case "0.00":
                case "0":
                case "D":
                    return "4";
                case "-1":
                case "-1.00":
                case "E":
                    return "5";
                case "1.00":
                case "1":
                case "F":
                    return "6";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Uses the same keys as GetPTU but returns the letter itself; an unknown rate yields "".
        /// </summary>
        public string GetPTULetter(string tax_rate)
        {
            switch (tax_rate)
            {
                case "23":
                case "23.00":
                case "A":
                    return "A";
                case "8.00":
                case "8":
                case "B":
                    return "B";
                case "5.00":
                case "5":
                case "C":
                    return "C";
                case "0.00":
                case "0":
                case "D":
                    return "D";
                case "-1":
                case "-1.00":
                case "E":
                    return "E";
                case "1.00":
                case "1":
                case "F":
                    return "F";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Rozłączenie z fiskalnikiem
        /// </summary>
        public void Disconnect()
        {
            // The return code of CommunicationEnd is discarded.
            CommunicationEnd();
        }
    }
}
