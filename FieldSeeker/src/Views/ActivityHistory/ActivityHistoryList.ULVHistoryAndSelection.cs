/*
 * Loads the ULV treatment history for the spray-route feature held in _uLVSprayRouteInformation
 * and handles taps on the resulting list. BindULVActivityHistoryList finds the Treatment
 * relationship on that feature's table and queries the related Treatment records. It keeps those
 * created inside the history-days window, copies TREATDATE in from their TreatmentArea features,
 * and binds the entries, grouped by table name, to ActivityHistoryListView.
 * ActivityHistoryListView_SelectionChanged hands each tap to a handler chosen by
 * _activityHistoryType. The barrier and service-request handlers write display keys into the
 * tapped item's attribute dictionary and push a detail page. DisplayModalLoading drives the view
 * model's IsBusy flag, which each path sets while it works and clears on its way out.
 */
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList : ContentPage
{
    #region default

    /// <summary>
    /// Fills ActivityHistoryListView with one FeatureAttributesHelper per recent Treatment record.
    /// Offline it reads from the geodatabase table; online it reads from the service feature table.
    /// When nothing is found it shows an alert and pops the page.
    /// </summary>
    private async Task BindULVActivityHistoryList()
    {
        // Each exit clears the busy flag again: the early return, the catch block and the final
        // call after the region.
        DisplayModalLoading(isLaoding: true);
        string ListTitle = string.Empty;

        try
        {
            #region

            // _uLVSprayRouteInformation must already hold a selected feature. A null here throws
            // into the catch below, which only logs the error.
            ArcGISFeature SelectedArcGISFeature = _uLVSprayRouteInformation.SelectedArcGISFeature;
            ServiceFeatureTable _featureTable = null;
            List<RelationshipInfo> relationshipInfos = null;

            if (AppSetting.IsOffline)
            {
                // Offline, the feature's table is cast directly to GeodatabaseFeatureTable, so any
                // other table type throws InvalidCastException and lands in the catch.
                relationshipInfos = ((GeodatabaseFeatureTable)SelectedArcGISFeature.FeatureTable).LayerInfo.RelationshipInfos.ToList();
            }
            else
            {
                // Online, the table is kept in _featureTable so that the Treatment query further
                // down can reuse it.
                _featureTable = SelectedArcGISFeature.FeatureTable as ServiceFeatureTable;
                relationshipInfos = _featureTable.LayerInfo.RelationshipInfos.ToList();
            }

            // DateTime.Today is local midnight. After these steps, now has the UTC clock value of
            // that instant but Kind Unspecified. For example, at UTC-5 local midnight becomes
            // 05:00 on the same date.
            DateTime now = DateTime.Today;
            DateTime utcNow = now.ToUniversalTime();
            now = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day);
            now = now.Add(utcNow.TimeOfDay);

            // The value goes through a string round trip and ToUniversalTime, which treats the
            // Unspecified value as local time. At UTC-5, 05:00 therefore becomes 10:00, and
            // HistoryDaysLimit days are then subtracted, so a limit of 30 gives 10:00 thirty days
            // earlier.
            DateTime HistoryDate = Convert.ToDateTime(now.ToString()).ToUniversalTime().AddDays(value: -AppSetting.HistoryDaysLimit);

            // A feature table with no relationships at all gets the alert and the page is popped.
            if (relationshipInfos.Count > 0)
            {
                foreach (var RelationshipInfo in relationshipInfos)
                {
                    // Only the relationship named by AppSetting.Layers.Treatment is queried. If no
                    // relationship has that name, nothing is bound and no alert is shown.
                    if (RelationshipInfo != null && RelationshipInfo.Name == AppSetting.Layers.Treatment)
                    {
                        RelatedQueryParameters relatedQueryParameters = new RelatedQueryParameters(RelationshipInfo);
                        // The where clause "1=1" matches every related record, so the age filter
                        // is applied per record below rather than in the query.
                        relatedQueryParameters.WhereClause = "1=1";
                        IReadOnlyList<RelatedFeatureQueryResult> relatedFeatureQueryResult = null;
                        EditFieldsInfo editFieldsInfo;

                        if (AppSetting.IsOffline)
                        {
                            await Common.GetGeoDatabaseTableName(SelectedArcGISFeature.FeatureTable.TableName, AppSetting.OfflineMapArea);

                            GeodatabaseFeatureTable _featureTableOfflineGrid = SelectedArcGISFeature.FeatureTable as GeodatabaseFeatureTable;
                            editFieldsInfo = _featureTableOfflineGrid.LayerInfo.EditFieldsInfo;
                            // The offline query passes no field option. The LoadAsync call on each
                            // feature below is what makes all attributes available.
                            relatedFeatureQueryResult = await _featureTableOfflineGrid.QueryRelatedFeaturesAsync(SelectedArcGISFeature, relatedQueryParameters);
                        }
                        else
                        {
                            editFieldsInfo = _featureTable.LayerInfo.EditFieldsInfo;
                            // The online query asks for all fields with
                            // QueryFeatureFields.LoadAll.
                            relatedFeatureQueryResult = await _featureTable.QueryRelatedFeaturesAsync(SelectedArcGISFeature, relatedQueryParameters, QueryFeatureFields.LoadAll);
                        }

                        // An empty result shows "No activity location found" and pops the page.
                        // The relationship loop then goes on, but only a second relationship with
                        // the Treatment name could do any further work.
                        if (relatedFeatureQueryResult != null && relatedFeatureQueryResult.ToList().Any())
                        {
                            List<FeatureAttributesHelper> ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
                            foreach (var FeatureQueryResult in relatedFeatureQueryResult.ToArray())
                            {
                                foreach (var inspection in FeatureQueryResult.ToArray())
                                {
                                    FeatureAttributesHelper ObjFeatureAttributesHelper = new FeatureAttributesHelper();
                                    await (inspection as ArcGISFeature).LoadAsync();
                                    // The attributes are copied into a new dictionary, so the
                                    // TREATDATE and TreatObjID keys added later change only the
                                    // list entry and not the feature itself.
                                    var AttributeDictionary = new Dictionary<string, object>(inspection.Attributes);
                                    object date = inspection.GetAttributeValue(editFieldsInfo.CreationDateField);
                                    // A record whose creation date is missing or null is kept, and
                                    // its CreatedDate stays at the type's default.
                                    if (AttributeDictionary.ContainsKey(editFieldsInfo.CreationDateField) && date != null)
                                    {
                                        // The boxed creation date is cast to DateTimeOffset.
                                        // HistoryDate converts implicitly with a zero offset
                                        // because its Kind is Utc. Records at or before the cutoff
                                        // are skipped by the continue, before anything is added to
                                        // the list.
                                        if ((DateTimeOffset)date > HistoryDate)
                                        {
                                            ObjFeatureAttributesHelper.CreatedDate = ((DateTimeOffset)inspection.GetAttributeValue(editFieldsInfo.CreationDateField)).DateTime.ToLocalTime();
                                        }
                                        else
                                            continue;
                                    }

                                    //Get related features from the product table
                                    IReadOnlyList<RelatedFeatureQueryResult> treatmentRelatedResults = null;

                                    if (!AppSetting.IsOffline)
                                    {
                                        // Online, the Treatment service table is looked up by name
                                        // in the web map once for every record, and that record's
                                        // related features are queried through it.
                                        ServiceFeatureTable _featureTable2 = await Common.GetServiceFeatureTableByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
                                        treatmentRelatedResults = await _featureTable2.QueryRelatedFeaturesAsync(inspection as ArcGISFeature);
                                    }
                                    else
                                    {
                                        GeodatabaseFeatureTable _featureTableOfflineGrid = (inspection.FeatureTable as GeodatabaseFeatureTable);
                                        // Offline, the related query runs on the record's own
                                        // geodatabase table.
                                        treatmentRelatedResults = await _featureTableOfflineGrid.QueryRelatedFeaturesAsync(inspection as ArcGISFeature);
                                    }
                                    if (treatmentRelatedResults != null && treatmentRelatedResults.ToList().Any())
                                    {

                                        foreach (var RelatedFeature in treatmentRelatedResults.ToArray())
                                        {
                                            // Only related features of the TreatmentArea
                                            // relationship contribute. Each one is loaded before
                                            // its TREATDATE key is checked.
                                            if (RelatedFeature.RelationshipInfo.Name == AppSetting.Layers.TreatmentArea)
                                            {
                                                foreach (var TreatmentLineData in RelatedFeature.ToArray())
                                                {
                                                    await (TreatmentLineData as ArcGISFeature).LoadAsync();

                                                    if (TreatmentLineData.Attributes.ContainsKey(AppSetting.Field.TREATDATE))
                                                    {
                                                        // If more than one related TreatmentArea feature
                                                        // carries TREATDATE, the last one read is kept.
                                                        AttributeDictionary[AppSetting.Field.TREATDATE] = TreatmentLineData.GetAttributeValue(AppSetting.Field.TREATDATE);
                                                    }
                                                }
                                            }
                                        }

                                    }

                                    // Add throws if TreatObjID is already in the dictionary, and
                                    // the indexer throws if ObjectId is missing. Either exception
                                    // aborts the whole list load through the catch block.
                                    AttributeDictionary.Add(AppSetting.Field.TreatObjID, AttributeDictionary[AppSetting.Field.ObjectId]);
                                    ObjFeatureAttributesHelper.FeatureAttributeDictionary = AttributeDictionary;
                                    // The GlobalId attribute must be non-null, because ToString is
                                    // called on it directly.
                                    ObjFeatureAttributesHelper.GlobalID = inspection.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                                    ObjFeatureAttributesHelper.ObjcetID = Convert.ToInt32(inspection.GetAttributeValue(AppSetting.Field.ObjectId));
                                    ObjFeatureAttributesHelper.TableName = inspection.FeatureTable.TableName;

                                    // The title is built in pieces, for example "Product (start to
                                    // end)". The start always uses the MM-dd-yyyy HH:mm:ss format,
                                    // while the end uses AppSetting.DateFormats when that is set.
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.PRODUCT) && inspection.GetAttributeValue(AppSetting.Field.PRODUCT) != null)
                                    {
                                        var ULVProduct = inspection.GetAttributeValue(AppSetting.Field.PRODUCT)?.ToString();
                                        ListTitle = ULVProduct;
                                        ObjFeatureAttributesHelper.TitleActivity = "Product Name";
                                        ObjFeatureAttributesHelper.TitleValue = ULVProduct;
                                    }
                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey) && inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey) != null)
                                    {
                                        var StartDateTime = ((DateTimeOffset)inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey)).DateTime.ToLocalTime().ToString("MM-dd-yyyy HH:mm:ss");
                                        // When the product is absent, the title starts directly
                                        // with " (" followed by the start time.
                                        ListTitle += " (" + StartDateTime;
                                        ObjFeatureAttributesHelper.StartDateTime = StartDateTime;
                                    }

                                    if (inspection.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME) && inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME) != null)
                                    {
                                        var ENDDateTime = ((DateTimeOffset)inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME)).DateTime.ToLocalTime().ToString(AppSetting.DateFormats == null ? "MM-dd-yyyy HH:mm:ss" : AppSetting.DateFormats);
                                        // When there is a start time but no end time, the opening
                                        // parenthesis is never closed.
                                        ListTitle += " to " + ENDDateTime + ")";
                                        ObjFeatureAttributesHelper.EndDateTime = ENDDateTime;
                                    }

                                    // These three flags pick the ULV layout of the list item
                                    // template and hide the storm-drain and trap/land/sample
                                    // layouts.
                                    ObjFeatureAttributesHelper.VisibilityStormDrain = false;
                                    ObjFeatureAttributesHelper.VisibilityTrapLandServiceSample = false;
                                    ObjFeatureAttributesHelper.VisibilityULV = true;
                                    ObjFeatureAttributesHelper.Title = ListTitle;
                                    ObjFeatureAttributesHelperList.Add(ObjFeatureAttributesHelper);
                                    // ListTitle is reset so the next record does not inherit this
                                    // title. Records skipped earlier never appended anything to
                                    // it.
                                    ListTitle = string.Empty;
                                }
                            }



                            if (ObjFeatureAttributesHelperList.Count > 0)
                            {

                                List<FeatureAttributesHelperGroupList> GroupsFeatures = new List<FeatureAttributesHelperGroupList>();
                                // Entries are sorted newest first before grouping. GroupBy keeps
                                // that order within each group and orders the groups by the first
                                // entry seen for each table.
                                var TempUtilityNetwork = ObjFeatureAttributesHelperList.OrderByDescending(x => x.CreatedDate)
                            .GroupBy(p => p.TableName).ToList();

                                foreach (var item in TempUtilityNetwork)
                                {
                                    GroupsFeatures.Add(new FeatureAttributesHelperGroupList(item.Key, item.ToList()));
                                }

                                // The groups become the list's items only when at least one record
                                // passed the age filter.
                                ActivityHistoryListView.ItemsSource = GroupsFeatures;
                                DisplayModalLoading(isLaoding: false);
                            }
                            else
                            {
                                DisplayModalLoading(isLaoding: false);
                                // Records existed but every one was too old, so the user is told
                                // there is no history and the page is popped.
                                await DisplayAlert("Info!", "No related history found for this location", "OK");
                                await Navigation.PopAsync();
                                return;
                            }
                        }
                        else
                        {
                            await DisplayAlert("Info!", "No activity location found", "OK");
                            await Navigation.PopAsync();
                        }
                    }
                }
            }
            else
            {
                await DisplayAlert("Info!", "No related history found for this location", "OK");
                await Navigation.PopAsync();
            }
            #endregion

            // Clears the busy flag for the paths that reach here without an explicit clear, such
            // as the no-relationship and no-result alerts.
            DisplayModalLoading(isLaoding: false);
        }
        catch (Exception ex)
        {
            // Errors are reported to App Center and the busy flag is cleared. No message is shown,
            // and the page stays open with whatever list it already had.
            Crashes.TrackError(ex);
            DisplayModalLoading(isLaoding: false);
        }
    }

    /// <summary>
    /// Sets the view model's IsBusy flag. Any exception is logged rather than thrown, so calls from
    /// inside catch blocks cannot throw again.
    /// </summary>
    private void DisplayModalLoading(bool isLaoding)
    {
        try
        {
            activityHistoryViewModel.IsBusy = isLaoding;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// click listner for activity history list
    /// </summary>
    private void ActivityHistoryListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // An empty selection is ignored. Setting SelectedItem to null, as the handlers do, raises
        // this event again with an empty selection.
        if (e.CurrentSelection == null || e.CurrentSelection.Count == 0 || e.CurrentSelection[0] == null)
            return;
        // A history type with no case here does nothing. The async void handlers run without being
        // awaited, so this method returns before their work is done.
        switch (_activityHistoryType)
        {
            case ActivityHistoryType.BarrierTreatment:
                BarrierTreatmentItemSelected(sender, e);
                break;
            case ActivityHistoryType.LandingCount:
                LandingCountItemSelected(sender, e);
                break;
            case ActivityHistoryType.PointLinePolygon:
                PointLinePolygonItemSelected(sender, e);
                break;
            case ActivityHistoryType.SampleActivity:
                SampleActivityItemSelected(sender, e);
                break;
            case ActivityHistoryType.TrapData:
                TrapDataItemSelected(sender, e);
                break;
            case ActivityHistoryType.ULVTreatmentHistory:
                ULVTreatmentItemSelected(sender, e);
                break;
            case ActivityHistoryType.NonFieldseekerLayer:
                NonFieldseekerItemSelected(sender, e);
                break;
            case ActivityHistoryType.ServiceRequest:
                ServiceRequestItemSelected(sender, e);
                break;
        }
    }


    /// <summary>
    /// action events for sppray activities
    /// </summary>
    private async void BarrierTreatmentItemSelected(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            DisplayModalLoading(isLaoding: true);
            var _collectionView = sender.GetType();
            // The sender's exact type must be CollectionView, so a subclass would not pass, and
            // the list must still have a selected item.
            if (_collectionView == typeof(CollectionView) && ActivityHistoryListView.SelectedItem != null)
            {
                FeatureAttributesHelper objFeatureAttributesHelper = (FeatureAttributesHelper)e.CurrentSelection[0];
                var AttributesDictionary = objFeatureAttributesHelper.FeatureAttributeDictionary;
                if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                {
                    // The BarrierSpray feature layer object is stored in the dictionary under
                    // SelectedFeatureLayer for the page that is pushed next.
                    FeatureLayer featureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.BarrierSpray, WebMapModel.Webmap);
                    if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
                        AttributesDictionary["SelectedFeatureLayer"] = featureLayer;
                    else
                        AttributesDictionary.Add("SelectedFeatureLayer", featureLayer);

                    QueryParameters queryParams = new QueryParameters();
                    // The selected Treatment's GlobalId is parsed as a Guid, which throws
                    // FormatException into the catch if invalid. Guid.ToString gives lowercase hex
                    // without braces, so braces are added and UPPER is applied in the query text,
                    // for example TreatId = UPPER('{1b2c...}').
                    queryParams.WhereClause = AppSetting.Field.TreatId + " = UPPER('{" + new Guid(AttributesDictionary[AppSetting.Field.GlobalId].ToString()) + "}')";

                    FeatureQueryResult queryResult = null;
                    if (AppSetting.IsOffline)
                    {
                        // Offline, the BarrierSpray table is fetched from the offline map area and
                        // queried without a field option.
                        var _offlineGrid = await Common.GetGeoDatabaseTableName(AppSetting.Layers.BarrierSpray, AppSetting.OfflineMapArea);
                        queryResult = await _offlineGrid.QueryFeaturesAsync(queryParams);
                    }
                    else
                    {
                        ServiceFeatureTable _featureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.BarrierSpray, WebMapModel.Webmap);
                        queryResult = await _featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                    }

                    // When any barrier features match, only the first one is used.
                    if (queryResult.Any())
                    {
                        Esri.ArcGISRuntime.Data.Feature SelectedLineFeature = queryResult.FirstOrDefault();

                        // GlobalId and ObjectId are replaced with the barrier line's values, so
                        // after this the dictionary identifies the line rather than the treatment.
                        // The keys are only replaced if they already exist.
                        if (AttributesDictionary.ContainsKey(AppSetting.Field.GlobalId))
                            AttributesDictionary[AppSetting.Field.GlobalId] = SelectedLineFeature.Attributes[AppSetting.Field.GlobalId];

                        if (AttributesDictionary.ContainsKey(AppSetting.Field.ObjectId))
                            AttributesDictionary[AppSetting.Field.ObjectId] = SelectedLineFeature.Attributes[AppSetting.Field.ObjectId];

                        // Other line attributes are added only under keys the dictionary does not
                        // have yet, so Treatment values win when both use the same field name.
                        foreach (var attribute in SelectedLineFeature.Attributes)
                        {
                            if (!AttributesDictionary.ContainsKey(attribute.Key))
                                AttributesDictionary.Add(attribute.Key, attribute.Value);
                        }
                    }

                    // This dictionary is the same object that belongs to the list item, so tapping
                    // the item again finds these keys already present. That is why each key is
                    // replaced when it exists and added when it does not.
                    if (AttributesDictionary.ContainsKey(key: "FeaturesMode"))
                        AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
                    else
                        AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());

                    if (AttributesDictionary.ContainsKey("FeaturesType"))
                        AttributesDictionary["FeaturesType"] = AppConstant.GeomType.BarrierLine.ToString();
                    else
                        AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.BarrierLine.ToString());
                    if (AttributesDictionary.ContainsKey(key: "PageTitle"))
                        AttributesDictionary["PageTitle"] = "History";
                    else
                        AttributesDictionary.Add("PageTitle", "History");

                    if (AttributesDictionary.ContainsKey(key: "InfoTitle"))
                        AttributesDictionary["InfoTitle"] = "Barrier";
                    else
                        AttributesDictionary.Add("InfoTitle", "Barrier");


                    ((CollectionView)sender).SelectedItem = null;
                    // The edited dictionary is handed to AddSprayLocation as a barrier location.
                    // The busy flag is cleared only after the push completes.
                    await Navigation.PushAsync(new AddSprayLocation(AttributesDictionary, NewLocationType.BarrierLocation));
                }
            }
            DisplayModalLoading(isLaoding: false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayModalLoading(isLaoding: false);
        }
    }

    /// <summary>
    /// action events for lnding count & activities time.
    /// </summary>
    private void LandingCountItemSelected(object sender, SelectionChangedEventArgs e)
    {
        // Opens a landing count or time card entry depending on the tapped item's TableName. Items
        // from any other table are ignored.
        try
        {
            DisplayModalLoading(isLaoding: true);
            var _collectionView = sender.GetType();
            if (_collectionView == typeof(CollectionView) && ActivityHistoryListView.SelectedItem != null)
            {
                FeatureAttributesHelper objSampleCollectionInformation = (FeatureAttributesHelper)e.CurrentSelection[0];

                if (objSampleCollectionInformation.TableName == AppSetting.Layers.LandingCount)
                {
                    // LandingCount and ActivitiesTime are called without await, so the busy flag
                    // is cleared right after they start.
                    LandingCount(objSampleCollectionInformation, sender);
                }
                else if (objSampleCollectionInformation.TableName == AppSetting.Layers.TimeCard)
                {
                    ActivitiesTime(objSampleCollectionInformation, sender);
                }
            }
            DisplayModalLoading(isLaoding: false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayModalLoading(isLaoding: false);
        }
    }

    /// <summary>
    /// action events for sample activity & point line polygon
    /// </summary>
    private async void PointLinePolygonItemSelected(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // This repeats the null check already done by the dispatcher, before the cast below
            // relies on it.
            if (e.CurrentSelection[0] == null) return;
            // The object id is read before the busy flag is set and passed to Inspection as a
            // string.
            string ObjId = ((FeatureAttributesHelper)e.CurrentSelection[0]).ObjcetID.ToString();
            DisplayModalLoading(isLaoding: true);
            var _collectionView = sender.GetType();
            if (_collectionView == typeof(CollectionView))
            {
                // ObjImageStreamDictionaryLis is emptied for every tap that comes from a
                // CollectionView, even when no table branch below matches.
                ObjImageStreamDictionaryLis.Clear();
                if (ActivityHistoryListView.SelectedItem != null)
                {
                    FeatureAttributesHelper objSampleCollectionInformation = (FeatureAttributesHelper)e.CurrentSelection[0];
                    // The selected item's dictionary is stored in the page-level
                    // AttributeDictionary field, where other members of the page can read it.
                    AttributeDictionary = objSampleCollectionInformation.FeatureAttributeDictionary;
                    if (objSampleCollectionInformation.TableName == AppSetting.Layers.MosquitoInspection)
                    {
                        // Only the inspection branch is awaited. The time card and service request
                        // branches run unawaited, so the busy flag is cleared before they finish.
                        await Inspection(objSampleCollectionInformation, ObjId, isNavigate: true, sender);
                    }

                    else if (objSampleCollectionInformation.TableName == AppSetting.Layers.TimeCard)
                    {
                        ActivitiesTime(objSampleCollectionInformation, sender);
                    }
                    else if (objSampleCollectionInformation.TableName == AppSetting.Layers.ServiceRequest)
                    {
                        ServiceRequest(objSampleCollectionInformation, sender);
                    }
                }
            }
            DisplayModalLoading(isLaoding: false);

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayModalLoading(isLaoding: false);
        }
    }

    /// <summary>
    /// Marks the dictionary for an information-mode point view titled "Service Request" and pushes
    /// RecordActivityUpdateForm in history mode with the page's current edit flag.
    /// </summary>
    private async void ServiceRequest(FeatureAttributesHelper objSampleCollectionInformation, object sender)
    {
        var AttributesDictionary = objSampleCollectionInformation.FeatureAttributeDictionary;

        // A null or empty dictionary leaves the selection in place and opens nothing.
        if (AttributesDictionary != null && AttributesDictionary.Count > 0)
        {
            if (AttributesDictionary.ContainsKey(key: "FeaturesMode"))
                AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
            else
                AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());

            if (AttributesDictionary.ContainsKey("FeaturesType"))
                AttributesDictionary["FeaturesType"] = AppConstant.GeomType.Point.ToString();
            else
                AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());

            if (AttributesDictionary.ContainsKey(key: "PageTitle"))
                AttributesDictionary["PageTitle"] = "History";
            else
                AttributesDictionary.Add("PageTitle", "History");

            if (AttributesDictionary.ContainsKey(key: "InfoTitle"))
                AttributesDictionary["InfoTitle"] = "Service Request";
            else
                AttributesDictionary.Add("InfoTitle", "Service Request");

            ((CollectionView)sender).SelectedItem = null;
            // The selection is cleared on both the sender and the list view, so the same item can
            // be tapped again after returning.
            ActivityHistoryListView.SelectedItem = null;
            // This is an async void call that its caller does not await, so any error during the
            // push bypasses the caller's catch block.
            await Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary, NewLocationType.ServiceRequestLocation, _isEditFlag, IsHistoryType: true));
        }
    }
    #endregion
}
