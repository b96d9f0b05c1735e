/*
 * Handles the field-change events and the save and navigation steps of the accepted service
 * request page. Entry, editor and picker handlers pass a changed control to
 * Common.AddOrUpdateControl, and the two integer handlers first hold the typed value to the 32-bit
 * or 16-bit range. SaveFeaturesData writes the edited attributes of the request. Offline it goes
 * through Common.EditFeature; online it selects, updates and applies edits on the service feature
 * table. It then shows an outcome alert for the message type and, after a rectification, moves on
 * to FieldRFService. OnRodentInspection, OnActivitiesTime and OnLandingCount fill the page-level
 * ObjAttributesValueDictionary with mode, type, title and location keys and open
 * RecordActivityUpdateForm with it.
 */
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace FieldSeeker.Views.ServiceRequestManager;
using static FieldSeeker.Models.AppSetting;

public partial class AcceptedService : ContentPage
{
    /// <summary>
    /// Records a changed float entry only when the field name before the first hyphen of its
    /// ClassId is NEXTACTION or REQFLDNOTES. A ClassId of the form "&lt;field&gt;-&lt;suffix&gt;"
    /// yields "&lt;field&gt;", and one without a hyphen is compared whole. Unlike the text handlers
    /// it has no try/catch, so an exception here is not reported through Crashes.
    /// </summary>
    private void ObjEntry_FloatTypeChanged(object sender, object e)
    {
        var ObjControl = sender as CustomEntryField;

        if (ObjControl.ClassId.Split('-')[0] == Field.NEXTACTION || ObjControl.ClassId.Split('-')[0] == Field.REQFLDNOTES)
        {
            Common.AddOrUpdateControl(ObjControl);
        }
    }



