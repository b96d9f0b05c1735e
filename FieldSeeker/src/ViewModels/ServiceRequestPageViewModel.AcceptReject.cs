/*
 * Accepts or rejects the service requests checked in the open-request list. Each handler first
 * rebuilds the shared ObjectIDSList from the checked rows' ObjcetID values. Offline, it passes
 * those IDs and one attribute dictionary to EditFeatures. Online, it calls RejectStatus or
 * AcceptedStatus. These read ObjectIDSList, select the matching features on the service-request
 * layer, set their attributes and apply the edits to the service one feature at a time. Both paths
 * write a NOTIFICATIONTIMESTAMP JSON whose times are refreshed to the current Unix milliseconds
 * when the edit changes the compared value, and otherwise carry over the stored times. A true
 * result reloads and rebinds the data and updates counts before a Success popup; a false result
 * shows Fail.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using MauiPopup;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using static FieldSeekerMAUI.Constants.AppConstant;
using static FieldSeekerMAUI.Helpers.Common;
using DateTime = System.DateTime;

namespace FieldSeeker.ViewModels
{
    public partial class ServiceRequestPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Acts only while StatusTitle is "Open" and at least one row is checked. Choosing Cancel
        /// or no reason returns before IsBusy is set or anything is edited. Any exception is logged
        /// through Crashes.TrackError and IsBusy is cleared, with no popup shown.
        /// </summary>
        private async void OnRejectRequest()
        {
            try
            {
                // ObjectIDSList is replaced on each call. RejectStatus reads it later, so it must
                // be filled before that call.
                ObjectIDSList = new List<string>();
                if (AppSetting.StatusTitle == "Open")
                {
                    // Each checked row adds its ObjcetID as a string; for example, checked rows
                    // with IDs 12 and 40 give ["12", "40"].
                    foreach (FeatureAttributesHelper item in FeatureAttributesOpenRequests.Where(x => x.IsChecked == true)?.ToList())
                    {
                        ObjectIDSList.Add(item.ObjcetID.ToString());
                    }
                    if (ObjectIDSList.Count > 0)
                    {
                        // The sheet lists ServiceRequestRejectionReasions, and the chosen entry
                        // becomes the REJECTEDREASON value in both the offline and online paths.
                        var popup = new DisplaySelectionSheetPopup("Please Select Reason of Rejection", AppConstant.ServiceRequestRejectionReasions.ToList());
                        string selectedValue = await PopupAction.DisplayPopup(popup);
                        if (selectedValue == "Cancel")
                        {
                            return;
                        }
                        if (string.IsNullOrEmpty(selectedValue))
                        {
                            return;
                        }
                        IsBusy = true;
                        DateTime ActionDateUTC = DateTime.UtcNow;
                        DateTime ActionDateLocel = DateTime.Now;
                        // Rebuilding from year down to second drops the fraction of a second, so
                        // 14:05:09.734 becomes 14:05:09.
                        var convertedactionDateUTC = new DateTime(ActionDateUTC.Year, ActionDateUTC.Month, ActionDateUTC.Day, ActionDateUTC.TimeOfDay.Hours, ActionDateUTC.TimeOfDay.Minutes, ActionDateUTC.TimeOfDay.Seconds);
                        var convertedactionDateLocal = new DateTime(ActionDateLocel.Year, ActionDateLocel.Month, ActionDateLocel.Day, ActionDateLocel.TimeOfDay.Hours, ActionDateLocel.TimeOfDay.Minutes, ActionDateLocel.TimeOfDay.Seconds);
                        // The round trip uses the current culture in both directions and gives
                        // back the same second-precision value. It yields DateTimeKind
                        // Unspecified, which is read as local time, so UTCDate is marked as UTC.
                        var UTCDate = DateTime.SpecifyKind(Convert.ToDateTime(convertedactionDateUTC.ToString()), DateTimeKind.Utc);
                        var LocalDate = Convert.ToDateTime(convertedactionDateLocal.ToString());
                        // Offline, the edit goes through EditFeatures with ObjectIDSList, IsBatch
                        // false, one attribute dictionary and the service-request layer name.
                        if (AppSetting.IsOffline)
                        {
                            Dictionary<string, object> attri = new Dictionary<string, object>();
                            // The checked request's stored attributes tell which of its values this edit changes.
                            var stored = FeatureAttributesOpenRequests.First(x => x.IsChecked).FeatureAttributeDictionary;
                            // A zero in either time means it is not decided yet; the steps below
                            // fill it with now or with the stored value.
                            var nt = new NotificationTimestamp { statusUpdateTimestamp = 0, assigneeUpdateTimestamp = 0 };

                            // The status time is refreshed only when the stored status differs
                            // from "Rejected". A stored "Open" gives the current Unix
                            // milliseconds. A stored "Rejected", or a missing Status key, leaves 0
                            // here and falls back below.
                            if (stored.TryGetValue(AppSetting.Field.Status, out var statusbefore)
                                && statusbefore?.ToString() != "Rejected".ToString())
                            {
                                nt.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                            }
                            // The assignee time is refreshed only if the stored AssignedTech
                            // differs from FieldTech, which is the value written as the new
                            // assignee below.
                            if (stored.TryGetValue(AppSetting.Field.AssignedTech, out var assigbefore)
                                && assigbefore?.ToString() != AppSetting.FieldTech?.ToString())
                            {
                                nt.assigneeUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                            }
                            // Any time still 0 is copied from the stored NOTIFICATIONTIMESTAMP
                            // JSON. If that attribute is absent or null, the 0 is kept and
                            // serialized as is.
                            if (nt.statusUpdateTimestamp == 0 || nt.assigneeUpdateTimestamp == 0)
                            {
                                if (stored.TryGetValue("NOTIFICATIONTIMESTAMP", out var notificationTimestamp)
                                    && notificationTimestamp != null)
                                {
                                    // A stored value that is not valid JSON makes JsonSerializer
                                    // throw here, which ends the handler in the catch with nothing
                                    // edited.
                                    var nBefore = System.Text.Json.JsonSerializer.Deserialize<NotificationTimestamp>(notificationTimestamp.ToString());
                                    if (nt.statusUpdateTimestamp == 0)
                                    {
                                        nt.statusUpdateTimestamp = nBefore.statusUpdateTimestamp;
                                    }
                                    if (nt.assigneeUpdateTimestamp == 0)
                                    {
                                        nt.assigneeUpdateTimestamp = nBefore.assigneeUpdateTimestamp;
                                    }
                                }
                            }
                            // The timestamps are stored as a JSON string in the
                            // NOTIFICATIONTIMESTAMP attribute, replacing the previous value.
                            var ntJson = System.Text.Json.JsonSerializer.Serialize(nt);
                            attri.Add("NOTIFICATIONTIMESTAMP", ntJson);
                            // Rejection writes ACCEPTED as the Int16 value 1, the same value
                            // acceptance writes.
                            attri.Add(AppSetting.Field.ACCEPTED, Convert.ToInt16(1));
                            attri.Add(AppSetting.Field.Status, "Rejected");
                            // REQPROGRAMACTIONS receives the enum name of
                            // ServiceRequestStatus.Rejected.
                            attri.Add(AppSetting.Field.REQPROGRAMACTIONS, ServiceRequestStatus.Rejected.ToString());
                            attri.Add(AppSetting.Field.REJECTEDREASON, selectedValue);
                            attri.Add(AppSetting.Field.REJECTEDDATE, UTCDate);
                            attri.Add(AppSetting.Field.REJECTEDBY, AppSetting.FieldTech);
                            // AssignedTech becomes FieldTech, the same value the assignee
                            // comparison above used, so the refreshed time matches what is
                            // written.
                            attri.Add(AppSetting.Field.AssignedTech, AppSetting.FieldTech);

                            var IsBatch = false;

                            // The bool from EditFeatures picks the outcome: true leads to a reload
                            // and Success, false to the Fail popup.
                            if (await EditFeatures(ObjectIDSList, IsBatch, null, null, attri, AppSetting.Layers.ServiceRequest))
                            {
                                // The list is reloaded with ISAccepted true, rebound, and the
                                // title counts are recomputed before the Success popup is awaited.
                                var SRData = await GetServiceRequestAllDataList(ISAccepted: true);
                                await BindData(SRData);
                                ServiceRequestCountIncreaseDecrease(SrTitleCollectionView);
                                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Success"));

                            }
                            else
                            {
                                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Fail"));
                            }
                        }
                        else
                        {
                            // Online, RejectStatus reads the ObjectIDSList filled above and writes
                            // the chosen reason to each matching feature.
                            if (await RejectStatus(selectedValue))
                            {
                                var SRData = await GetServiceRequestAllDataList(ISAccepted: true);
                                await BindData(SRData);
                                ServiceRequestCountIncreaseDecrease(SrTitleCollectionView);
                                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Success"));

                            }
                            else
                            {
                                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Fail"));
                            }
                        }
                        #region ClearData
                        // This runs after both success and failure. It resets the list view to a
                        // new collection over OpenSRDataList and clears IsBusy. An exception skips
                        // it, and only the catch clears IsBusy.
                        ListCollectionView.ItemsSource = new ObservableCollection<FeatureAttributesHelper>(OpenSRDataList);
                        IsBusy = false;
                        #endregion
                    }

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Applies the rejection on the map service to every feature whose object ID is in
        /// ObjectIDSList. The result is false if any edit result failed.
        /// </summary>
        private async Task<bool> RejectStatus(string RejectionType, string selectedTech = "")
        {
            // A null or empty selectedTech falls back to FieldTech. In this method the value is
            // written only to REJECTEDBY.
            if (string.IsNullOrEmpty(selectedTech))
            {
                selectedTech = AppSetting.FieldTech;
            }
            // IsRejected follows the last edit result seen, while hadFailure stays true once any
            // result fails; both feed the return value.
            bool IsRejected = false;
            bool hadFailure = false;
            AppSetting.SerViceRequestLoad = true;
            try
            {
                // The IDs are joined with commas, so ["12", "40", "7"] gives "12,40,7". Callers in
                // this file call this only with a non-empty list.
                string AllIDs = string.Empty;
                foreach (var id in ObjectIDSList)
                {
                    if (string.IsNullOrEmpty(AllIDs))
                    {
                        AllIDs = id;
                    }
                    else
                    {
                        AllIDs = AllIDs + "," + id;

                    }
                }
                var LayerName = AppSetting.Layers.ServiceRequest;
                FeatureLayer _featureLayer = await Common.GetFeatureLayerByName(LayerName, WebMapModel.Webmap);
                var ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(LayerName, WebMapModel.Webmap);
                QueryParameters parameters = new QueryParameters();
                // The clause becomes "<ObjectId field> IN (12,40,7)", which matches all checked
                // requests in one query.
                parameters.WhereClause = AppSetting.Field.ObjectId + " IN (" + AllIDs + ")";
                parameters.ReturnGeometry = false;
                // SelectionMode.New replaces any existing selection on the layer, so
                // GetSelectedFeaturesAsync returns just these features. They stay selected on the
                // layer afterwards.
                await _featureLayer.SelectFeaturesAsync(parameters, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                var featureQueryResult = await _featureLayer.GetSelectedFeaturesAsync();
                DateTime ActionDateUTC = DateTime.UtcNow;
                DateTime ActionDateLocel = DateTime.Now;
                var convertedactionDateUTC = new DateTime(ActionDateUTC.Year, ActionDateUTC.Month, ActionDateUTC.Day, ActionDateUTC.TimeOfDay.Hours, ActionDateUTC.TimeOfDay.Minutes, ActionDateUTC.TimeOfDay.Seconds);
                var convertedactionDateLocal = new DateTime(ActionDateLocel.Year, ActionDateLocel.Month, ActionDateLocel.Day, ActionDateLocel.TimeOfDay.Hours, ActionDateLocel.TimeOfDay.Minutes, ActionDateLocel.TimeOfDay.Seconds);
                // The UTC value is computed once before the loop, so every feature gets the same
                // second-precision REJECTEDDATE.
                var UTCDate = DateTime.SpecifyKind(Convert.ToDateTime(convertedactionDateUTC.ToString()), DateTimeKind.Utc);
                var LocalDate = Convert.ToDateTime(convertedactionDateLocal.ToString());
                foreach (ArcGISFeature FeaturesInfo in featureQueryResult)
                {
                    // LoadAsync loads the feature's full attribute set, so Status and
                    // NOTIFICATIONTIMESTAMP can be read even if the selection returned fewer
                    // fields.
                    await FeaturesInfo.LoadAsync();
                    var nt = new NotificationTimestamp { statusUpdateTimestamp = 0, assigneeUpdateTimestamp = 0 };

                    // Only the status is compared here. The assignee time is never set to now, so
                    // it comes from the stored JSON or stays 0.
                    if (FeaturesInfo.Attributes.TryGetValue(AppSetting.Field.Status, out var statusbefore)
                        && statusbefore?.ToString() != "Rejected".ToString())
                    {
                        nt.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                    // The condition is always true here, because the assignee time is still 0 at
                    // this point.
                    if (nt.statusUpdateTimestamp == 0 || nt.assigneeUpdateTimestamp == 0)
                    {
                        if (FeaturesInfo.Attributes.TryGetValue("NOTIFICATIONTIMESTAMP", out var notificationTimestamp)
                            && notificationTimestamp != null)
                        {
                            // Invalid stored JSON throws to the outer catch, which stops the loop.
                            // Features already applied stay edited.
                            var nBefore = System.Text.Json.JsonSerializer.Deserialize<NotificationTimestamp>(notificationTimestamp.ToString());
                            if (nt.statusUpdateTimestamp == 0)
                            {
                                nt.statusUpdateTimestamp = nBefore.statusUpdateTimestamp;
                            }
                            if (nt.assigneeUpdateTimestamp == 0)
                            {
                                nt.assigneeUpdateTimestamp = nBefore.assigneeUpdateTimestamp;
                            }
                        }
                    }
                    var ntJson = System.Text.Json.JsonSerializer.Serialize(nt);
                    // These assignments change only the in-memory feature; nothing reaches the
                    // table until UpdateFeatureAsync.
                    FeaturesInfo.Attributes["NOTIFICATIONTIMESTAMP"] = ntJson;
                    FeaturesInfo.Attributes[AppSetting.Field.Status] = "Rejected";
                    FeaturesInfo.Attributes[AppSetting.Field.ACCEPTED] = Convert.ToInt16(1);
                    FeaturesInfo.Attributes[AppSetting.Field.REJECTEDREASON] = RejectionType;
                    FeaturesInfo.Attributes[AppSetting.Field.REQPROGRAMACTIONS] = ServiceRequestStatus.Rejected.ToString();
                    // The rejection date is the UTC value, as acceptance writes into ACCEPTEDDATE.
                    FeaturesInfo.Attributes[AppSetting.Field.REJECTEDDATE] = UTCDate;
                    FeaturesInfo.Attributes[AppSetting.Field.REJECTEDBY] = selectedTech;
                    // UpdateFeatureAsync stages the changed feature, and ApplyEditsAsync sends the
                    // pending edits to the service. Both run once per feature, so each feature is
                    // a separate round trip.
                    await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                    var applyEditResult = await ObjServiceFeatureTable.ApplyEditsAsync();
                    // A failed result of any feature makes the return value false. With no
                    // selected features it returns false.
                    foreach (EditResult edit in applyEditResult)
                    {
                        // A result counts as failed only when CompletedWithErrors is set and Error
                        // is non-null.
                        if (edit.CompletedWithErrors && edit.Error != null)
                        {
                            IsRejected = false;
                            hadFailure = true;
                        }
                        else
                        {
                            IsRejected = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and IsBusy cleared, but both flags keep their values.
                // Edits already applied without failure therefore still return true.
                Crashes.TrackError(ex);
                IsBusy = false;
            }
            // For example, with three features where the second fails, the third sets IsRejected
            // true but hadFailure is true, so the result is false.
            return IsRejected && !hadFailure;

        }

        /// <summary>
        /// Follows the same flow as OnRejectRequest, but with no reason popup and writing status
        /// "Assigned". When StatusTitle is not "Open", it hands off to OnReAssignRequest.
        /// </summary>
        private async void OnAcceptRequest()
        {
            try
            {
                ObjectIDSList = new List<string>();
                if (AppSetting.StatusTitle == "Open")
                {
                    foreach (FeatureAttributesHelper item in FeatureAttributesOpenRequests.Where(x => x.IsChecked == true)?.ToList())
                    {
                        ObjectIDSList.Add(item.ObjcetID.ToString());
                    }
                    if (ObjectIDSList.Count > 0)
                    {
                        IsBusy = true;
                        DateTime ActionDateUTC = DateTime.UtcNow;
                        DateTime ActionDateLocel = DateTime.Now;
                        var convertedactionDateUTC = new DateTime(ActionDateUTC.Year, ActionDateUTC.Month, ActionDateUTC.Day, ActionDateUTC.TimeOfDay.Hours, ActionDateUTC.TimeOfDay.Minutes, ActionDateUTC.TimeOfDay.Seconds);
                        var convertedactionDateLocal = new DateTime(ActionDateLocel.Year, ActionDateLocel.Month, ActionDateLocel.Day, ActionDateLocel.TimeOfDay.Hours, ActionDateLocel.TimeOfDay.Minutes, ActionDateLocel.TimeOfDay.Seconds);
                        var UTCDate = DateTime.SpecifyKind(Convert.ToDateTime(convertedactionDateUTC.ToString()), DateTimeKind.Utc);
                        var LocalDate = Convert.ToDateTime(convertedactionDateLocal.ToString());
                        if (AppSetting.IsOffline)
                        {
                            Dictionary<string, object> attri = new Dictionary<string, object>();
                            // The checked request's stored attributes tell which of its values this edit changes.
                            var stored = FeatureAttributesOpenRequests.First(x => x.IsChecked).FeatureAttributeDictionary;
                            var nt = new NotificationTimestamp { statusUpdateTimestamp = 0, assigneeUpdateTimestamp = 0 };

                            // The status time is refreshed only if the stored status is not
                            // already "Assigned"; otherwise it falls back to the stored time.
                            if (stored.TryGetValue(AppSetting.Field.Status, out var statusbefore)
                                && statusbefore?.ToString() != "Assigned".ToString())
                            {
                                nt.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                            }
                            // The assignee time is refreshed when the stored AssignedTech differs
                            // from FieldTech, the new assignee written below.
                            if (stored.TryGetValue(AppSetting.Field.AssignedTech, out var assigbefore)
                                && assigbefore?.ToString() != AppSetting.FieldTech?.ToString())
                            {
                                nt.assigneeUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                            }
                            if (nt.statusUpdateTimestamp == 0 || nt.assigneeUpdateTimestamp == 0)
                            {
                                if (stored.TryGetValue("NOTIFICATIONTIMESTAMP", out var notificationTimestamp)
                                    && notificationTimestamp != null)
                                {
                                    var nBefore = System.Text.Json.JsonSerializer.Deserialize<NotificationTimestamp>(notificationTimestamp.ToString());
                                    if (nt.statusUpdateTimestamp == 0)
                                    {
                                        nt.statusUpdateTimestamp = nBefore.statusUpdateTimestamp;
                                    }
                                    if (nt.assigneeUpdateTimestamp == 0)
                                    {
                                        nt.assigneeUpdateTimestamp = nBefore.assigneeUpdateTimestamp;
                                    }
                                }
                            }
                            var ntJson = System.Text.Json.JsonSerializer.Serialize(nt);
                            attri.Add("NOTIFICATIONTIMESTAMP", ntJson);
                            attri.Add(AppSetting.Field.ACCEPTED, Convert.ToInt16(1));
                            attri.Add(AppSetting.Field.Status, "Assigned");
                            // The action text embeds UTCDate formatted by the current culture and
                            // the logged-in user's name, as in "Accepted on <date> by <user>".
                            attri.Add(AppSetting.Field.REQPROGRAMACTIONS, "Accepted on " + UTCDate.ToString() + " by " + Helpers.LoggedUser.UserName);
                            // ACCEPTEDDATE records the UTC acceptance time. ACCEPTEDBY and
                            // AssignedTech both take FieldTech.
                            attri.Add(AppSetting.Field.ACCEPTEDDATE, UTCDate);
                            attri.Add(AppSetting.Field.ACCEPTEDBY, AppSetting.FieldTech);
                            attri.Add(AppSetting.Field.AssignedTech, AppSetting.FieldTech);

                            var IsBatch = false;
                            if (await EditFeatures(ObjectIDSList, IsBatch, null, null, attri, AppSetting.Layers.ServiceRequest))
                            {
                                var SRData = await GetServiceRequestAllDataList(ISAccepted: true);
                                await BindData(SRData);
                                ServiceRequestCountIncreaseDecrease(SrTitleCollectionView);
                                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Success"));
                            }
                            else
                            {
                                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Fail"));
                            }
                        }
                        else
                        {
                            // Online, AcceptedStatus is called without a technician, so it uses
                            // FieldTech.
                            if (await AcceptedStatus())
                            {
                                var SRData = await GetServiceRequestAllDataList(ISAccepted: true);
                                await BindData(SRData);
                                ServiceRequestCountIncreaseDecrease(SrTitleCollectionView);
                                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Success"));
                            }
                            else
                            {
                                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Fail"));
                            }
                        }
                        #region ClearData
                        // As in rejection, the list view and IsBusy are reset after both outcomes
                        // but not after an exception.
                        ListCollectionView.ItemsSource = new ObservableCollection<FeatureAttributesHelper>(OpenSRDataList);
                        IsBusy = false;
                        #endregion
                    }

                }
                else
                {
                    // Any status title other than "Open" routes the accept action to
                    // OnReAssignRequest.
                    OnReAssignRequest();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }

        }
        /// <summary>
        /// A null or empty selectedTech means FieldTech. The chosen value becomes ACCEPTEDBY and
        /// AssignedTech and is the target for the assignee comparison.
        /// </summary>
        private async Task<bool> AcceptedStatus(string selectedTech = "")
        {
            // BeginInvokeOnMainThread queues IsBusy = true on the UI thread and returns without
            // waiting; the same call repeats at later steps. Success leaves IsBusy set, and the
            // caller clears it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                IsBusy = true;
            });
            if (string.IsNullOrEmpty(selectedTech))
            {
                selectedTech = AppSetting.FieldTech;
            }
            // IsAccepted follows the last edit result, while hadFailure stays true after any
            // failed result.
            bool IsAccepted = false;
            bool hadFailure = false;
            try
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                });
                string AllIDs = string.Empty;
                foreach (var id in ObjectIDSList)
                {
                    if (string.IsNullOrEmpty(AllIDs))
                    {
                        AllIDs = id;
                    }
                    else
                    {
                        AllIDs = AllIDs + "," + id;
                    }
                }

                var LayerName = AppSetting.Layers.ServiceRequest;
                FeatureLayer _featureLayer = await Common.GetFeatureLayerByName(LayerName, WebMapModel.Webmap);
                var ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(LayerName, WebMapModel.Webmap);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                });
                QueryParameters parameters = new QueryParameters();
                // This is the same comma-joined IN clause as in RejectStatus, e.g. "<ObjectId
                // field> IN (12,40)".
                parameters.WhereClause = AppSetting.Field.ObjectId + " IN (" + AllIDs + ")";
                parameters.ReturnGeometry = false;
                // The new selection replaces the layer's existing one, so only the requested IDs
                // are returned and updated.
                await _featureLayer.SelectFeaturesAsync(parameters, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                var FeatureQueryResult = await _featureLayer.GetSelectedFeaturesAsync();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                });
                DateTime ActionDateUTC = DateTime.UtcNow;
                DateTime ActionDateLocel = DateTime.Now;
                var convertedactionDateUTC = new DateTime(ActionDateUTC.Year, ActionDateUTC.Month, ActionDateUTC.Day, ActionDateUTC.TimeOfDay.Hours, ActionDateUTC.TimeOfDay.Minutes, ActionDateUTC.TimeOfDay.Seconds);
                var convertedactionDateLocal = new DateTime(ActionDateLocel.Year, ActionDateLocel.Month, ActionDateLocel.Day, ActionDateLocel.TimeOfDay.Hours, ActionDateLocel.TimeOfDay.Minutes, ActionDateLocel.TimeOfDay.Seconds);
                var UTCDate = DateTime.SpecifyKind(Convert.ToDateTime(convertedactionDateUTC.ToString()), DateTimeKind.Utc);
                var LocalDate = Convert.ToDateTime(convertedactionDateLocal.ToString());
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                });

                foreach (ArcGISFeature FeaturesInfo in FeatureQueryResult)
                {
                    // Loading gives the full attributes needed for the Status, AssignedTech and
                    // NOTIFICATIONTIMESTAMP comparisons below.
                    await FeaturesInfo.LoadAsync();
                    var nt = new NotificationTimestamp { statusUpdateTimestamp = 0, assigneeUpdateTimestamp = 0 };

                    if (FeaturesInfo.Attributes.TryGetValue(AppSetting.Field.Status, out var statusbefore)
                        && statusbefore?.ToString() != "Assigned".ToString())
                    {
                        nt.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                    // The comparison uses selectedTech rather than FieldTech. A caller passing
                    // another technician therefore gets a refreshed assignee time whenever the
                    // owner changes.
                    if (FeaturesInfo.Attributes.TryGetValue(AppSetting.Field.AssignedTech, out var assigbefore)
                        && assigbefore?.ToString() != selectedTech?.ToString())
                    {
                        nt.assigneeUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                    if (nt.statusUpdateTimestamp == 0 || nt.assigneeUpdateTimestamp == 0)
                    {
                        if (FeaturesInfo.Attributes.TryGetValue("NOTIFICATIONTIMESTAMP", out var notificationTimestamp)
                            && notificationTimestamp != null)
                        {
                            // Here a stored value that fails to parse is ignored. The zero times
                            // stay and are written, and processing of the feature continues.
                            try
                            {
                                var nBefore = System.Text.Json.JsonSerializer.Deserialize<NotificationTimestamp>(notificationTimestamp.ToString());
                                if (nt.statusUpdateTimestamp == 0)
                                {
                                    nt.statusUpdateTimestamp = nBefore.statusUpdateTimestamp;
                                }
                                if (nt.assigneeUpdateTimestamp == 0)
                                {
                                    nt.assigneeUpdateTimestamp = nBefore.assigneeUpdateTimestamp;
                                }
                            }
                            catch (Exception)
                            {
                            }
                            
                        }
                    }
                    var ntJson = System.Text.Json.JsonSerializer.Serialize(nt);
                    FeaturesInfo.Attributes["NOTIFICATIONTIMESTAMP"] = ntJson;
                    FeaturesInfo.Attributes[AppSetting.Field.Status] = "Assigned";
                    FeaturesInfo.Attributes[AppSetting.Field.ACCEPTED] = Convert.ToInt16(1);
                    // The action text uses the logged-in user's name, while ACCEPTEDBY and
                    // AssignedTech take selectedTech, so the two can differ when a technician is
                    // passed in.
                    FeaturesInfo.Attributes[AppSetting.Field.REQPROGRAMACTIONS] = "Accepted on " + UTCDate.ToString() + " by " + Helpers.LoggedUser.UserName;
                    FeaturesInfo.Attributes[AppSetting.Field.ACCEPTEDDATE] = UTCDate;
                    FeaturesInfo.Attributes[AppSetting.Field.ACCEPTEDBY] = selectedTech;
                    FeaturesInfo.Attributes[AppSetting.Field.AssignedTech] = selectedTech;
                    // Each feature is staged and then applied to the service on its own, so every
                    // feature yields its own edit results.
                    await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                    var applyEditResult = await ObjServiceFeatureTable.ApplyEditsAsync();
                    // A failed result of any feature makes the return value false. With no
                    // selected features the flag stays false, and an empty result list leaves
                    // the value from the previous feature.
                    foreach (EditResult edit in applyEditResult)
                    {
                        if (edit.CompletedWithErrors && edit.Error != null)
                        {
                            IsAccepted = false;
                            hadFailure = true;
                        }
                        else
                        {
                            IsAccepted = true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // IsBusy is cleared directly rather than through the main-thread queue. The return
                // value keeps the results seen before the exception.
                Crashes.TrackError(ex);
                IsBusy = false;
            }
            // True only when at least one result succeeded and none failed.
            return IsAccepted && !hadFailure;
        }
    }
}
