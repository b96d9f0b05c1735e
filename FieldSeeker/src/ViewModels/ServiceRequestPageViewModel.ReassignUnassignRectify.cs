/*
 * Handles three bulk actions on service requests that are checked in a list: reassigning them to a
 * technician, unassigning them back to Open, and marking them FieldRectified with a comment. Each
 * action works on the object IDs held in the shared ObjectIDSList field; reassign and unassign
 * rebuild that list from the checked items, while rectify uses it as it stands. When offline, each
 * action builds one attribute set with a NOTIFICATIONTIMESTAMP JSON taken from the first chosen
 * request and sends it through Common.EditFeatures. When online, it calls AcceptedStatus,
 * OpenStatus or Common.UpdateClosedStatus instead. On success it reloads and rebinds all requests,
 * adjusts the title counts and shows a Success popup, then resets the list view's items. IsBusy
 * marks work in progress, and exceptions are reported to App Center.
 */
using CommunityToolkit.Mvvm.Input;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using MauiPopup;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;

namespace FieldSeeker.ViewModels;

public partial class ServiceRequestPageViewModel : BaseViewModel
{
    /// <summary>
    /// Reassigns every checked request in the list for the current status tab (the Assigned list,
    /// otherwise the Rejected list) to a technician picked from a popup. Being async void, it
    /// handles its own errors in the catch block below.
    /// </summary>
    private async void OnReAssignRequest()
    {
        try
        {
            IsBusy = true;
            // A fresh list replaces the IDs left by any earlier action; OpenStatus and
            // OnRectifyRequest read this same field.
            ObjectIDSList = new List<string>();
            // Any StatusTitle other than exactly "Assigned" takes the rejected list, and the
            // comparison is case-sensitive.
            if (AppSetting.StatusTitle == "Assigned")
            {
                foreach (var item in FeatureAttributesAssignedRequests.Where(x => x.IsChecked).ToList())
                {
                    ObjectIDSList.Add(item.ObjcetID.ToString());
                }
            }
            else
            {
                foreach (var item in FeatureAttributesRejectedRequests.Where(x => x.IsChecked).ToList())
                {
                    ObjectIDSList.Add(item.ObjcetID.ToString());
                }
            }
            // With nothing checked the method goes straight to clearing IsBusy and shows no popup.
            if (this.ObjectIDSList.Count > 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                });
                var ObjAttributes = new Dictionary<string, object>();
                var objtechlist = await Common.GetTechnicianList();
                // Only each technician's NAME is offered, and the chosen name string is what gets
                // written as the assignee.
                var techArray = objtechlist.Select(x => x.NAME).ToArray();
                string? selectTechnicianName;
                // The loop ends only on a technician name or "Cancel"; a null result shows the
                // selection sheet again. Cancel clears IsBusy and returns before any edit.
                while (true)
                {
                    selectTechnicianName = await PopupAction.DisplayPopup(new DisplaySelectionSheetPopup("Select Technician", techArray.ToList()));
                    if (selectTechnicianName == "Cancel")
                    {
                        IsBusy = false;
                        return;
                    }
                    else if (selectTechnicianName == null)
                    {
                        continue;
                    }
                    break;
                }
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                });

                if (AppSetting.IsOffline)
                {
                    // Zero in either field means "no change recorded yet". A nonzero value is Unix
                    // time in milliseconds.
                    // The first chosen request's stored attributes tell which of its values this edit changes.
                    var stored = (AppSetting.StatusTitle == "Assigned" ? FeatureAttributesAssignedRequests : FeatureAttributesRejectedRequests).First(x => x.ObjcetID.ToString() == ObjectIDSList[0]).FeatureAttributeDictionary;
                    var timestamp = new NotificationTimestamp { statusUpdateTimestamp = 0, assigneeUpdateTimestamp = 0 };
                    // Status is stamped with the current time only when the stored status is not
                    // already Assigned; a missing Status key leaves it at zero.
                    if (stored.TryGetValue(AppSetting.Field.Status, out object status))
                    {
                        if (status?.ToString() != "Assigned".ToString())
                        {
                            timestamp.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                        }
                    }
                    if (stored.TryGetValue(AppSetting.Field.AssignedTech, out object assignee))
                    {
                        // Example: a stored assignee "B" with "A" chosen gives a new assignee
                        // stamp, while choosing "B" again leaves zero so the earlier stamp is kept
                        // below.
                        if (assignee?.ToString() != selectTechnicianName?.ToString())
                        {
                            timestamp.assigneeUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                        }
                    }
                    // Any field still zero is copied from the request's stored
                    // NOTIFICATIONTIMESTAMP JSON; without that stored value it stays zero.
                    // Example: going from Open to Assigned with the same technician gives a status
                    // of now and the stored assignee value.
                    if (timestamp.statusUpdateTimestamp == 0 || timestamp.assigneeUpdateTimestamp == 0)
                    {
                        if (stored.TryGetValue("NOTIFICATIONTIMESTAMP", out object notifyStatusUpdate) && notifyStatusUpdate != null)
                        {
                            var data = JsonSerializer.Deserialize<NotificationTimestamp>(notifyStatusUpdate.ToString());
                            if (timestamp.statusUpdateTimestamp == 0)
                            {
                                timestamp.statusUpdateTimestamp = data.statusUpdateTimestamp;
                            }
                            if (timestamp.assigneeUpdateTimestamp == 0)
                            {
                                timestamp.assigneeUpdateTimestamp = data.assigneeUpdateTimestamp;
                            }
                        }
                    }
                    // The single timestamp JSON, built from the first request, goes to every ID in
                    // ObjectIDSList through the same attribute set.
                    string notificationTimestamp = JsonSerializer.Serialize(timestamp);
                    ObjAttributes.Add("NOTIFICATIONTIMESTAMP", notificationTimestamp);
                    ObjAttributes.Add(AppSetting.Field.Status, "Assigned");
                    // DateTime.UtcNow.ToString() uses the current culture's default format, so the
                    // wording of this action note depends on device settings.
                    ObjAttributes.Add(AppSetting.Field.REQPROGRAMACTIONS, "Accepted on " + DateTime.UtcNow.ToString() + " by " + LoggedUser.UserName);
                    ObjAttributes.Add(AppSetting.Field.ACCEPTEDDATE, DateTime.UtcNow);
                    // The chosen technician is recorded both as the accepter and as the assigned
                    // technician.
                    ObjAttributes.Add(AppSetting.Field.ACCEPTEDBY, selectTechnicianName);
                    ObjAttributes.Add(AppSetting.Field.AssignedTech, selectTechnicianName);
                    // Success reloads all service requests, rebinds them and updates the title
                    // counts before the Success popup; failure only shows Fail.
                    if (await Common.EditFeatures(ObjectIDSList, false, null, null, ObjAttributes, AppSetting.Layers.ServiceRequest))
                    {
                        var _data = await GetServiceRequestAllDataList(null, true);
                        await BindData(_data, false);
                        ServiceRequestCountIncreaseDecrease(SrTitleCollectionView, false);
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Success"));
                    }
                    else
                    {
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Fail"));
                    }
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = true;
                    });
                    await Task.Delay(300);
                    // Online, AcceptedStatus receives the chosen name. Its bool result decides
                    // between reload-and-Success and Fail, and it is also passed on to
                    // GetServiceRequestAllDataList.
                    var status = await this.AcceptedStatus(selectTechnicianName);
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = true;
                    });
                    if (status == true)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = true;
                        });
                        var _data = await GetServiceRequestAllDataList(null, true, null, status);
                        await BindData(_data, false);
                        ServiceRequestCountIncreaseDecrease(SrTitleCollectionView, false);
                        IsBusy = false;
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Success"));
                    }
                    else
                    {
                        IsBusy = false;
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Fail"));
                    }
                }
                // The list view always gets a new ObservableCollection built from the list for the
                // current tab, whether the edit succeeded or failed.
                if (AppSetting.StatusTitle == "Assigned")
                {
                    ListCollectionView.ItemsSource = new ObservableCollection<FeatureAttributesHelper>(AssignedSRDataList);
                }
                else
                {
                    ListCollectionView.ItemsSource = new ObservableCollection<FeatureAttributesHelper>(RejectedSRDataList);
                }
            }
            IsBusy = false;
        }
        catch (Exception ex)
        {
            // Any exception is reported to App Center and only clears IsBusy; no alert is shown to
            // the user.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            IsBusy = false;
        }

    }
    /// <summary>
    /// Unassigns the checked requests, taken from the Assigned list only, returning them to Open
    /// with no technician.
    /// </summary>
    private async void OnUnAssignRequest()
    {
        try
        {
            this.ObjectIDSList = new List<string>();
            foreach (var item in FeatureAttributesAssignedRequests.Where(x => x.IsChecked).ToList())
            {
                ObjectIDSList.Add(item.ObjcetID.ToString());
            }
            if (this.ObjectIDSList.Count > 0)
            {
                // IsBusy is set only when there is something to unassign, and it is cleared at the
                // end of this block or in the catch.
                IsBusy = true;
              
                var ObjAttributes = new Dictionary<string, object>();
                if (AppSetting.IsOffline)
                {
                    // The first chosen request's stored attributes tell which of its values this edit changes.
                    var stored = FeatureAttributesAssignedRequests.First(x => x.ObjcetID.ToString() == ObjectIDSList[0]).FeatureAttributeDictionary;
                    var timestamp = new NotificationTimestamp { statusUpdateTimestamp = 0, assigneeUpdateTimestamp = 0 };
                    // Status is stamped unless the first request is already Open.
                    if (stored.TryGetValue(AppSetting.Field.Status, out object status))
                    {
                        if (status?.ToString() != "Open".ToString())
                        {
                            timestamp.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                        }
                    }
                    // The assignee stamp is set whenever the first request has any non-null
                    // assignee, even an empty string, because the edit below clears that field.
                    if (stored.TryGetValue(AppSetting.Field.AssignedTech, out object assignee) && assignee != null)
                    {
                        if (assignee?.ToString() != null)
                        {
                            timestamp.assigneeUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                        }
                    }
                    if (timestamp.statusUpdateTimestamp == 0 || timestamp.assigneeUpdateTimestamp == 0)
                    {
                        if (stored.TryGetValue("NOTIFICATIONTIMESTAMP", out object notifyStatusUpdate) && notifyStatusUpdate != null)
                        {
                            var data = JsonSerializer.Deserialize<NotificationTimestamp>(notifyStatusUpdate.ToString());
                            if (timestamp.statusUpdateTimestamp == 0)
                            {
                                timestamp.statusUpdateTimestamp = data.statusUpdateTimestamp;
                            }
                            if (timestamp.assigneeUpdateTimestamp == 0)
                            {
                                timestamp.assigneeUpdateTimestamp = data.assigneeUpdateTimestamp;
                            }
                        }
                    }
                    string notificationTimestamp = JsonSerializer.Serialize(timestamp);
                    ObjAttributes.Add("NOTIFICATIONTIMESTAMP", notificationTimestamp);
                    ObjAttributes.Add(AppSetting.Field.Status, "Open");
                    // Offline, the accepted date, the accepter and the technician are cleared to
                    // null, whereas the online path in OpenStatus writes empty strings to the name
                    // fields.
                    ObjAttributes.Add(AppSetting.Field.ACCEPTEDDATE, null);
                    ObjAttributes.Add(AppSetting.Field.ACCEPTEDBY, null);
                    ObjAttributes.Add(AppSetting.Field.AssignedTech, null);
                    if (await Common.EditFeatures(ObjectIDSList, false, null, null, ObjAttributes, AppSetting.Layers.ServiceRequest))
                    {
                        var _data = await GetServiceRequestAllDataList(null, true);
                        await BindData(_data, false);
                        ServiceRequestCountIncreaseDecrease(SrTitleCollectionView, false);
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Success"));
                    }
                    else
                    {
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Fail"));
                    }
                }
                else if (await this.OpenStatus())
                {
                    // Online, OpenStatus edits each feature on the service directly, and true
                    // means every apply step reported no error.
                    var _data = await GetServiceRequestAllDataList(null, true);
                    await BindData(_data, false);
                    ServiceRequestCountIncreaseDecrease(SrTitleCollectionView, false);
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Success"));
                }
                else
                {
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Fail"));
                }
                // The Assigned list is always used here, since unassigning starts from that list.
                ListCollectionView.ItemsSource = new ObservableCollection<FeatureAttributesHelper>(AssignedSRDataList);
                IsBusy = false;
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            IsBusy = false;
        }

    }
    /// <summary>
    /// Online unassign: selects the features for ObjectIDSList on the service request layer,
    /// rewrites their fields one feature at a time and applies the edits after each one. Returns
    /// true only if at least one edit result came back and none reported an error.
    /// </summary>
    private async Task<bool> OpenStatus()
    {
        bool IsAccepted = false;
        bool hadFailure = false;
        try
        {
            // The IDs are joined with commas for an IN clause on the object ID field; for example,
            // ["12","15"] gives "12,15".
            var AllIDs = string.Empty;
            foreach (var feature in ObjectIDSList)
            {
                if (string.IsNullOrEmpty(AllIDs))
                {
                    AllIDs = feature;
                }
                else
                {
                    AllIDs += "," + feature;
                }
            }
            string LayerName = AppSetting.Layers.ServiceRequest;
            var featureLayer = await Common.GetFeatureLayerByName(LayerName, WebMapModel.Webmap);
            var ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(LayerName, WebMapModel.Webmap);

            var queryParams = new QueryParameters
            {
                WhereClause = AppSetting.Field.ObjectId + " IN (" + AllIDs + ")",
                ReturnGeometry = false
            };


            // SelectionMode.New replaces any earlier selection on the layer, so
            // GetSelectedFeaturesAsync returns just the features matching this query.
            await featureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
            var selectedFeatures = await featureLayer.GetSelectedFeaturesAsync();
            foreach (ArcGISFeature FeaturesInfo in selectedFeatures)
            {
                // Loading fills in the feature's full attribute set before its values are read and
                // overwritten.
                await FeaturesInfo.LoadAsync();
                var timestamp = new NotificationTimestamp { statusUpdateTimestamp = 0, assigneeUpdateTimestamp = 0 };
                if (FeaturesInfo.Attributes.TryGetValue(AppSetting.Field.Status, out object status))
                {
                    if (status?.ToString() != "Open".ToString())
                    {
                        timestamp.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                }
                if (FeaturesInfo.Attributes.TryGetValue(AppSetting.Field.AssignedTech, out object assignee))
                {
                    // Any assignee other than an empty string is stamped, including a null value:
                    // null?.ToString() is null, which is not equal to "".
                    if (assignee?.ToString() != "")
                    {
                        timestamp.assigneeUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                }
                // As in the offline paths, fields still at zero fall back to the values in the
                // feature's stored NOTIFICATIONTIMESTAMP JSON.
                if (timestamp.statusUpdateTimestamp == 0 || timestamp.assigneeUpdateTimestamp == 0)
                {
                    if (FeaturesInfo.Attributes.TryGetValue("NOTIFICATIONTIMESTAMP", out object notifyStatusUpdate) && notifyStatusUpdate != null)
                    {
                        var data = JsonSerializer.Deserialize<NotificationTimestamp>(notifyStatusUpdate.ToString());
                        if (timestamp.statusUpdateTimestamp == 0)
                        {
                            timestamp.statusUpdateTimestamp = data.statusUpdateTimestamp;
                        }
                        if (timestamp.assigneeUpdateTimestamp == 0)
                        {
                            timestamp.assigneeUpdateTimestamp = data.assigneeUpdateTimestamp;
                        }
                    }
                }
                string notificationTimestamp = JsonSerializer.Serialize(timestamp);
                FeaturesInfo.Attributes["NOTIFICATIONTIMESTAMP"] = notificationTimestamp;
                FeaturesInfo.Attributes[AppSetting.Field.Status] = "Open";
                // ACCEPTED is written as a 16-bit zero, and the accepter and technician fields get
                // empty strings rather than null.
                FeaturesInfo.Attributes[AppSetting.Field.ACCEPTED] = Convert.ToInt16(0);
                FeaturesInfo.Attributes[AppSetting.Field.REQPROGRAMACTIONS] = "Unassigned on " + DateTime.UtcNow.ToString() + " by " + LoggedUser.UserName;
                FeaturesInfo.Attributes[AppSetting.Field.ACCEPTEDDATE] = null;
                FeaturesInfo.Attributes[AppSetting.Field.ACCEPTEDBY] = "";
                FeaturesInfo.Attributes[AppSetting.Field.AssignedTech] = "";
                // UpdateFeatureAsync stages the change in the table, then ApplyEditsAsync sends
                // the pending edits to the service, once per feature in this loop.
                await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);

                var Results = await ObjServiceFeatureTable.ApplyEditsAsync();
                // IsAccepted follows the latest result, but hadFailure is never reset. So results
                // of ok, error, ok leave both true, and the method returns false.
                foreach (EditResult result in Results)
                {
                    if (result.CompletedWithErrors && result.Error != null)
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
            // With no selected features the loop never runs, IsAccepted stays false and the method
            // returns false.
            return IsAccepted && !hadFailure;
        }
        catch (Exception ex)
        {
            // After an exception, the method returns IsAccepted as it stood when the exception was
            // thrown.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            IsBusy = false;
        }
        return IsAccepted;
    }
    /// <summary>
    /// Marks the requests in ObjectIDSList as FieldRectified and records AppSetting.FieldTech as
    /// the closing technician. This method does not rebuild the list, so it acts on whatever IDs
    /// the last selection step stored. A non-empty TComments is required before anything runs and
    /// is stored as the requests' COMMENTS.
    /// </summary>
    public async void OnRectifyRequest()
    {
        try
        {
            if(!string.IsNullOrEmpty(TComments))
            {
                IsBusy = true;
                // With an empty ObjectIDSList no edit runs, but the list view is still reset
                // below.
                if (this.ObjectIDSList.Count > 0)
                {
                    if (AppSetting.IsOffline)
                    {
                        var ObjAttributes = new Dictionary<string, object>();
                        // The first chosen request's stored attributes tell which of its values this edit changes.
                        var stored = FeatureAttributesAssignedRequests.First(x => x.ObjcetID.ToString() == ObjectIDSList[0]).FeatureAttributeDictionary;
                        // Only the status stamp can be set here. assigneeUpdateTimestamp starts at
                        // zero and is never stamped, so the check below always runs and the
                        // assignee value comes from the stored JSON or stays zero.
                        var timestamp = new NotificationTimestamp { statusUpdateTimestamp = 0, assigneeUpdateTimestamp = 0 };
                        if (stored.TryGetValue(AppSetting.Field.Status, out object status))
                        {
                            // Status is stamped unless the first request is already
                            // FieldRectified.
                            if (status?.ToString() != "FieldRectified".ToString())
                            {
                                timestamp.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                            }
                        }
                        if (timestamp.statusUpdateTimestamp == 0 || timestamp.assigneeUpdateTimestamp == 0)
                        {
                            if (stored.TryGetValue("NOTIFICATIONTIMESTAMP", out object notifyStatusUpdate) && notifyStatusUpdate != null)
                            {
                                var data = JsonSerializer.Deserialize<NotificationTimestamp>(notifyStatusUpdate.ToString());
                                if (timestamp.statusUpdateTimestamp == 0)
                                {
                                    timestamp.statusUpdateTimestamp = data.statusUpdateTimestamp;
                                }
                                if (timestamp.assigneeUpdateTimestamp == 0)
                                {
                                    timestamp.assigneeUpdateTimestamp = data.assigneeUpdateTimestamp;
                                }
                            }
                        }
                        string notificationTimestamp = JsonSerializer.Serialize(timestamp);
                        ObjAttributes.Add("NOTIFICATIONTIMESTAMP", notificationTimestamp);
                        ObjAttributes.Add(AppSetting.Field.REQPROGRAMACTIONS, "Site Visit on " + DateTime.UtcNow.ToString() + " by " + LoggedUser.UserName);
                        ObjAttributes.Add(AppSetting.Field.Status, "FieldRectified");
                        // The closing technician is AppSetting.FieldTech, not the logged-in user
                        // named in the action note, and the close time is UTC now.
                        ObjAttributes.Add(AppSetting.Field.TECHCLOSED, AppSetting.FieldTech);
                        ObjAttributes.Add(AppSetting.Field.DATETIMECLOSED, DateTime.UtcNow);
                        ObjAttributes.Add(AppSetting.Field.Comments, TComments);
                        if (await Common.EditFeatures(ObjectIDSList, false, null, null, ObjAttributes, AppSetting.Layers.ServiceRequest, null, true))
                        {
                            // As in the other actions, success reloads all requests, rebinds them
                            // and adjusts the counts before the Success popup.
                            var _data = await GetServiceRequestAllDataList(null, true);
                            await BindData(_data, false);
                            ServiceRequestCountIncreaseDecrease(SrTitleCollectionView, false);
                            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Success"));
                        }
                        else
                        {
                            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Fail"));
                        }
                    }
                    else
                    {
                        // Online closing is done entirely by Common.UpdateClosedStatus, which
                        // receives the IDs and the typed comment.
                        var status = await Common.UpdateClosedStatus(ObjectIDSList, TComments);
                        if (status == true)
                        {
                            var _data = await GetServiceRequestAllDataList(null, true);
                            await BindData(_data, false);
                            ServiceRequestCountIncreaseDecrease(SrTitleCollectionView, false);
                            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Success"));
                        }
                        else
                        {
                            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Fail"));
                        }
                    }
                }
                // This reset runs for any non-empty comment, whether or not an edit took place.
                ListCollectionView.ItemsSource = new ObservableCollection<FeatureAttributesHelper>(AssignedSRDataList);
            }
            else
            {
                // An empty or null comment only shows this alert: IsBusy was never set on this
                // path, and ObjectIDSList is left unchanged.
                await Application.Current.MainPage.DisplayAlert("Info!", " Enter comment", "OK");
            }
            IsBusy = false;
        }
        catch (Exception ex)
        {
            // Any exception, such as one from First when no assigned item matches the first ID, is
            // reported to App Center and clears IsBusy.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            IsBusy = false;
        }
    }
}
