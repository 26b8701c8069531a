/*
 * Connects the desktop app to one of three order-management services chosen by
 * UserSettings.CurrentSettings.ApplicationType, pulls receipts that still need printing and
 * reports print results back. GetNewReceipts and SetReceipt build service-specific paths and
 * bodies and send them through API or APIRawResponse. Both senders share one static HttpClient
 * whose base address and auth header name InitApi derives from the settings, so settings must be
 * loaded before the first call. Both senders log failures and return null instead of throwing, and
 * the callers here treat null as a failed call to skip or retry. A ten-digit NIP checksum check, a
 * combobox item type and a log helper sit alongside.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Dapper;
using Dapper.Contrib.Extensions;
using PelneRel.Api;
using PelneRel.Api.Models;
using PelneRel.Database.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Formatting = Newtonsoft.Json.Formatting;
#endregion

namespace PelneRel
{
    internal class Functions
    {
        /// <summary>
        /// Shared by API and APIRawResponse; null until InitApi runs, and replaced by a new
        /// instance on every InitApi call, for example each time InitPaymentNames passes forceInit.
        /// </summary>
        private static HttpClient client = null;
        /// <summary>
        /// Maps payment type ids to names for ApplicationType.Apilo receipts; while it is empty or
        /// lacks an id, GetNewReceipts falls back to its fixed default name.
        /// </summary>
        private static Dictionary<int, string> paymentIdToName = new Dictionary<int, string>();
        /// <summary>
        /// Header that carries the token on every request; set by InitApi per application type and
        /// left unchanged when the type matches none of its cases.
        /// </summary>
        private static string AuthHeaderName = "";

        /// <summary>
        /// Pairs a display text with any value; controls that show items through ToString display
        /// Text.
        /// </summary>
        public class ComboboxItem
        {
            public string Text { get; set; }
            public object Value { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }
        /// <summary>
        /// Loads the payment type map from the service, forcing a fresh client first. ToDictionary
        /// throws on a repeated Id and nothing here catches it, so in that case the exception
        /// reaches the caller and the previous map stays in place.
        /// </summary>
        public static async Task InitPaymentNames()
        {
            var data = await APIRawResponse($"orders/payment/map/", null, HttpMethod.Get, true);
            paymentIdToName = JsonHelpers.DeserializeObject<List<ApiloPaymentType>>(data, new JsonSerializerSettings())
                .ToDictionary(x => x.Id, x => x.Name);
        }
        /// <summary>
        /// Builds a new client whose base address is the configured URL plus a path per application
        /// type. One trailing slash is trimmed first so the join has no doubled slash, and every
        /// path ends with a slash so relative paths such as receipts/5 are appended rather than
        /// replacing the last segment. Example: a base of host/ becomes host/api/v1/ for
        /// ApplicationType.Sellasist.
        /// </summary>
        public static void InitApi()
        {
            client = new HttpClient();
            string url = UserSettings.CurrentSettings.ApiBaseUrl;

            if (url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length - 1);
            }
            switch (UserSettings.CurrentSettings.ApplicationType)
            {
                case ApplicationType.Sellasist:
                    url += "/api/v1/";
                    AuthHeaderName = "apiKey";
                    break;
                case ApplicationType.Apilo:
                    url += "/rest/api/";
                    AuthHeaderName = "Authorization";
                    break;
                case ApplicationType.Shoper:
                    url += "/api/receipts/";
                    AuthHeaderName = "X-API-Token";
                    break;
            }

            // new Uri throws on an empty or relative URL; since InitApi is called inside the try
            // of API and APIRawResponse, that error is logged there and the call returns null.
            client.BaseAddress = new Uri(url);
        }

        /// <summary>
        /// Accepts only exactly ten ASCII digits whose weighted checksum matches the last digit.
        /// </summary>
        public static bool ValidateNip(string nip)
        {
            if (nip == null)
                return false;
            if (nip.Length != 10)
                return false;
            if (!nip.All(cyfra => cyfra >= '0' && cyfra <= '9'))
                return false;

            int[] wagi = { 6, 5, 7, 2, 3, 4, 5, 6, 7 };

            // Zip stops at the nine weights, so only the first nine digits are weighted. Example:
            // 1234563218 gives 6+10+21+8+15+24+15+12+7 = 118, and 118 mod 11 = 8 equals the tenth
            // digit, so it passes.
            int sumaIloczynow = nip.Zip(wagi, (cyfra, waga) => (cyfra - '0') * waga).Sum();
            int reszta = sumaIloczynow % 11;

            // A remainder of 10 never equals a single digit, so such numbers are always rejected.
            return reszta == nip[9] - '0';
        }

        public static void Logs(string Message)
        {
            Log.AddLogToDatabase(Message);
        }

        /// <summary>
        /// Fetches receipts still to be printed and maps each to a Receipt whose product prices are
        /// whole hundredths of the gross price. The Sellasist branches return null when the list
        /// call fails, while the others return an empty list, so callers must handle both. A
        /// failing receipt inside a Sellasist loop is logged and skipped; an exception anywhere
        /// else is logged and the receipts gathered so far are returned.
        /// </summary>
        public static async Task<List<Receipt>> GetNewReceipts()
        {
            var ret = new List<Receipt>();
            try
            {
                Receipt _rec = null;
                JObject response;
                switch (UserSettings.CurrentSettings.ApplicationType)
                {
                    case ApplicationType.Sellasist:
                        if (UserSettings.CurrentSettings.NewDocsSellasist)
                        {
                            // Lists unprinted, not suspended receipt documents; the series filter
                            // is added unless SeriesId holds the literal text null.
                            string urlApi =
                                $"operationdocuments?type=sale&subtype=receipt&is_printed=false&sort=desc&print_suspended=false";
                            if (UserSettings.CurrentSettings.SeriesId != "null")
                            {
                                urlApi += $"&series_id={UserSettings.CurrentSettings.SeriesId}";
                            }

                            // API rewraps the array body as data ordered by ascending id, so
                            // sort=desc in the query does not decide the loop order.
                            response = await API(urlApi, null, HttpMethod.Get, false);
                            if (response == null)
                                return null;

                            var items = response["data"];
                            
                            
                            
                            foreach (JObject item in items)
                            {
                                _rec = new Receipt();
                                // This cast sits outside the per-receipt try, so a list entry
                                // without a numeric id ends the whole fetch through the outer
                                // catch.
                                int receiptId = (int)item["id"];
                                try
                                {
                                    // The detail reply is wrapped by API as well, so its document
                                    // sits at data[0]; if the call fails API returns null,
                                    // indexing it throws, and the catch below logs the id and
                                    // moves on.
                                    var receipt_res_api =
                                        await API($"operationdocuments/{receiptId}", null, HttpMethod.Get, false);
                                    var receipt_res = receipt_res_api["data"][0];
                                    var currency = ((string)receipt_res["currency"] ?? "").Trim();
                                    // An empty or missing currency counts as PLN. Any other
                                    // currency is marked not printed and suspended with a comment,
                                    // which keeps it out of this list filter on later polls, and
                                    // the receipt is left out of the result.
                                    if (currency != "" && !currency.Equals("PLN", StringComparison.OrdinalIgnoreCase))
                                    {
                                        Logs($"Pomijam paragon ID: {receiptId} - niedozwolona waluta: {currency} (tylko PLN)");
                                        string _reqs =
                                            "{\"is_printed\": 0," +
                                            "\"print_suspended\": 1," +
                                            $"\"comments\": \"{HttpUtility.JavaScriptStringEncode($"Zła waluta: {currency} - dozwolona tylko PLN")}\"" +
                                            "}";
                                        await APIRawResponse($"operationdocuments/{receiptId}", null, HttpMethod.Put, false, _reqs);
                                        continue;
                                    }

                                    // issue_date carries only a date here. LastReceiptDate is
                                    // overwritten for each receipt that reaches this line, so
                                    // after the loop it holds the last one plus one second, saved
                                    // at the end of the Sellasist case.
                                    var updatedAt = DateTime.ParseExact((string)receipt_res["issue_date"], "yyyy-MM-dd",
                                        CultureInfo.InvariantCulture);
                                    UserSettings.CurrentSettings.LastReceiptDate = updatedAt.AddSeconds(1);
                                    _rec.NumerParagonu = (string)receipt_res["number"] ?? "";
                                    _rec.NrZamowienia = (string)receipt_res["order"] ?? "";
                                    _rec.MetodaPlatnosci =
                                        (string)receipt_res["payment_name"] ?? "";
                                    // NIP is read only when buyer_address has child tokens;
                                    // otherwise NIP keeps the value Receipt starts with.
                                    if (receipt_res["buyer_address"].Any())
                                    {
                                        _rec.NIP = (string)receipt_res["buyer_address"]?["company_nip"] ?? "";
                                    }

                                    _rec.IdParagonu = receiptId.ToString();

                                    foreach (var produkt in receipt_res["products"])
                                    {
                                        var qty = (decimal)produkt["quantity"];
                                        // Lines with a negative quantity or a zero price_gross are
                                        // dropped; a zero quantity is kept.
                                        if (qty >= 0 && (decimal)produkt["price_gross"] != 0)
                                        {
                                            // Price_brutto is price_gross_unit in hundredths,
                                            // truncated toward zero by the int cast: 12.345
                                            // becomes 1234.
                                            _rec.Products.Add(new Product()
                                            {
                                                Name = (string)produkt["name"],
                                                Symbol = (string)produkt["symbol"],
                                                Quantity = qty,
                                                Tax_rate = (string)produkt["vat"],
                                                Price_brutto = (int)((decimal)produkt["price_gross_unit"] * 100),
                                                RebatePercentage = (decimal)produkt["discount"]
                                            });
                                        }
                                    }

                                    ret.Add(_rec);
                                }
                                catch (Exception EX)
                                {
                                    Logs($"Błąd paragon ID: {receiptId} {EX}");
                                }
                            }
                        }
                        else
                        {
                            // Older receipts endpoint, using printed and add_informations where
                            // the branch above uses is_printed and comments.
                            string urlApi = $"receipts?printed=false&print_suspended=false&sort=asc";
                            if (UserSettings.CurrentSettings.SeriesId != "null")
                            {
                                urlApi += $"&series_id={UserSettings.CurrentSettings.SeriesId}";
                            }
                            response = await API(urlApi, null, HttpMethod.Get,false);
                            if (response == null)
                                return null;
                            
                            var items = response["data"];
                            foreach (JObject item in items)
                            {
                                _rec = new Receipt();
                                int receiptId = (int)item["id"];
                                try
                                {
                                    var receipt_res_api =
                                        await API($"receipts/{receiptId}", null, HttpMethod.Get, false);
                                    var receipt_res = receipt_res_api["data"][0];
                                    var currency = ((string)receipt_res["currency"] ?? "").Trim();
                                    if (currency != "" && !currency.Equals("PLN", StringComparison.OrdinalIgnoreCase))
                                    {
                                        Logs($"Pomijam paragon ID: {receiptId} - niedozwolona waluta: {currency} (tylko PLN)");
                                        string _reqs =
                                            "{\"printed\": 0," +
                                            "\"print_suspended\": 1," +
                                            $"\"add_informations\": \"{HttpUtility.JavaScriptStringEncode($"Zła waluta: {currency} - dozwolona tylko PLN")}\"" +
                                            "}";
                                        await APIRawResponse($"receipts/{receiptId}", null, HttpMethod.Put, false, _reqs);
                                        continue;
                                    }

                                    // Here issue_date includes the time of day; LastReceiptDate
                                    // follows the same last-processed-plus-one-second rule.
                                    var updatedAt = DateTime.ParseExact((string)receipt_res["issue_date"], "yyyy-MM-dd HH:mm:ss",
                                        CultureInfo.InvariantCulture);
                                    UserSettings.CurrentSettings.LastReceiptDate = updatedAt.AddSeconds(1);
                                    _rec.NumerParagonu = (string)receipt_res["number"];
                                    _rec.NrZamowienia = (string)receipt_res["order_id"];
                                    _rec.MetodaPlatnosci = (string)receipt_res["payment_method"];
                                    // buyer is indexed without a check, so a receipt with no buyer
                                    // throws and is logged and skipped by the catch below.
                                    _rec.NIP = (string)receipt_res["buyer"]["nip"];
                                    _rec.IdParagonu = receiptId.ToString();
                                    foreach (var produkt in receipt_res["lines"])
                                    {
                                        var qty = (decimal)produkt["quantity"];
                                        if (qty >= 0 && (decimal)produkt["price_gross"] != 0)
                                        {
                                            // Price_brutto here comes from price_gross, the same
                                            // field the filter tests, times 100 and truncated.
                                            _rec.Products.Add(new Product()
                                            {
                                                Name = (string)produkt["name"],
                                                Symbol = (string)produkt["symbol"],
                                                Quantity = qty,
                                                Tax_rate = (string)produkt["vat"],
                                                Price_brutto = (int)((decimal)produkt["price_gross"] * 100),
                                                RebatePercentage = (decimal)produkt["discount"]
                                            });
                                        }
                                    }

                                    ret.Add(_rec);
                                }
                                catch (Exception)
                                {
                                    Logs($"Błąd paragon ID: {receiptId}");
                                }
                            }
                        }
                            
                            
                        // Persists LastReceiptDate after either Sellasist branch, even when no
                        // receipt was processed.
                        await UserSettings.SaveToDatabase();
                        break;

                    case ApplicationType.Apilo:
                        // Queries documents with the hasNotDocumentDocumentType filter and the
                        // configured series as documentConfig; only the first document is mapped,
                        // so at most one receipt comes back per call.
                        response = await API($"finance/documents/?hasNotDocumentDocumentType=1&documentConfig[]={UserSettings.CurrentSettings.SeriesId}", null, HttpMethod.Get, false);
                        // An empty documents array ends with an empty list; a response without
                        // documents makes Any throw, which the outer catch logs.
                        if (response == null || !response["documents"].Any())
                            return ret;

                        var receipt_res_a = response["documents"][0];
                        _rec = new Receipt();
                        var receiptId_a = (int)receipt_res_a["id"];
                        try
                        {
                            // LastReceiptDate is updated from createdAt but, unlike the Sellasist
                            // case, not saved here.
                            var updatedAt = (DateTime)receipt_res_a["createdAt"];
                            UserSettings.CurrentSettings.LastReceiptDate = updatedAt.AddSeconds(1);
                            _rec.NumerParagonu = (string)receipt_res_a["documentNumber"];
                            var paymentTypeId = (int)receipt_res_a["paymentType"];
                            // Unknown payment ids, and any id while the map is still empty, fall
                            // back to the fixed default name.
                            _rec.MetodaPlatnosci = paymentIdToName.ContainsKey(paymentTypeId)
                                ? paymentIdToName[paymentTypeId]
                                : "Przelew";
                            if (receipt_res_a["documentReceiver"] is JObject documentReceiver)
                            {
                                var nipToken = documentReceiver["companyTaxNumber"];
                                if (nipToken != null)
                                    _rec.NIP = (string)nipToken;
                            }

                            _rec.IdParagonu = receiptId_a.ToString();
                            // The document id doubles as the order number; SetReceipt later parses
                            // IdParagonu back into the id it posts to.
                            _rec.NrZamowienia = receiptId_a.ToString();
                            foreach (var produkt in receipt_res_a["documentItems"])
                            {
                                var qty = (decimal)produkt["quantity"];
                                // Same filter as the other branches, applied to
                                // originalPriceWithTax, which also gives the price in hundredths.
                                if (qty >= 0 && (decimal)produkt["originalPriceWithTax"] != 0)
                                {
                                    _rec.Products.Add(new Product()
                                    {
                                        Name = (string)produkt["name"],
                                        Quantity = qty,
                                        Tax_rate = (string)produkt["tax"],
                                        Price_brutto = (int)((decimal)produkt["originalPriceWithTax"] * 100),
                                    });
                                }
                            }

                            ret.Add(_rec);
                        }
                        catch (Exception EX)
                        {
                            Logs($"Błąd paragon ID: {receiptId_a} {EX}");
                        }

                        break;

                    case ApplicationType.Shoper:
                        // As with ApplicationType.Apilo, only the first receipt in the reply is
                        // mapped. An empty receipts array makes [0] throw, and the outer catch
                        // returns the empty list.
                        var res = await API($"getNewReceipts", null, HttpMethod.Get, false);
                        if (res == null || res["receipts"] == null)
                            return ret;

                        var receipt_res_s = res["receipts"][0];
                        var paymentMethod_s = (string)receipt_res_s["payment_method"];
                        var receiptNr_s = (string)receipt_res_s["receipt_full_nr"];
                        var receiptId_s = (string)receipt_res_s["receipt_id"];
                        // receipt_id fills both IdParagonu and NrZamowienia; no NIP is set for
                        // this service.
                        _rec = new Receipt()
                            { IdParagonu = receiptId_s, MetodaPlatnosci = paymentMethod_s, NumerParagonu = receiptNr_s, NrZamowienia = receiptId_s};
                        foreach (var produkt in receipt_res_s["products"])
                        {
                            
                            if ((decimal)produkt["quantity"] >= 0 && (decimal)produkt["price_brutto"] != 0)
                            {
                                _rec.Products.Add(new Product()
                                {
                                    Name = (string)produkt["name"],
                                    Quantity = (decimal)produkt["quantity"],
                                    Tax_rate = (string)produkt["tax_rate"],
                                    Price_brutto = (int)((decimal)produkt["price_brutto"] * 100),
                                });
                            }
                        }

                        ret.Add(_rec);
                        break;
                }
            }
            catch (Exception EX)
            {
                Log.AddLogToDatabase($"GetNewReceipts => {EX}");
                return ret;
            }

            return ret;
        }
    
        /// <summary>
        /// Reports the printer's receipt number and outcome back to the service. A status of zero
        /// or less means the print failed. A report the service does not accept is sent again
        /// once a second while printing runs (the stop button drops the print timer), so a
        /// printed receipt is not listed and printed again. Every exception is logged and
        /// swallowed, so callers never see a failure.
        /// </summary>
        public static async Task SetReceipt(Receipt receipt, int receiptStatus)
        {
            try
            {
                Logs($"Ustawiam paragon {receipt.IdParagonu}, numer z drukarki: {receipt.NumerParagonu}, status: {receiptStatus}");
                switch (UserSettings.CurrentSettings.ApplicationType)
                {
                    case ApplicationType.Sellasist:
                        if (UserSettings.CurrentSettings.NewDocsSellasist)
                        {
                            // The body is built as text. The number field comes first and carries
                            // its own trailing comma, so leaving it out when DontUpdateNumberInOms
                            // is set still yields valid JSON.
                            string _req = "{";

                            if (!UserSettings.CurrentSettings.DontUpdateNumberInOms)
                            {
                                _req += $"\"number\": \"{receipt.NumerParagonu}\",";
                            }

                            // For status 0 or below is_printed is 0 and print_suspended 1,
                            // otherwise 1 and 0. JavaScriptStringEncode escapes quotes and control
                            // characters in Error so it stays inside the JSON string.
                            _req += $"\"is_printed\": {(receiptStatus <= 0 ? "0" : "1")}," +
                                    $"\"print_suspended\": {(receiptStatus <= 0 ? "1" : "0")}," +
                                    $"\"comments\": \"{HttpUtility.JavaScriptStringEncode(receipt.Error)}\"";

                            _req += "}";
                            // The PUT reply body is not inspected; any success status ends the
                            // loop.
                            while (await APIRawResponse($"operationdocuments/{receipt.IdParagonu}", null, HttpMethod.Put, false, _req) == null && MainForm.printReceiptTimer != null)
                            {
                                await Task.Delay(1000);
                            }
                        }
                        else
                        {
                            string _req = "{";
                            if (!UserSettings.CurrentSettings.DontUpdateNumberInOms)
                            {
                                _req += $"\"number\": \"{receipt.NumerParagonu}\",";
                            }

                            // Same flag mapping as above with the older field names printed and
                            // add_informations.
                            _req += $"\"printed\": {(receiptStatus <= 0 ? "0" : "1")}," +
                                    $"\"print_suspended\": {(receiptStatus <= 0 ? "1" : "0")}," +
                                    $"\"add_informations\": \"{HttpUtility.JavaScriptStringEncode(receipt.Error)}\"";

                            _req += "}";
                            while (await APIRawResponse($"receipts/{receipt.IdParagonu}", null, HttpMethod.Put, false, _req) == null && MainForm.printReceiptTimer != null)
                            {
                                await Task.Delay(1000);
                            }
                        }

                        break;

                    case ApplicationType.Apilo:
                        // NumberStyles.None accepts digits only, so 123 passes while -5, +5 and a
                        // value with spaces fail, and the next check rejects 0. The exception is
                        // caught by this method's catch and only logged, so nothing is posted.
                        if (!int.TryParse(receipt.IdParagonu, NumberStyles.None, CultureInfo.InvariantCulture, out int orderId)
                            || orderId <= 0)
                        {
                            throw new ArgumentException(
                                $"Nieprawidłowy identyfikator dokumentu Apilo: {receipt.IdParagonu}");
                        }

                        // Built as a JObject so the serializer escapes the number and message.
                        // status is 4 for a failed print and 1 otherwise; message is empty on
                        // success and carries Error, or an empty string when Error is null, on
                        // failure.
                        JObject _reqGo = new JObject
                        {
                            ["idExternal"] = orderId,
                            ["number"] = receipt.NumerParagonu,
                            ["status"] = receiptStatus <= 0 ? 4 : 1,
                            ["type"] = 1,
                            ["preferences"] = new JObject
                            {
                                ["message"] = receiptStatus > 0 ? "" : (receipt.Error ?? "")
                            }
                        };

                        var _body = _reqGo.ToString(Formatting.None);

                        // API must parse the reply as a JSON object, so a success reply that is
                        // not one still counts as a failure and the post is sent again.
                        while (await API($"finance/documents/{receipt.IdParagonu}/documents/", null, HttpMethod.Post, false, _body) == null && MainForm.printReceiptTimer != null)
                        {
                            await Task.Delay(1000);
                        }
                        break;

                    case ApplicationType.Shoper:

                        // date is the current UTC time in Unix seconds, and printer_error is true
                        // for status 0 or below.
                        string formparams = $"receipt_id={receipt.IdParagonu}&receipt_nr={receipt.NumerParagonu}&date={DateTimeOffset.UtcNow.ToUnixTimeSeconds()}&printer_error={(receiptStatus <= 0 ? "true" : "false")}";
                        Logs(formparams);
                        // API returns null on any HTTP or parse failure, so this retries once a
                        // second while printing runs, without holding the calling thread.
                        while (await API($"setOrderReceipt", formparams, HttpMethod.Post, false) == null && MainForm.printReceiptTimer != null)
                        {
                            await Task.Delay(1000);
                        }
                        break;
                }
            }
            catch (Exception EX)
            {
                Log.AddLogToDatabase($"SetReceipt => {EX}");
                return;
            }
        }
        
        /// <summary>
        /// Sends one request on the shared client and returns the body as a JObject, or null on any
        /// failure, logging the message, path and JSON body. For ApplicationType.Sellasist the body
        /// must be a JSON array, which is wrapped as data sorted by ascending id, and a 404 returns
        /// null without reading the body. Other services must return a JSON object.
        /// </summary>
        public static async Task<JObject> API(string _method, string _urlFormparameters, HttpMethod httpMethod, bool forceInit = false, string jsonContent = null)
        {
            try
            {
                // forceInit rebuilds the client, re-reading the base URL and header name from the
                // current settings.
                if (client == null || forceInit)
                {
                    InitApi();
                }

                var request = new HttpRequestMessage(httpMethod, _method);
                string token = UserSettings.CurrentSettings.TokenAPI;
                // Only ApplicationType.Apilo gets an accept header and a Bearer prefix; the other
                // services receive the raw token.
                if (UserSettings.CurrentSettings.ApplicationType == ApplicationType.Apilo)
                {
                    request.Headers.Add("accept", "application/json");
                    token = "Bearer " + token;
                }

                request.Headers.Add(AuthHeaderName, token);

                if (_urlFormparameters != null)
                {
                    request.Content = new StringContent(_urlFormparameters, encoding: null, "application/x-www-form-urlencoded");
                }

                // When both form text and JSON are passed, the JSON content replaces the form
                // content.
                if (!string.IsNullOrEmpty(jsonContent))
                {
                    request.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                }

                var response = await client.SendAsync(request);

                if (UserSettings.CurrentSettings.ApplicationType == ApplicationType.Sellasist && response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    return null;
                }
                var returnedJson = await response.Content.ReadAsStringAsync();
                // A non-success status becomes an exception, so the catch below logs status,
                // reason and body and returns null.
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException(
                        $"HTTP {(int)response.StatusCode} ({response.ReasonPhrase}): {returnedJson}");
                }

                if (UserSettings.CurrentSettings.ApplicationType == ApplicationType.Sellasist)
                {
                    var arr = JArray.Parse(returnedJson);
                    // Each element's id is cast to int for sorting, so one element without a
                    // numeric id makes the whole call return null.
                    return new JObject(new JProperty("data", arr.OrderBy(obj => (int)obj["id"])));
                }
                else
                {
                    return JObject.Parse(returnedJson);
                }
            }
            catch (Exception EX)
            {
                Logs("Functions->API: " + EX.Message + "\r\n" + _method + "\r\n" + jsonContent);
                return null;
            }
        }
        
        /// <summary>
        /// Builds the same request as API but returns the body text unparsed, so it also works for
        /// replies that are not JSON objects or arrays. It has no 404 special case: any non-success
        /// status raises an exception with the body, the inner catch writes it to the console and
        /// rethrows, and the outer catch logs it and returns null.
        /// </summary>
        public static async Task<string> APIRawResponse(string _method, string _urlFormparameters, HttpMethod httpMethod, bool forceInit = false, string jsonContent = null)
        {
            try
            {
                if (client == null || forceInit)
                {
                    InitApi();
                }

                var request = new HttpRequestMessage(httpMethod, _method);
                string token = UserSettings.CurrentSettings.TokenAPI;
                if (UserSettings.CurrentSettings.ApplicationType == ApplicationType.Apilo)
                {
                    request.Headers.Add("accept", "application/json");
                    token = "Bearer " + token;
                }

                request.Headers.Add(AuthHeaderName, token);

                if (_urlFormparameters != null)
                {
                    request.Content = new StringContent(_urlFormparameters, encoding: null, "application/x-www-form-urlencoded");
                }

                if (!string.IsNullOrEmpty(jsonContent))
                {
                    request.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                }

                try
                {
                    var response = await client.SendAsync(request);

                    var returnedJson = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(returnedJson);
                    }
                    
                    return returnedJson;
                }
                catch (Exception e)
                {
                    await Console.Out.WriteLineAsync($"EX: {e}");
                    throw;
                }
            }
            catch (Exception EX)
            {
                Logs("Functions->API: " + EX.Message + "\r\n" + _method + "\r\n" + jsonContent);
                return null;
            }
        }
    }
}
