/*
 * Builds the activity history list for a selected sample location or trap from related records
 * created within the last AppSetting.HistoryDaysLimit days. Each method reads the selected
 * feature's table, a GeodatabaseFeatureTable offline or a ServiceFeatureTable online, and queries
 * every relationship of that table for all related rows. It loads each row and turns it into a
 * FeatureAttributesHelper whose title is built from its start, end and technician fields. The trap
 * method also calls TrapData and reads the shared PoolData, PoolDetail and SpeciesAbundance fields
 * to add positive pool details to each title. Both methods group the results by table name into
 * ActivityHistoryListView, or alert and pop the page when nothing is found, with
 * DisplayModalLoading shown at the start and hidden on each exit path.
 */
using Microsoft.AppCenter.Crashes;
using FieldSeekerMAUI.Helpers;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;
using Page = Microsoft.Maui.Controls.Page;
using Esri.ArcGISRuntime.Data;
using System.Collections;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Tasks;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList : ContentPage
{
    /// <summary>
    /// Reads relationships from the feature in _sampleCollectionInformation. With no selected
    /// feature, relationshipInfos stays null, so the page alerts and pops without running any
    /// query. The loader is hidden on every path, including the catch block.
    /// </summary>
    private async Task BindSampleActivityHistoryList()
    {
        DisplayModalLoading(true);
        string ListTitle = string.Empty;

        try
        {
            // CurrentDateTime starts from today's local midnight converted to UTC, goes through a
            // round trip as a current-culture date string, and gets a second ToUniversalTime, so
            // it ends with Kind Utc.
            System.DateTime utcToday = System.DateTime.Today.ToUniversalTime();
            System.DateTime dateNow = new System.DateTime(utcToday.Year, utcToday.Month, utcToday.Day);
            dateNow = dateNow + utcToday.TimeOfDay;
            System.DateTime CurrentDateTime = Convert.ToDateTime(dateNow.ToString());
            CurrentDateTime = CurrentDateTime.ToUniversalTime();

            // HistoryDate is the age cutoff. With HistoryDaysLimit set to 30 it lies 30 days
            // before CurrentDateTime, and related records created at or before it are dropped
            // below.
            var HistoryDate = CurrentDateTime.AddDays(-AppSetting.HistoryDaysLimit);

            ServiceFeatureTable _featureTable = null;
            var SelectedArcGISFeature = _sampleCollectionInformation.SelectedArcGISFeature;

            // EditFieldsInfo supplies the name of the creation date field used to filter each
            // related row. It comes from the selected feature's own table, not from the related
            // table.
            EditFieldsInfo EditFieldsInfo = null;
            GeodatabaseFeatureTable geodatabaseFeatureTable = null;
            List<RelationshipInfo> relationshipInfos = null;
            if (SelectedArcGISFeature != null)
            {
                if (AppSetting.IsOffline)
                {
                    await Common.GetGeoDatabaseTableName(SelectedArcGISFeature.FeatureTable.TableName, AppSetting.OfflineMapArea);
                    geodatabaseFeatureTable = SelectedArcGISFeature.FeatureTable as GeodatabaseFeatureTable;
                    EditFieldsInfo = geodatabaseFeatureTable.LayerInfo.EditFieldsInfo;
                    relationshipInfos = geodatabaseFeatureTable.LayerInfo.RelationshipInfos.ToList();
                }
                else
                {
                    _featureTable = SelectedArcGISFeature.FeatureTable as ServiceFeatureTable;
                    EditFieldsInfo = _featureTable.LayerInfo.EditFieldsInfo;
                    relationshipInfos = _featureTable.LayerInfo.RelationshipInfos.ToList();
                }
            }
            // relationshipInfos is null only when no feature was selected. An empty list instead
            // runs no queries and ends in the no-history alert further down.
            if (relationshipInfos != null)
            {
                List<FeatureAttributesHelper> ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
                foreach (RelationshipInfo relationshipInfo in relationshipInfos)
                {
                    // A where clause of 1=1 matches every related row, so the age filter is
                    // applied in code after each row is loaded.
                    RelatedQueryParameters queryParams = new RelatedQueryParameters(relationshipInfo)
                    {
                        WhereClause = "1=1"
                    };
                    IReadOnlyList<RelatedFeatureQueryResult> relatedResult = null;

                    if (AppSetting.IsOffline)
                    {
                        relatedResult = await geodatabaseFeatureTable.QueryRelatedFeaturesAsync(SelectedArcGISFeature, queryParams);
                    }
                    else
                    {
                        // Online, QueryFeatureFields.LoadAll asks for every field. The offline
                        // overload takes no such argument, and both paths still call LoadAsync on
                        // each row below.
                        relatedResult = await _featureTable.QueryRelatedFeaturesAsync(SelectedArcGISFeature, queryParams, QueryFeatureFields.LoadAll);
                    }

                    if (relatedResult != null && relatedResult.ToList().Any())
                    {
                        foreach (RelatedFeatureQueryResult relatedFeatureQueryResult in relatedResult.ToArray())
                        {
                            if (relatedFeatureQueryResult.ToArray().Length > 0)
                            {
                                foreach (var inspection in relatedFeatureQueryResult.ToArray())
                                {
                                    FeatureAttributesHelper ObjFeatureAttributesHelper = new FeatureAttributesHelper();
                                    ListTitle = string.Empty;
                                    // Loading fills in the row's attributes before they are
                                    // copied. The cast assumes each related row is an
                                    // ArcGISFeature.
                                    await (inspection as ArcGISFeature).LoadAsync();

                                    // The attributes go into a new Dictionary, so later changes to
                                    // the helper's dictionary do not touch the feature's own
                                    // attribute collection.
                                    Dictionary<string, object> attributes = new Dictionary<string, object>(inspection.Attributes);
                                    ObjFeatureAttributesHelper.FeatureAttributeDictionary = attributes;
                                    ObjFeatureAttributesHelper.GlobalID = (inspection.GetAttributeValue(AppSetting.Field.GlobalId)).ToString();
                                    ObjFeatureAttributesHelper.ObjcetID = Convert.ToInt32(inspection.GetAttributeValue(AppSetting.Field.ObjectId));
                                    ObjFeatureAttributesHelper.TableName = inspection.FeatureTable.TableName;
                                    var Date = inspection.GetAttributeValue(EditFieldsInfo.CreationDateField);
                                    // A row without a creation date is kept and keeps the default
                                    // CreatedDate. A row created at or before HistoryDate is
                                    // skipped by continue before it is added. HistoryDate has Kind
                                    // Utc, so it converts to a DateTimeOffset with zero offset for
                                    // the comparison.
                                    if (attributes.ContainsKey(EditFieldsInfo.CreationDateField) && Date != null)
                                    {
                                        if ((DateTimeOffset)Date <= HistoryDate) continue;
                                        // DateTimeOffset.DateTime gives the clock time with
                                        // Unspecified kind, and ToLocalTime treats that value as
                                        // UTC when it converts it to device time.
                                        ObjFeatureAttributesHelper.CreatedDate = ((DateTimeOffset)inspection.GetAttributeValue(EditFieldsInfo.CreationDateField)).DateTime.ToLocalTime();
                                    }
                                    // The title grows in up to three optional parts. A start time
                                    // alone gives just the start text. Start and end give "<start>
                                    // to <end>". A technician then appends "(By: <tech>)" with no
                                    // space before it. If the start is missing but the end is
                                    // present, the title begins with " to ".
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey) &&
                                          inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey) != null)
                                    {
                                        var StartDate = ((DateTimeOffset)inspection.GetAttributeValue(
                                                     AppSetting.Field.StartDateTimeKey)).DateTime.ToLocalTime();

                                        // The fixed MM-dd-yyyy HH:mm:ss pattern formats the local
                                        // start time, and the same string is stored in
                                        // StartDateTime.
                                        var CurrentStartDate = StartDate.ToString("MM-dd-yyyy HH:mm:ss");
                                        ListTitle = CurrentStartDate;
                                        ObjFeatureAttributesHelper.StartDateTime = CurrentStartDate;
                                    }
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME) &&
                                                             inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME) != null)
                                    {
                                        var EndDate = ((DateTimeOffset)inspection.GetAttributeValue(
                                                     AppSetting.Field.ENDDATETIME)).DateTime.ToLocalTime();
                                        var SampleEndDate = EndDate.ToString("MM-dd-yyyy HH:mm:ss");
                                        ListTitle = ListTitle + " to " + SampleEndDate;
                                        ObjFeatureAttributesHelper.EndDateTime = SampleEndDate;
                                    }
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.FieldTech) &&
                                                             inspection.GetAttributeValue(AppSetting.Field.FieldTech) != null)
                                    {
                                        var fieldTech = (inspection.GetAttributeValue(
                                              AppSetting.Field.FieldTech)).ToString();
                                        ListTitle = ListTitle + "(By: " + fieldTech + ")";
                                        ObjFeatureAttributesHelper.Technician = fieldTech;
                                    }
                                    ObjFeatureAttributesHelper.Title = ListTitle;

                                    // The visibility flags are set after Add, but the list holds
                                    // this same object, so they still take effect. Only
                                    // VisibilityTrapLandServiceSample is turned on.
                                    ObjFeatureAttributesHelperList.Add(ObjFeatureAttributesHelper);

                                    ObjFeatureAttributesHelper.VisibilityStormDrain = false;
                                    ObjFeatureAttributesHelper.VisibilityPonintLinePoly = false;
                                    ObjFeatureAttributesHelper.VisibilityTrapLandServiceSample = true;
                                    ObjFeatureAttributesHelper.VisibilityULV = false;
                                }
                            }
                        }
                    }
                }
                if (ObjFeatureAttributesHelperList.Count > 0)
                {
                    #region Group And Bind CollectionView
                    // Sorting by CreatedDate in descending order before GroupBy keeps that order
                    // inside each group. It also orders the groups by their newest record, because
                    // GroupBy keeps keys in the order they first appear. Rows with no creation
                    // date keep the default value and land at the end of their group.
                    var grpdata = ObjFeatureAttributesHelperList.OrderByDescending(x => x.CreatedDate).GroupBy(p => p.TableName).ToList();

                    List<FeatureAttributesHelperGroupList> obj = new List<FeatureAttributesHelperGroupList>();
                    foreach (var itm in grpdata)
                    {
                        obj.Add(new FeatureAttributesHelperGroupList(itm.Key, itm.ToList()));
                    }
                    // Each group carries its table name as its key, and the view binds to the list
                    // of groups.
                    ActivityHistoryListView.ItemsSource = obj;
                    DisplayModalLoading(false);
                    #endregion
                }
                else
                {
                    // With nothing collected, the loader is hidden, an alert is shown and the page
                    // is popped. The return then skips the final DisplayModalLoading call.
                    DisplayModalLoading(false);
                    await DisplayAlert("Info!", "No related history found for this location", "OK");
                    await Navigation.PopAsync();
                    return;
                }
            }
            else
            {
                // This branch is reached only when no feature was selected. The
                // DisplayModalLoading call after this block hides the loader.
                await DisplayAlert("Info!", "No related history found for this location", "OK");
                await Navigation.PopAsync();
            }
            DisplayModalLoading(false);
        }
        catch (Exception ex)
        {
            // Any exception is reported to App Center with Crashes.TrackError and the loader is
            // hidden. The page is not popped, so it keeps whatever list was bound before.
            Crashes.TrackError(ex);
            
            DisplayModalLoading(false);
        }
    }

    /// <summary>
    /// Follows the same steps as BindSampleActivityHistoryList for the trap in
    /// _trapDataInformation. Offline, it falls back to AppSetting.searchFeatureTable when no
    /// feature is selected. It stores the trap's GlobalID on each record and, for trap-data
    /// relationships, adds positive pool details to the titles.
    /// </summary>
    private async Task BindTrapActivityHistoryList()
    {
        DisplayModalLoading(true);
        string ListTitle = string.Empty;

        try
        {
            // Uses the same cutoff calculation as the sample list: records created at or before
            // HistoryDate are left out.
            System.DateTime utcToday = System.DateTime.Today.ToUniversalTime();
            System.DateTime dateNow = new System.DateTime(utcToday.Year, utcToday.Month, utcToday.Day);
            dateNow = dateNow + utcToday.TimeOfDay;
            System.DateTime CurrentDateTime = Convert.ToDateTime(dateNow.ToString());
            CurrentDateTime = CurrentDateTime.ToUniversalTime();

            var HistoryDate = CurrentDateTime.AddDays(-AppSetting.HistoryDaysLimit);

            var SelectedArcGISFeature = _trapDataInformation.SelectedArcGISFeature;
            ServiceFeatureTable _featureTable = null;
            GeodatabaseFeatureTable geodatabaseFeatureTable = null;
            IReadOnlyList<RelationshipInfo> relationshipInfos = null;
            // Offline with no selected feature, the relationships come from
            // AppSetting.searchFeatureTable. The related query below is then skipped, so
            // relatedResult stays null and no records are collected.
            if (AppSetting.IsOffline)
            {
                if (SelectedArcGISFeature != null)
                {
                    geodatabaseFeatureTable = SelectedArcGISFeature.FeatureTable as GeodatabaseFeatureTable;
                    relationshipInfos = geodatabaseFeatureTable.LayerInfo.RelationshipInfos.ToList();
                }
                else
                {
                    geodatabaseFeatureTable = AppSetting.searchFeatureTable as GeodatabaseFeatureTable;
                    relationshipInfos = geodatabaseFeatureTable.LayerInfo.RelationshipInfos.ToList();
                }
            }
            else
            {
                // Online there is no fallback table: the selected feature's table is read
                // directly.
                _featureTable = SelectedArcGISFeature.FeatureTable as ServiceFeatureTable;
                relationshipInfos = _featureTable.LayerInfo.RelationshipInfos.ToList();
            }     
            
            
            #region ActivityHistoryList Main Table
            if (relationshipInfos != null)
            {
                List<FeatureAttributesHelper> ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
                foreach (RelationshipInfo relationshipInfo in relationshipInfos)
                {
                    RelatedQueryParameters queryParams = new RelatedQueryParameters(relationshipInfo)
                    {
                        WhereClause = "1=1"
                    };
                    IReadOnlyList<RelatedFeatureQueryResult> relatedResult = null;
                    // EditFieldsInfo is read from the parent table on each pass. The parent's
                    // creation date field name is therefore applied to the related rows.
                    EditFieldsInfo EditFieldsInfo = null;

                    if (AppSetting.IsOffline)
                    {
                        EditFieldsInfo = geodatabaseFeatureTable.LayerInfo.EditFieldsInfo;
                        #region ActivityHistoryList Related Table
                        if (SelectedArcGISFeature != null)
                            relatedResult = await geodatabaseFeatureTable.QueryRelatedFeaturesAsync(SelectedArcGISFeature, queryParams); 
                        #endregion
                    }
                    else
                    {
                        EditFieldsInfo = _featureTable.LayerInfo.EditFieldsInfo;
                        #region ActivityHistoryList Related Table
                        relatedResult = await _featureTable.QueryRelatedFeaturesAsync(SelectedArcGISFeature, queryParams, QueryFeatureFields.LoadAll); 
                        #endregion
                    }
                    // No separate length check is needed here: an empty RelatedFeatureQueryResult
                    // just runs its inner loop zero times.
                    if (relatedResult != null && relatedResult.ToList().Any())
                    {
                        foreach (RelatedFeatureQueryResult relatedFeatureQueryResult in relatedResult.ToArray())
                        {
                            foreach (var inspection in relatedFeatureQueryResult.ToArray())
                            {
                                FeatureAttributesHelper ObjFeatureAttributesHelper = new FeatureAttributesHelper();
                                ListTitle = string.Empty;
                                await (inspection as ArcGISFeature).LoadAsync();

                                Dictionary<string, object> attributes = new Dictionary<string, object>(inspection.Attributes);
                                var Date = inspection.GetAttributeValue(EditFieldsInfo.CreationDateField);
                                if (attributes.ContainsKey(EditFieldsInfo.CreationDateField) && Date != null)
                                {
                                    // As in the sample list, a record created at or before
                                    // HistoryDate is skipped before any of the fields below are
                                    // set.
                                    if ((DateTimeOffset)Date <= HistoryDate) continue;
                                    ObjFeatureAttributesHelper.CreatedDate = ((DateTimeOffset)inspection.GetAttributeValue(EditFieldsInfo.CreationDateField)).DateTime.ToLocalTime();
                                }
                                ObjFeatureAttributesHelper.FeatureAttributeDictionary = attributes;
                                ObjFeatureAttributesHelper.GlobalID = (inspection.GetAttributeValue(AppSetting.Field.GlobalId)).ToString();
                                ObjFeatureAttributesHelper.ObjcetID = Convert.ToInt32(inspection.GetAttributeValue(AppSetting.Field.ObjectId));
                                ObjFeatureAttributesHelper.TableName = inspection.FeatureTable.TableName;
                                // ParenetFeatureGlobalID ties every record to the trap in
                                // _trapDataInformation, whichever relationship the record came
                                // from.
                                ObjFeatureAttributesHelper.ParenetFeatureGlobalID = _trapDataInformation.GlobalID.ToString();

                                if (inspection.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey) &&
                                       inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey) != null)
                                {
                                    var StartDate = ((DateTimeOffset)inspection.GetAttributeValue(
                                                 AppSetting.Field.StartDateTimeKey)).DateTime.ToLocalTime();
                                    var CurrentStartDate = StartDate.ToString("MM-dd-yyyy HH:mm:ss");
                                    ListTitle = CurrentStartDate;
                                    ObjFeatureAttributesHelper.StartDateTime = CurrentStartDate;
                                }
                                if (inspection.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME) &&
                                                         inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME) != null)
                                {
                                    var EndDate = ((DateTimeOffset)inspection.GetAttributeValue(
                                                 AppSetting.Field.ENDDATETIME)).DateTime.ToLocalTime();
                                    var SampleEndDate = EndDate.ToString("MM-dd-yyyy HH:mm:ss");
                                    ListTitle = ListTitle + " to " + SampleEndDate;
                                    ObjFeatureAttributesHelper.EndDateTime = SampleEndDate;
                                }
                                if (inspection.Attributes.ContainsKey(AppSetting.Field.FieldTech) &&
                                                         inspection.GetAttributeValue(AppSetting.Field.FieldTech) != null)
                                {
                                    var fieldTech = (inspection.GetAttributeValue(
                                          AppSetting.Field.FieldTech)).ToString();
                                    ListTitle = ListTitle + "(By: " + fieldTech + ")";
                                    ObjFeatureAttributesHelper.Technician = fieldTech;
                                }
                                ObjFeatureAttributesHelper.Title = ListTitle;

                                ObjFeatureAttributesHelperList.Add(ObjFeatureAttributesHelper);

                                ObjFeatureAttributesHelper.VisibilityStormDrain = false;
                                ObjFeatureAttributesHelper.VisibilityPonintLinePoly = false;
                                ObjFeatureAttributesHelper.VisibilityTrapLandServiceSample = true;
                                ObjFeatureAttributesHelper.VisibilityULV = false;
                            }
                        }
                        // This block runs after each relationship whose query returned rows. By
                        // then the list may already hold records added under earlier
                        // relationships.
                        if (ObjFeatureAttributesHelperList.Count > 0)
                        {
                            #region Add data for birds/locusts and Pool Species
                            // Only relationships named TrapDataRelate or TrapData start the pool
                            // work. Any other name leaves the list as it was collected.
                            switch (relationshipInfo.Name)
                            {
                                case "TrapDataRelate":
                                case "TrapData":
                                    #region Trap
                                    // Records without the start date attribute sort as having no
                                    // start date. The sort covers the whole accumulated list,
                                    // including records added under earlier relationships.
                                    ObjFeatureAttributesHelperList = ObjFeatureAttributesHelperList.OrderByDescending(x => x.FeatureAttributeDictionary.TryGetValue(AppSetting.Field.StartDateTimeKey, out var startValue) ? startValue : null).ToList();
                                    // In the sort just applied, records with no start date come
                                    // last, because a null compares lower than any value.
                                    // PoolDetailModels and combinedDatas are shared fields rebuilt
                                    // empty here. combinedDatas then gets one SpeciesAbundance
                                    // list per TrapData record, in that sorted order.
                                    PoolDetailModels = new List<PoolDetailModel>();
                                    combinedDatas = new List<List<Feature>>();
                                    foreach (FeatureAttributesHelper featureAttributesHelper in ObjFeatureAttributesHelperList)
                                    {
                                        // Only helpers from the TrapData table get pool details.
                                        // Records from other tables keep their titles and add
                                        // nothing to combinedDatas.
                                        switch (featureAttributesHelper.TableName)
                                        {
                                            case "TrapData":
                                                #region Trap
                                                // PoolData and PoolDetail are emptied, and
                                                // PoolDetail and SpeciesAbundance replaced, before
                                                // each TrapData call. The pool loop below therefore
                                                // reads only what that call leaves for this record.
                                                PoolData.Clear();
                                                PoolDetail.Clear();
                                                PoolDetail = new List<Feature>();
                                                SpeciesAbundance = new List<Feature>();
                                                await TrapData(featureAttributesHelper, featureAttributesHelper.ObjcetID.ToString(), false, null);
                                                int count = 0;
                                                List<string> PositivePools = new List<string>();
                                                // A pool counts as positive when its DISEASEPOS
                                                // value is present and non-null. The first
                                                // PoolDetail whose POOL_ID text equals the pool's
                                                // GlobalID text adds "SPECIES: value" to the list.
                                                // count grows for every positive pool, even one with
                                                // no matching detail, so it can exceed the number of
                                                // entries.
                                                foreach (var item in PoolData)
                                                {
                                                    if (item.Attributes.TryGetValue("DISEASEPOS", out var positivePoolValue) && positivePoolValue != null)
                                                    {
                                                        foreach (var poolDetail in PoolDetail)
                                                        {
                                                            if (item.Attributes["GlobalID"].ToString() == poolDetail.Attributes["POOL_ID"].ToString())
                                                            {
                                                                string tempItem = poolDetail.Attributes["SPECIES"].ToString() + ": ";
                                                                PositivePools.Add(tempItem + positivePoolValue);
                                                                break;
                                                            }
                                                        }
                                                        count++;
                                                    }
                                                }
                                                // Example: two positive pools, one with a matching
                                                // detail of species A and value B, append ",
                                                // Positive pools: 2, A: B" to the title. With no
                                                // positive pools the title is unchanged.
                                                if (count > 0)
                                                {
                                                    featureAttributesHelper.Title += ", Positive pools: " + count + ", " + string.Join(", ", PositivePools);
                                                }
                                                // PlusButtonVisible is set for every TrapData
                                                // record, whether or not any pool was positive.
                                                featureAttributesHelper.PlusButtonVisible = true;
                                                combinedDatas.Add(SpeciesAbundance);
                                                break;
                                            #endregion
                                        }
                                    }
                                    break;
                                #endregion
                            }
                            #endregion
                        }
                    }
                }
                // Grouping sorts again by CreatedDate, so the start-date order from the trap block
                // only breaks ties in the view. combinedDatas keeps the earlier start-date order.
                if (ObjFeatureAttributesHelperList.Count > 0)
                {
                    #region Group And Bind CollectionView
                    var grpdata = ObjFeatureAttributesHelperList.OrderByDescending(x => x.CreatedDate).GroupBy(p => p.TableName).ToList();

                    List<FeatureAttributesHelperGroupList> obj = new List<FeatureAttributesHelperGroupList>();
                    foreach (var itm in grpdata)
                    {
                        obj.Add(new FeatureAttributesHelperGroupList(itm.Key, itm.ToList()));
                    }
                    ActivityHistoryListView.ItemsSource = obj;
                    DisplayModalLoading(false);
                    #endregion
                }
                else
                {
                    // As in the sample list, the loader is hidden, an alert is shown and the page
                    // is popped, and the return ends the method.
                    DisplayModalLoading(false);
                    await DisplayAlert("Info!", "No related history found for this location", "OK");
                    await Navigation.PopAsync();
                    return;
                }
            }
            #endregion
            else
            {
                await DisplayAlert("Info!", "No activity location found", "OK");
                await Navigation.PopAsync();
            }

        }
        catch (Exception ex)
        {
            // The error is tracked with Crashes.TrackError and the loader is hidden. Shared pool
            // fields filled before the failure keep their partial contents.
            Crashes.TrackError(ex);

            DisplayModalLoading(false);
        }
    }
}
