using System.Collections.Generic;

namespace PelneRel
{
    /// <summary>
    /// A receipt fetched from the shop platform, printed by an IPrinter and reported back with
    /// SetReceipt.
    /// </summary>
    public class Receipt
    {
        /// <summary>
        /// The platform's id of the receipt or document.
        /// </summary>
        public string IdParagonu { get; set; }
        /// <summary>
        /// The platform's number at first; the printer's number once printed.
        /// </summary>
        public string NumerParagonu { get; set; }
        public string NrZamowienia { get; set; }
        public string MetodaPlatnosci { get; set; }
        /// <summary>
        /// The buyer's tax number; null prints no NIP.
        /// </summary>
        public string NIP { get; set; }
        /// <summary>
        /// The printer's error, reported back when the print failed.
        /// </summary>
        public string Error { get; set; }
        public List<Product> Products { get; set; } = new List<Product>();
    }
}
