/*
 * A plain data holder with no behaviour. It keeps product, quantity and treatment-date values for
 * a record together with its feature layer and geometry. Two static members, a list of these
 * records and an attribute dictionary, are shared by all instances.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using System.Collections.Generic;

namespace FieldSeeker.Models
{
    public class ActivityStromDrainInformation
    {
        public DateTime NextTreatmentDate { get; set; }
        public DateTime LastTreatDate { get; set; }
        public double FeetTreated { get; set; }
        public string Product { get; set; }
        /// <summary>
        /// Quantity is stored as text, while UpdatedQty and AvailableQty below are doubles.
        /// </summary>
        public string Quantity { get; set; }
        public string QtyUnit { get; set; }
        public string Symbology { get; set; }
        public string StromDrainType { get; set; }
        public string ObjectId { get; set; }
        public double UpdatedQty { get; set; }
        public double AvailableQty { get; set; }
        public int ProductDuration { get; set; }
        public int ProductOBJECTID { get; set; }
        public int OBJECTID { get; set; }
        public string CommaSeperatedObjectId { get; set; }
        public FeatureLayer SelectedFeatureLayer { get; set; }
        public Geometry FeatureGeometry { get; set; }
        public string AreaUnit { get; set; }
        public string AreaFrom { get; set; }
        /// <summary>
        /// Static, so there is one list for the whole process, shared by every instance.
        /// </summary>
        public static List<ActivityStromDrainInformation> ActivityStromDrainInformationList { get; set; }
        /// <summary>
        /// Static and shared like the list above; it is null until a caller assigns it.
        /// </summary>
        public static Dictionary<string, object> Attributes { get; set; }
    }
}
