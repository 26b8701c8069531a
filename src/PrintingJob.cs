using System;
using PelneRel.Printers;

namespace PelneRel
{
    /// <summary>
    /// The print timer's work: fetches new receipts, prints each one and reports the outcome.
    /// </summary>
    public static class PrintingJob
    {
        public static async void Print(object sender, EventArgs e)
        {
            // The timer stays stopped while a run is in progress. The stop button sets it to null,
            // so a run that ends after a stop does not start it again.
            MainForm.printReceiptTimer?.Stop();
            try
            {
                var receipts = await Functions.GetNewReceipts();
                if (receipts == null)
                {
                    return;
                }

                var settings = UserSettings.CurrentSettings;
                IPrinter printer = settings.Printer;
                foreach (var receipt in receipts)
                {
                    foreach (var product in receipt.Products)
                    {
                        if (settings.Always23Vat)
                        {
                            product.Tax_rate = "23";
                        }
                        if (settings.VatExempt)
                        {
                            product.Tax_rate = "E";
                        }
                        if (settings.AddSkuToName && !string.IsNullOrEmpty(product.Symbol))
                        {
                            product.Name = product.Symbol + " " + product.Name;
                        }
                    }

                    if (!Functions.ValidateNip(receipt.NIP))
                    {
                        receipt.NIP = null;
                    }

                    // The drivers disconnect after every receipt, so each one connects anew. The
                    // receipts left wait for the next tick.
                    if (!printer.Connect())
                    {
                        Functions.Logs("Nie można połączyć się z drukarką, paragon " + receipt.IdParagonu + " czeka na następną próbę");
                        return;
                    }

                    int status;
                    try
                    {
                        var result = printer.PrintReceipt(receipt.Products, receipt);
                        status = result.ret;
                        receipt.NumerParagonu = result.id;
                    }
                    catch (Exception ex)
                    {
                        status = 0;
                        receipt.Error = ex.Message;
                    }

                    await Functions.SetReceipt(receipt, status);
                }
            }
            finally
            {
                MainForm.printReceiptTimer?.Start();
            }
        }
    }
}
