namespace PelneRel
{
    /// <summary>
    /// One line of a receipt. Price_brutto is the unit gross price in hundredths.
    /// </summary>
    public class Product
    {
        public string Name { get; set; }
        public string Symbol { get; set; }
        public decimal Quantity { get; set; }
        public string Tax_rate { get; set; }
        public decimal Price_brutto { get; set; }
        public decimal RebatePercentage { get; set; }
    }
}
