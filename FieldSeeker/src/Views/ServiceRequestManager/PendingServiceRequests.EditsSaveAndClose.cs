/*
 * Handles edits on a pending service request page and saves them to the ServiceRequest layer. Chip
 * taps add values to or remove them from IssueReportedList. Entry, editor and picker handlers pass
 * edited controls to Common.AddOrUpdateControl, and the numeric entries are range-checked first.
 * SaveFeaturesData writes an attribute dictionary through Common.EditFeature when offline, or
 * through feature selection, attachment edits, UpdateFeatureAsync and ApplyEditsAsync when online.
 * Its TypeMessage argument chooses the alerts and what the page does next. The close and
 * site-visit actions read page state such as MainFormLayout and ObjAttributesValueDictionary, then
 * either call SaveFeaturesData or push the inspection page with the shared dictionary.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class PendingServiceRequests : ContentPage
{
    /// <summary>
    /// Chip tap handler: e is the tapped Frame, and its ClassId carries the value. A frame whose
    /// colour matches the first comparison goes down the add path, and every other colour goes down
    /// the remove path.
    /// </summary>
    private async void IsssueMultiOptionSelect(object sender, object e)
    {
        try
        {
            Frame ObjFrame = (Frame)e;
            string Value = ObjFrame.ClassId;
            // On multi chip item select
            foreach (var item in ((ObjFrame.Content as HorizontalStackLayout)).Children)
            {
                // The last Label among the chip's children is kept in the page field objLabel, so
                // its text colour can be reset if the length limit is hit.
                if (item.GetType().Name == "Label")
                {
                    objLabel = (Label)item;
                }
            }
            // Only this colour match adds the value. Any other background falls through to the
            // removal below.
            if (ObjFrame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (IssueReportedList.Count > 0)
                {
                    // Adds the lengths of all stored values and the new one, with no separators
                    // counted. Example: the list holds "AB" and "CDE" (5 chars),
                    // IssueReportedItemLength is 8 and Value is "WXYZ". Then 5 + 4 = 9 > 8, so the
                    // value is refused.
                    if (IssueReportedList.Sum(x => x.Length) + Value.Length > IssueReportedItemLength)
                    {
                        // Resets the frame and label colours so the chip no longer shows the
                        // colour that the add path checks for.
                        ObjFrame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information", "Issue Reported field length limit has reached.", "Ok");
                    }
                    else
                    {
                        // The Contains guard keeps duplicates out. An empty list needs no such
                        // check, so the else branch adds the value directly.
                        if (!IssueReportedList.Contains(Value))
                            IssueReportedList.Add(Value);
                    }
                }
                else
                {
                    IssueReportedList.Add(Value);
                }
                // Returning here means the removal below only runs when the colour did not match.
                return;
            }
            // Remove deletes only the first occurrence. The Contains check skips values that were
            // never added.
            if (IssueReportedList.Contains(Value))
                IssueReportedList.Remove(Value);
        }
        catch (Exception ex)
        {
            // Failures, such as e not being a Frame or its Content not being a
            // HorizontalStackLayout, are reported to App Center and otherwise ignored.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    // On Entry Text Changed event
    private void ObjEntry_TextChanged(object sender, object e)
    {
        CustomEntryField objEntryField = (CustomEntryField)sender;
        // The part of ClassId before the first hyphen is the field name. Only NEXTACTION and
        // REQFLDNOTES entries are forwarded, and every other entry is ignored here.
        if (objEntryField.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION || objEntryField.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES)
        {
            Common.AddOrUpdateControl(objEntryField);
        }
    }

    // On Editor Text Changed event
    private void ObjEditor_TextChanged(object sender, object e)
    {
        // Same filter as for entries: only editors whose ClassId prefix is NEXTACTION or
        // REQFLDNOTES are forwarded.
        CustomEditor objEditorField = (CustomEditor)sender;
        if (objEditorField.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION || objEditorField.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES)
        {
            Common.AddOrUpdateControl(objEditorField);
        }
    }

    //On Entry Text Changed Text limit 32
    private void OnEntry_32TypeChanged(object sender, object e)
    {
        try
        {
            CustomEntryField objEntryField = sender as CustomEntryField;
            if (objEntryField.Text.Length > 0)
            {
                string oldText = ((CustomEntryField)sender).Text;

                // Parsing as Int64 lets values just past the Int32 range be caught by the check
                // below instead of throwing. Non-numeric text such as "-" throws FormatException,
                // which the catch handles, and in that case the control is not forwarded.
                long numericsValue = Convert.ToInt64(objEntryField.Text);

                int maxValue = int.MaxValue;
                int minValue = int.MinValue;


                // Example: "2147483648" parses to a long greater than int.MaxValue. The alert is
                // shown and the text becomes "214748364", because the last character is dropped on
                // the assumption that it caused the overflow.
                if (numericsValue < minValue || numericsValue > maxValue)
                {
                    DisplayAlert("Info!", "Value should be between  " + minValue.ToString() + " and " + maxValue.ToString(), "OK");

                    objEntryField.Text = oldText.Remove(oldText.Length - 1);
                }
                // The control is forwarded even after trimming, so it records whatever text
                // remains.
                Common.AddOrUpdateControl(objEntryField);
            }
            else
            {
                // Empty text skips parsing but is still forwarded, so a cleared field is recorded
                // too.
                Common.AddOrUpdateControl(objEntryField);
            }

        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    //On Entry Text Changed Text limit 16
    private void OnEntry_16TypeChanged(object sender, object e)
    {
        try
        {
            CustomEntryField objEntryField = sender as CustomEntryField;
            if (objEntryField.Text.Length > 0)
            {
                string oldText = ((CustomEntryField)sender).Text;

                // Parses as Int32 but checks against short bounds. Example: "40000" > 32767, so it
                // is trimmed to "4000". Text beyond the Int32 range throws OverflowException,
                // which is caught, and the control is not forwarded.
                int numericsValue = Convert.ToInt32(objEntryField.Text);

                int maxValue = short.MaxValue;
                int minValue = short.MinValue;

                if (numericsValue < minValue || numericsValue > maxValue)
                {
                    DisplayAlert("Info!", "Value should be between  " + minValue.ToString() + " and " + maxValue.ToString(), "OK");

                    objEntryField.Text = oldText.Remove(oldText.Length - 1);
                }
                Common.AddOrUpdateControl(objEntryField);
            }
            else
            {
                Common.AddOrUpdateControl(objEntryField);
            }

        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    //Pickere Selected Index Changed
    private void ObjPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            CustomPicker selectedPicker = sender as CustomPicker;

            // DisablePickerEvent only becomes true after a NEXTACTION picker has raised this event
            // once, so that first change is never forwarded. Later NEXTACTION changes that still
            // have a selection (index not -1) are forwarded.
            if (DisablePickerEvent)
            {
                if (selectedPicker.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION && selectedPicker.SelectedIndex != -1)
                {
                    string fieldName = selectedPicker.ClassId.Split('-')[0];
                    // Forwarding also needs the field name to match one of these two literal
                    // spellings.
                    if (fieldName == "NEXTACTION" || fieldName == "nextaction")
                    {
                        Common.AddOrUpdateControl(selectedPicker);
                    }
                }
            }
            // The flag is set after the check above, which is why the first NEXTACTION event is
            // skipped.
            if (selectedPicker.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION)
            {
                DisablePickerEvent = true;
            }


        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    // Save feature Data
    public async Task SaveFeaturesData(Dictionary<string, object> attributes, string TypeMessage)
    {
        // Saves attributes for the feature whose object id is stored in
        // ObjAttributesValueDictionary. TypeMessage is compared with the MessageType names to
        // choose the alerts and what happens next.
        try
        {
            string AlertMessage = string.Empty;
            DisplayLoading(true);
            // The offline path hands the whole edit to Common.EditFeature: the attributes, the
            // images to delete, the image paths and the image streams. Its bool result picks the
            // success or failure messages.
            if (AppSetting.IsOffline)
            {
                bool IsEditsCompleted = await Common.EditFeature(Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]), false, DeleteImageList, ObjImageFilePath, attributes, AppSetting.Layers.ServiceRequest, ObjImageStreamDictionaryLis);
                if (!IsEditsCompleted)
                {
                    if (AppConstant.MessageType.Accepted.ToString() == TypeMessage)
                        AlertMessage = "Request Not Accepted Successfully".ToString();

                    else if (AppConstant.MessageType.Rejected.ToString() == TypeMessage)
                        AlertMessage = "Request Not Rejected Successfully".ToString();

                    else if (AppConstant.MessageType.ActionUpdate.ToString() == TypeMessage)
                        AlertMessage = "Request Action Not Updated Successfully".ToString();

                    else if (AppConstant.MessageType.FieldRectified.ToString() == TypeMessage)
                    {
                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.COMPLETESR);
                        AlertMessage = "Request Rectified Successfully".ToString();
                    }

                    // If TypeMessage matches none of the four names, AlertMessage stays empty and
                    // that empty message is shown.
                    await DisplayAlert("Info!", AlertMessage, "OK");
                }
                else
                {
                    if (AppConstant.MessageType.Accepted.ToString() == TypeMessage)
                    {
                        await DisplayAlert("Info!", "Request Accepted Successfully".ToString(), "OK");
                        // An accepted request stays on the page with the accepted-request bottom
                        // menu and a refreshed image count. Rejected and rectified requests pop
                        // the page and return before the final DisplayLoading(false).
                        BottomMenuType = AppConstant.BottomMenuType.ServiceRequestAcceptedMenu.ToString();
                        SetImageCount();
                    }
                    else if (AppConstant.MessageType.Rejected.ToString() == TypeMessage)
                    {
                        await DisplayAlert("Info!", "Request Rejected Successfully".ToString(), "OK");
                        await Navigation.PopAsync();
                        return;
                    }

                    else if (AppConstant.MessageType.ActionUpdate.ToString() == TypeMessage)
                        await DisplayAlert("Info!", "Request Action Updated Successfully".ToString(), "OK");

                    else if (AppConstant.MessageType.FieldRectified.ToString() == TypeMessage)
                    {
                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.COMPLETESR);
                        await DisplayAlert("Info!", "Request Rectified Successfully".ToString(), "OK");
                        await Navigation.PopAsync();
                        return;
                    }
                }
            }
            else
            {
                // The online path looks up both the layer and its service table by name in
                // WebMapModel.Webmap.
                FeatureLayer _featureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                var ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);

                // Example: with an object id of 42 the where clause becomes the ObjectId field
                // name followed by " = 42".
                QueryParameters objQueryParameters = new QueryParameters
                {
                    WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]).ToString()
                };

                objQueryParameters.ReturnGeometry = false;
                // SelectionMode.New replaces any earlier selection, so GetSelectedFeaturesAsync
                // returns only the features matched by this query.
                await _featureLayer.SelectFeaturesAsync(objQueryParameters, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                FeatureQueryResult QueryResultresult = await _featureLayer.GetSelectedFeaturesAsync();


                foreach (ArcGISFeature FeaturesInfo in QueryResultresult)
                {
                    // Loads the full feature before its attachments and attributes are changed.
                    await FeaturesInfo.LoadAsync();
                    if (IsAttachment)
                    {
                        // Attachment deletions and additions only happen when IsAttachment is set.
                        IReadOnlyList<Attachment> AttachmentResultresult = await FeaturesInfo.GetAttachmentsAsync();
                        if (AttachmentResultresult.Count > 0 && DeleteImageList.Count > 0)
                        {
                            foreach (var item in DeleteImageList)
                            {
                                // Matches attachments by name, so every attachment with that name
                                // is deleted. A name with no match passes an empty sequence.
                                var RemoveItem = AttachmentResultresult.Where(X => X.Name == item);
                                await FeaturesInfo.DeleteAttachmentsAsync(RemoveItem);
                            }
                        }

                        if (ObjImageFilePath != null)
                            foreach (KeyValuePair<string, string> entry in ObjImageFilePath)
                            {
                                string FieldValue = AppSetting.Layers.ServiceRequest;
                                string symbol = "-";
                                // The name is the layer name, a hyphen and the current UTC time
                                // formatted with the current culture.
                                string strAttachmentName = FieldValue + symbol + DateTime.Now.ToUniversalTime().ToString();
                                string strAttachmentURL = entry.Value;

                                // Unless the key contains "PDF" in any case, the file extension is
                                // taken from the path. Example: "/x/photo.jpg" gives
                                // "...-<time>.jpg". The content type sent is "image/PNG" whatever
                                // the extension.
                                if (!entry.Key.ToUpper().Contains("PDF"))
                                {
                                    strAttachmentName = strAttachmentName + "." + entry.Value.Split('.').LastOrDefault();
                                }

                                FileInfo objFileInfo = new(strAttachmentURL);

                                using (objFileInfo.OpenRead())
                                {
                                    // Add attachment
                                    byte[] attachmentData = File.ReadAllBytes(strAttachmentURL);
                                    await FeaturesInfo.AddAttachmentAsync(strAttachmentName, "image/PNG", attachmentData);
                                }
                            }
                    }
                    // Every key in attributes overwrites the feature's value, and attributes not
                    // listed keep their current values.
                    foreach (KeyValuePair<string, object> attribute in attributes)
                    {
                        FeaturesInfo.Attributes[attribute.Key] = attribute.Value;
                    }
                    // UpdateFeatureAsync stages the change in the table, and ApplyEditsAsync below
                    // sends the staged edits to the service.
                    await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                }
                IReadOnlyList<EditResult> LstobjEditResult = await ObjServiceFeatureTable.ApplyEditsAsync();
                // An alert is shown for each result. Successful Accepted, Rejected and
                // FieldRectified results return on the first one, while ActionUpdate and failures
                // keep looping.
                foreach (EditResult results in LstobjEditResult)
                {
                    // A result only counts as failed when it both completed with errors and
                    // carries an Error.
                    if (results.CompletedWithErrors && results.Error != null)
                    {
                        if (AppConstant.MessageType.Accepted.ToString() == TypeMessage)
                        {
                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.ACCEPTSR);
                            AlertMessage = "Request Not Accepted Successfully".ToString();
                        }
                        else if (AppConstant.MessageType.Rejected.ToString() == TypeMessage)
                            AlertMessage = "Request Not Rejected Successfully".ToString();

                        else if (AppConstant.MessageType.ActionUpdate.ToString() == TypeMessage)
                            AlertMessage = "Request Action Not Updated Successfully".ToString();

                        else if (AppConstant.MessageType.FieldRectified.ToString() == TypeMessage)
                        {
                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.ACCEPTSR);
                            AlertMessage = "Request Rectified Successfully".ToString();
                        }
                        await DisplayAlert("Info!", AlertMessage, "OK");
                    }
                    else
                    {
                        if (AppConstant.MessageType.Accepted.ToString() == TypeMessage)
                        {
                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.ACCEPTSR);
                            await DisplayAlert("Info!", "Request Accepted Successfully".ToString(), "OK");
                            BottomMenuType = AppConstant.BottomMenuType.ServiceRequestAcceptedMenu.ToString();
                            SetImageCount();
                            // An accepted request stays on the page, so loading is hidden here
                            // before the early return.
                            DisplayLoading(false);
                            return;
                        }
                        else if (AppConstant.MessageType.Rejected.ToString() == TypeMessage)
                        {
                            await DisplayAlert("Info!", "Request Rejected Successfully".ToString(), "OK");
                            await Navigation.PopAsync();
                            return;
                        }

                        else if (AppConstant.MessageType.ActionUpdate.ToString() == TypeMessage)
                            await DisplayAlert("Info!", "Request Action Updated Successfully".ToString(), "OK");

                        else if (AppConstant.MessageType.FieldRectified.ToString() == TypeMessage)
                        {
                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.COMPLETESR);
                            await DisplayAlert("Info!", "Request Rectified Successfully".ToString(), "OK");
                            await Navigation.PopAsync();
                            return;
                        }
                    }
                }
            }
            // Reached for ActionUpdate, for offline Accepted, for failures, and when there are no
            // edit results.
            DisplayLoading(false);
        }
        catch (Exception ex)
        {
            // Exceptions are reported and the loading indicator is hidden, but no message is shown
            // to the user.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            DisplayLoading(false);
        }
    }
    //Close Service Request
    private async void ServiceRequestClose()
    {
        // Rebuilds the current UTC and local times from their date plus time of day. Both are then
        // formatted and parsed back with the current culture, so the values used have whole-second
        // precision.
        var utcValue = DateTime.UtcNow;
        var localValue = DateTime.Now;
        var utcReportDate = new DateTime(utcValue.Year, utcValue.Month, utcValue.Day);
        utcReportDate = utcReportDate.Add(utcValue.TimeOfDay);
        string strUtcTime = utcReportDate.ToString();

        var localReportDate = new DateTime(localValue.Year, localValue.Month, localValue.Day);
        localReportDate = localReportDate.Add(localValue.TimeOfDay);
        string strLocalTime = localReportDate.ToString();

        var dateTimeClosedValue = Convert.ToDateTime(strUtcTime);
        var dateTimeClosedLocalValue = Convert.ToDateTime(strLocalTime);
        string strREQFLDNOTES = string.Empty;
        var entryFields = new List<CustomEntryField>();
        // Only direct children of MainFormLayout whose runtime type name is exactly
        // CustomEntryField are collected.
        foreach (View child in MainFormLayout.Children)
        {
            if (child.GetType().Name == "CustomEntryField")
            {
                CustomEntryField entryField = (CustomEntryField)child;
                entryFields.Add(entryField);
            }
        }

        if (entryFields != null && entryFields.Count > 0)
        {
            // The first entry whose ClassId prefix is REQFLDNOTES supplies the notes. If there is
            // none, the notes stay as an empty string.
            List<CustomEntryField> fieldNotesEntries = entryFields.Where(X => X.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES).ToList();

            if (fieldNotesEntries != null && fieldNotesEntries.Count > 0)
                strREQFLDNOTES = fieldNotesEntries[0].Text;
        }

        // Marks the request as FieldRectified and records a site-visit line with the UTC time and
        // user name. FieldRectified as the message type means a successful save pops the page.
        var AttributeCollection = new Dictionary<string, object>
        {
            { AppSetting.Field.REQPROGRAMACTIONS, "Site Visit on " + dateTimeClosedValue.ToString() + " by " + LoggedUser.UserName },
            { AppSetting.Field.Status, AppConstant.ServiceRequestStatus.FieldRectified.ToString() },
            { AppSetting.Field.REQFLDNOTES, strREQFLDNOTES}
        };
        await SaveFeaturesData(AttributeCollection, AppConstant.MessageType.FieldRectified.ToString());
    }
    //Close
    private async void OnClose()
    {
        try
        {
            // Choosing Cancel does nothing. Continue builds the same notes and times as a
            // site-visit close.
            if (await DisplayAlert("Continue", "Are you sure you want to close?", "Continue", "Cancel"))
            {
                var utcValue = DateTime.UtcNow;
                var localValue = DateTime.Now;
                var utcReportDate = new DateTime(utcValue.Year, utcValue.Month, utcValue.Day);
                utcReportDate = utcReportDate.Add(utcValue.TimeOfDay);
                string strUtcTime = utcReportDate.ToString();

                var localReportDate = new DateTime(localValue.Year, localValue.Month, localValue.Day);
                localReportDate = localReportDate.Add(localValue.TimeOfDay);
                string strLocalTime = localReportDate.ToString();

                var dateTimeClosedValue = Convert.ToDateTime(strUtcTime);
                var dateTimeClosedLocalValue = Convert.ToDateTime(strLocalTime);
                string strREQFLDNOTES = string.Empty;
                var entryFields = new List<CustomEntryField>();
                foreach (View child in MainFormLayout.Children)
                {
                    if (child.GetType().Name == "CustomEntryField")
                    {
                        CustomEntryField entryField = (CustomEntryField)child;
                        entryFields.Add(entryField);
                    }
                }

                if (entryFields != null && entryFields.Count > 0)
                {
                    List<CustomEntryField> fieldNotesEntries = entryFields.Where(X => X.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES).ToList();

                    if (fieldNotesEntries != null && fieldNotesEntries.Count > 0)
                        strREQFLDNOTES = fieldNotesEntries[0].Text;
                }

                // Unlike the site-visit close, this also sets TECHCLOSED and stores DATETIMECLOSED
                // as a DateTime rather than text.
                var AttributeCollection = new Dictionary<string, object>
                        {
                            { AppSetting.Field.REQPROGRAMACTIONS, "Closed on " + dateTimeClosedValue.ToString() + " by " + LoggedUser.UserName },
                            { AppSetting.Field.Status, AppConstant.ServiceRequestStatus.FieldRectified.ToString() },
                            { AppSetting.Field.REQFLDNOTES, strREQFLDNOTES},
                            { AppSetting.Field.TECHCLOSED, AppSetting.FieldTech },
                            { AppSetting.Field.DATETIMECLOSED, dateTimeClosedValue }
                        };

                await SaveFeaturesData(AttributeCollection, AppConstant.MessageType.FieldRectified.ToString());
            }

        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            // SaveFeaturesData catches its own errors, so this message covers failures in the
            // steps before the save.
            Common.DisplayExceptionMessage(ex.Message);
        }
    }

    // SIte Visite
    private async void OnSiteVisit()
    {
        try
        {
            // FeaturesMode, PageTitle and PreviousForm are always set to the site-visit values.
            // The other keys are only added when missing, so values already present are kept.
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary
                                            .ContainsKey("FeaturesMode"))
            {
                ObjAttributesValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
            }
            else
            {
                ObjAttributesValueDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Create.ToString();
            }
            //Point creation in Service Request
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary
                                    .ContainsKey("FeaturesType"))
            {
                ObjAttributesValueDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary
                                .ContainsKey(AppSetting.Field.FieldTech))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary
                                                .ContainsKey("PageTitle"))
            {
                ObjAttributesValueDictionary.Add("PageTitle", "Site Visit");
            }
            else
            {
                ObjAttributesValueDictionary["PageTitle"] = "Site Visit";
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary
                                                .ContainsKey("InfoTitle"))
            {
                ObjAttributesValueDictionary.Add("InfoTitle", "Inspection");
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary
                                                .ContainsKey(AppSetting.Field.LOCTYPE))
            {
                ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, AppConstant.LocType.SR.ToString());
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary
                                                .ContainsKey("FeatureCenterPointGeometry"))
            {
                // Copies the existing FeatureGeometry entry. If that key is absent, a
                // KeyNotFoundException is raised and then reported and shown by the catch.
                ObjAttributesValueDictionary.Add("FeatureCenterPointGeometry", ObjAttributesValueDictionary["FeatureGeometry"]);
            }

            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary
                                                .ContainsKey(AppSetting.Field.HABITAT))
            {
                // Stores the HABITAT field-name constant itself as the value.
                ObjAttributesValueDictionary.Add(AppSetting.Field.HABITAT, AppSetting.Field.HABITAT);
            }
            if (ObjAttributesValueDictionary != null && !ObjAttributesValueDictionary
                                            .ContainsKey("PreviousForm"))
            {
                ObjAttributesValueDictionary.Add("PreviousForm", "AcceptServiceRequest");
            }
            else
            {
                ObjAttributesValueDictionary["PreviousForm"] = "AcceptServiceRequest";
            }
            // Passes the same dictionary instance to the inspection page, so changes made here and
            // there are shared.
            await Navigation.PushAsync(new FieldSeeker.Views.RecordActvity.SiteVisitMosquitoInspection(ObjAttributesValueDictionary, true));
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
}
