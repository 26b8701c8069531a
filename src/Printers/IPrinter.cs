/*
 * Contract for a printer: connect, print a receipt that returns a code and an id, then disconnect.
 */
using System.Collections.Generic;

namespace PelneRel.Printers;
public interface IPrinter
{
    bool Connect();
    void Disconnect();
    (int ret, string id) PrintReceipt(List<Product> products, Receipt receipt);
}
