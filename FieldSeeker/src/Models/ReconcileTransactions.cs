/*
 * Holds one product line for reconciliation, with quantity, units on hand, unit and comment all
 * kept as strings.
 */
namespace FieldSeeker.Models
{
    public class ReconcileTransactions
    {
        public string ProductName { get; set; }
        public string ProductInventoryQuantity { get; set; }
        public string ProductUnitsOnHand { get; set; }
        public string ProductUnit { get; set; }
        public string ProductComments { get; set; }

    }
}
