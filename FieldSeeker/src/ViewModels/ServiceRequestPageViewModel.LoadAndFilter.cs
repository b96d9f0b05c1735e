/*
 * Loads service requests from the offline mobile geodatabase or the online web map and turns each
 * feature into a FeatureAttributesHelper for display. It then splits the requests by status into
 * the page's lists and the counts kept in AppSetting. GetServiceRequestAllDataList builds one
 * where clause, either for the user's zone view or for a single object id, runs one query, and
 * fills AssignedSRDataList, OpenSRDataList, RectifiedSRDataList, ClosedSRDataList and
 * RejectedSRDataList. TriggerFilterEvent handles the list toolbar: it checks the tab chosen by
 * AppSetting.StatusTitle, blocks the filter kinds while grouping is on, and routes to filter, sort
 * or grouping helpers, each given that tab's collection. The flags isAscending, isGroupingApplied
 * and isFilterApplied persist between calls, so each result depends on earlier calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using MauiPopup.Views;

namespace FieldSeeker.ViewModels
{
    public partial class ServiceRequestPageViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
    {
        #region Public Methods
        // method to get the list of service request in list for the particular zone allocated to user
        public async Task<List<FeatureAttributesHelper>> GetServiceRequestAllDataList(Esri.ArcGISRuntime.Mapping.Map WebMap = null, bool IsFirstTimeLoad = true, string ObjectidStringValue = null, bool ISAccepted = false)
        {
            // Holds the last helper built in the loop. After the loop it is non-null exactly when
            // at least one feature was read, and the status split below uses that to tell whether
            // the query found anything.
            FeatureAttributesHelper ObjFeatureAttributes = null;
            // Stays null when the query matches nothing or fails before the list is created, so
            // callers receive null rather than an empty list in those cases.
            List<FeatureAttributesHelper> ObjFeatureAttributesHelperList = null;
            try
            {
                List<Esri.ArcGISRuntime.Data.Feature> results = new List<Esri.ArcGISRuntime.Data.Feature>();
                // The zone name is put straight into the SQL text. Its single quotes are doubled
                // below so it stays one literal: a zone North's becomes 'North''s'.
                string userDefaultZone = FieldSeeker.Models.AppSetting.SelectedZoneName;
                string IfFieldManager = string.Empty;

                // getting all the service request data from database for the particular zone of the user
                if (string.IsNullOrEmpty(ObjectidStringValue)) // FOR ALL THE ASSIGNED REQUESTS VIEW BUTTON
                {
                    // Matches every Assigned or Accepted request in any zone. It also matches
                    // requests in other statuses, except Unverified and Transfer, but only in the
                    // user's zone. Unverified and Transfer requests are therefore never returned
                    // by this view.
                    IfFieldManager = "(" + AppSetting.Field.Status + " in ('Assigned', 'Accepted')) OR " +
                        "(" + AppSetting.Field.Status + " not in ('Unverified', 'Assigned', 'Transfer', 'Accepted') AND " + AppSetting.Field.Zone + " = '" + userDefaultZone?.Replace("'", "''") + "')";

                }
                else // FOR CLICKING ON ONE REQUEST ON THE MAP.
                {
                    // Parsing to long means only a number reaches the clause: "42" gives "OBJECTID
                    // = 42". Any text that does not parse gives "1 = 0", which no row satisfies,
                    // so the query returns nothing.
                    IfFieldManager = long.TryParse(ObjectidStringValue, out long objectId) ? "OBJECTID = " + objectId : "1 = 0";
                }

                Esri.ArcGISRuntime.Data.QueryParameters Qparameters = new Esri.ArcGISRuntime.Data.QueryParameters();
                Qparameters.WhereClause = IfFieldManager;
                // Geometry is requested so that FeatureGeometry and Type can be filled for each
                // helper further down.
                Qparameters.ReturnGeometry = true;

                // In case of Offline Service Request table will be picked from the offline mobile database
                if (AppSetting.IsOffline)
                {
                    // Get requests layer from offline mobile database based on webmap
                    var layerTable = await FieldSeekerMAUI.Helpers.Common.GetGeoDatabaseTableName(AppSetting.Layers.ServiceRequest, AppSetting.OfflineMapArea);
                    // Order requests by creation date in descending order
                    if (layerTable.LayerInfo is not null && layerTable.LayerInfo.EditFieldsInfo is not null)
                    {
                        // Newest-first ordering is added only when the layer has edit-tracking
                        // info. Without it, no OrderBy is set and rows come back in whatever order
                        // the table returns them.
                        var creationDateField = layerTable.LayerInfo.EditFieldsInfo.CreationDateField;
                        Qparameters.OrderByFields.Add(new Esri.ArcGISRuntime.Data.OrderBy(creationDateField, Esri.ArcGISRuntime.Data.SortOrder.Descending));
                    }
                    // The table looked up above is used here only for its LayerInfo. The query
                    // itself goes through GetFeatureData with the same parameters, ordering
                    // included.
                    results = await FieldSeekerMAUI.Helpers.Common.GetFeatureData(Qparameters, AppSetting.Layers.ServiceRequest);
                }
                else
                {
                    // Get requests layer from online web map
                    Esri.ArcGISRuntime.Data.ServiceFeatureTable ServiceRequestsTable = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, WebMap);
                    // Order requests by creation date in descending order
                    if (ServiceRequestsTable.LayerInfo is not null && ServiceRequestsTable.LayerInfo.EditFieldsInfo is not null)
                    {
                        var creationDateField = ServiceRequestsTable.LayerInfo.EditFieldsInfo.CreationDateField;
                        Qparameters.OrderByFields.Add(new Esri.ArcGISRuntime.Data.OrderBy(creationDateField, Esri.ArcGISRuntime.Data.SortOrder.Descending));
                    }
                    // LoadAll asks for every attribute field, so the attribute copy made for each
                    // helper carries all of the feature's fields, not only the display ones.
                    results = (await ServiceRequestsTable.QueryFeaturesAsync(Qparameters, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll)).ToList();
                }

                if (results.Any())
                {
                    ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();

                    foreach (var item in results)
                    {
                        ObjFeatureAttributes = new FeatureAttributesHelper();
                        // The copy constructor gives the helper its own dictionary. Adding or
                        // replacing entries in FeatureAttributeDictionary does not change the
                        // feature's Attributes, although the value objects themselves are shared.
                        var feature = new Dictionary<string, object>(item.Attributes);
                        ObjFeatureAttributes.FeatureAttributeDictionary = feature;
                        ObjFeatureAttributes.GlobalID = item.GetAttributeValue(AppSetting.Field.GlobalId).ToString(); // Globalid - same in the feature and webmap
                        // Convert.ToInt32 narrows the object id to int. A value above
                        // Int32.MaxValue would throw OverflowException, and the catch would end
                        // the whole load.
                        ObjFeatureAttributes.ObjcetID = Convert.ToInt32(item.GetAttributeValue(AppSetting.Field.ObjectId)); // Objectid - different in the feature and webmap

                        #region Checking Feature Attributes values and getting individually for Display Purpose. 
                        //Status
                        if (item.Attributes.ContainsKey(AppSetting.Field.Status)
                            && item.GetAttributeValue(AppSetting.Field.Status) != null)
                        {
                            ObjFeatureAttributes.STATUS = item.GetAttributeValue(AppSetting.Field.Status).ToString();
                        }

                        //AssignedTech
                        if (item.Attributes.ContainsKey(AppSetting.Field.AssignedTech)
                            && item.GetAttributeValue(AppSetting.Field.AssignedTech) != null)
                        {
                            ObjFeatureAttributes.AssignedTech = item.GetAttributeValue(AppSetting.Field.AssignedTech).ToString();
                        }

                        //RECDATETIME
                        if (item.Attributes.ContainsKey(AppSetting.Field.RECDATETIME) && item.GetAttributeValue(AppSetting.Field.RECDATETIME) != null)
                        {
                            var recDatetime = item.GetAttributeValue(AppSetting.Field.RECDATETIME);
                            // The value is formatted to a string and reparsed with the current
                            // culture. When parsing succeeds, ToLocalTime treats an Unspecified
                            // kind as UTC and shifts it to device time; a string carrying an
                            // offset parses as local time already. The result is stored in
                            // current-culture format.
                            if (DateTime.TryParse(recDatetime.ToString(), out DateTime someDate))
                            {
                                ObjFeatureAttributes.RecDateTime = someDate.ToLocalTime().ToString();
                            }
                            else
                            {
                                // When the text is not a recognisable date, it is shown exactly as
                                // stored rather than dropping the field.
                                ObjFeatureAttributes.RecDateTime = recDatetime.ToString();
                            }
                        }

                        //DUEDATE
                        if (item.Attributes.ContainsKey(AppSetting.Field.DUEDATE)
                            && item.GetAttributeValue(AppSetting.Field.DUEDATE) != null)
                        {
                            var duedate = item.GetAttributeValue(AppSetting.Field.DUEDATE);
                            // Same conversion as the received date: parsed values are shifted to
                            // local time and reformatted, and anything unparseable is kept as its
                            // raw text.
                            if (DateTime.TryParse(duedate.ToString(), out DateTime someDate))
                            {
                                ObjFeatureAttributes.DUEDATE = someDate.ToLocalTime().ToString();
                            }
                            else
                            {
                                ObjFeatureAttributes.DUEDATE = duedate.ToString();
                            }
                        }

                        //TITLE
                        if (item.Attributes.ContainsKey(AppSetting.Field.REQADDR1)
                            && item.GetAttributeValue(AppSetting.Field.REQADDR1) != null
                            && item.GetAttributeValue(AppSetting.Field.REQADDR1).ToString() != string.Empty)
                        {
                            // The street address becomes the list title. A missing, null or empty
                            // address falls back to "N/A", but a whitespace-only address is kept
                            // as it is.
                            ObjFeatureAttributes.Title = item.GetAttributeValue(AppSetting.Field.REQADDR1).ToString();
                        }
                        else
                        {
                            ObjFeatureAttributes.Title = "N/A";
                        }

                        // City follows the same rule as the title: it is "N/A" when missing, null
                        // or empty.
                        if (item.Attributes.ContainsKey(AppSetting.Field.REQCITY)
                            && item.GetAttributeValue(AppSetting.Field.REQCITY) != null
                            && item.GetAttributeValue(AppSetting.Field.REQCITY).ToString() != string.Empty)
                        {
                            ObjFeatureAttributes.RequestCity = item.GetAttributeValue(AppSetting.Field.REQCITY).ToString();
                        }
                        else
                        {
                            ObjFeatureAttributes.RequestCity = "N/A";
                        }

                        //ZONE
                        if (item.Attributes.ContainsKey(AppSetting.Field.Zone)
                            && item.GetAttributeValue(AppSetting.Field.Zone) != null)
                        {
                            ObjFeatureAttributes.ZONE = item.GetAttributeValue(AppSetting.Field.Zone).ToString();
                        }

                        //NEXTACTION
                        if (item.Attributes.ContainsKey(AppSetting.Field.NEXTACTION) && item.GetAttributeValue(AppSetting.Field.NEXTACTION) != null)
                        {
                            ObjFeatureAttributes.NEXTACTION = item.GetAttributeValue(AppSetting.Field.NEXTACTION).ToString();
                        }

                        //REQTARGET
                        if (item.Attributes.ContainsKey(AppSetting.Field.REQTARGET) && item.GetAttributeValue(AppSetting.Field.REQTARGET) != null)
                        {
                            ObjFeatureAttributes.ReqTarget = item.GetAttributeValue(AppSetting.Field.REQTARGET).ToString();
                        }

                        //Priority
                        if (item.Attributes.ContainsKey(AppSetting.Field.Priority)
                            && item.GetAttributeValue(AppSetting.Field.Priority) != null)
                        {
                            // Matching is exact and case-sensitive, so "low" or "HIGH" fall
                            // through to the default case.
                            switch (item.GetAttributeValue(AppSetting.Field.Priority).ToString())
                            {
                                // Each known priority sets an icon, a background colour from the
                                // app's "Colors" resource dictionary, a frame colour and a
                                // Priority label. A missing resource key would throw and end the
                                // load through the catch.
                                case "Low":
                                    ObjFeatureAttributes.ListIcon = "low_priority.png";
                                    ObjFeatureAttributes.IconBackgroundColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["LowPriority"];
                                    ObjFeatureAttributes.FrameColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["TertiaryGreen"];
                                    ObjFeatureAttributes.Priority = "Low";
                                    break;
                                case "Medium":
                                    ObjFeatureAttributes.ListIcon = "medium_priority.png";
                                    ObjFeatureAttributes.IconBackgroundColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["MediumPriority"];
                                    ObjFeatureAttributes.FrameColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["TertiaryDarkBrown"];
                                    ObjFeatureAttributes.Priority = "Medium";
                                    break;
                                case "High":
                                    ObjFeatureAttributes.ListIcon = "high_priority.png";
                                    ObjFeatureAttributes.IconBackgroundColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["HighPriority"];
                                    ObjFeatureAttributes.FrameColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["SecondaryRed"];
                                    ObjFeatureAttributes.Priority = "High";
                                    break;
                                // Immediate reuses High's icon and colours but keeps its own
                                // label, so the two look alike in the list and differ only in
                                // text.
                                case "Immediate":
                                    ObjFeatureAttributes.ListIcon = "high_priority.png";
                                    ObjFeatureAttributes.IconBackgroundColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["HighPriority"];
                                    ObjFeatureAttributes.FrameColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["SecondaryRed"];
                                    ObjFeatureAttributes.Priority = "Immediate";
                                    break;
                                // An unrecognised priority gets white colours only. ListIcon and
                                // Priority are left unset.
                                default:
                                    ObjFeatureAttributes.IconBackgroundColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["White"];
                                    ObjFeatureAttributes.FrameColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["White"];
                                    break;
                            }
                        }
                        else
                        {
                            // A missing or null priority is shown the same way as an unrecognised
                            // one.
                            ObjFeatureAttributes.IconBackgroundColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["White"];
                            ObjFeatureAttributes.FrameColor = (Color)FieldSeekerMAUI.App.ResourceDictionary["Colors"]["White"];
                        }

                        ObjFeatureAttributes.FeatureGeometry = item.Geometry;
                        // Type takes the runtime class name of the geometry. A feature without
                        // geometry keeps FeatureGeometry null and Type unset.
                        if (item.Geometry != null)
                            ObjFeatureAttributes.Type = item.Geometry.GetType().Name; // Point, Envelope, Polygon, Polyline
                        #endregion
                        // Every request starts unselected, so selection state from an earlier load
                        // is not carried over.
                        ObjFeatureAttributes.IsChecked = false;

                        ObjFeatureAttributesHelperList.Add(ObjFeatureAttributes);
                    }

                    if (ObjFeatureAttributesHelperList.Count > 0)
                    {
                        // Reorders by the helper's CreatedDate in ascending order, replacing the
                        // query's newest-first order. OrderBy is a stable sort, so requests with
                        // equal CreatedDate keep their query order.
                        ObjFeatureAttributesHelperList = ObjFeatureAttributesHelperList.OrderBy(x => x.CreatedDate).ToList();
                    }
                }

                // Skipped when no feature was read. In that case the five status lists keep what
                // an earlier call left in them, and only the counts are refreshed from those
                // lists.
                if (ObjFeatureAttributes != null)
                {
                    if (!string.IsNullOrEmpty(ObjectidStringValue))
                    {
                        // In the single-request view, Accepted and Assigned requests are kept
                        // whoever they are assigned to. Status is compared in lower case, so the
                        // stored casing does not matter.
                        AssignedSRDataList = ObjFeatureAttributesHelperList.Where(x => x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.ACCEPTED.ToString().ToLower()
                            || x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Assigned.ToString().ToLower()).ToList();
                    }
                    else
                    {
                        // In the zone view, Accepted and Assigned requests are also narrowed to
                        // those whose AssignedTech attribute equals AppSetting.FieldTech. This
                        // reads the copied dictionary by key, so that field must be present in
                        // every feature.
                        AssignedSRDataList = ObjFeatureAttributesHelperList.Where(x => (x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.ACCEPTED.ToString().ToLower()
                         || x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Assigned.ToString().ToLower())
                         && (string)x.FeatureAttributeDictionary[AppSetting.Field.AssignedTech] == AppSetting.FieldTech).ToList();
                    }

                    // Open, rectified and closed requests are never filtered by technician, in
                    // either view.
                    OpenSRDataList = ObjFeatureAttributesHelperList.Where(x => x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Open.ToString().ToLower()).ToList();

                    RectifiedSRDataList = ObjFeatureAttributesHelperList.Where(x => x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.FieldRectified.ToString().ToLower()).ToList();

                    ClosedSRDataList = ObjFeatureAttributesHelperList.Where(x => x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Closed.ToString().ToLower()).ToList();

                    // The single | evaluates both operands; since both are plain values, the
                    // result is the same as ||. When either holds, the rejected list is not
                    // limited to the current technician.
                    if (!string.IsNullOrEmpty(ObjectidStringValue) | ISAccepted)
                    {
                        RejectedSRDataList = ObjFeatureAttributesHelperList.Where(x => x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Rejected.ToString().ToLower()).ToList();
                    }
                    else
                    {
                        RejectedSRDataList = ObjFeatureAttributesHelperList.Where(x => x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Rejected.ToString().ToLower()
                            && (string)x.FeatureAttributeDictionary[AppSetting.Field.AssignedTech] == AppSetting.FieldTech).ToList();
                    }

                    // Counts in AppSetting are refreshed only when isAllShowRequest is false.
                    // Otherwise the lists change but the stored counts keep their previous values.
                    if (!isAllShowRequest)
                    {
                        if (AssignedSRDataList != null)
                        {
                            AppSetting.AssignedSRCount = AssignedSRDataList.Count;
                        }

                        if (OpenSRDataList != null)
                        {
                            AppSetting.OpenSRCount = OpenSRDataList.Count;
                        }

                        if (RectifiedSRDataList != null)
                        {
                            AppSetting.RectifiedSRCount = RectifiedSRDataList.Count;
                        }

                        if (ClosedSRDataList != null)
                        {
                            AppSetting.ClosedSRCount = ClosedSRDataList.Count;
                        }

                        if (RejectedSRDataList != null)
                        {
                            AppSetting.RejectedSRCount = RejectedSRDataList.Count;
                        }
                    }

                    // When ISAccepted is set, the rejected count is refreshed even if
                    // isAllShowRequest is true, so it always matches the unfiltered rejected list
                    // built above.
                    if (ISAccepted && RejectedSRDataList != null)
                    {
                        AppSetting.RejectedSRCount = RejectedSRDataList.Count;
                    }
                }
                else
                {
                    // No feature was read, so the counts are taken from the lists left by an
                    // earlier call. A list still null leaves its count unchanged.
                    if (AssignedSRDataList != null)
                    {
                        AppSetting.AssignedSRCount = AssignedSRDataList.Count;
                    }

                    if (OpenSRDataList != null)
                    {
                        AppSetting.OpenSRCount = OpenSRDataList.Count;
                    }

                    if (RectifiedSRDataList != null)
                    {
                        AppSetting.RectifiedSRCount = RectifiedSRDataList.Count;
                    }

                    if (ClosedSRDataList != null)
                    {
                        AppSetting.ClosedSRCount = ClosedSRDataList.Count;
                    }

                    if (RejectedSRDataList != null)
                    {
                        AppSetting.RejectedSRCount = RejectedSRDataList.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure clears the busy flag and reports the error, then the method returns
                // what it had built: null or a partly filled list. The status lists and counts may
                // be only partly updated.
                IsBusy = false;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return ObjFeatureAttributesHelperList;
        }

        /// <summary>
        /// operation is a filter kind, "Sort By" or "Group By", and value is its value.
        /// Nothing happens when the current tab's list is empty.
        /// </summary>
        public async Task TriggerFilterEvent(string operation, string value)
        {
            // Returns before any flag or image changes when the current tab has no requests, or
            // when the tab title is one IsRequestListEmpty does not know.
            if(IsRequestListEmpty())
                return;

            // While a grouping is shown, the six filter kinds are refused. "Sort By" and "Group
            // By" still pass through this check.
            if (isGroupingApplied)
            {
                switch (operation)
                {
                    case "Request Date":
                    case "Request Target Type":
                    case "Zone":
                    case "Priority Type":
                    case "Next Action":
                    case "Due Date":
                        // After the popup, grouping is switched off and the method returns without
                        // filtering. Sending the same filter again then goes through, because the
                        // check no longer applies.
                        await ShowOperationNotAllowedPopup();
                        isGroupingApplied = false;
                        return;
                }
            }

            // This is set before the switch, so it is also set for "Sort By", "Group By" and
            // unknown values of operation.
            isFilterApplied = true;

            switch (operation)
            {
                case "Request Date":
                case "Request Target Type":
                case "Zone":
                case "Priority Type":
                case "Due Date":
                case "Next Action":
                    // Filter kinds do not flip the direction. The image only reflects the current
                    // isAscending value before FilterRequests runs on the tab's collection.
                    if (isAscending)
                        {
                        SortingImage = "asending.png";
                    }
                    else
                    {
                        SortingImage = "desending.png";
                    }
                    ApplyFilter(operation, value);
                    break;
                case "Sort By":
                    // Each "Sort By" flips the direction before sorting: if isAscending was false,
                    // this sort runs ascending, and the next one descending.
                    ToggleSortOrder();
                    ApplySort(value);
                    break;
                case "Group By":
                    // Grouping keeps the current direction and only updates the image to match it.
                    if (isAscending)
                    {
                        SortingImage = "asending.png";
                    }
                    else
                    {
                        SortingImage = "desending.png";
                    }
                    ApplyGrouping(value);
                    break;
            }
        }
        #endregion

        #region Private Methods
        private bool IsRequestListEmpty ()
{
            // Maps the tab title to its collection. Any other title counts as empty, which makes
            // TriggerFilterEvent do nothing on that tab.
            switch (AppSetting.StatusTitle)
            {
                case "Open":
                    return FeatureAttributesOpenRequests.Count == 0;
                case "Assigned":
                    return FeatureAttributesAssignedRequests.Count == 0;
                case "Rectified":
                    return FeatureAttributesRectifiedRequests.Count == 0;
                case "Rejected":
                    return FeatureAttributesRejectedRequests.Count == 0; 
                default:
                    return true;
        }
        }

        private async Task ShowOperationNotAllowedPopup()
        {
            // Awaiting the popup makes the caller clear the grouping flag and return only after
            // DisplayPopup's task has completed.
            await MauiPopup.PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Operation not supported in conjunction with Group By. Please filter/sort the list first and then apply Group by operation."));
        }
        private void ApplyFilter(string filterType, string filterValue)
        {
            // Passes the current tab's collection to FilterRequests. An unknown title does nothing
            // here, although the emptiness check has already stopped such calls.
            switch (AppSetting.StatusTitle)
            {
                case "Open":
                    FilterRequests(AppSetting.StatusTitle, filterType, filterValue, FeatureAttributesOpenRequests);
                    break;
                case "Assigned":
                    FilterRequests(AppSetting.StatusTitle, filterType, filterValue, FeatureAttributesAssignedRequests);
                    break;
                case "Rectified":
                    FilterRequests(AppSetting.StatusTitle, filterType, filterValue, FeatureAttributesRectifiedRequests);
                    break;
                case "Rejected":
                    FilterRequests(AppSetting.StatusTitle, filterType, filterValue, FeatureAttributesRejectedRequests);
                    break;
            }
        }

        private void ToggleSortOrder()
        {
            // The flag is flipped before the image is chosen, so the image always shows the new
            // direction.
            isAscending = !isAscending;
            if (isAscending)
            {
                SortingImage = "asending.png";
            }
            else
            {
                SortingImage = "desending.png";
            }
        }

        private void ApplySort(string sortBy)
        {
            // Uses isAscending after ToggleSortOrder has flipped it, so the sort and the image
            // agree.
            switch (AppSetting.StatusTitle)
            {
                case "Open":
                    SortRequest(AppSetting.StatusTitle, sortBy, isAscending, FeatureAttributesOpenRequests);
                    break;
                case "Assigned":
                    SortRequest(AppSetting.StatusTitle, sortBy, isAscending, FeatureAttributesAssignedRequests);
                    break;
                case "Rectified":
                    SortRequest(AppSetting.StatusTitle, sortBy, isAscending, FeatureAttributesRectifiedRequests);
                    break;
                case "Rejected":
                    SortRequest(AppSetting.StatusTitle, sortBy, isAscending, FeatureAttributesRejectedRequests);
                    break;
            }
        }

        private void ApplyGrouping(string groupBy)
        {
            // The flag is set before dispatching, so from now on the six filter kinds are refused
            // until the refusal popup clears it.
            isGroupingApplied = true;
            switch (AppSetting.StatusTitle)
            {
                case "Open":
                    GroupingRequest(AppSetting.StatusTitle, groupBy, FeatureAttributesOpenRequests);
                    break;
                case "Assigned":
                    GroupingRequest(AppSetting.StatusTitle, groupBy, FeatureAttributesAssignedRequests);
                    break;
                case "Rectified":
                    GroupingRequest(AppSetting.StatusTitle, groupBy, FeatureAttributesRectifiedRequests); 
                    break;
                case "Rejected":
                    GroupingRequest(AppSetting.StatusTitle, groupBy, FeatureAttributesRejectedRequests);
                    break;
            }
        }
        #endregion
    }
}
