/*
 * Fetches unprinted receipts from one of three order-management back ends (Sellasist, Apilo or
 * Shoper, chosen by UserSettings.CurrentSettings.ApplicationType), maps them into Receipt and
 * Product objects, and reports each print result back. InitApi builds the shared HttpClient and
 * the auth header name. API and APIRawResponse build InitApi lazily on first use, or again when
 * forceInit is true, then send every request with the configured token. GetNewReceipts and
 * SetReceipt route all their traffic through these two senders. The static fields are shared by
 * all calls, so changing ApplicationType or the base URL takes effect only after a forced re-init,
 * and the Apilo payment-name map stays empty until InitPaymentNames runs.
 */
using PelneRel.Api;
using PelneRel.Api.Models;
using PelneRel.Database.Models;
using PelneRel.Fiscal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quartz;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelneRel
{
    class Functions
    {
        /// <summary>
        /// Shared client, created on the first API or APIRawResponse call and replaced whenever
        /// forceInit is true; its BaseAddress is the platform-specific root that relative request
        /// paths resolve against.
        /// </summary>
        static HttpClient client = null;
        /// <summary>
        /// Apilo payment type id to display name, replaced as a whole by InitPaymentNames; while it
        /// is empty, every Apilo receipt falls back to the default payment name in GetNewReceipts.
        /// </summary>
        static Dictionary<int, string> paymentIdToName = new Dictionary<int, string>();
        /// <summary>
        /// Header name that API and APIRawResponse put the token under; it is set only in InitApi,
        /// and an ApplicationType matching none of its cases leaves the previous value in place.
        /// </summary>
        static string AuthHeaderName = "";

        public static async Task InitPaymentNames()
        {
            // forceInit rebuilds the client before the request, so the current settings are used.
            // ToDictionary throws if the returned list repeats an Id.
            paymentIdToName = JsonHelpers.DeserializeObject<List<ApiloPaymentType>>(await APIRawResponse("orders/payment/map/", null, HttpMethod.Get, true), new JsonSerializerSettings(), DuplicatePropertyNameHandling.Ignore).ToDictionary(x => x.Id, x => x.Name);
        }

        /// <summary>
        /// ToString returns Text, so a ComboBox shows Text while Value carries the object behind
        /// it.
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
        /// Creates a new HttpClient on each call and sets the base address to the settings URL plus
        /// a platform path. One trailing slash is trimmed first, so a base "X/" with Sellasist
        /// becomes "X/api/v1/". Each suffix ends in a slash, so a relative path such as
        /// "receipts/5" is appended under that root instead of replacing its last segment.
        /// </summary>
        public static void InitApi()
        {
            client = new HttpClient();
            var url = UserSettings.CurrentSettings.ApiBaseUrl;
            if (url.EndsWith("/"))
                url = url.Substring(0, url.Length - 1);
            
            // There is no default case: any other type keeps the bare URL and the old
            // AuthHeaderName.
            switch (UserSettings.CurrentSettings.ApplicationType)
            {
                case Database.Models.ApplicationType.Sellasist:
                    url += "/api/v1/";
                    AuthHeaderName = "apiKey";
                    break;
                case Database.Models.ApplicationType.Apilo:
                    url += "/rest/api/";
                    AuthHeaderName = "Authorization";
                    break;
                case Database.Models.ApplicationType.Shoper:
                    url += "/api/receipts/";
                    AuthHeaderName = "X-API-Token";
                    break;
            }
            // An invalid URL throws here; when InitApi is called from API or APIRawResponse, that
            // exception is caught there, logged, and turned into a null result.
            client.BaseAddress = new Uri(url);
        }

        /// <summary>
        /// Checks a 10-digit tax number: the first nine digits are multiplied by the weights, and
        /// the sum modulo 11 must equal the tenth digit.
        /// </summary>
        public static bool ValidateNip(string nip)
        {
            if (nip == null) return false;

            if (nip.Length != 10) return false;

            // Only ASCII digits pass, so separators such as dashes or spaces make the number
            // invalid; callers must strip them first.
            if (!nip.All(cyfra => cyfra >= '0' && cyfra <= '9'))
                return false;

            int[] weights = { 6, 5, 7, 2, 3, 4, 5, 6, 7 };
            // Zip stops at the nine weights, so the check digit is left out of the sum. Example
            // "1234563218": 6+10+21+8+15+24+15+12+7 = 118, and 118 % 11 = 8, which matches the
            // last digit, so it is valid. A remainder of 10 can never equal a digit, so such
            // numbers always fail.
            var sum = nip.Zip(weights, (cyfra, waga) => (cyfra - '0') * waga).Sum() % 11;

            return sum == (nip[9] - '0');
        }

        public static void Logs(string Message)
        {
            Log.AddLogToDatabase(Message);
        }

        /// <summary>
        /// Returns the receipts that could be mapped. For Sellasist it returns null when the list
        /// request fails, while the other platforms return an empty list, so callers must handle
        /// both. Any exception outside the per-receipt catches is logged, and whatever was
        /// collected so far is returned.
        /// </summary>
        public static async Task<List<Receipt>> GetNewReceipts()
        {
            List<Receipt> ret = new List<Receipt>();
            try
            {
                Receipt _rec = null;
                switch (UserSettings.CurrentSettings.ApplicationType)
                {
                    case Database.Models.ApplicationType.Sellasist:
                        // NewDocsSellasist chooses between the operation-documents endpoints and
                        // the receipts endpoints; the two return different field names and date
                        // formats.
                        if(UserSettings.CurrentSettings.NewDocsSellasist)
                        {
                            // The sort parameter has no effect on the final order, because API
                            // re-sorts every Sellasist array by ascending id.
                            string query = $"operationdocuments?type=sale&subtype=receipt&is_printed=false&sort=desc&print_suspended=false";
                            // The literal text "null" in SeriesId means no series filter.
                            if (UserSettings.CurrentSettings.SeriesId != "null")
                                query += "&series_id=" + UserSettings.CurrentSettings.SeriesId;
                            JObject responseData = await API(query, null, HttpMethod.Get);
                            // API gives null on a transport error, a bad status, or a 404. In that
                            // case this method returns null, and the settings below are not saved.
                            if (responseData == null) return null;

                            // "data" is the wrapper that API builds around Sellasist's top-level
                            // array.
                            var orders = (JArray)responseData["data"]; // lista paragonów

                            foreach (var item in orders) // w tej zmiennej wszystkie paragony w sellasist
                            {
                                var dataJOject = (JObject)item;
                                _rec = new Receipt();
                                // The id is read outside the inner try, so a missing or
                                // non-numeric id ends the whole loop through the outer catch.
                                int documentId = (int)dataJOject["id"]; // id paragony
                                try
                                {

                                    // The detail response is wrapped the same way, and [0] is the
                                    // document. A null response throws on indexing, and the inner
                                    // catch logs the id and skips this document.
                                    var documentData = (await API($"operationdocuments/{documentId}", null, HttpMethod.Get))["data"][0];

                                    DateTime issue_date = DateTime.ParseExact((string)documentData["issue_date"], "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                    // This is overwritten by every document that reaches it, even
                                    // if a later step for that document fails, so after the loop
                                    // it holds the last such date plus one second.
                                    UserSettings.CurrentSettings.LastReceiptDate = issue_date.AddSeconds(1);
                                    _rec.NumerParagonu = (string)documentData["number"] ?? "";
                                    _rec.NrZamowienia = (string)documentData["order"] ?? "";
                                    _rec.MetodaPlatnosci = (string)documentData["payment_method"] ?? ""; // metoda płatności
                                    // A missing buyer_address makes this indexing throw, so the
                                    // document is skipped and logged, not kept without a NIP.
                                    _rec.NIP = (string)documentData["buyer_address"]["company_nip"]; // NIP
                                    _rec.IdParagonu = documentId.ToString();

                                    // dodawanie produktów
                                    foreach (var documentProduct in documentData["products"])
                                    {
                                        decimal quantity = (decimal)documentProduct["quantity"];
                                        // Lines with a negative quantity or a zero gross price are
                                        // left out; zero-quantity lines are kept.
                                        if (quantity < 0) continue;
                                        if ((decimal)documentProduct["price_gross"] == 0) continue;
                                        // Prices are stored as integer hundredths and truncated by
                                        // the cast, so 12.345 becomes 1234. In this branch the
                                        // zero check uses price_gross, but the stored price comes
                                        // from price_gross_unit.
                                        _rec.Products.Add(new Product()
                                        {
                                            Name = (string)documentProduct["name"],
                                            Symbol = (string)documentProduct["symbol"],
                                            Quantity = quantity,
                                            Tax_rate = (string)documentProduct["vat"],
                                            Price_brutto = (int)(((decimal)documentProduct["price_gross_unit"]) * 100),
                                            RebatePercentage = (decimal)documentProduct["discount"]
                                        });
                                    }
                                    // A receipt is added only when every field and product line
                                    // was read without an exception.
                                    ret.Add(_rec);
                                }
                                catch (Exception)
                                {
                                    // Only the id is logged; the exception detail is dropped.
                                    Logs($"Błąd paragon ID: {documentId}");
                                }
                            }
                        } else
                        {
                            // Legacy endpoint: its dates include a time of day, and its product
                            // lines are under "lines".
                            string query = $"receipts?printed=false&print_suspended=false&sort=asc";
                            if (UserSettings.CurrentSettings.SeriesId != "null")
                                query += "&series_id=" + UserSettings.CurrentSettings.SeriesId;
                            JObject responseData = await API(query, null, HttpMethod.Get);
                            if (responseData == null) return null;

                            var orders = (JArray)responseData["data"]; // lista paragonów

                            foreach (var item in orders) // w tej zmiennej wszystkie paragony w sellasist
                            {
                                var dataJOject = (JObject)item;
                                _rec = new Receipt();
                                int documentId = (int)dataJOject["id"]; // id paragony
                                try
                                {

                                    var documentData = (await API($"receipts/{documentId}", null, HttpMethod.Get))["data"][0];

                                    DateTime issue_date = DateTime.ParseExact((string)documentData["issue_date"], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                                    UserSettings.CurrentSettings.LastReceiptDate = issue_date.AddSeconds(1);
                                    // Unlike the other branch, there is no ?? "", so missing
                                    // fields stay null.
                                    _rec.NumerParagonu = (string)documentData["number"];
                                    _rec.NrZamowienia = (string)documentData["order_id"];
                                    _rec.MetodaPlatnosci = (string)documentData["payment_method"]; // metoda płatności
                                    _rec.NIP = (string)documentData["buyer"]["nip"]; // NIP
                                    _rec.IdParagonu = documentId.ToString();

                                    // dodawanie produktów
                                    foreach (var documentProduct in documentData["lines"])
                                    {
                                        decimal quantity = (decimal)documentProduct["quantity"];
                                        if (quantity < 0) continue;
                                        if ((decimal)documentProduct["price_gross"] == 0) continue;
                                        _rec.Products.Add(new Product()
                                        {
                                            Name = (string)documentProduct["name"],
                                            Symbol = (string)documentProduct["symbol"],
                                            Quantity = quantity,
                                            Tax_rate = (string)documentProduct["vat"],
                                            Price_brutto = (int)(((decimal)documentProduct["price_gross"]) * 100),
                                            RebatePercentage = (decimal)documentProduct["discount"]
                                        });
                                    }
                                    ret.Add(_rec);
                                }
                                catch (Exception)
                                {
                                    Logs($"Błąd paragon ID: {documentId}");
                                }
                            }
                        }
                        // Persists the LastReceiptDate set above; only the Sellasist branch saves
                        // settings in this method.
                        await UserSettings.SaveToDatabase();
                        break;
                    case Database.Models.ApplicationType.Apilo:

                        // SeriesId is passed as the documentConfig filter. Only the first returned
                        // document is handled per call, so others wait for later calls.
                        JObject data = await API("finance/documents/?hasNotDocumentDocumentType=1&documentConfig[]=" + UserSettings.CurrentSettings.SeriesId, null, HttpMethod.Get);

                        if ((data == null) || !data["documents"].Any())
                            return ret;

                        var order = data["documents"][0];
                        _rec = new Receipt();
                        int orderId = (int)order["id"];
                        try
                        {
                            DateTime createdAt = (DateTime)order["createdAt"];
                            // The date is updated but not saved in this branch.
                            UserSettings.CurrentSettings.LastReceiptDate = createdAt.AddSeconds(1);
                            _rec.NumerParagonu = (string)order["documentNumber"];

                            int paymentType = (int)order["paymentType"];
                            // Unknown payment ids, or an empty map, fall back to the default name
                            // "Przelew".
                            _rec.MetodaPlatnosci = paymentIdToName.ContainsKey(paymentType) ? paymentIdToName[paymentType] : "Przelew";

                            // as JObject leaves NIP unset when the receiver is absent or not an
                            // object.
                            var documentReceiver = order["documentReceiver"] as JObject;
                            if (documentReceiver != null)
                            {
                                var nip = documentReceiver["companyTaxNumber"];
                                if (nip != null)
                                    _rec.NIP = (string)nip;
                            }
                            _rec.IdParagonu = orderId.ToString();
                            // The Apilo document id is used both as the receipt id and as the
                            // order number; SetReceipt later puts IdParagonu into the URL.
                            _rec.NrZamowienia = orderId.ToString();
                            foreach (var product in order["documentItems"])
                            {
                                decimal quantity = (decimal)product["quantity"];
                                if (quantity < 0) continue;
                                if ((decimal)product["originalPriceWithTax"] == 0) continue;
                                // Apilo lines carry no symbol or discount, so those Product
                                // properties keep their defaults.
                                _rec.Products.Add(new Product()
                                {
                                    Name = (string)product["name"],
                                    Quantity = quantity,
                                    Tax_rate = (string)product["tax"],
                                    Price_brutto = (int)(((decimal)product["originalPriceWithTax"]) * 100),
                                });
                            }
                            ret.Add(_rec);
                        }
                        catch (Exception ex)
                        {
                            Logs($"Błąd paragon ID: {orderId} {ex}");
                        }
                        break;

                    case Database.Models.ApplicationType.Shoper:

                        // Shoper returns receipts under "receipts", and only the first one is
                        // mapped per call.
                        JObject jsonResponse = await API("getNewReceipts", null, HttpMethod.Get);

                        // An empty array passes this check; [0] then throws, and the outer catch
                        // returns the empty list.
                        if ((jsonResponse == null) || (jsonResponse["receipts"] == null))
                            return ret;
                        
                        // Shoper mapping has no inner try, so any bad field aborts the call
                        // through the outer catch.
                        var row = jsonResponse["receipts"][0];
                        string method = (string)row["payment_method"];
                        string number = (string)row["receipt_full_nr"];
                        string id = (string)row["receipt_id"];
                        // The receipt id also serves as the order number, and no NIP is read for
                        // Shoper.
                        _rec = new Receipt()
                        {
                            IdParagonu = id,
                            MetodaPlatnosci = method,
                            NumerParagonu = number,
                            NrZamowienia = id,
                        };
                        foreach (var product in row["products"])
                        {
                            if (((decimal)product["quantity"] < 0) || ((decimal)product["price_brutto"] == 0)) continue;
                            _rec.Products.Add(new
                                Product()
                            {
                                Name = (string)product["name"],
                                Quantity = (decimal)product["quantity"],
                                Tax_rate = (string)product["tax_rate"],
                                Price_brutto = (int)(((decimal)product["price_brutto"]) * 100),
                            });
                        }
                        ret.Add(_rec);
                        break;
                }
            }
            catch (Exception e)
            {
                Log.AddLogToDatabase("GetNewReceipts => " + e);
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// A receiptStatus of 0 or less reports a print failure, and any positive value reports
        /// success. Exceptions are only logged, and the caller is not told whether the update
        /// succeeded.
        /// </summary>
        public static async Task SetReceipt(Receipt receipt, int receiptStatus)
        {
            try
            {
                Logs($"Ustawiam paragon {receipt.IdParagonu}, numer z drukarki: {receipt.NumerParagonu}, status: {receiptStatus}");
                switch (UserSettings.CurrentSettings.ApplicationType)
                {
                    case Database.Models.ApplicationType.Sellasist:
                        string content;
                        if(UserSettings.CurrentSettings.NewDocsSellasist)
                        {
                            // JSON is built by concatenation. Only Error is escaped, so
                            // NumerParagonu must not contain quotes or backslashes. The trailing
                            // commas are valid because more fields always follow.
                            content = "{";
                            // With DontUpdateNumberInOms set, the number field is left out and the
                            // remote number stays unchanged.
                            if (!UserSettings.CurrentSettings.DontUpdateNumberInOms)
                                content += "\"number\": \"" + receipt.NumerParagonu + "\",";
                            // Example: status 1 sends is_printed 1 and print_suspended 0; status 0
                            // or -1 sends is_printed 0 and print_suspended 1.
                            content += "\"is_printed\": " + (receiptStatus <= 0 ? "0" : "1") + ",";
                            content += "\"print_suspended\": " + (receiptStatus <= 0 ? "1" : "0") + ",";
                            content += "\"comments\": \"" + System.Web.HttpUtility.JavaScriptStringEncode(receipt.Error) + "\"";
                            content += "}";
                            // The response is ignored; APIRawResponse logs a failure and returns
                            // null, which is not checked.
                            await APIRawResponse("operationdocuments/" + receipt.IdParagonu, null, HttpMethod.Put, false, content);
                        }
                        else
                        {
                            // Same payload for the legacy endpoint, with printed and
                            // add_informations in place of is_printed and comments.
                            content = "{";
                            if (!UserSettings.CurrentSettings.DontUpdateNumberInOms)
                                content += "\"number\": \"" + receipt.NumerParagonu + "\",";
                            content += "\"printed\": " + (receiptStatus <= 0 ? "0" : "1") + ",";
                            content += "\"print_suspended\": " + (receiptStatus <= 0 ? "1" : "0") + ",";
                            content += "\"add_informations\": \"" + System.Web.HttpUtility.JavaScriptStringEncode(receipt.Error) + "\"";
                            content += "}";
                            await APIRawResponse("receipts/" + receipt.IdParagonu, null, HttpMethod.Put, false, content);
                        }
                        break;
                    case Database.Models.ApplicationType.Apilo:

                        string jsonContent = "{";
                        // Only idExternal depends on DontUpdateNumberInOms; number is always sent.
                        if (!UserSettings.CurrentSettings.DontUpdateNumberInOms)
                            jsonContent += "\"idExternal\": \"" + receipt.NumerParagonu + "\",";

                        jsonContent += "\"number\": \"" + receipt.NumerParagonu + "\",";
                        // In this interpolated verbatim string, doubled quotes produce single
                        // quotes and doubled braces produce literal braces. createdAt is the
                        // current UTC time, and status is 4 on failure and 1 on success.
                        jsonContent +=
    $@"""createdAt"": ""{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ}"",
  ""status"": {(receiptStatus <= 0 ? "4" : "1")},
  ""preferences"": {{
    ""message"": """"
  }},
  ""type"": 1
}}";

                        // Posts a new document under the fetched finance document; the result is
                        // ignored.
                        await API("finance/documents/" + receipt.IdParagonu + "/documents/", null, HttpMethod.Post, false, jsonContent);
                        break;
                    case Database.Models.ApplicationType.Shoper:
                        // The values are inserted without URL encoding. The Unix timestamp is
                        // computed once, so every retry below sends the same date.
                        string formparams = string.Format("receipt_id={0}&receipt_nr={1}&date={2}&printer_error={3}", receipt.IdParagonu, receipt.NumerParagonu, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), receiptStatus <= 0 ? "true" : "false");
                        Logs(formparams);
                        // API returns null on any failure, so this retries once a second until the
                        // call succeeds or MainForm.printReceiptTimer becomes null.
                        while (await API("setOrderReceipt", formparams, HttpMethod.Post) is null && MainForm.printReceiptTimer != null)
                            await Task.Delay(1000);
                        break;
                }
            } catch (Exception e)
            {
                Log.AddLogToDatabase("SetReceipt => " + e);
            }
        }

        /// <summary>
        /// Sends a request to a path relative to the client base and returns the body as a JObject,
        /// or null on any failure. A Sellasist 404 returns null without a log entry, and any other
        /// bad status throws in EnsureSuccessStatusCode and is logged.
        /// </summary>
        public static async Task<JObject> API(string _method, string _urlFormparameters, HttpMethod httpMethod, bool forceInit = false, string jsonContent = null)
        {
            try
            {
                if (client == null || forceInit)
                    InitApi();

                // Do the actual request and await the response
                var httpRequestMessage = new HttpRequestMessage(httpMethod, _method);
                string auth = UserSettings.CurrentSettings.TokenAPI;
                if (UserSettings.CurrentSettings.ApplicationType == Database.Models.ApplicationType.Apilo)
                {
                    // Apilo expects a Bearer token and a JSON accept header; the other platforms
                    // get the raw token under their own header name.
                    httpRequestMessage.Headers.Add("accept", "application/json");
                    auth = "Bearer " + auth;
                }
                httpRequestMessage.Headers.Add(AuthHeaderName, auth);

                if (_urlFormparameters != null)
                {
                    var contentParam = new StringContent(_urlFormparameters, null, "application/x-www-form-urlencoded");
                    httpRequestMessage.Content = contentParam;
                }

                // JSON content is assigned after the form content, so when both are given only the
                // JSON is sent.
                if (!string.IsNullOrEmpty(jsonContent))
                {
                    var contentParam = new StringContent(jsonContent.ToString(), System.Text.Encoding.UTF8, "application/json");
                    httpRequestMessage.Content = contentParam;
                }

                var httpResponseMessage = await client.SendAsync(httpRequestMessage);
              
                if (UserSettings.CurrentSettings.ApplicationType == Database.Models.ApplicationType.Sellasist && httpResponseMessage.StatusCode == System.Net.HttpStatusCode.NotFound)
                    return null;
                httpResponseMessage.EnsureSuccessStatusCode();
                var response = await httpResponseMessage.Content.ReadAsStringAsync();
                if (UserSettings.CurrentSettings.ApplicationType == Database.Models.ApplicationType.Sellasist)
                    return new JObject(new JProperty("data", JArray.Parse(response).OrderBy(obj => (int)obj["id"])));
                else
                    return JObject.Parse(response);
            }
            catch (Exception e)
            {
                // The log entry includes the request path and both bodies.
                Logs("Functions->API: " + e.Message + "\r\n" + _method + "\r\n" + _urlFormparameters + "\r\n" + jsonContent);
                return null;
            }
        }

        /// <summary>
        /// Builds the request the same way as API but returns the raw body text. It has no
        /// Sellasist 404 case and does not reshape the result, and it returns null on any failure.
        /// </summary>
        public static async Task<string> APIRawResponse(string _method, string _urlFormparameters, HttpMethod httpMethod, bool forceInit = false, string jsonContent = null)
        {
            try
            {
                if (client == null || forceInit)
                    InitApi();

                // Do the actual request and await the response
                var httpRequestMessage = new HttpRequestMessage(httpMethod, _method);
                string auth = UserSettings.CurrentSettings.TokenAPI;
                if (UserSettings.CurrentSettings.ApplicationType == Database.Models.ApplicationType.Apilo)
                {
                    httpRequestMessage.Headers.Add("accept", "application/json");
                    auth = "Bearer " + auth;
                }
                httpRequestMessage.Headers.Add(AuthHeaderName, auth);

                if (_urlFormparameters != null)
                {
                    var contentParam = new StringContent(_urlFormparameters, null, "application/x-www-form-urlencoded");
                    httpRequestMessage.Content = contentParam;
                }

                if (!string.IsNullOrEmpty(jsonContent))
                {
                    var contentParam = new StringContent(jsonContent.ToString(), System.Text.Encoding.UTF8, "application/json");
                    httpRequestMessage.Content = contentParam;
                }

                try
                {
                    var httpResponseMessage = await client.SendAsync(httpRequestMessage);
                    var response = await httpResponseMessage.Content.ReadAsStringAsync();

                    // A bad status is thrown with the response body as the message, so that body
                    // reaches the log below.
                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        throw new Exception(response);
                    }

                    return response;
                } catch (Exception e)
                {
                    // Writes the full exception to the console and rethrows, so the outer catch
                    // logs it once and returns null.
                    await Console.Out.WriteLineAsync($"EX: {e}");
                    throw;
                }
            }
            catch (Exception e)
            {
                Logs("Functions->API: " + e.Message + "\r\n" + _method + "\r\n" + _urlFormparameters + "\r\n" + jsonContent);
                return null;
            }
        }
    }

}
