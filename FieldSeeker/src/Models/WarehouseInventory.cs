/*
 * A pick-list entry for a warehouse, with a shared static list of all such entries.
 */
using System.Collections.ObjectModel;

namespace FieldSeeker.Models
{
    internal class WarehouseInventory
    {
        public string NAME { get; set; }
        public string VALUE { get; set; }
        public int ACTIVE { get; set; }
        public string CATEGORY { get; set; }
        public string SUBCATEGORY { get; set; }

        /// <summary>
        /// This static list is shared across the app. TruckInventoryReview matches TRANSFER INVFROM
        /// values against VALUE here, so the list must be loaded before that query runs.
        /// </summary>
        public static ObservableCollection<WarehouseInventory> WareHouseInventoryList { get; set; }
    }
}
