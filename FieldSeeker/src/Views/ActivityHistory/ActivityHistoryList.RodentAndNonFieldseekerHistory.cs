/*
 * Builds an activity history list by querying the features related to one selected feature,
 * keeping only recent ones, and binding them to ActivityHistoryListView grouped by table. Both
 * methods take the feature's table from an offline geodatabase or an online service, depending on
 * AppSetting.IsOffline. They read the table's relationship infos from its layer info and run one
 * related-features query per relationship. Each related feature is loaded, filtered by its
 * creation and end dates against AppSetting.HistoryDaysLimit, and turned into a
 * FeatureAttributesHelper with a one-line title built from its attributes. Results are sorted
 * newest first, grouped by table name and set as the list's ItemsSource; when nothing qualifies,
 * an info alert is shown and the page is popped.
 */
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Portal;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.AppCenter.Crashes;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using Mopups.Services;
using Esri.ArcGISRuntime.Tasks.Offline;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList : ContentPage
{
    #region Private Methods
    /// <summary>
    /// Fills the list for the rodent location held in _rodantLocationModel, querying every
    /// relationship of its table, and adds site condition, product and quantity to each title on
    /// top of dates and technician.
    /// </summary>
    private async Task BindRodentLocationActivityHistoryList()
    {
        bool isAdded = false;
        // The overlay is turned on before the try, so every branch below, and the catch, has to
        // turn it off again.
        DisplayModalLoading(true);
        var ListTitle = string.Empty;
        FeatureAttributesHelper ObjFeatureAttributesHelper;
        List<FeatureAttributesHelper> ObjFeatureAttributesHelperList;
        try
        {
            // Offline, the selected feature may be null; in that case the search results stored in
            // AppSetting supply both the table here and the feature queried below. The online
            // branch reads FeatureTable directly from the selected feature.
            ArcGISFeature SelectedArcGISFeature = _rodantLocationModel.SelectedArcGISFeature;
            List<RelationshipInfo> rList = null;
            GeodatabaseFeatureTable table = null;
            ServiceFeatureTable _featureTable = null;
            EditFieldsInfo EditfieldInfo = null;
            if (AppSetting.IsOffline)
            {
                if (SelectedArcGISFeature != null)
                {
                    table = SelectedArcGISFeature.FeatureTable as GeodatabaseFeatureTable;
                    EditfieldInfo = table.LayerInfo.EditFieldsInfo;
                    rList = table.LayerInfo.RelationshipInfos.ToList();
                }
                else
                {
                    // Offline with no selected feature, the table comes from
                    // AppSetting.searchFeatureTable, and the query further down takes its feature
                    // from the first AppSetting.SearchInfo entry.
                    table = AppSetting.searchFeatureTable as GeodatabaseFeatureTable;
                    EditfieldInfo = table.LayerInfo.EditFieldsInfo;
                    rList = table.LayerInfo.RelationshipInfos.ToList();
                }
            }
            else
            {
                // Online, a feature whose FeatureTable is null leaves rList null, which leads to
                // the "No related history" alert at the end.
                if (SelectedArcGISFeature.FeatureTable != null)
                {
                    _featureTable = SelectedArcGISFeature.FeatureTable as ServiceFeatureTable;
                    EditfieldInfo = _featureTable.LayerInfo.EditFieldsInfo;
                    rList = _featureTable.LayerInfo.RelationshipInfos.ToList();
                }
            }
            // rList is null only when no table was read; an empty relationship list still enters
            // here and ends with the same alert, because the helper list stays empty.
            if (rList != null)
            {
                ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
                foreach (var item in rList)
                {
                    IReadOnlyList<RelatedFeatureQueryResult> relatedInspections = null;
                    // One query runs per relationship. The 1=1 where clause applies no attribute
                    // filter, so every related row comes back and all date filtering happens in
                    // code below.
                    RelatedQueryParameters parameters = new RelatedQueryParameters(item);
                    parameters.WhereClause = "1=1";
                    if (AppSetting.IsOffline)
                    {
                        if (SelectedArcGISFeature != null)
                        {
                            relatedInspections = await table.QueryRelatedFeaturesAsync(SelectedArcGISFeature, parameters);
                        }
                        else
                        {
                            var featureAttributes = AppSetting.SearchInfo[0];
                            relatedInspections = await table.QueryRelatedFeaturesAsync(featureAttributes.SelectedArcGISFeature, parameters);
                        }
                    }
                    else
                    {
                        // The online query asks for all fields with LoadAll; the offline queries
                        // pass no field option, and each feature is loaded below before its
                        // attributes are copied.
                        relatedInspections = await _featureTable.QueryRelatedFeaturesAsync(SelectedArcGISFeature, parameters, QueryFeatureFields.LoadAll);
                    }

                    // HistoryDate is the creation-date cutoff. It takes today's midnight converted
                    // to UTC, rebuilds it, round-trips it through a string, converts it to UTC
                    // again, then moves it back AppSetting.HistoryDaysLimit days. It is recomputed
                    // for every relationship but depends only on the clock.
                    var todayUtc = DateTime.Today.ToUniversalTime();
                    DateTime today = new DateTime(todayUtc.Year, todayUtc.Month, todayUtc.Day);
                    today = today.Add(todayUtc.TimeOfDay);
                    var currentDate = Convert.ToDateTime(today.ToString());
                    var utcDate = currentDate.ToUniversalTime();
                    var HistoryDate = utcDate.AddDays(-AppSetting.HistoryDaysLimit);
                    if (relatedInspections != null && relatedInspections.ToList().Any())
                    {
                        foreach (var relatedInspection in relatedInspections.ToArray())
                        {
                            // Each query result holds the related features of one relationship;
                            // empty results add nothing.
                            if (relatedInspection.ToArray().Length > 0)
                            {

                                foreach (var inspection in relatedInspection.ToArray())
                                {
                                    // A fresh helper, a cleared title and a reset isAdded flag for
                                    // each feature keep values from the previous feature from
                                    // carrying over into this one.
                                    ObjFeatureAttributesHelper = new FeatureAttributesHelper();
                                    isAdded = false;
                                    ListTitle = string.Empty;
                                    await (inspection as ArcGISFeature).LoadAsync();
                                    // The attributes are copied into a new dictionary, so the
                                    // helper holds its own map rather than the feature's attribute
                                    // collection.
                                    var AttriDictionary = new Dictionary<string, object>(inspection.Attributes);
                                    // Get creation date field info
                                    var creationDate = inspection.GetAttributeValue(EditfieldInfo.CreationDateField);
                                    // Creation-date filter: a feature created at or before
                                    // HistoryDate is dropped with continue. A feature with no
                                    // creation date passes this step and keeps the helper's
                                    // default CreatedDate.
                                    if (AttriDictionary.ContainsKey(EditfieldInfo.CreationDateField) && creationDate != null)
                                    {
                                        if ((DateTimeOffset)creationDate <= HistoryDate)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // Stored in local time; CreatedDate is the key the
                                            // final list is sorted by.
                                            ObjFeatureAttributesHelper.CreatedDate = ((DateTimeOffset)inspection.GetAttributeValue(EditfieldInfo.CreationDateField)).DateTime.ToLocalTime();
                                        }
                                    }
                                    ObjFeatureAttributesHelper.FeatureAttributeDictionary = AttriDictionary;
                                    ObjFeatureAttributesHelper.GlobalID = inspection.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                                    ObjFeatureAttributesHelper.ObjcetID = Convert.ToInt32(inspection.GetAttributeValue(AppSetting.Field.ObjectId));
                                    // The parent link is the rodent location model's GlobalID, not
                                    // a value read from the queried feature.
                                    ObjFeatureAttributesHelper.ParenetFeatureGlobalID = _rodantLocationModel.GlobalID.ToString();
                                    ObjFeatureAttributesHelper.TableName = inspection.FeatureTable.TableName;
                                    
                                    // The title is built up piece by piece: start, " to " end, ",
                                    // Condition: " value, quantity and unit, product, then ", (By:
                                    // " technician ")". For example, a feature with only product P
                                    // and technician T gets " P, (By: T)".
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey) && inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey) != null)
                                    {
                                        var startdate = ((DateTimeOffset)inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey)).DateTime.ToLocalTime();
                                        var startDateTimeString = startdate.ToString("MM-dd-yyyy HH:mm:ss");
                                        ListTitle = startDateTimeString;
                                        ObjFeatureAttributesHelper.StartDate = startdate;
                                        ObjFeatureAttributesHelper.StartDateTime = startDateTimeString;
                                    }
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME) && inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME) != null)
                                    {
                                        var enddate = ((DateTimeOffset)inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME)).DateTime.ToLocalTime();
                                        var endDateString = enddate.ToString("MM-dd-yyyy HH:mm:ss");
                                        ListTitle += " to " + endDateString;
                                        ObjFeatureAttributesHelper.EndDateTime = endDateString;
                                        // End-date filter, which alone sets isAdded. With
                                        // HistoryDaysLimit 30, an end date 10 calendar days ago
                                        // gives 10 < 30 and is kept, while one exactly 30 days ago
                                        // gives 30 and is dropped. A feature with no end date
                                        // keeps isAdded false and is never added, even when its
                                        // creation date passed the check above.
                                        if ((DateTime.Now.Date - enddate.Date).Days < AppSetting.HistoryDaysLimit)
                                        {
                                            isAdded = true;
                                        }
                                        else
                                        {
                                            isAdded = false;
                                        }
                                    }
                                    // Site condition sets TitleActivity to "Condition". A product
                                    // further down replaces both TitleActivity and TitleValue with
                                    // treatment values.
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.SITECOND) && inspection.GetAttributeValue(AppSetting.Field.SITECOND) != null)
                                    {
                                        var siteConditionString = inspection.GetAttributeValue(AppSetting.Field.SITECOND).ToString();
                                        ListTitle += ", Condition: " + siteConditionString;
                                        ObjFeatureAttributesHelper.TitleActivity = "Condition";
                                        ObjFeatureAttributesHelper.TitleValue = siteConditionString;
                                    }
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.PRODUCT) && inspection.GetAttributeValue(AppSetting.Field.PRODUCT) != null)
                                    {
                                        //Product Qty
                                        if (inspection.Attributes.ContainsKey(AppSetting.Field.QTY) && inspection.GetAttributeValue(AppSetting.Field.QTY) != null &&
                                            inspection.Attributes.ContainsKey(AppSetting.Field.QTYUNIT) && inspection.GetAttributeValue(AppSetting.Field.QTYUNIT) != null)
                                        {
                                            // Quantity and unit are appended only when both are
                                            // present. Otherwise QtyUnit keeps whatever the new
                                            // helper held, and TitleValue below begins with that
                                            // value followed by " , ".
                                            var qunatity = inspection.GetAttributeValue(AppSetting.Field.QTY);
                                            var Qtyunit = inspection.GetAttributeValue(AppSetting.Field.QTYUNIT);
                                            ListTitle += ", " + qunatity + " " + Qtyunit;
                                            ObjFeatureAttributesHelper.QtyUnit = qunatity + " " + Qtyunit;
                                        }

                                        var productString = inspection.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                                        ListTitle = ListTitle + " " + productString;
                                        ObjFeatureAttributesHelper.TitleValue = ObjFeatureAttributesHelper.QtyUnit + " , " + productString;
                                        ObjFeatureAttributesHelper.TitleActivity = "Treatment";
                                    }
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.FieldTech) && inspection.GetAttributeValue(AppSetting.Field.FieldTech) != null)
                                    {
                                        var technician = inspection.GetAttributeValue(AppSetting.Field.FieldTech).ToString();
                                        ListTitle += ", (By: " + technician + ")";
                                        ObjFeatureAttributesHelper.Technician = technician;
                                    }
                                    // Only VisibilityStormDrain is turned on for these items; the
                                    // non-FieldSeeker method turns on
                                    // VisibilityTrapLandServiceSample instead.
                                    ObjFeatureAttributesHelper.VisibilityPonintLinePoly = false;
                                    ObjFeatureAttributesHelper.VisibilityStormDrain = true;
                                    ObjFeatureAttributesHelper.VisibilityTrapLandServiceSample = false;
                                    ObjFeatureAttributesHelper.VisibilityULV = false;
                                    ObjFeatureAttributesHelper.Title = ListTitle;

                                    if (isAdded)
                                    {
                                        ObjFeatureAttributesHelperList.Add(ObjFeatureAttributesHelper);
                                    }
                                }
                            }
                        }
                    }
                }
                if(ObjFeatureAttributesHelperList.Count>0)
                {
                    // OrderByDescending runs before GroupBy, and GroupBy keeps source order both
                    // for the order of groups and within each group. As a result, each table's
                    // items are newest first, and tables appear in the order of their newest item.
                    var GroupList = ObjFeatureAttributesHelperList.OrderByDescending(x => x.CreatedDate).GroupBy(p => p.TableName).ToList();
                    List<FeatureAttributesHelperGroupList> featureAttributesHelperGroupList = new List<FeatureAttributesHelperGroupList>();
                    foreach (var group in GroupList)
                    {
                        featureAttributesHelperGroupList.Add(new FeatureAttributesHelperGroupList(group.Key, group.ToList()));
                    }
                    ActivityHistoryListView.ItemsSource = featureAttributesHelperGroupList;
                    // The rodent list is disabled after binding, so its rows do not respond to
                    // taps or selection; the non-FieldSeeker method leaves its list enabled.
                    ActivityHistoryListView.IsEnabled = false;
                    DisplayModalLoading(false);
                }
                else
                {
                    DisplayModalLoading(false);
                    // The alert is awaited before popping, so the page leaves only after the user
                    // dismisses it.
                    await DisplayAlert("Info!", "No related history found for this location", "OK");
                    await Navigation.PopAsync();
                }
               
            }
            else
            {
                DisplayModalLoading(false);
                await DisplayAlert("Info!", "No related history found for this location", "OK");
                await Navigation.PopAsync();
            }
        }
        catch (Exception ex)
        {
            // Any exception from the queries, loads, casts or attribute reads is reported to App
            // Center, and only the overlay is hidden. No alert is shown and the page stays open.
            Crashes.TrackError(ex);
            DisplayModalLoading(false);
        }
    }

    /// <summary>
    /// Fills the list for a feature passed in through AttributesDictionary. It skips the
    /// relationship named AppSetting.Layers.Treatment and builds shorter titles from dates and
    /// technician only.
    /// </summary>
    private async Task BindNonFieldseekerHistoryList()
    {
        bool isAdded = false;
        DisplayModalLoading(true);
        var ListTitle = string.Empty;
        FeatureAttributesHelper ObjFeatureAttributesHelper;
        List<FeatureAttributesHelper> ObjFeatureAttributesHelperList;
        try
        {
            // Both the feature and its parent GlobalID come from AttributesDictionary. Unlike the
            // rodent method, there is no search-result fallback: offline, the table always comes
            // from this feature.
            ArcGISFeature SelectedArcGISFeature = (ArcGISFeature)AttributesDictionary["SelectedArcGISFeature"];
            List<RelationshipInfo> rList = null;
            GeodatabaseFeatureTable table = null;
            ServiceFeatureTable _featureTable = null;
            EditFieldsInfo EditfieldInfo = null;
            if (AppSetting.IsOffline)
            {
                table = SelectedArcGISFeature.FeatureTable as GeodatabaseFeatureTable;
                EditfieldInfo = table.LayerInfo.EditFieldsInfo;
                rList = table.LayerInfo.RelationshipInfos.ToList();
            }
            else
            {
                if (SelectedArcGISFeature.FeatureTable != null)
                {
                    _featureTable = SelectedArcGISFeature.FeatureTable as ServiceFeatureTable;
                    EditfieldInfo = _featureTable.LayerInfo.EditFieldsInfo;
                    rList = _featureTable.LayerInfo.RelationshipInfos.ToList();
                }
            }
            if (rList != null)
            {
                ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
                foreach (var item in rList)
                {
                    // The relationship whose name equals AppSetting.Layers.Treatment is never
                    // queried, so its related features never reach this list.
                    if (item.Name != AppSetting.Layers.Treatment)
                    {
                        IReadOnlyList<RelatedFeatureQueryResult> relatedInspections = null;
                        // Same cutoff computation as in the rodent method, repeated for each
                        // relationship that is queried.
                        var todayUtc = DateTime.Today.ToUniversalTime();
                        DateTime today = new DateTime(todayUtc.Year, todayUtc.Month, todayUtc.Day);
                        today = today.Add(todayUtc.TimeOfDay);
                        var currentDate = Convert.ToDateTime(today.ToString());
                        var utcDate = currentDate.ToUniversalTime();
                        var HistoryDate = utcDate.AddDays(-AppSetting.HistoryDaysLimit);
                        RelatedQueryParameters parameters = new RelatedQueryParameters(item);
                        parameters.WhereClause = "1=1";
                        if (AppSetting.IsOffline)
                        {
                            relatedInspections = await table.QueryRelatedFeaturesAsync(SelectedArcGISFeature, parameters);
                        }
                        else
                        {
                            relatedInspections = await _featureTable.QueryRelatedFeaturesAsync(SelectedArcGISFeature, parameters, QueryFeatureFields.LoadAll);
                        }
                        if (relatedInspections != null && relatedInspections.ToList().Any())
                        {
                            foreach (var relatedInspection in relatedInspections.ToArray())
                            {
                                if (relatedInspection.ToArray().Length > 0)
                                {

                                    foreach (var activity in relatedInspection.ToArray())
                                    {
                                        ObjFeatureAttributesHelper = new FeatureAttributesHelper();
                                        isAdded = false;
                                        ListTitle = string.Empty;
                                        // The cast feature is kept on the helper as ArcGISFeature,
                                        // so items here carry the feature itself as well as the
                                        // copied attributes.
                                        ArcGISFeature feature = activity as ArcGISFeature;
                                        await (activity as ArcGISFeature).LoadAsync();
                                        var AttriDictionary = new Dictionary<string, object>(activity.Attributes);
                                        // Get creation date field info
                                        if (EditfieldInfo != null)
                                        {
                                            // This creation-date filter runs only when the layer
                                            // reports edit field info; without that info, every
                                            // feature goes straight to the end-date check.
                                            var creationDate = activity.GetAttributeValue(EditfieldInfo.CreationDateField);
                                            if (AttriDictionary.ContainsKey(EditfieldInfo.CreationDateField) && creationDate != null)
                                            {
                                                if ((DateTimeOffset)creationDate <= HistoryDate)
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    ObjFeatureAttributesHelper.CreatedDate = ((DateTimeOffset)activity.GetAttributeValue(EditfieldInfo.CreationDateField)).DateTime.ToLocalTime();
                                                }
                                            }
                                        }
                                        ObjFeatureAttributesHelper.FeatureAttributeDictionary = AttriDictionary;
                                        ObjFeatureAttributesHelper.GlobalID = activity.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                                        ObjFeatureAttributesHelper.ObjcetID = Convert.ToInt32(activity.GetAttributeValue(AppSetting.Field.ObjectId));
                                        // The parent GlobalID is read from AttributesDictionary,
                                        // the same source as the queried feature.
                                        ObjFeatureAttributesHelper.ParenetFeatureGlobalID = AttributesDictionary[AppSetting.Field.GlobalId].ToString();
                                        ObjFeatureAttributesHelper.TableName = activity.FeatureTable.TableName;
                                        ObjFeatureAttributesHelper.ArcGISFeature = feature;
                                        if (activity.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey) && activity.GetAttributeValue(AppSetting.Field.StartDateTimeKey) != null)
                                        {
                                            var startdate = ((DateTimeOffset)activity.GetAttributeValue(AppSetting.Field.StartDateTimeKey)).DateTime.ToLocalTime();
                                            var startDateTimeString = startdate.ToString("MM-dd-yyyy HH:mm:ss");
                                            ListTitle = startDateTimeString;
                                            ObjFeatureAttributesHelper.StartDate = startdate;
                                            ObjFeatureAttributesHelper.StartDateTime = startDateTimeString;
                                        }
                                        if (activity.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME) && activity.GetAttributeValue(AppSetting.Field.ENDDATETIME) != null)
                                        {
                                            var enddate = ((DateTimeOffset)activity.GetAttributeValue(AppSetting.Field.ENDDATETIME)).DateTime.ToLocalTime();
                                            var endDateString = enddate.ToString("MM-dd-yyyy HH:mm:ss");
                                            ListTitle += " to " + endDateString;
                                            ObjFeatureAttributesHelper.EndDateTime = endDateString;
                                            // Same end-date rule as the rodent method: a feature
                                            // is kept only when its end date is fewer than
                                            // HistoryDaysLimit calendar days before today, and a
                                            // feature with no end date is never added.
                                            if ((DateTime.Now.Date - enddate.Date).Days < AppSetting.HistoryDaysLimit)
                                            {
                                                isAdded = true;
                                            }
                                            else
                                            {
                                                isAdded = false;
                                            }
                                        }
                                        if (activity.Attributes.ContainsKey(AppSetting.Field.FieldTech) && activity.GetAttributeValue(AppSetting.Field.FieldTech) != null)
                                        {
                                            var technician = activity.GetAttributeValue(AppSetting.Field.FieldTech).ToString();
                                            // No comma comes before "(By: " here, so a full title
                                            // reads "start to end(By: technician)".
                                            ListTitle += "(By: " + technician + ")";
                                            ObjFeatureAttributesHelper.Technician = technician;
                                        }
                                        ObjFeatureAttributesHelper.Title = ListTitle;
                                        if (isAdded)
                                        {
                                            ObjFeatureAttributesHelperList.Add(ObjFeatureAttributesHelper);
                                        }
                                        // These flags are assigned after the Add call above, on
                                        // the same helper variable. Only
                                        // VisibilityTrapLandServiceSample is turned on for these
                                        // items.
                                        ObjFeatureAttributesHelper.VisibilityStormDrain = false;
                                        ObjFeatureAttributesHelper.VisibilityPonintLinePoly = false;
                                        ObjFeatureAttributesHelper.VisibilityTrapLandServiceSample = true;
                                        ObjFeatureAttributesHelper.VisibilityULV = false;
                                    }
                                }
                            }
                        }
                    }
                }

                if (ObjFeatureAttributesHelperList.Count > 0)
                {
                    // Same ordering as the rodent list: items are newest first within each table,
                    // and tables are ordered by their newest item.
                    var GroupList = ObjFeatureAttributesHelperList.OrderByDescending(x => x.CreatedDate).GroupBy(p => p.TableName).ToList();
                    List<FeatureAttributesHelperGroupList> featureAttributesHelperGroupList = new List<FeatureAttributesHelperGroupList>();
                    foreach (var group in GroupList)
                    {
                        featureAttributesHelperGroupList.Add(new FeatureAttributesHelperGroupList(group.Key, group.ToList()));
                    }
                    // Unlike the rodent list, IsEnabled is left unchanged here.
                    ActivityHistoryListView.ItemsSource = featureAttributesHelperGroupList;
                    DisplayModalLoading(false);
                }
                else
                {
                    DisplayModalLoading(false);
                    // Both empty cases, no relationship info or no qualifying feature, show the
                    // same alert and leave the page once it is dismissed.
                    await DisplayAlert("Info!", "No related history found for this location", "OK");
                    await Navigation.PopAsync();
                }
            }
            else
            {
                DisplayModalLoading(false);
                await DisplayAlert("Info!", "No related history found for this location", "OK");
                await Navigation.PopAsync();
            }
        }
        catch (Exception ex)
        {
            // Same handling as the rodent method: the error is reported, the overlay is hidden,
            // and no alert is shown.
            Crashes.TrackError(ex);
            DisplayModalLoading(false);
        }
    }
    #endregion
}
