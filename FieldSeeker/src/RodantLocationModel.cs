/*
 * Holds one location record as settable properties with no logic of their own, next to the ArcGIS
 * feature layer and feature it relates to. Nothing in the class fills or checks these values, or
 * keeps them in step with each other; calling code must set them.
 */
using System;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;

public class RodantLocationModel
{
    public string? FeaturesType { get; set; }
    public string? FeaturesMode { get; set; }
    public string? SymbleType { get; set; }
    /// <summary>
    /// Set separately from SelectedArcGISFeature; nothing here checks that the feature belongs to
    /// this layer.
    /// </summary>
    public FeatureLayer? SelectedFeatureLayer { get; set; }
    public string? Title { get; set; }
    /// <summary>
    /// From here to ZONE2 the values are plain copies. Strings and dates are nullable, so an absent
    /// value stays null, while the ints default to 0 and GlobalID to Guid.Empty if never set.
    /// </summary>
    public string? ACCESSDESC { get; set; }
    public int ACTIVE { get; set; }
    public string? COMMENTS { get; set; }
    public DateTime? created_date { get; set; }
    public string? created_user { get; set; }
    public DateTime? CreationDate { get; set; }
    public string? Creator { get; set; }
    public string? DESCRIPTION { get; set; }
    public DateTime? EditDate { get; set; }
    public string? Editor { get; set; }
    public string? EXTERNALID { get; set; }
    public Guid GlobalID { get; set; }
    public string? HABITAT { get; set; }
    public DateTime? last_edited_date { get; set; }
    public string? last_edited_user { get; set; }
    public string? LASTINSPECTACTION { get; set; }
    public string? LASTINSPECTCONDITIONS { get; set; }
    public DateTime? LASTINSPECTDATE { get; set; }
    public string? LASTINSPECTRODENTEVIDENCE { get; set; }
    public string? LASTINSPECTSPECIES { get; set; }
    public string? LOCATIONNAME { get; set; }
    public int LOCATIONNUMBER { get; set; }
    public DateTime? NEXTACTIONDATESCHEDULED { get; set; }
    public int OBJECTID { get; set; }
    public string? PRIORITY { get; set; }
    public string? SYMBOLOGY { get; set; }
    public string? USETYPE { get; set; }
    public string? ZONE { get; set; }
    public string? ZONE2 { get; set; }
    /// <summary>
    /// Changing the plain properties above does not alter this feature object, and changing the
    /// feature does not update them.
    /// </summary>
    public ArcGISFeature? SelectedArcGISFeature { get; set; }
}
