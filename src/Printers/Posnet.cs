/*
 * Drives a Posnet fiscal printer through the AxPosnetLib ActiveX control, exchanging text frames
 * made of a request name and tab-separated parameters with two-letter keys. Connect creates the
 * control, opens a COM or TCP link chosen by the connection setting, and checks status frames
 * before reporting success. Frame is the only place that sends and polls, returning the answer
 * text or null on any failure. PrintReceipt validates each product, then sends transaction lines,
 * an optional buyer NIP and discount, the footer, the payment and the end frames. lvPosnet is
 * shared by all methods: Connect must create it before Frame or PrintReceipt runs, and Disconnect
 * disposes it at the end of each PrintReceipt.
 */
using System;
using System.Windows.Forms;
using AxPosnetLib;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static PelneRel.Functions;
using static PelneRel.UserSettings;

namespace PelneRel.Printers
{
    /// <summary>
    /// Instance state is ConnectionNumber and the lvPosnet control.
    /// </summary>
    class Posnet: IPrinter
    {
        /// <summary>
        /// Holds the result of ConnectCom or ConnectTcp; Connect goes on only for 0 or -5.
        /// </summary>
        public int ConnectionNumber { get; set; } = -1;
        /// <summary>
        /// Replaced by a new control on every Connect, and disposed by Disconnect.
        /// </summary>
        public AxPosnetLib.AxPosnetLib lvPosnet;

        /// <summary>
        /// Bezpośredne połączenie z fiskalnikiem
        /// </summary>
        /// <returns>true / false</returns>
        public bool Connect()
        {
            try
            {
                // CreateControl forces the ActiveX control to be created so its methods can be
                // called without placing it on a form.
                lvPosnet = new AxPosnetLib.AxPosnetLib();
                lvPosnet.CreateControl();

                // Accepts the same two forms as the Elzab class. The COM form passes the whole
                // "COMn" string together with the speed and the flow-control setting cast to
                // short.
                var regexport = Regex.Match(CurrentSettings.Connection, @"^COM[1-9][0-9]*$", RegexOptions.IgnoreCase);
                var regexip = Regex.Match(CurrentSettings.Connection, @"^(?<host>(\d{1,3}(\.\d{1,3}){3})):(?<port>\d{1,5})$");

                if (regexport.Success)
                {
                    ConnectionNumber = lvPosnet.ConnectCom(CurrentSettings.Connection, int.Parse(CurrentSettings.ComPortSpeed), (short)CurrentSettings.FlowControl);
                }
                else if (regexip.Success)
                {
                    ConnectionNumber = lvPosnet.ConnectTcp(regexip.Groups["host"].Value, int.Parse(regexip.Groups["port"].Value));
                }
                else
                {
                    throw new Exception("Nieznana metoda połączenia z drukarką!");
                }
                // Any other code throws with the control's error text; the catch logs it and
                // returns false.
                if (ConnectionNumber == 0 || ConnectionNumber == -5)
                {
                    // The "!sdev" answer must carry ds equal to "0" and qe equal to "T", otherwise
                    // Connect returns false.
                    string answer = Frame("!sdev", "");
                    if (answer == null)
                    {
                        return false;
                    }

                    string rstate = lvPosnet.GetParamValue(answer, "ds");
                    string flg = lvPosnet.GetParamValue(answer, "qe");
                    if (!rstate.Equals("0") || !flg.Equals("T"))
                    {
                        return false;
                    }
                    // The "strns" answer must carry to equal to "0".
                    answer = Frame("strns", "");
                    if (answer == null)
                    {
                        return false;
                    }

                    string fstate = lvPosnet.GetParamValue(answer, "to");
                    if (!fstate.Equals("0"))
                    {
                        return false;
                    }

                    // This answer only feeds the log; a null here does not fail the connection.
                    answer = Frame("getrealid", "");
                    if (answer != null)
                    {
                        Log(lvPosnet.GetParamValue(answer, "nm"), "Connect");
                    }

                    return true;
                }
                else
                {
                    throw new Exception(CurrentSettings.Connection + " | " + lvPosnet.GetErrText(ConnectionNumber));
                }

            }
            catch (Exception ex)
            {
                Logs("Posnet->Connect: " + ex.Message);
                lvPosnet.Dispose();
                return false;
            }
        }