    /// <summary>
    /// Same field filter as the float handler, for text entries. A failure, such as a sender that
    /// is not a CustomEntryField and so casts to null, is reported to Crashes and swallowed so the
    /// UI event does not fault.
    /// </summary>
    private void ObjEntry_TextChanged(object sender, object e)
    {
        try
        {
            var ObjControl = sender as CustomEntryField;

            if (ObjControl.ClassId.Split('-')[0] == Field.NEXTACTION || ObjControl.ClassId.Split('-')[0] == Field.REQFLDNOTES)
            {
                Common.AddOrUpdateControl(ObjControl);
            }
        }
        catch (Exception ex)
        {

            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Counterpart of ObjEntry_TextChanged for CustomEditor controls, with the same NEXTACTION /
    /// REQFLDNOTES filter.
    /// </summary>
    private void ObjEditor_TextChanged(object sender, object e)
    {
        try
        {
            var ObjControl = sender as CustomEditor;

            if (ObjControl.ClassId.Split('-')[0] == Field.NEXTACTION || ObjControl.ClassId.Split('-')[0] == Field.REQFLDNOTES)
            {
                Common.AddOrUpdateControl(ObjControl);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }


    /// <summary>
    /// Keeps an Int32 field in range. The text is parsed as Int64 so values just past the int
    /// limits can be detected instead of failing to parse. For example, typing 2147483648 exceeds
    /// int.MaxValue, so an alert shows and the last character is dropped, leaving 214748364.
    /// Non-numeric text, including a lone minus sign, makes Convert.ToInt64 throw and lands in the
    /// catch.
    /// </summary>
    private void OnEntry_32TypeChanged(object sender, object e)
    {
        try
        {
            var ObjControl = sender as CustomEntryField;
            if (ObjControl.Text.Length > 0)
            {

                // Current text kept so that removing its final character undoes the keystroke that
                // pushed the value out of range.
                string previousValue = ((CustomEntryField)sender).Text;
                Int64 ObjEntryValue = Convert.ToInt64(ObjControl.Text);

                Int32 maxvalue = int.MaxValue;
                Int32 minvalue = int.MinValue;

                if (ObjEntryValue < minvalue || ObjEntryValue > maxvalue)
                {
                    DisplayAlert("Info!", "Value should be between  " + minvalue + " and " + maxvalue, "OK");
                    ObjControl.Text = previousValue.Remove(previousValue.Length - 1);
                }

                // Called after any trim, so the control is recorded with the corrected text.
                Common.AddOrUpdateControl(ObjControl);

            }
            else
            {
                // Empty text is still recorded, so a cleared field is not left at its old value.
                Common.AddOrUpdateControl(ObjControl);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Same scheme for Int16 fields. Parsing as Int32 lets 32768 be detected and trimmed to 3276.
    /// Text beyond the Int32 range makes Convert.ToInt32 throw, so it goes to the catch instead of
    /// being trimmed.
    /// </summary>
    private void OnEntry_16TypeChanged(object sender, object e)
    {
        try
        {
            var ObjControl = sender as CustomEntryField;
            if (ObjControl.Text.Length > 0)
            {
                string previousValue = ((CustomEntryField)sender).Text;
                int ObjEntryValue = Convert.ToInt32(ObjControl.Text);

                Int32 maxvalue = short.MaxValue;
                Int32 minvalue = short.MinValue;

                if (ObjEntryValue < minvalue || ObjEntryValue > maxvalue)
                {
                    DisplayAlert("Info!", "Value should be between  " + minvalue + " and " + maxvalue, "OK");
                    ObjControl.Text = previousValue.Remove(previousValue.Length - 1);
                }

                Common.AddOrUpdateControl(ObjControl);

            }
            else
            {
                Common.AddOrUpdateControl(ObjControl);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// DisablePickerEvent is page state that becomes true once a NEXTACTION picker has raised this
    /// event. From then on, a NEXTACTION selection with an index other than -1 is recorded in the
    /// switch as well as by the unconditional call at the end. The switch matches only the exact
    /// texts "NEXTACTION" or "nextaction".
    /// </summary>
    private void ObjPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {

            var ObjPicker = sender as Picker;

            if (DisablePickerEvent == true && ObjPicker.ClassId.Split('-')[0] == Field.NEXTACTION)
            {
                // -1 means no item is selected, so nothing is recorded in this branch in that
                // case.
                if (ObjPicker.SelectedIndex != -1)
                {
                    Dictionary<string, object> ObjAttributesValueDictionary = new Dictionary<string, object>();

                    var ResultFieldWork = ObjPicker.ClassId.Split('-')[0];
                    switch (ResultFieldWork)
                    {
                        case "NEXTACTION":
                        case "nextaction":
                            {
                                {
                                    Common.AddOrUpdateControl(ObjPicker);
                                }
                                break;
                            }

                    }
                }



            }
            // Sets the flag on the first NEXTACTION change, so that first change is recorded only
            // by the call below.
            if (ObjPicker.ClassId.Split('-')[0] == Field.NEXTACTION)
            {
                DisablePickerEvent = true;
            }
            // Every picker that reaches this point is recorded, whatever its field or selected
            // index.
            Common.AddOrUpdateControl(ObjPicker);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// TypeMessage is compared with the names of MessageType Closed, ActionUpdate and
    /// FieldRectified; these decide which alerts appear and whether navigation follows. The record
    /// is identified by the ObjectId held in ObjAttributesValueDictionary, not by an entry in
    /// attributes. DisplayLoading is switched on for the whole operation and switched off on both
    /// the normal and the exception path.
    /// </summary>
    public async Task SaveFeaturesData(Dictionary<string, object> attributes, string TypeMessage, Dictionary<string, MemoryStream> FeatureImageStreamDictionaryList = null, Dictionary<string, string> ObjImageFilePath = null)
    {
        try
        {
            DisplayLoading(true);

            if (AppSetting.IsOffline)
            {
                // The offline edit passes the page's attachment state (IsAttachment,
                // DeleteImageList and the stored image streams) and the ObjImageFilePath argument
                // to Common.EditFeature. A false result counts as a failed save.
                var updateFeature = await Common.EditFeature(Convert.ToInt32(ObjAttributesValueDictionary[Field.ObjectId]), IsAttachment, DeleteImageList, ObjImageFilePath, attributes, Layers.ServiceRequest, ObjImageStreamDictionaryLis);

                if (!updateFeature)
                {
                    if (AppConstant.MessageType.Closed.ToString() == TypeMessage)
                    {
                        await DisplayAlert("Info!", "Request Not Closed Successfully".ToString(), "OK");
                    }
                    if (AppConstant.MessageType.ActionUpdate.ToString() == TypeMessage)
                    {
                        await DisplayAlert("Info!", "Request Action Not Updated Successfully".ToString(), "OK");
                    }
                    if (AppConstant.MessageType.FieldRectified.ToString() == TypeMessage)
                    {
                        await DisplayAlert("Info!", "Request Not Rectified Successfully".ToString(), "OK");
                    }
                    // After a failed offline save the page is popped, whichever message type was
                    // used.
                    await Navigation.PopAsync();
                }
                else
                {
                    // On success only FieldRectified navigates. Closed and ActionUpdate show their
                    // alert and leave the page open.
                    if (AppConstant.MessageType.Closed.ToString() == TypeMessage)
                    {
                        await DisplayAlert("Info!", "Request Closed Successfully".ToString(), "OK");
                    }
                    if (AppConstant.MessageType.FieldRectified.ToString() == TypeMessage)
                    {
                        await DisplayAlert("Info!", "Request Rectified Successfully".ToString(), "OK");
                        // The COMPLETESR activity is logged before the dictionary is adjusted and
                        // FieldRFService is opened.
                        await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.COMPLETESR);
                        if (ObjAttributesValueDictionary != null)
                        {
                            if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
                            {
                                if (ObjAttributesValueDictionary["FeaturesMode"] != null)
                                {
                                    // A record opened in Create mode is switched to Information,
                                    // so the dictionary handed to FieldRFService no longer says
                                    // Create.
                                    if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
                                    {
                                        ObjAttributesValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
                                    }
                                }
                            }
                        }
                        // Copies the saved values into the shared dictionary so the next page
                        // receives what was just written. attributes must contain each key the
                        // dictionary has; otherwise the KeyNotFoundException is caught below and
                        // shown as an error.
                        if (ObjAttributesValueDictionary.ContainsKey("REQPROGRAMACTIONS"))
                        {
                            ObjAttributesValueDictionary["REQPROGRAMACTIONS"] = attributes["REQPROGRAMACTIONS"];
                        }
                        if (ObjAttributesValueDictionary.ContainsKey("REQFLDNOTES"))
                        {
                            ObjAttributesValueDictionary["REQFLDNOTES"] = attributes["REQFLDNOTES"];
                        }
                        // On Android, FieldRFService is pushed above this page. Other platforms
                        // insert it beneath this page and then pop, so this page is replaced and
                        // back navigation skips it.
                        if (DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            await Navigation.PushAsync(new FieldRFService(ObjAttributesValueDictionary), true);
                        }
                        else
                        {
                            Navigation.InsertPageBefore(new FieldRFService(ObjAttributesValueDictionary), this);
                            await Navigation.PopAsync();
                        }
                    }
                    if (AppConstant.MessageType.ActionUpdate.ToString() == TypeMessage)
                    {
                        await DisplayAlert("Info!", "Request Action Updated Successfully".ToString(), "OK");
                    }
                }
            }
            else
            {

                // Online path: the layer is used to select the record and the service table to
                // stage and send the edit. Both are looked up by the service request layer name in
                // the current web map.
                FeatureLayer _featureLayer = await Common.GetFeatureLayerByName(Layers.ServiceRequest, WebMapModel.Webmap);
                ServiceFeatureTable ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(Layers.ServiceRequest, WebMapModel.Webmap);

                QueryParameters query = new QueryParameters();
                // Builds a clause such as "<ObjectId field> = 42". Converting to int makes a
                // stored 42 or "42" give the same integer text; a stored value that is not an
                // integer throws.
                query.WhereClause = Field.ObjectId + " = " +
                Convert.ToInt32(ObjAttributesValueDictionary[Field.ObjectId]).ToString();
                // Only attributes are edited, so geometry is not fetched.
                query.ReturnGeometry = false;

                // SelectionMode.New replaces any earlier selection, so GetSelectedFeaturesAsync
                // returns only the features that match this query.
                await _featureLayer.SelectFeaturesAsync(query, Esri.ArcGISRuntime.Mapping.SelectionMode.New);

                FeatureQueryResult ObjFeatureQueryResult = await _featureLayer.GetSelectedFeaturesAsync();
                foreach (ArcGISFeature FeaturesInfo in ObjFeatureQueryResult)
                {
                    // Loads the full feature so that Attributes holds every field before values
                    // are overwritten and sent.
                    await FeaturesInfo.LoadAsync();
                    // Keys in attributes that the feature does not have are skipped rather than
                    // added.
                    foreach (var item in attributes)
                    {
                        if (FeaturesInfo.Attributes.ContainsKey(item.Key))
                            FeaturesInfo.Attributes[item.Key] = item.Value;
                    }

                    // UpdateFeatureAsync only stages the change in the table; nothing reaches the
                    // service until ApplyEditsAsync.
                    await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                }

                // Each EditResult in the returned list is handled on its own. The alert and
                // navigation below therefore run once per result, and not at all when the list is
                // empty.
                var results = await ObjServiceFeatureTable.ApplyEditsAsync();

                foreach (EditResult result in results)
                {
                    //if edit has error
                    if (result.CompletedWithErrors && result.Error != null)
                    {

                        // A result counts as failed only when CompletedWithErrors is set and an
                        // Error is attached. As on the offline path, a failure pops the page.
                        if (AppConstant.MessageType.Closed.ToString() == TypeMessage)
                        {
                            await DisplayAlert("Info!", "Request Not Closed Successfully".ToString(), "OK");
                        }
                        if (AppConstant.MessageType.ActionUpdate.ToString() == TypeMessage)
                        {
                            await DisplayAlert("Info!", "Request Action Not Updated Successfully".ToString(), "OK");
                        }
                        if (AppConstant.MessageType.FieldRectified.ToString() == TypeMessage)
                        {
                            await DisplayAlert("Info!", "Request Not Rectified Successfully".ToString(), "OK");
                        }

                        await Navigation.PopAsync();
                    }
                    else
                    {

                        if (AppConstant.MessageType.Closed.ToString() == TypeMessage)
                        {
                            await DisplayAlert("Info!", "Request Closed Successfully".ToString(), "OK");
                        }
                        if (AppConstant.MessageType.ActionUpdate.ToString() == TypeMessage)
                        {
                            await DisplayAlert("Info!", "Request Action Updated Successfully".ToString(), "OK");
                        }
                        // Same rectification steps as offline: log COMPLETESR, switch Create to
                        // Information, copy REQPROGRAMACTIONS and REQFLDNOTES, then open
                        // FieldRFService.
                        if (AppConstant.MessageType.FieldRectified.ToString() == TypeMessage)
                        {
                            await DisplayAlert("Info!", "Request Rectified Successfully".ToString(), "OK");
                            await Common.TrackActivityLogDataAsync(new ContentView(), Enums.ActivityTrackType.COMPLETESR);
                            if (ObjAttributesValueDictionary != null)
                            {
                                if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
                                {
                                    if (ObjAttributesValueDictionary["FeaturesMode"] != null)
                                    {
                                        if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
                                        {
                                            ObjAttributesValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
                                        }
                                    }
                                }
                            }
                            if (ObjAttributesValueDictionary.ContainsKey("REQPROGRAMACTIONS"))
                            {
                                ObjAttributesValueDictionary["REQPROGRAMACTIONS"] = attributes["REQPROGRAMACTIONS"];
                            }
                            if (ObjAttributesValueDictionary.ContainsKey("REQFLDNOTES"))
                            {
                                ObjAttributesValueDictionary["REQFLDNOTES"] = attributes["REQFLDNOTES"];
                            }

                            if (DeviceInfo.Platform == DevicePlatform.Android)
                            {
                                await Navigation.PushAsync(new FieldRFService(ObjAttributesValueDictionary), true);
                            }
                            else
                            {
                                Navigation.InsertPageBefore(new FieldRFService(ObjAttributesValueDictionary), this);
                                await Navigation.PopAsync();
                            }




                        }
                    }
                }
            }
            // Reached only when no exception occurred; the catch switches the indicator off
            // itself.
            DisplayLoading(false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayLoading(false);
            // The exception message is shown to the user after it is sent to Crashes.
            Common.DisplayExceptionMessage(ex.Message);
        }

    }
    /// <summary>
    /// Returning true always consumes the hardware back press, so the page handles all back
    /// navigation itself. On Android with fewer than three pages on the main stack, nothing happens
    /// and the press is ignored. On other platforms this page is simply popped.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            if (Application.Current.MainPage.Navigation.NavigationStack.Count >= 3)
            {
                var previousPage = Application.Current.MainPage.Navigation.NavigationStack;
                // When the page directly below is a ServiceRequestPage, a plain pop reaches it.
                if (previousPage[previousPage.Count - 2] is ServiceRequestPage)
                {
                    Navigation.PopAsync();
                }
                else
                {
                    // Otherwise the stack is copied before a fresh ServiceRequestPage is pushed.
                    // The copy is then walked from the top down, removing pages up to and
                    // including the lowest ServiceRequestPage. For example, [Home,
                    // ServiceRequestPage, Details, AcceptedService] becomes [Home, new
                    // ServiceRequestPage]; pages below that first ServiceRequestPage are kept.
                    List<Page> pagesToRemove = Application.Current.MainPage.Navigation.NavigationStack.ToList();
                    Navigation.PushAsync(new ServiceRequestPage(), true);

                    var pageFirstOccurrence = pagesToRemove.FirstOrDefault(page => page is ServiceRequestPage);

                    // With no ServiceRequestPage in the copy, the new one is pushed and no page is
                    // removed.
                    if (pageFirstOccurrence != null)
                    {
                        for (int i = pagesToRemove.Count - 1; i >= 0; i--)
                        {
                            var page = pagesToRemove[i];

                            if (page != pageFirstOccurrence)
                            {
                                if (pagesToRemove.Count > 1)
                                {
                                    Application.Current.MainPage.Navigation.RemovePage(page);
                                }
                            }
                            else
                            {
                                Application.Current.MainPage.Navigation.RemovePage(page);
                                break;
                            }
                        }
                    }

                }
            }
        }
        else
        {
            Navigation.PopAsync();
        }
        return true;
    }

    /// <summary>
    /// Prepares the shared ObjAttributesValueDictionary for a new rodent inspection point and opens
    /// RecordActivityUpdateForm with it. The dictionary is changed in place, so these values stay
    /// on this page afterwards. FeaturesType, FeaturesMode, PageTitle and InfoTitle are always
    /// overwritten, while LOCTYPE is set to SR only when absent. There is no try/catch, so an
    /// exception from this async void method is not caught here.
    /// </summary>
    async void OnRodentInspection()
    {
        if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesType"))
        {
            ObjAttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
        }
        else
        {
            ObjAttributesValueDictionary["FeaturesType"] = AppConstant.GeomType.Point.ToString();
        }
        if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
        {

            ObjAttributesValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Create.ToString();
        }
        else
        {

            ObjAttributesValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
        }
        if (!ObjAttributesValueDictionary.ContainsKey("PageTitle"))
        {
            ObjAttributesValueDictionary.Add("PageTitle", "Rodent Inspection");

        }
        else
        {
            ObjAttributesValueDictionary["PageTitle"] = "Rodent Inspection";
        }

        if (!ObjAttributesValueDictionary.ContainsKey("InfoTitle"))
        {
            ObjAttributesValueDictionary.Add("InfoTitle", "Rodent Inspection");

        }
        else
        {
            ObjAttributesValueDictionary["InfoTitle"] = "Rodent Inspection";
        }

        if (ObjAttributesValueDictionary != null)
        {
            if (!ObjAttributesValueDictionary.ContainsKey(Field.LOCTYPE))
            {
                ObjAttributesValueDictionary.Add(Field.LOCTYPE, FieldSeekerMAUI.Constants.AppConstant.LocType.SR.ToString());
            }
        }
        // FeatureGeometry always ends up present: null when it was missing, and null too when the
        // existing value is not a Geometry, because of the as cast.
        if (!ObjAttributesValueDictionary.ContainsKey("FeatureGeometry"))
        {
            ObjAttributesValueDictionary.Add("FeatureGeometry", null);
        }
        else
        {
            ObjAttributesValueDictionary["FeatureGeometry"] = ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry;
        }
        await Navigation.PushAsync(new RecordActivityUpdateForm(ObjAttributesValueDictionary, Enums.NewLocationType.RodentInspection));
    }

    /// <summary>
    /// Prepares the dictionary for an Activities and Time record and opens RecordActivityUpdateForm
    /// with an extra ActivitesAndTimeInformation. Keys already present are kept, except
    /// FeaturesMode, PageTitle and PreviousForm, which are overwritten. A missing GlobalId or a
    /// GlobalId that is not a GUID string throws. So does a missing Title or FeatureGeometry when
    /// one of them is needed. The catch reports and displays the error before any navigation.
    /// </summary>
    async void OnActivitiesTime()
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
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.LOCATIONNAME))
            {
                // The location name defaults to the Title value and is read only when LOCATIONNAME
                // is absent.
                ObjAttributesValueDictionary.Add(Field.LOCATIONNAME, ObjAttributesValueDictionary["Title"]);
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesType"))
            {
                ObjAttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.FieldTech))
            {
                ObjAttributesValueDictionary.Add(Field.FieldTech, AppSetting.FieldTech);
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
                // InfoTitle is added only when absent, so a value set earlier is kept, such as
                // "Rodent Inspection" from OnRodentInspection.
                ObjAttributesValueDictionary.Add("InfoTitle", "Inspection");
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.LOCTYPE))
            {
                ObjAttributesValueDictionary.Add(Field.LOCTYPE, AppConstant.LocType.SR.ToString());
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
            {
                // The centre point reuses the current FeatureGeometry. Once added, it is not
                // refreshed by later calls.
                ObjAttributesValueDictionary.Add("FeatureCenterPointGeometry", ObjAttributesValueDictionary["FeatureGeometry"]);
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.HABITAT))
            {
                // The HABITAT entry's value is the HABITAT constant itself.
                ObjAttributesValueDictionary.Add(Field.HABITAT, Field.HABITAT);
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PreviousForm"))
            {
                // Marks the dictionary as coming from the accepted service request page, replacing
                // any earlier origin.
                ObjAttributesValueDictionary.Add("PreviousForm", "AcceptServiceRequest");
            }
            else
            {
                ObjAttributesValueDictionary["PreviousForm"] = "AcceptServiceRequest";
            }
            // The info object repeats Create, Point and SR and carries the request's GlobalID as a
            // Guid. The Guid constructor throws FormatException for text that is not a GUID.
            ActivitesAndTimeInformation obj = new ActivitesAndTimeInformation();
            obj.FeaturesMode = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString();
            obj.FeaturesType = FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString();
            obj.LOCTYPE = FieldSeekerMAUI.Constants.AppConstant.LocType.SR.ToString();
            obj.GlobalID = new Guid(ObjAttributesValueDictionary[Field.GlobalId].ToString());
            await Navigation.PushAsync(new RecordActivityUpdateForm(ObjAttributesValueDictionary, Enums.NewLocationType.ActivitiesTime, false, false, obj));
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Same preparation as OnActivitiesTime with the "Landing Count" page title, but without an
    /// info object or a GlobalId. Only a missing Title or FeatureGeometry, when read, can throw
    /// here; the form opens with LandingCountLocation.
    /// </summary>
    async void OnLandingCount()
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
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.LOCATIONNAME))
            {
                ObjAttributesValueDictionary.Add(Field.LOCATIONNAME, ObjAttributesValueDictionary["Title"]);
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeaturesType"))
            {
                ObjAttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.FieldTech))
            {
                ObjAttributesValueDictionary.Add(Field.FieldTech, AppSetting.FieldTech);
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

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.LOCTYPE))
            {
                ObjAttributesValueDictionary.Add(Field.LOCTYPE, AppConstant.LocType.SR.ToString());
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
            {
                ObjAttributesValueDictionary.Add("FeatureCenterPointGeometry", ObjAttributesValueDictionary["FeatureGeometry"]);
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey(Field.HABITAT))
            {
                ObjAttributesValueDictionary.Add(Field.HABITAT, Field.HABITAT);
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary.ContainsKey("PreviousForm"))
            {
                ObjAttributesValueDictionary.Add("PreviousForm", "AcceptServiceRequest");
            }
            else
            {
                ObjAttributesValueDictionary["PreviousForm"] = "AcceptServiceRequest";
            }

            await Navigation.PushAsync(new RecordActivityUpdateForm(ObjAttributesValueDictionary, Enums.NewLocationType.LandingCountLocation));
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }
    }


}
