/*
 * Describes one inventory item by name, value, active flag, category, subcategory and geometry,
 * with two static lists that all code shares for the full and the selected items.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FieldSeeker.Helpers
{
    public class VehicleInventory
    {
        public string NAME { get; set; }
        public string VALUE { get; set; }
        public int ACTIVE { get; set; }
        public string CATEGORY { get; set; }
        public string SUBCATEGORY { get; set; }
        public Geometry geometry { get; set; }

        /// <summary>
        /// Static, so it is null until some code assigns it.
        /// </summary>
        public static ObservableCollection<VehicleInventory> VehicleInventoryList { get; set; }


        public static List<VehicleInventory> VehicleSelectedInventoryList { get; set; }
    }
}