        // ARGS: requestId, string requestParams: params[param1] = value1 [TAB] param2 = value2 ...
        public string Frame(string requestId, string requestParams)
        {
            // Every exception, whether from the device error code, a failed int.Parse or the
            // control itself, is logged and becomes null. Callers therefore see the same null for
            // a timeout, a device error and a rejected send.
            try
            {
                string answer = null;

                int res = lvPosnet.SendFrame(requestId, requestParams);
                // With Logi set to 1, the log line joins the parameters and result code with no
                // separator, for example "(trinit) bm00".
                if (CurrentSettings.Logi == 1)
                {
                    Log("(" + requestId + ") " + requestParams + res.ToString(), "Frame");
                }
                if (res == 0)  // returned OK
                {
                    // Loop waiting for the answer of WS (will be repeated 250 times with 20ms breaks)
                    // Total max time of waiting for the response == 5 s
                    for (int i = 0; i < 250; i++)
                    {
                        // Sleeping before each read means the first answer is taken 20 ms after
                        // sending.
                        System.Threading.Thread.Sleep(20); //20ms
                        answer = lvPosnet.ReceiveFrame();
                        if (CurrentSettings.Logi == 1)
                        {
                            Log(answer, "ReceiveFrame");
                        }

                        // A missing or non-numeric "@" or "?" value makes int.Parse throw, which
                        // the catch turns into null.
                        int respState = int.Parse(lvPosnet.GetParamValue(answer, "@"));
                        int fErrorCode = int.Parse(lvPosnet.GetParamValue(answer, "?"));

                        // A positive error code takes precedence over a positive state in the same
                        // answer.
                        if(fErrorCode > 0)
                        {
                            throw new Exception(fErrorCode.ToString());
                        }

                        // A state of 0 or less keeps polling.
                        if (respState > 0)
                        {
                            return answer; 
                        }
                    }
                    // Reached after all 250 polls without a positive state.
                    return null;
                }
                else
                {
                    // A non-zero SendFrame result returns null with no log entry unless Logi is 1.
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logs("ERR: Posnet->Frame: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Metoda obsługująca drukowanie przekazanych produktów
        /// </summary>
        /// <param name="products"></param>
        /// <param name="receipt"></param>
        /// <returns>(1, numer unikatowy paragonu) lub rzuca wyjątek</returns>
        public (int ret, string id) PrintReceipt(List<Product> products, Receipt receipt)
        {
            // Outcomes: (1, hn) on success, (-1, null) when the trinit or scnt answer is null, or
            // a rethrown exception after prncancel is sent.
            try
            {
                // Collects every blocked or unchecked item so each one is logged before printing
                // is aborted.
                bool stop = false;
                foreach (Product p in products)
                {
                    // The first pass changes names only for positive items, and the PTU letter is
                    // appended here once. Because names are edited in place, the second pass sees
                    // the suffixed name and does not append the letter again.
                    if (p.Price_brutto > 0)
                    {
                        if (p.Name.Length > CurrentSettings.ProductLength)
                        {
                            p.Name = p.Name.Substring(0, CurrentSettings.ProductLength);
                        }
                        if (CurrentSettings.AddPtuLetter)
                        {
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
                        // An unknown rate yields "" from GetPTU, so the frame is sent with vt and
                        // no value.
                        string answer = Frame("dbchkplu", "vt" + GetPTU(p.Tax_rate) + "\tna" + p.Name);
                        if (answer != null)
                        {
                            // An answer whose bl value is "T" marks the item as blocked, and its
                            // vv value is logged.
                            if (lvPosnet.GetParamValue(answer, "bl").Equals("T"))
                            {
                                stop = true;
                                Log("Towar zablokowany '" + p.Name + "' VAT " + lvPosnet.GetParamValue(answer, "vv"), "PrintReceipt");
                            }
                        }
                        else
                        {
                            // A null answer also stops printing; the logged text then has nothing
                            // after the colon.
                            stop = true;
                            Log("Towar błąd :" + answer, "PrintReceipt");
                        }

                    }
                }
                if (stop)
                {
                    // Thrown before trinit, so prncancel is sent with no transaction open.
                    throw new Exception(receipt.NumerParagonu + " (" + receipt.NrZamowienia + ") przerwano wydruk!");
                }
                var start = Frame("trinit", "bm0"); // standard /bm0/, farmer /bm1/
                if (start != null)
                {
                    decimal productsTotal = 0;
                    decimal rebateTotal = 0;
                    foreach (Product p in products)
                    {
                        if (p.Name.Length > CurrentSettings.ProductLength)
                        {
                            p.Name = p.Name.Substring(0, CurrentSettings.ProductLength);
                        }

                        if (p.Price_brutto > 0)
                        {
                            // Example: a quantity of 2 at 1000 with a 12.5% rebate sends rp1250.
                            // The item rebate is 2 × 1000 / 100 × 0.125 = 2.5, and productsTotal
                            // gains 2000 − Math.Round(250) = 1750.
                            decimal rebateItemTotal = 0;
                            string rebate = "";
                            if (p.RebatePercentage > 0)
                            {
                                rebate = string.Format("\trp{0}", (int)(p.RebatePercentage * 100));
                                rebateItemTotal = (p.Quantity * p.Price_brutto / 100 * (p.RebatePercentage / 100));
                            }
                            // Quantity and price use decimal.ToString, which follows the current
                            // culture's decimal separator.
                            string answer = Frame("trline", "na" + p.Name + "\til" + p.Quantity.ToString() + "\tvt" + GetPTU(p.Tax_rate) + "\tpr" + p.Price_brutto.ToString() + rebate);
                            if (answer == null)
                            {
                                throw new Exception("Błąd pozycji: 'na" + p.Name + "\til" + p.Quantity.ToString() + "\tvt" + GetPTU(p.Tax_rate) + "\tpr" + p.Price_brutto.ToString() + "'");
                            }
                            productsTotal += (p.Quantity * p.Price_brutto);
                            productsTotal -= Math.Round(rebateItemTotal*100);
                        }
                        else if (p.Price_brutto < 0)
                        {
                            // Rounding is applied per line, half to even: 1.5 × 333 = 499.5
                            // becomes 500.
                            rebateTotal += Math.Round(p.Quantity * Math.Abs(p.Price_brutto));
                        }
                    }

                    // The NIP frame is sent after all lines and before the discount.
                    if (receipt.NIP != null)
                    {
                        if (Frame("trnipset", "ni" + receipt.NIP) == null)
                        {
                            throw new Exception("Błąd NIP: " + receipt.NumerParagonu + "(" + receipt.NrZamowienia + ")");
                        }
                    }

                    if (rebateTotal > 0 && rebateTotal < productsTotal)
                    {
                        // Discount value is the sum of the negative lines, each rounded to a whole
                        // hundredth, so the payment total below subtracts the same amount.
                        if (Frame("trdiscntsubtot", "rd1\trw" + ((int)rebateTotal).ToString()) == null)
                        {
                            throw new Exception("Błąd rabatu: " + receipt.NumerParagonu + "(" + receipt.NrZamowienia + ")");
                        }
                    }

                    // The footer from GetFooter is sent before the payment.
                    if (Frame("ftrcfg", GetFooter(receipt)) == null)
                    {
                        throw new Exception("Błąd stopki: " + receipt.NumerParagonu + " (" + receipt.NrZamowienia + ")");
                    }

                    // The payment name is cut to 25 characters on the caller's Receipt object.
                    if (receipt.MetodaPlatnosci.Length > 25)
                    {
                        receipt.MetodaPlatnosci = receipt.MetodaPlatnosci.Substring(0, 25);
                    }
                    // Example: products at 1750 and rebates at 500 give a total of 1250. The
                    // "{0:0}" format writes it without decimals.
                    var total = productsTotal - rebateTotal;
                    string payment;
                    // The cash check comes first, so a method containing both words maps to ty0.
                    // Any other text maps to ty6 with its own name; for example, "Karta płatnicza"
                    // maps to ty2.
                    if (receipt.MetodaPlatnosci.IndexOf("gotówka", 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        payment = "ty0\twa" + string.Format("{0:0}", total);
                    }
                    else if(receipt.MetodaPlatnosci.IndexOf("karta", 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        payment = "ty2\twa" + string.Format("{0:0}", total);
                    }
                    else
                    {
                        payment = "ty6\twa" + string.Format("{0:0}", total)+"\tna"+ receipt.MetodaPlatnosci;
                    }

                    if (Frame("trpayment", payment) == null)
                    {
                        throw new Exception("Błąd podsumy: " + receipt.NumerParagonu + " (" + receipt.NrZamowienia + ")");
                    }

                    // Sends the same total as both to and fp.
                    if (Frame("trend", "fe0\tto" + string.Format("{0:0}", total) + "\tfp" + string.Format("{0:0}", total)) == null)
                    {
                        throw new Exception("Błąd zakończenia: " + receipt.NumerParagonu + " (" + receipt.NrZamowienia + ")");
                    }

                    Frame("trftrend", ""); // /trftrend/ formal begin of the non-fiscal printout (after fiscal one). Strange but looks that without this transaction the terminal is inactive (without red light), but printet answer contains that /trftrend/ is redundant. 
                    // The hn value of the scnt answer becomes the returned id. A null answer here
                    // falls through to (-1, null) even though the receipt has already been ended.
                    string answer2 = Frame("scnt", "");
                    if (answer2 != null)
                    {
                        string unique_no = lvPosnet.GetParamValue(answer2, "hn");
                        Log(unique_no, "PrintReceipt");
                        return (1, unique_no);
                    }
                }
                return (-1,null);
            }
            catch (Exception ex)
            {
                // prncancel goes through Frame, so its own failure is only logged, and the
                // original exception is rethrown afterwards.
                Logs("Posnet->PrintReceipt: " + ex.Message);
                Frame("prncancel", "");
                throw;
            }
            finally
            {
                // lvPosnet is disposed here, so a following PrintReceipt relies on Connect
                // building a new control.
                Disconnect();
            }
        }
        /// <summary>
        /// Prefixes the class and method name, for example "Posnet-&gt;Connect: …".
        /// </summary>
        public void Log(string Message, string Method)
        {
            Logs("Posnet->" + Method + ": " + Message);
        }

        /// <summary>
        /// Metoda tworzy tekst stopki
        /// </summary>
        /// <param name="receipt"></param>
        /// <returns></returns>
        public static string GetFooter(Receipt receipt)
        {
            // Builds tab-separated fields. For example, cashier "X1", register "02", Stopka 4,
            // receipt "P/1" and order "Z9" give "ccX1\tcn02\tsnP/1\tbcZ9".
            var footer = "";
            if (CurrentSettings.NazwaKasjera.Length > 0)
            {
                var cashier = CurrentSettings.NazwaKasjera;
                if (cashier.Length > 32)
                {
                    cashier = cashier.Substring(0, 32);
                }
                footer += "cc" + cashier;
            }
            if (CurrentSettings.NumerKasy.Length > 0)
            {
                if (footer.Length > 0)
                {
                    footer += "\t";
                }
                var register = CurrentSettings.NumerKasy;
                if(register.Length > 8)
                {
                    register = register.Substring(0, 8);
                }
                footer += "cn" + register;
            }
            // One tab is added after the cashier and register fields; if Stopka is none of 1 to 4,
            // the footer ends with that tab.
            if(footer.Length > 0)
            {
                footer += "\t";
            }

            // Both references are cut to 30 characters on the caller's Receipt object, even when
            // Stopka does not use them.
            if (receipt.NrZamowienia.Length > 30)
            {
                receipt.NrZamowienia = receipt.NrZamowienia.Substring(0, 30);
            }
            if (receipt.NumerParagonu.Length > 30)
            {
                receipt.NumerParagonu = receipt.NumerParagonu.Substring(0, 30);
            }
            // Case 3 sends the order number under sn, the key case 2 uses for the receipt number.
            switch (CurrentSettings.Stopka)
            {
                case 1:
                    footer += "bc" + receipt.NrZamowienia;
                    break;
                case 2:
                    footer += "sn" + receipt.NumerParagonu;
                    break;
                case 3:
                    footer += "sn" + receipt.NrZamowienia;
                    break;
                case 4:
                    footer += "sn" + receipt.NumerParagonu+"\tbc" + receipt.NrZamowienia;
                    break;
            }
            return footer;
        }
        /// <summary>
        /// Indices here run from 0 to 5 for letters A to F, one lower than in the Elzab mapping. An
        /// unknown rate yields "".
        /// </summary>
        public string GetPTU(string tax_rate)
        {
            switch (tax_rate)
            {
                case "23":
                case "23.00":
                case "A":
                    return "0";
                case "8.00":
                case "8":
                case "B":
                    return "1";
                case "5.00":
                case "5":
                case "C":
                    return "2";
                case "0.00":
                case "0":
                case "D":
                    return "3";
                case "-1":
                case "-1.00":
                case "E":
                    return "4";
                case "1.00":
                case "1":
                case "F":
                    return "5";
                default:
                    return "";
            }
        }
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
            // An exception from any step is swallowed and skips the steps after it.
            try
            {
                lvPosnet.CleanUp();
                lvPosnet.Disconnect();
                lvPosnet.Dispose();
            }
            catch (Exception)
            {

            }
        }
    }
}
