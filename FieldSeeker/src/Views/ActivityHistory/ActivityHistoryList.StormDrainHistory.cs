/*
 * Builds the activity history list for the selected storm drain by reading the layer's
 * relationship definitions, querying each related table for records tied to the drain and turning
 * each record into a FeatureAttributesHelper with a composed title. Offline mode reads from a
 * GeodatabaseFeatureTable (falling back to the search table and first search result when nothing
 * is selected), while online mode reads from the ServiceFeatureTable. Records are filtered by
 * creation date and end date against AppSetting.HistoryDaysLimit, then grouped by table name and
 * bound to ActivityHistoryListView. When nothing qualifies, the user is alerted and the page is
 * popped.
 */
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Helpers;
using FieldSeeker.Models;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList : ContentPage
{
    /// <summary>
    /// Shows the loading modal first and hides it on every exit path, including the catch, so the
    /// page is never left blocked.
    /// </summary>
    private async Task BindStormDrainActivityHistoryList()
    {
        // Reset for every related record; a record is added to the list only when this flag is
        // true after its end date has been checked.
        bool isAdded = false;
        DisplayModalLoading(true);
        string ListTitle = string.Empty;

        FeatureAttributesHelper ObjFeatureAttributesHelper;
        List<FeatureAttributesHelper> ObjFeatureAttributesHelperList;
        try
        {
            // May be null offline, in which case the search table and the first search result are
            // used; online it is dereferenced without a null check.
            var arcgisFeature = _stormDrainInformation.SelectedArcGISFeature;
            List<RelationshipInfo> relationshipInfos = null;
            GeodatabaseFeatureTable geodatabaseFeatureTable = null;
            ServiceFeatureTable featureTable = null;
            EditFieldsInfo editFieldsInfo = null;
            // Each branch takes the edit-fields info (for the creation date field name) and the
            // relationship list from the same table, so the later queries run against the table
            // whose relationships were read.
            if (AppSetting.IsOffline)
            {
                if (arcgisFeature != null)
                {
                    geodatabaseFeatureTable = arcgisFeature.FeatureTable as GeodatabaseFeatureTable;
                    editFieldsInfo = geodatabaseFeatureTable.LayerInfo.EditFieldsInfo;
                    relationshipInfos = geodatabaseFeatureTable.LayerInfo.RelationshipInfos.ToList();
                }
                else
                {
                    // Offline with no selected feature, the relationships come from the table that
                    // produced the search results.
                    geodatabaseFeatureTable = AppSetting.searchFeatureTable as GeodatabaseFeatureTable;
                    editFieldsInfo = geodatabaseFeatureTable.LayerInfo.EditFieldsInfo;
                    relationshipInfos = geodatabaseFeatureTable.LayerInfo.RelationshipInfos.ToList();
                }
            }
            else
            {
                // When the online feature has no table, relationshipInfos stays null and the user
                // gets the "no related history" alert.
                if (arcgisFeature.FeatureTable != null)
                {

                    featureTable = arcgisFeature.FeatureTable as ServiceFeatureTable;
                    editFieldsInfo = featureTable.LayerInfo.EditFieldsInfo;
                    relationshipInfos = featureTable.LayerInfo.RelationshipInfos.ToList();
                }
            }

            // One related-records query is made per relationship, and records from all related
            // tables go into one flat list before grouping.
            if (relationshipInfos != null)
            {
                ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
                foreach (RelationshipInfo relationshipInfo in relationshipInfos)
                {

                    IReadOnlyList<RelatedFeatureQueryResult> relatedFeatureQueryResults = null;
                    // The "1=1" where clause matches every related row, so the query does no
                    // filtering; date filtering happens below.
                    var relatedQueryParam = new RelatedQueryParameters(relationshipInfo);
                    relatedQueryParam.WhereClause = "1=1";

                    if (AppSetting.IsOffline)
                    {
                        if (arcgisFeature != null)
                        {
                            relatedFeatureQueryResults = await geodatabaseFeatureTable.QueryRelatedFeaturesAsync(arcgisFeature, relatedQueryParam);
                        }
                        else
                        {
                            // Only the first search result is queried, so with several results,
                            // history is shown for that one alone.
                            SearchResultInformation searchResultInformation = AppSetting.SearchInfo[0];

                            relatedFeatureQueryResults = await geodatabaseFeatureTable.QueryRelatedFeaturesAsync(searchResultInformation.SelectedArcGISFeature, relatedQueryParam);
                        }
                    }
                    else
                    {
                        // Online queries ask for all fields so every attribute used below is
                        // present on the returned features.
                        relatedFeatureQueryResults = await featureTable.QueryRelatedFeaturesAsync(arcgisFeature, relatedQueryParam, QueryFeatureFields.LoadAll);
                    }

                    // The cutoff is recomputed for each relationship; records created at or before
                    // HistoryDate are skipped.
                    DateTime Today = DateTime.Today.ToUniversalTime();
                    DateTime StartDate = Convert.ToDateTime(new DateTime(Today.Year, Today.Month, Today.Day).Add(Today.TimeOfDay).ToString());
                    DateTime HistoryDate = StartDate.ToUniversalTime().AddDays(-AppSetting.HistoryDaysLimit);
                    // Each query result holds the related features of one relationship, and empty
                    // results are skipped.
                    if (relatedFeatureQueryResults != null && relatedFeatureQueryResults.ToList().Any())
                    {

                        var relatedFeatureQueryResult = relatedFeatureQueryResults.ToArray();

                        foreach (var features in relatedFeatureQueryResult)
                        {
                            if (features.ToArray().Length > 0)
                            {

                                var inspections = features.ToArray();
                                foreach (Feature inspection in inspections)
                                {
                                    // A new helper and a cleared title per record, so values from
                                    // the previous record don't carry over.
                                    ObjFeatureAttributesHelper = new FeatureAttributesHelper();
                                    ListTitle = string.Empty;
                                    isAdded = false;
                                    // The related feature is loaded before its attributes are
                                    // read; the code casts to ArcGISFeature here without a type
                                    // check.
                                    await (inspection as ArcGISFeature).LoadAsync();
                                    // The attributes are copied into a new dictionary, which
                                    // becomes the helper's FeatureAttributeDictionary.
                                    var dict = new Dictionary<string, object>(inspection.Attributes);

                                    // If the creation date field is absent or null, the record
                                    // skips this filter and goes on to the end date check.
                                    var creatDate = inspection.GetAttributeValue(editFieldsInfo.CreationDateField);
                                    if (dict.ContainsKey(editFieldsInfo.CreationDateField) && creatDate != null)
                                    {
                                        // Example: with HistoryDaysLimit 30, a record created 40
                                        // days ago is skipped by continue, and one created 10 days
                                        // ago keeps its creation date (in local time) for sorting.
                                        if (((DateTimeOffset)creatDate) > HistoryDate)
                                        {
                                            ObjFeatureAttributesHelper.CreatedDate = ((DateTimeOffset)inspection.GetAttributeValue(editFieldsInfo.CreationDateField)).DateTime.ToLocalTime();
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    // GlobalID and ObjectID are read without null checks, so a
                                    // record missing them throws and ends the whole load in the
                                    // catch.
                                    ObjFeatureAttributesHelper.FeatureAttributeDictionary = dict;
                                    ObjFeatureAttributesHelper.GlobalID = inspection.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                                    ObjFeatureAttributesHelper.ObjcetID = Convert.ToInt32(inspection.GetAttributeValue(AppSetting.Field.ObjectId));
                                    ObjFeatureAttributesHelper.ParenetFeatureGlobalID = _stormDrainInformation.GlobalID.ToString();
                                    ObjFeatureAttributesHelper.TableName = inspection.FeatureTable.TableName;


                                    // The start time becomes the first part of the title; the
                                    // later sections append to it, giving "start to end,
                                    // Condition: X, qty unit product, (By: tech)".
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey) && inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey) != null)
                                    {
                                        var stratDateTime = ((DateTimeOffset)inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey)).DateTime.ToLocalTime();

                                        ObjFeatureAttributesHelper.StartDateTime = stratDateTime.ToString("MM-dd-yyyy HH:mm:ss");
                                        ObjFeatureAttributesHelper.StartDate = stratDateTime;
                                        ListTitle = ObjFeatureAttributesHelper.StartDateTime;

                                    }
                                    // Only this block can set isAdded to true, so records without
                                    // an end date are never listed.
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME) && inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME) != null)
                                    {
                                        var endDate = ((DateTimeOffset)inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME)).DateTime.ToLocalTime();

                                        var endDateText = endDate.ToString("MM-dd-yyyy HH:mm:ss");
                                        ListTitle = ListTitle + " to " + endDateText;

                                        ObjFeatureAttributesHelper.EndDateTime = endDateText;


                                        // Compares calendar days in local time. Example: with a
                                        // limit of 7, an end date 3 days ago gives 3 < 7 and is
                                        // added, while one 7 days ago gives 7 and is dropped.
                                        if ((DateTime.Now.Date - endDate.Date).Days < AppSetting.HistoryDaysLimit)
                                        {
                                            isAdded = true;
                                        }
                                        else
                                        {
                                            isAdded = false;
                                        }
                                    }

                                    // Condition sets TitleActivity to "Condition", but a treatment
                                    // product below overwrites both TitleActivity and TitleValue.
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.SITECOND) && inspection.GetAttributeValue(AppSetting.Field.SITECOND) != null)
                                    {
                                        var sitecon = inspection.GetAttributeValue(AppSetting.Field.SITECOND).ToString();
                                        ListTitle = ListTitle + ", Condition: " + sitecon;
                                        ObjFeatureAttributesHelper.TitleActivity = "Condition";
                                        ObjFeatureAttributesHelper.TitleValue = sitecon;
                                    }
                                    // Quantity and unit join the title only when product, quantity
                                    // and unit are all present; the product name is added whenever
                                    // the product is present.
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.PRODUCT) && inspection.GetAttributeValue(AppSetting.Field.PRODUCT) != null)
                                    {
                                        if (inspection.Attributes.ContainsKey(AppSetting.Field.QTY) && inspection.GetAttributeValue(AppSetting.Field.QTY) != null)
                                        {
                                            if (inspection.Attributes.ContainsKey(AppSetting.Field.QTYUNIT) && inspection.GetAttributeValue(AppSetting.Field.QTYUNIT) != null)
                                            {
                                                var qty = inspection.GetAttributeValue(AppSetting.Field.QTY).ToString();
                                                var qtyunit = inspection.GetAttributeValue(AppSetting.Field.QTYUNIT).ToString();
                                                ListTitle = ListTitle + ", " + qty + " " + qtyunit;

                                                ObjFeatureAttributesHelper.QtyUnit = qty + " " + qtyunit;
                                            }
                                        }
                                        var product = inspection.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                                        ListTitle = ListTitle + " " + product;

                                        // TitleValue uses whatever QtyUnit currently holds, which
                                        // stays unset when the quantity or unit is missing.
                                        ObjFeatureAttributesHelper.TitleValue = ObjFeatureAttributesHelper.QtyUnit + " , " + product;
                                        ObjFeatureAttributesHelper.TitleActivity = "Treatment";
                                    }
                                    // The technician name is appended last, in parentheses, after
                                    // the activity details.
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.FieldTech) && inspection.GetAttributeValue(AppSetting.Field.FieldTech) != null)
                                    {
                                        var field = inspection.GetAttributeValue(AppSetting.Field.FieldTech).ToString();
                                        ListTitle = ListTitle + ", (By: " + field + ")";
                                        ObjFeatureAttributesHelper.Technician = field;
                                    }
                                    // These flags pick the storm drain layout for the list item
                                    // and hide the other layouts.
                                    ObjFeatureAttributesHelper.VisibilityPonintLinePoly = false;
                                    ObjFeatureAttributesHelper.VisibilityStormDrain = true;
                                    ObjFeatureAttributesHelper.VisibilityTrapLandServiceSample = false;
                                    ObjFeatureAttributesHelper.VisibilityULV = false;
                                    ObjFeatureAttributesHelper.Title = ListTitle;
                                    // Records that are skipped still had their helper filled in,
                                    // but it is dropped here.
                                    if (isAdded)
                                        ObjFeatureAttributesHelperList.Add(ObjFeatureAttributesHelper);
                                }
                            }
                        }
                    }
                }
                // An empty list here means related records existed but none passed the date
                // filters, which gives the same alert as having no relationships.
                if (ObjFeatureAttributesHelperList.Count > 0)
                {
                    // Sorting before grouping keeps each group's items newest first by creation
                    // date; groups are keyed by the related table name.
                    var groupedHistory = (from p in ObjFeatureAttributesHelperList
                                  orderby p.CreatedDate descending
                                  group p by p.TableName into g
                                  select g).ToList();


                    List<FeatureAttributesHelperGroupList> historyGroupList = new();

                    foreach (IGrouping<string, FeatureAttributesHelper> grouping in groupedHistory)
                    {
                        historyGroupList.Add(new FeatureAttributesHelperGroupList(grouping.Key, grouping.ToList()));
                    }


                    // The list is bound as grouped data and then disabled, so it shows the history
                    // but does not take input.
                    ActivityHistoryListView.ItemsSource = historyGroupList;
                    ActivityHistoryListView.IsEnabled = false;

                    DisplayModalLoading(false);
                }
                else
                {
                    // The loading modal is hidden before the alert so the alert is not covered,
                    // and the page is popped once the user dismisses it.
                    DisplayModalLoading(false);

                    await DisplayAlert("Info!", "No related history found for this location", "OK");
                    await Navigation.PopAsync();
                }
            }
            else
            {
                // Reached when no relationship list was found, for example when the online feature
                // has no table.
                DisplayModalLoading(false);
                await DisplayAlert("Info!", "No related history found for this location", "OK");
                await Navigation.PopAsync();
            }
        }
        catch (Exception ex)
        {

            // Errors are reported to App Center Crashes and the modal is hidden, but no alert is
            // shown and the page stays open with whatever was bound.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            DisplayModalLoading(false);

        }
    }
}
