/*
 * Partial code-behind for the pending service request page that lets a technician accept or reject
 * a request and moves on to the record-activity forms. Accept and reject both collect the notes
 * text from the form's editors and build a fresh change dictionary, including a JSON notification
 * timestamp merged with the stored one, then pass it to SaveFeaturesData. Accept then mirrors the
 * same values into the shared ObjAttributesValueDictionary before opening the accepted-request
 * page, so that page starts from the updated record. The activity and landing-count handlers fill
 * defaults into that same dictionary and pass it to RecordActivityUpdateForm. The remaining
 * handlers toggle the expander icon, open the gallery or directions, focus the notes editor and
 * offer camera or gallery capture.
 */
using CommunityToolkit.Maui.Core;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class PendingServiceRequests : ContentPage
{
    /// <summary>
    /// Prepares the shared attribute dictionary for an Activities and Time entry and opens
    /// RecordActivityUpdateForm with it. FeaturesMode, PageTitle and PreviousForm are always
    /// overwritten, while every other key is added only when missing, so values already on the
    /// record win. Any failure, such as a missing Title, FeatureGeometry or GlobalId key, is sent
    /// to crash tracking with no message to the user.
    /// </summary>
    private async void OnActivitiesTime()
    {
        try
        {
            // When the dictionary is null this test fails and control falls to the else branch,
            // whose indexer throws; the catch below then handles it.
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
            {
                ObjAttributesValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
            }
            else
            {
                ObjAttributesValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Create.ToString();
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.LOCATIONNAME))
            {
                // The location name defaults to the record's Title, so a dictionary without a
                // Title key makes this indexer throw and aborts the navigation.
                ObjAttributesValueDictionary.Add(AppSetting.Field.LOCATIONNAME, ObjAttributesValueDictionary["Title"]);
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesType"))
            {
                ObjAttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.FieldTech))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PageTitle"))
            {
                ObjAttributesValueDictionary.Add("PageTitle", "Activities and Time");
            }
            else
            {
                ObjAttributesValueDictionary["PageTitle"] = "Activities and Time";
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("InfoTitle"))
            {
                ObjAttributesValueDictionary.Add("InfoTitle", "Inspection");
            }

            ////need to set loctype for LandingCount and Activities and time
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, AppConstant.LocType.SR.ToString());
            }
            // The centre point reuses the feature's own geometry, which this page treats as a
            // single point (FeaturesType is Point).
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
            {
                ObjAttributesValueDictionary.Add("FeatureCenterPointGeometry", ObjAttributesValueDictionary["FeatureGeometry"]);
            }

            // When no habitat value exists, the field name constant itself is stored as the value.
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.HABITAT))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.HABITAT, AppSetting.Field.HABITAT);
            }
            // PreviousForm is forced on every call so the next form always sees this page as its
            // origin, even if an earlier navigation left another value.
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PreviousForm"))
            {
                ObjAttributesValueDictionary.Add("PreviousForm", "AcceptServiceRequest");
            }
            else
            {
                ObjAttributesValueDictionary["PreviousForm"] = "AcceptServiceRequest";
            }

            // The info object repeats mode, geometry type and location type and carries the
            // record's GlobalID; only this path supplies one, the landing-count path passes null.
            ActivitesAndTimeInformation objActivitesAndTimeInformation = new ActivitesAndTimeInformation();
            objActivitesAndTimeInformation.FeaturesMode = AppConstant.FeaturesMode.Create.ToString();
            objActivitesAndTimeInformation.FeaturesType = AppConstant.GeomType.Point.ToString();
            objActivitesAndTimeInformation.LOCTYPE = AppConstant.LocType.SR.ToString();
            // new Guid throws a FormatException if the stored GlobalId text is not a valid GUID,
            // which lands in the catch and skips navigation.
            objActivitesAndTimeInformation.GlobalID = new Guid(ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString());
            // The dictionary is passed by reference, so keys added above stay on this page's
            // dictionary after the new form opens.
            await Navigation.PushAsync(new RecordActivityUpdateForm(ObjAttributesValueDictionary, NewLocationType.ActivitiesTime, false, false, objActivitesAndTimeInformation));
        }
        catch (Exception ex)
        {
            // Errors are only tracked here; unlike OnLandingCount, nothing is shown to the user.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

        }
    }

    /// <summary>
    /// Same preparation as OnActivitiesTime but titled Landing Count and opened as a landing-count
    /// location with no info object; failures are tracked and also shown to the user.
    /// </summary>
    private async void OnLandingCount()
    {
        try
        {
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
            {
                ObjAttributesValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
            }
            else
            {
                ObjAttributesValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Create.ToString();
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.LOCATIONNAME))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.LOCATIONNAME, ObjAttributesValueDictionary["Title"]);
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesType"))
            {
                ObjAttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.FieldTech))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PageTitle"))
            {
                ObjAttributesValueDictionary.Add("PageTitle", "Landing Count");
            }
            else
            {
                ObjAttributesValueDictionary["PageTitle"] = "Landing Count";
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("InfoTitle"))
            {
                ObjAttributesValueDictionary.Add("InfoTitle", "Inspection");
            }

            ////need to set loctype for LandingCount and Activities and time
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, AppConstant.LocType.SR.ToString());
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
            {
                ObjAttributesValueDictionary.Add("FeatureCenterPointGeometry", ObjAttributesValueDictionary["FeatureGeometry"]);
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.HABITAT))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.HABITAT, AppSetting.Field.HABITAT);
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PreviousForm"))
            {
                ObjAttributesValueDictionary.Add("PreviousForm", "AcceptServiceRequest");
            }
            else
            {
                ObjAttributesValueDictionary["PreviousForm"] = "AcceptServiceRequest";
            }
            // The null last argument means no ActivitesAndTimeInformation is handed over for
            // landing counts.
            await Navigation.PushAsync(new RecordActivityUpdateForm(ObjAttributesValueDictionary, NewLocationType.LandingCountLocation, false, false, null));
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            // Shows the exception text to the user in addition to crash tracking.
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Pops the page only when the view model is not busy, so leaving is blocked while a load or
    /// save shows the busy state.
    /// </summary>
    public void Done()
    {
        if (serviceRequestPageViewModel.IsBusy == false)
        {
            Navigation.PopAsync();
        }
    }
    /// <summary>
    /// Sets the view model's IsBusy flag, which also gates Done.
    /// </summary>
    public void DisplayLoading(bool IsLaoding)
    {
        try
        {
            serviceRequestPageViewModel.IsBusy = IsLaoding;
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    #region Get Featuters Data    

    /// <summary>
    /// Loads active technicians from the Technician layer, from the offline store or the online
    /// service table depending on AppSetting.IsOffline. Returns null when the query finds nothing
    /// or throws, and otherwise a list holding only features with a non-empty name, so callers must
    /// handle null as well as an empty list.
    /// </summary>
    private async Task<List<Technician>> GetTechnicianList()
    {
        Map objMap = WebMapModel.Webmap;
        Technician objTechnician = null;
        List<Technician> ObjTechnicianList = null;
        try
        {
            List<Feature> webMapFeatures = new List<Feature>();
            // The clause matches Active equal to the text '1' and Role equal to Technician; for
            // example, a feature with Active 0 or Role Supervisor is left out.
            QueryParameters queryParams = new QueryParameters
            {
                WhereClause = AppSetting.Field.Active + " = '" + 1 + "' AND " + AppSetting.Field.Role + "= 'Technician'"
            };

            // Only attributes are needed, so geometry is not requested.
            queryParams.ReturnGeometry = false;

            if (AppSetting.IsOffline)
            {
                webMapFeatures = await Common.GetFeatureData(queryParams, AppSetting.Layers.Technician);
            }
            else
            {
                FeatureLayer objservicefeaturelayer = await Common.GetFeatureLayerByName(AppSetting.Layers.Technician, objMap);
                ServiceFeatureTable objServiceFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.Technician, objMap);
                //We will collect the results in the list provided: webMapFeatures

                webMapFeatures = (await objServiceFeatureTable.QueryFeaturesAsync(queryParams,
                    QueryFeatureFields.LoadAll)).ToList(); // for online query
            }

            // With no matching features the list stays null instead of becoming empty.
            if (webMapFeatures.Any())
            {
                ObjTechnicianList = new List<Technician>();
                foreach (Feature item in webMapFeatures)
                {
                    // A blank Role is filled in on the feature object itself; the query has
                    // already filtered on Role, so this only affects the in-memory attributes.
                    if (item.GetAttributeValue(AppSetting.Field.Role) == null || item.GetAttributeValue(AppSetting.Field.Role).ToString() == string.Empty)
                    {
                        item.Attributes[AppSetting.Field.Role] = "Technician";
                    }

                    objTechnician = new Technician();

                    // Features without a name are skipped, so the returned count can be lower than
                    // the number of features queried.
                    if (item.GetAttributeValue(AppSetting.Field.Name) != null
                                  && item.GetAttributeValue(AppSetting.Field.Name).ToString() != string.Empty)
                    {
                        objTechnician.OBJECTID = Convert.ToInt32(item.GetAttributeValue(AppSetting.Field.ObjectId));

                        if (item.GetAttributeValue(AppSetting.Field.Name) != null)
                        {
                            objTechnician.NAME = item.GetAttributeValue(AppSetting.Field.Name).ToString();
                        }


                        ObjTechnicianList.Add(objTechnician);
                    }
                }
            }

            // A non-null list may still be empty if every returned feature lacked a name.
            return ObjTechnicianList;
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            // On any failure the caller receives null, the same as when nothing was found.
            return null;
        }
    }
    #endregion

    /// <summary>
    /// Rejects the request after the user picks a reason, saving accepted = 0, the notes text, the
    /// rejected status, reason, rejector and a local-time rejection date. Unlike accept, it leaves
    /// ObjAttributesValueDictionary unchanged and does not navigate itself.
    /// </summary>
    private async void RejectButton_Clicked(object sender, EventArgs e)
    {
        Dictionary<string, object> ObjAttributesChaneValueDictionary = null;
        string RequestFieldNotes = string.Empty;
        List<CustomEditor> customEditorList = new List<CustomEditor>();

        // Only direct children of MainFormLayout whose runtime type name is exactly CustomEditor
        // are collected; subclasses or nested editors are not found.
        foreach (View item in MainFormLayout.Children)
        {
            if (item.GetType().Name == "CustomEditor")
            {
                var customEditor = (CustomEditor)item;
                customEditorList.Add(customEditor);
            }
        }

        if (customEditorList != null && customEditorList.Count > 0)
        {
            // ClassId is expected as field name, a dash, then a suffix; the part before the first
            // dash selects the notes editor, and a ClassId without a dash is compared whole. If
            // several editors match, the first one's text is used.
            List<CustomEditor> customEditors = customEditorList.Where(X => X.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES).ToList();
            if (customEditors != null && customEditors.Count > 0)
            {
                RequestFieldNotes = customEditors[0].Text;
            }
        }

        DateTime ActionDateLocal = DateTime.Now;
        // Rebuilding from date parts plus time of day keeps the same instant but gives a DateTime
        // whose Kind is Unspecified.
        ActionDateLocal = new DateTime(ActionDateLocal.Year, ActionDateLocal.Month, ActionDateLocal.Day).Add(ActionDateLocal.TimeOfDay);
        // The string round trip below drops fractional seconds: with the default format a time of
        // 14:05:07.832 becomes 14:05:07, parsed back in the same culture.
        string dateInString = ActionDateLocal.ToString();

        DateTime rejectDate = Convert.ToDateTime(dateInString);               

        // DisplayActionSheet returns the cancel text when Cancel is pressed and null when the
        // sheet is dismissed; both end the reject without saving.
        String ResultSelectedRejectReason = await CurrentPage.Instance.DisplayActionSheet("Please Select Reason of Rejection", "Cancel", null, AppConstant.ServiceRequestRejectionReasions);
        if (ResultSelectedRejectReason == "Cancel")
        {
            return;
        }
        if (ResultSelectedRejectReason == null)
        {
            return;
        }

        // The change dictionary holds only the fields to be written, not the whole record.
        ObjAttributesChaneValueDictionary = new Dictionary<string, object>();

        // Prepare NotificationTimestamp object
        NotificationTimestamp notificationTimestamp = new NotificationTimestamp
        {
            statusUpdateTimestamp = 0,
            assigneeUpdateTimestamp = 0
        };

        // Update status UpdateTimestamp if status changed
        if (ObjAttributesValueDictionary.TryGetValue(AppSetting.Field.Status, out var currentStatus))
        {
            // The status stamp is set to the current Unix time in milliseconds only when the
            // stored status differs from the rejected status; if the request is already rejected
            // it stays 0 here.
            if (currentStatus?.ToString() != StattusOfRejected?.ToString())
            {
                notificationTimestamp.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            }
        }
        // In this method the assignee stamp is never set above, so this block runs whenever a
        // stored NOTIFICATIONTIMESTAMP exists, carrying the old assignee time and, if unchanged,
        // the old status time into the new value.
        if (notificationTimestamp.statusUpdateTimestamp == 0 || notificationTimestamp.assigneeUpdateTimestamp == 0)
        {
            if (ObjAttributesValueDictionary.TryGetValue("NOTIFICATIONTIMESTAMP", out var existingTimestamp) && existingTimestamp != null)
            {
                // The stored value must be JSON matching NotificationTimestamp; text that is not
                // valid JSON makes Deserialize throw, and this handler has no catch.
                NotificationTimestamp existingNotificationTimestamp = JsonSerializer.Deserialize<NotificationTimestamp>(existingTimestamp.ToString());
                if (notificationTimestamp.statusUpdateTimestamp == 0)
                {
                    notificationTimestamp.statusUpdateTimestamp = existingNotificationTimestamp.statusUpdateTimestamp;
                }
                if (notificationTimestamp.assigneeUpdateTimestamp == 0)
                {
                    notificationTimestamp.assigneeUpdateTimestamp = existingNotificationTimestamp.assigneeUpdateTimestamp;
                }
            }
        }

        // Serialize the updated timestamp
        string serializedTimestamp = JsonSerializer.Serialize(notificationTimestamp);
        // Because a plain Dictionary is used, each field can be added only once; adding a key
        // twice would throw.
        ObjAttributesChaneValueDictionary.Add("NOTIFICATIONTIMESTAMP", serializedTimestamp);
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.ACCEPTED, Convert.ToInt16(0));
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.REQFLDNOTES, RequestFieldNotes);
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.Status, StattusOfRejected);        
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.REQPROGRAMACTIONS, AppConstant.ServiceRequestStatus.Rejected.ToString());
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.REJECTEDDATE, rejectDate);
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.REJECTEDREASON, ResultSelectedRejectReason);
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.REJECTEDBY, AppSetting.FieldTech);        
        // The message type tells SaveFeaturesData this save is a rejection.
        await SaveFeaturesData(ObjAttributesChaneValueDictionary, AppConstant.MessageType.Rejected.ToString());
    }

    /// <summary>
    /// Accepts the request for the current field technician: saves accepted = 1, Assigned status,
    /// notes, an accepted-on text, UTC accept date, acceptor and assigned technician. It then
    /// copies the same values into ObjAttributesValueDictionary and replaces or stacks the
    /// accepted-request page depending on platform.
    /// </summary>
    private async void AcceptButton_Clicked(object sender, EventArgs e)
    {
        Dictionary<string, object> ObjAttributesChaneValueDictionary = null;
        string RequestFieldNotes = string.Empty;
        List<CustomEditor> customEditorList = new List<CustomEditor>();
        foreach (View item in MainFormLayout.Children)
        {
            if (item.GetType().Name == "CustomEditor")
            {
                var customEditor = (CustomEditor)item;
                customEditorList.Add(customEditor);
            }
        }

        if (customEditorList != null && customEditorList.Count > 0)
        {
            var customEditors = customEditorList.Where(X => X.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES).ToList();
            if (customEditors != null && customEditors.Count > 0)
            {
                RequestFieldNotes = customEditors[0].Text;
            }
        }

        DateTime ActionDateUTC = DateTime.UtcNow; // Get current UTC time
        // Rebuilding from parts yields an Unspecified-kind DateTime, and the string round trip
        // below drops fractional seconds, so the saved date, the action text and the local copy
        // all use the same whole-second value.
        ActionDateUTC = new DateTime(ActionDateUTC.Year, ActionDateUTC.Month, ActionDateUTC.Day).Add(ActionDateUTC.TimeOfDay);
        string dt = ActionDateUTC.ToString();

        ActionDateUTC = Convert.ToDateTime(dt);

        ObjAttributesChaneValueDictionary = new Dictionary<string, object>();

        // Prepare NotificationTimestamp object
        NotificationTimestamp notificationTimestamp = new NotificationTimestamp
        {
            statusUpdateTimestamp = 0,
            assigneeUpdateTimestamp = 0
        };

        // Update status  UpdateTimestamp if status changed
        if (ObjAttributesValueDictionary.TryGetValue(AppSetting.Field.Status, out var currentStatus))
        {
            // The status stamp becomes now whenever the stored status is anything other than
            // Assigned, for example Pending; a request already Assigned keeps its previous stamp
            // through the merge below.
            if (currentStatus?.ToString() != AppConstant.ServiceRequestStatus.Assigned.ToString())
            {
                notificationTimestamp.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            }
        }

        // Update assignee UpdateTimestamp if assigned tech changed
        if (ObjAttributesValueDictionary.TryGetValue(AppSetting.Field.AssignedTech, out var currentAssignedTech))
        {
            // The assignee stamp becomes now only when the stored assigned technician differs from
            // the signed-in field technician, so re-accepting one's own request keeps the old
            // assignee time.
            if (currentAssignedTech?.ToString() != FieldSeeker.Models.AppSetting.FieldTech?.ToString())
            {
                notificationTimestamp.assigneeUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            }
        }
        // Whichever stamp is still 0 is taken from the stored JSON if present; if there is none,
        // it stays 0 in the saved value.
        if (notificationTimestamp.statusUpdateTimestamp == 0 || notificationTimestamp.assigneeUpdateTimestamp == 0)
        {
            if (ObjAttributesValueDictionary.TryGetValue("NOTIFICATIONTIMESTAMP", out var existingTimestamp) && existingTimestamp != null)
            {
                NotificationTimestamp existingNotificationTimestamp = JsonSerializer.Deserialize<NotificationTimestamp>(existingTimestamp.ToString());
                if (notificationTimestamp.statusUpdateTimestamp == 0)
                {
                    notificationTimestamp.statusUpdateTimestamp = existingNotificationTimestamp.statusUpdateTimestamp;
                }
                if (notificationTimestamp.assigneeUpdateTimestamp == 0)
                {
                    notificationTimestamp.assigneeUpdateTimestamp = existingNotificationTimestamp.assigneeUpdateTimestamp;
                }
            }
        }

        // Serialize the updated timestamp
        string serializedTimestamp = JsonSerializer.Serialize(notificationTimestamp);
        ObjAttributesChaneValueDictionary.Add("NOTIFICATIONTIMESTAMP", serializedTimestamp);
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.ACCEPTED, Convert.ToInt16(1));
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.REQFLDNOTES, RequestFieldNotes);
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.Status, AppConstant.ServiceRequestStatus.Assigned.ToString());
        // The program-actions field gets readable text, for example Accepted on the formatted UTC
        // time by the logged-in user name.
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.REQPROGRAMACTIONS, "Accepted on " + ActionDateUTC.ToString() + " by " + LoggedUser.UserName);
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.ACCEPTEDDATE, ActionDateUTC);
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.ACCEPTEDBY, AppSetting.FieldTech);
        ObjAttributesChaneValueDictionary.Add(AppSetting.Field.AssignedTech, FieldSeeker.Models.AppSetting.FieldTech);
        // The local dictionary is updated only after this save has been awaited, so the next page
        // is built from values that have already been handed to the save.
        await SaveFeaturesData(ObjAttributesChaneValueDictionary, AppConstant.MessageType.Accepted.ToString());
        // Update objAttributesValueDictionary after saving
        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.REQFLDNOTES))
        {
            ObjAttributesValueDictionary[AppSetting.Field.REQFLDNOTES] = RequestFieldNotes;
        }
        else
        {
            ObjAttributesValueDictionary.Add(AppSetting.Field.REQFLDNOTES, RequestFieldNotes);
        }

        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Status))
        {
            ObjAttributesValueDictionary[AppSetting.Field.Status] = AppConstant.ServiceRequestStatus.Assigned.ToString();
        }
        else
        {
            ObjAttributesValueDictionary.Add(AppSetting.Field.Status, AppConstant.ServiceRequestStatus.Assigned.ToString());
        }

        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.REQPROGRAMACTIONS))
        {
            ObjAttributesValueDictionary[AppSetting.Field.REQPROGRAMACTIONS] = "Accepted on " + ActionDateUTC.ToString() + " by " + LoggedUser.UserName;
        }
        else
        {
            ObjAttributesValueDictionary.Add(AppSetting.Field.REQPROGRAMACTIONS, "Accepted on " + ActionDateUTC.ToString() + " by " + LoggedUser.UserName);
        }

        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.ACCEPTEDDATE))
        {
            ObjAttributesValueDictionary[AppSetting.Field.ACCEPTEDDATE] = ActionDateUTC;
        }
        else
        {
            ObjAttributesValueDictionary.Add(AppSetting.Field.ACCEPTEDDATE, ActionDateUTC);
        }


        // The local ACCEPTEDBY copy is set from the logged-in user name, while the change
        // dictionary above saved AppSetting.FieldTech.
        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.ACCEPTEDBY))
        {
            ObjAttributesValueDictionary[AppSetting.Field.ACCEPTEDBY] = LoggedUser.UserName;
        }
        else
        {
            ObjAttributesValueDictionary.Add(AppSetting.Field.ACCEPTEDBY, LoggedUser.UserName);
        }
        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.AssignedTech))
        {
            ObjAttributesValueDictionary[AppSetting.Field.AssignedTech] = FieldSeeker.Models.AppSetting.FieldTech;
        }
        else
        {
            ObjAttributesValueDictionary.Add(AppSetting.Field.AssignedTech, FieldSeeker.Models.AppSetting.FieldTech);
        }        
        if (ObjAttributesValueDictionary.ContainsKey("NOTIFICATIONTIMESTAMP"))
        {
            ObjAttributesValueDictionary["NOTIFICATIONTIMESTAMP"] = serializedTimestamp;
        }
        else
        {
            ObjAttributesValueDictionary.Add("NOTIFICATIONTIMESTAMP", serializedTimestamp);
        }

        // Navigate based on device platform
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            await Navigation.PushAsync(new AcceptedService(ObjAttributesValueDictionary), true);
        }
        else
        {
            // On other platforms the accepted page is inserted below this one and this page is
            // popped, so Back from AcceptedService does not return to the pending view.
            Navigation.InsertPageBefore(new AcceptedService(ObjAttributesValueDictionary), this);
            await Navigation.PopAsync();
        }
    }

    /// <summary>
    /// Shows the cross icon while the floating menu is expanded and the plus icon while collapsed,
    /// each with a light and a dark theme image; the size is fixed at 30 by 30 in both states.
    /// </summary>
    private void dynamicFloater_ExpandedChanged(object sender, ExpandedChangedEventArgs e)
    {
        if (dynamicFloater.IsExpanded)
        {
            expanderImage.SetAppTheme(Image.SourceProperty, "expander_cross.png", "expander_cross_dark.png");
            expanderImage.HeightRequest = 30;
            expanderImage.WidthRequest = 30;
        }
        else
        {
            expanderImage.SetAppTheme(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");
            expanderImage.HeightRequest = 30;
            expanderImage.WidthRequest = 30;
        }
    }    

    /// <summary>
    /// Sorts the page's image list through Common.SortImageDictionary and builds the gallery only
    /// when the result holds at least one image; null or empty does nothing.
    /// </summary>
    private void AddAttachment_Tapped(object sender, TappedEventArgs e)
    {        
        ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
        if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
        {
            CreateImageGallery();
        }
    }   
    /// <summary>
    /// Opens directions to the record's geometry; the key must exist or the indexer throws, and a
    /// value that is not a Geometry is passed on as null by the as cast.
    /// </summary>
    private void NavigationFrame_Tapped(object sender, TappedEventArgs e)
    {
        if (ObjAttributesValueDictionary["FeatureGeometry"] != null)
        {
            Common.ShowDirection(ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
        }
    }

    /// <summary>
    /// Enables the form and gives focus to the notes editor, matched by the ClassId prefix before
    /// the first dash, so the user can type notes straight away.
    /// </summary>
    private async void RequestFieldNotes_Clicked(object sender, TappedEventArgs e)
    {
        MainFormStackLayout.IsEnabled = true;
        foreach (View item in MainFormLayout.Children)
        {
            if (item.GetType().Name == "CustomEditor")
            {
                var customEditor = (CustomEditor)item;
                if (customEditor.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES)
                {
                    customEditor.Focus();
                }
            }
        }
    }
    /// <summary>
    /// In the accepted-request menu, asks whether to use the camera or the gallery; in any other
    /// menu it only shows that no attachment is available.
    /// </summary>
    private async void OnCameraImageTapped()
    {
        try
        {
            if (BottomMenuType == AppConstant.BottomMenuType.ServiceRequestAcceptedMenu.ToString())
            {
                var MediaTypeSelected = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions); // show options to take image from camera or gallery
                if (MediaTypeSelected == "Cancel")
                {
                    return;
                }
                // The choice is mapped by its position in AppConstant.MediaOptions: index 0 is
                // camera, 1 is gallery. A dismissed sheet returns null, IndexOf gives -1 and no
                // case runs.
                switch (AppConstant.MediaOptions.ToList().IndexOf(MediaTypeSelected))
                {
                    case 0:
                        TakePictureByCamera();
                        break;
                    case 1:
                        TakePictureFromGallery();
                        break;

                }
            }
            else
            {
                // Any menu type other than the accepted-request menu reaches this alert instead of
                // the capture options.
                await DisplayAlert("Attachment not found!", "No attachment available for this location", "OK");
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
}
