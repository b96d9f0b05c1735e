/*
 * Saves, deletes and attaches media to a location feature on a non-FieldSeeker layer.
 * SaveFeaturesData checks mandatory controls in mainFormLayout and merges date values and "|
 * "-joined selection lists into Common.Attributes. In create mode it only fills
 * FeaturesSubmitModel. In information mode it edits the feature, offline through
 * Common.EditFeature and online through the layer's ServiceFeatureTable and ApplyEditsAsync.
 * AddPDF and TakePictureFromGallery put each picked file's stream into objImageStreamDictionaryLis
 * and its path into objImageFilePath under the same key, and the save path reads both to build
 * attachments; addNewLocationViewModel.IsBusy keeps delete and back navigation from running during
 * a save or delete.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using FieldSeeker.ViewModels;
namespace FieldSeeker.Views.AddLocation;

public sealed partial class AddNewNonFieldseekerLocation : ContentPage
{
    /// <summary>
    /// Runs as async void, so callers cannot await it; every failure is caught below, logged, shown
    /// as a message and clears the busy flag. Validation stops at the first empty mandatory
    /// control, shows an alert and saves nothing.
    /// </summary>
    public async void SaveFeaturesData()
    {
        try
        {
            // Timestamps are refreshed before the attributes are read. Every write through
            // attributes below goes to the dictionary that Common.Attributes returned.
            Common.UpdateDateAndTimeInAttributesForPtaDraw();
            Dictionary<string, object> attributes = Common.Attributes;

            // With no form layout the method does nothing: no validation, no save and no
            // navigation.
            if (mainFormLayout is not null)
            {
                addNewLocationViewModel.IsBusy = true;
                foreach (IView ivex in mainFormLayout.Children)
                {
                    string name = ivex.GetType().Name;
                    bool isValidationShow = false;
                    // ClassId is split on '-': segment 0 is the attribute key and segment 2 equal
                    // to "False" marks the field as mandatory; for example "KEY-X-False" is a
                    // mandatory field stored under KEY. The "0" defaults let other control types
                    // pass the check at the end of the loop. A ClassId with fewer than three
                    // segments makes classId[2] throw, which the outer catch handles.
                    string[] classId = new[] { "0", "0", "0", "0" };
                    if (name == nameof(CustomEntryField))
                    {
                        CustomEntryField ocf = (CustomEntryField)ivex;
                        classId = ocf.ClassId.Split('-');
                        if (string.IsNullOrEmpty(ocf.Text))
                        {
                            isValidationShow = true;
                        }
                    }
                    else if (name == nameof(CustomEditor))
                    {
                        CustomEditor ocf = (CustomEditor)ivex;
                        classId = ocf.ClassId.Split('-');
                        if (string.IsNullOrEmpty(ocf.Text))
                        {
                            isValidationShow = true;
                        }
                    }
                    else if (name == nameof(CustomPicker))
                    {
                        // A SelectedIndex of 0 counts as empty, as does -1 (no selection).
                        int SelectedIndex = ((CustomPicker)ivex).SelectedIndex;
                        classId = ((CustomPicker)ivex).ClassId.Split('-');
                        if (SelectedIndex <= 0)
                        {
                            isValidationShow = true;
                        }
                    }
                    else if (name == nameof(CustomDateTimePicker))
                    {
                        // The objDatePicker field is overwritten on each pass, so after the loop
                        // it holds the last date picker in the layout.
                        objDatePicker = (CustomDateTimePicker)ivex;
                        classId = objDatePicker.ClassId.Split('-');
                        // A visible picker always writes its value into attributes, whether or not
                        // the field is mandatory. A hidden picker writes nothing and only fails
                        // validation when mandatory.
                        if (objDatePicker.IsDateTimeGridVisible)
                        {
                            DateTime CurrentDateAndTime = DateTime.Now;
                            DateTime objDate = objDatePicker.DateValue;
                            if (objDatePicker.IsTimeFrameVisible)
                            {
                                // The date part is cut to midnight and the picker's time is added;
                                // a time value of 14:30 gives 14:30 on the chosen day. The value
                                // then round-trips through a string in the current culture before
                                // it is stored.
                                DateTime newDate = new(objDate.Year, objDate.Month, objDate.Day);
                                newDate = newDate.Add(objDatePicker.TimeValue);
                                CurrentDateAndTime = Convert.ToDateTime(newDate.ToString());
                                if (attributes.ContainsKey(classId[0]))
                                {
                                    attributes[classId[0]] = CurrentDateAndTime;
                                }
                                else
                                {
                                    attributes.Add(classId[0], CurrentDateAndTime);
                                }
                            }
                            else
                            {
                                // With the time frame hidden, the full DateValue is stored as it
                                // is, time part included.
                                if (attributes.ContainsKey(classId[0]))
                                {
                                    attributes[classId[0]] = objDate;
                                }
                                else
                                {
                                    attributes.Add(classId[0], objDate);
                                }
                            }
                        }
                        else
                        {
                            // This check is case-sensitive; the combined check below also compares
                            // case-insensitively, so "false" still blocks the save when
                            // isValidationShow is set elsewhere.
                            if (classId[2].ToString() == "False")
                            {
                                isValidationShow = true;
                            }
                        }
                    }
                    // The busy flag is cleared before the alert so the page can be used again
                    // after the user dismisses it.
                    if (isValidationShow && classId[2].ToLower().ToString() == "False".ToLower())
                    {
                        addNewLocationViewModel.IsBusy = false;
                        await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                        return;
                    }

                }


                // Selected site conditions are joined with "| "; ["A","B","C"] becomes "A| B| C".
                // An empty list adds nothing, and a SITECOND value already in attributes is kept
                // rather than replaced.
                string SCond = string.Empty;
                foreach (string sc in SiteConditionList)
                {
                    if (string.IsNullOrEmpty(SCond))
                    {
                        SCond = sc;
                    }
                    else
                    {
                        SCond = SCond + "| " + sc;
                    }
                }
                if (!attributes.ContainsKey("SITECOND") && !string.IsNullOrEmpty(SCond))
                {
                    attributes.Add("SITECOND", SCond);
                }

                // The same joining rule as for site conditions, stored under ACTIONTAKEN only when
                // that key is absent.
                string action = string.Empty;
                foreach (string sc in ActiontakenList)
                {
                    if (string.IsNullOrEmpty(action))
                    {
                        action = sc;
                    }
                    else
                    {
                        action = action + "| " + sc;
                    }
                }
                if (!attributes.ContainsKey("ACTIONTAKEN") && !string.IsNullOrEmpty(action))
                {
                    attributes.Add("ACTIONTAKEN", action);
                }

                // The same joining rule, stored under RODENTEVIDENCE only when that key is absent.
                string rodenEvdnce = string.Empty;
                foreach (string sc in RodentEvidenceList)
                {
                    if (string.IsNullOrEmpty(rodenEvdnce))
                    {
                        rodenEvdnce = sc;
                    }
                    else
                    {
                        rodenEvdnce = rodenEvdnce + "| " + sc;
                    }
                }
                if (!attributes.ContainsKey("RODENTEVIDENCE") && !string.IsNullOrEmpty(rodenEvdnce))
                {
                    attributes.Add("RODENTEVIDENCE", rodenEvdnce);
                }

                // The same joining rule, stored under FOODSOURCE only when that key is absent.
                string fdSrc = string.Empty;
                foreach (string sc in FoodSourceList)
                {
                    if (string.IsNullOrEmpty(fdSrc))
                    {
                        fdSrc = sc;
                    }
                    else
                    {
                        fdSrc = fdSrc + "| " + sc;
                    }
                }
                if (!attributes.ContainsKey("FOODSOURCE") && !string.IsNullOrEmpty(fdSrc))
                {
                    attributes.Add("FOODSOURCE", fdSrc);
                }

                ServiceFeatureTable serviceFeatureTable;
                // objAttributesValueDictionary must hold a "FeaturesMode" entry; a missing key
                // throws and lands in the catch. A mode other than Create or Information skips
                // both branches and goes straight to navigation.
                if (objAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
                {
                    // In create mode nothing is written to a table here. Online, the service table
                    // is loaded and kept on FeaturesSubmitModel; offline, only the layer name is
                    // kept.
                    if (!AppSetting.IsOffline)
                    {
                        serviceFeatureTable = await Common.GetServiceFeatureTableByName(layerName, WebMapModel.Webmap);
                        await serviceFeatureTable.LoadAsync();
                        FeaturesSubmitModel.FeatureServiceFeatureTable = serviceFeatureTable;
                    }
                    else
                    {
                        FeaturesSubmitModel.LayerName = layerName;
                    }

                    // A value that is not a Geometry becomes null here because of the as cast. The
                    // model takes the same attributes dictionary and both media dictionaries as
                    // they are, not copies.
                    FeaturesSubmitModel.FeatureGeometry = objAttributesValueDictionary["FeatureGeometry"] as Geometry;
                    FeaturesSubmitModel.FeatureQueryParameters = null;
                    FeaturesSubmitModel.FeatureAtteributesDictionary = attributes;
                    FeaturesSubmitModel.FeatureMode = AppConstant.FeaturesMode.Create.ToString();
                    FeaturesSubmitModel.FeatureImageStreamDictionaryList = objImageStreamDictionaryLis;
                    FeaturesSubmitModel.FeatureImageStream = objImageFilePath;
                }
                else if (objAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Information.ToString())
                {
                    // Offline, the object id, the attachment flag, the names to delete, the new
                    // files and the attributes all go to Common.EditFeature. Its boolean result
                    // only chooses which alert is shown.
                    if (AppSetting.IsOffline)
                    {
                        bool isUpdateFeature = await Common.EditFeature(Convert.ToInt32(objAttributesValueDictionary[AppSetting.Field.ObjectId]), IsAttachment, deleteImageList, objImageFilePath, attributes, layerName, objImageStreamDictionaryLis).ConfigureAwait(true);
                        if (!isUpdateFeature)
                        {
                            await DisplayAlert("Info!", "Feature not updated successfully.", "OK").ConfigureAwait(true);
                        }
                        else
                        {
                            await DisplayAlert("Info!", "Feature updated successfully.", "OK");
                        }
                    }
                    else
                    {
                        // The object id is parsed with Convert.ToInt32 and placed in the where
                        // clause, for example "<ObjectId field> = 42". Geometry is not requested,
                        // so only attributes are loaded for the update.
                        serviceFeatureTable = (ServiceFeatureTable)selectedFeatureLayer.FeatureTable;
                        QueryParameters ObjQueryParameters = new()
                        {
                            WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(objAttributesValueDictionary[AppSetting.Field.ObjectId]).ToString(),
                            ReturnGeometry = false
                        };
                        // SelectionMode.New replaces any earlier selection on the layer, so the
                        // selected features read next are only those matching the object id.
                        await selectedFeatureLayer.SelectFeaturesAsync(ObjQueryParameters, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                        FeatureQueryResult FeaturesAttributesResult = await selectedFeatureLayer.GetSelectedFeaturesAsync();

                        foreach (ArcGISFeature FeaturesInfo in FeaturesAttributesResult)
                        {
                            await FeaturesInfo.LoadAsync();
                            if (IsAttachment)
                            {
                                IReadOnlyList<Attachment> AttachmentResultresult = await FeaturesInfo.GetAttachmentsAsync();
                                // Attachments are removed only when the feature has some and names
                                // are queued; each queued name deletes every attachment whose Name
                                // equals it exactly.
                                if (AttachmentResultresult.Count > 0 && deleteImageList.Count > 0)
                                {
                                    foreach (string item in deleteImageList)
                                    {
                                        IEnumerable<Attachment> Delete = AttachmentResultresult.Where((Attachment X) => X.Name == item);
                                        await FeaturesInfo.DeleteAttachmentsAsync(Delete);
                                    }
                                }
                                if (objImageFilePath != null)
                                {
                                    foreach (KeyValuePair<string, string> item in objImageFilePath)
                                    {
                                        // The attachment name is the layer name, a dash and the
                                        // media key with colons removed; layer "L" and key
                                        // "10:15.PDF" give "L-1015.PDF". With enterprise login,
                                        // the extension from the file path's last dot segment is
                                        // appended as well, for example "L-1015.PDF.pdf".
                                        string AttachmentName = layerName + "-" + item.Key.ToString().Replace(":", "");
                                        string contentType = string.Empty;
                                        string[] fileExtension = item.Value.Split(".");
                                        if (AppSetting.EnterPriseLogin)
                                        {
                                            AttachmentName = AttachmentName + "." + fileExtension[fileExtension.Length - 1];
                                        }

                                        // The content type is chosen from the key, not the file.
                                        // Only the PDF test ignores case. "DOCX" and "XLSX" are
                                        // already caught by the shorter "DOC" and "XLS" tests.
                                        // Gallery keys end in ".png", so they fall through to
                                        // image/PNG.
                                        if (item.Key.ToUpper().Contains("PDF"))
                                        {
                                            contentType = "application/PDF";
                                        }
                                        else if (item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") || item.Key.Contains("TXT"))
                                        {
                                            contentType = "application/msword";
                                        }
                                        else if (item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV"))
                                        {
                                            contentType = "application/vnd.ms-excel";
                                        }
                                        else if (item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                                        {
                                            contentType = "video/mp4";
                                        }
                                        else
                                        {
                                            contentType = "image/PNG";
                                        }
                                        // The bytes come from the stream stored under the same key
                                        // in objImageStreamDictionaryLis. If no entry matches, the
                                        // default pair has a null Value and ToArray throws into
                                        // the outer catch.
                                        byte[] imageBytes = (objImageStreamDictionaryLis.Where((KeyValuePair<string, MemoryStream> x) => x.Key == item.Key)).FirstOrDefault().Value.ToArray();

                                        await FeaturesInfo.AddAttachmentAsync(AttachmentName, contentType, imageBytes);
                                    }
                                }
                            }
                            // Every form attribute overwrites the feature's value under the same
                            // key, so each key must name a field of the table.
                            foreach (KeyValuePair<string, object> attribute in attributes)
                            {
                                FeaturesInfo.Attributes[attribute.Key] = attribute.Value;
                            }
                            await serviceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                        }
                        // ApplyEditsAsync sends the attachment deletes, the new attachments and
                        // the attribute update to the service together. One alert is shown per
                        // edit result, so several results produce several alerts in a row.
                        IReadOnlyList<EditResult> editResultResults = await serviceFeatureTable.ApplyEditsAsync();
                        foreach (EditResult updateResult in editResultResults)
                        {
                            if (updateResult.CompletedWithErrors && updateResult.Error != null)
                            {
                                await DisplayAlert("Info!", "Feature not updated successfully.", "OK").ConfigureAwait(true);
                            }
                            else
                            {
                                await DisplayAlert("Info!", "Feature updated successfully.", "OK");
                            }
                        }
                    }
                }
                // Both modes end here: the busy flag clears, the page closes, and
                // Common.IsToRefreshReviewTodaysWork is set after the pop returns.
                addNewLocationViewModel.IsBusy = false;
                await Navigation.PopAsync();
                Common.IsToRefreshReviewTodaysWork = true;
            }
        }
        catch (Exception se)
        {
            Crashes.TrackError(se);
            Common.DisplayExceptionMessage(se.Message);
            addNewLocationViewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// Runs only when no save or delete is in progress and EdittableFlag is true, and only after
    /// the user confirms; any other case returns silently.
    /// </summary>
    public async void DeleteInformation()
    {
        if (!addNewLocationViewModel.IsBusy && EdittableFlag)
        {
            string message = "";
            try
            {
                if (await DisplayAlert("Info!", "Are you sure you want to delete feature?", "Delete", "Cancel").ConfigureAwait(true))
                {
                    addNewLocationViewModel.IsBusy = true;
                    if (AppSetting.IsOffline)
                    {
                        // Offline deletion goes through Common.DeleteFeature by object id and
                        // layer name, and its boolean only picks the message.
                        bool isFeatureDeleted = await Common.DeleteFeature(Convert.ToInt32(objAttributesValueDictionary[AppSetting.Field.ObjectId]), layerName);
                        if (!isFeatureDeleted)
                        {
                            message = "Feature not deleted successfully.".ToString();
                        }
                        else
                        {
                            message = "Feature deleted successfully.".ToString();
                        }
                        await DisplayAlert("Info!", message, "OK").ConfigureAwait(true);
                    }
                    else
                    {
                        // The layer is read again from the "SelectedFeatureLayer" entry and stored
                        // in the selectedFeatureLayer field, replacing any earlier value. A
                        // missing or wrong-typed entry leaves it null, and the next line throws
                        // into the catch.
                        selectedFeatureLayer = objAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
                        ServiceFeatureTable ObjServiceFeatureTable = (ServiceFeatureTable)selectedFeatureLayer.FeatureTable;
                        QueryParameters ObjQueryParameters = new()
                        {
                            WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(objAttributesValueDictionary[AppSetting.Field.ObjectId]).ToString()
                        };
                        // As in the save path, a new selection by object id yields the features to
                        // delete. All of them are removed, then ApplyEditsAsync commits the
                        // deletion to the service.
                        await selectedFeatureLayer.SelectFeaturesAsync(ObjQueryParameters, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                        FeatureQueryResult FeaturesAttributesResult = await selectedFeatureLayer.GetSelectedFeaturesAsync();
                        await ObjServiceFeatureTable.DeleteFeaturesAsync(FeaturesAttributesResult);

                        IReadOnlyList<EditResult> DeleteResultList = await ObjServiceFeatureTable.ApplyEditsAsync();
                        foreach (EditResult DeleteResult in DeleteResultList)
                        {
                            // Only CompletedWithErrors is checked here; the save path also
                            // requires a non-null Error.
                            if (DeleteResult.CompletedWithErrors)
                            {
                                message = "Feature not deleted successfully.".ToString();
                            }
                            else
                            {
                                message = "Feature deleted successfully.".ToString();
                            }
                            await DisplayAlert("Info!", message, "OK").ConfigureAwait(true);

                        }
                    }
                    // After a confirmed delete the page closes whatever the result; on an
                    // exception it stays open with the busy flag cleared.
                    addNewLocationViewModel.IsBusy = false;
                    await Navigation.PopAsync();

                }
            }
            catch (Exception se)
            {
                Crashes.TrackError(se);
                addNewLocationViewModel.IsBusy = false;
                Common.DisplayExceptionMessage(se.Message);
            }
        }
    }

    /// <summary>
    /// ActivityList is searched for the entry whose inner Value equals Type. The inner Key becomes
    /// the activity layer and the outer Key the foreign layer.
    /// </summary>
    public async void AddActivity(string Type)
    {
        try
        {
            string LayerName = ActivityList.Where(x => x.Value.Value == Type).FirstOrDefault().Value.Key;
            string ForeignLayerName = ActivityList.Where(x => x.Value.Value == Type).FirstOrDefault().Key;
            // The current form attributes, picker list and date-time list are copied into this
            // page's own collections, replacing what those collections held before.
            _formAttributes.Clear();
            foreach (KeyValuePair<string, object> lst in Common.Attributes)
            {
                _formAttributes.Add(lst.Key, lst.Value);
            }
            _formPickerList.Clear();
            _formPickerList.AddRange(Common.ObjPickerHelperList);

            _formDateTimeList.Clear();
            _formDateTimeList.AddRange(Common.DateAndTimeList);
            // The parameters are a new dictionary built from objAttributesValueDictionary, so the
            // keys added or replaced below leave the page's dictionary unchanged. The values
            // themselves are shared, not copied.
            Dictionary<string, object> parameters = new();

            foreach (KeyValuePair<string, object> lst in objAttributesValueDictionary)
            {
                parameters.Add(lst.Key, lst.Value);
            }
            // The activity form always opens in Create mode, even when this page is showing an
            // existing feature.
            if (parameters.ContainsKey("FeaturesMode"))
            {
                parameters["FeaturesMode"] = AppConstant.FeaturesMode.Create.ToString();
            }
            else
            {
                parameters.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
            }


            // LOCATIONNAME is filled from the Name field only when it is missing and Name is
            // present; an existing LOCATIONNAME is kept.
            if (!parameters.ContainsKey(AppSetting.Field.LOCATIONNAME) && parameters.ContainsKey(AppSetting.Field.Name))
            {
                parameters.Add(AppSetting.Field.LOCATIONNAME, parameters[AppSetting.Field.Name]);
            }

            if (!parameters.ContainsKey("PageTitle"))
            {
                parameters.Add("PageTitle", Type);
            }
            else
            {
                parameters["PageTitle"] = Type;
            }

            if (!parameters.ContainsKey("InfoTitle"))
            {
                parameters.Add("InfoTitle", Type);
            }
            else
            {
                parameters["InfoTitle"] = Type;
            }

            if (!parameters.ContainsKey("FeatureGeometry"))
            {
                parameters.Add("FeatureGeometry", selectedFeature?.Geometry);
            }
            else
            {
                // An existing entry is kept only if it is a Geometry; any other value is replaced
                // by null.
                parameters["FeatureGeometry"] = parameters["FeatureGeometry"] as Geometry;
            }

            if (!parameters.ContainsKey("Layer"))
            {
                parameters.Add("Layer", LayerName);
            }
            else
            {
                parameters["Layer"] = LayerName;
            }
            if (!parameters.ContainsKey("ForeignLayer"))
            {
                parameters.Add("ForeignLayer", ForeignLayerName);
            }
            else
            {
                parameters["ForeignLayer"] = ForeignLayerName;
            }

            if (!parameters.ContainsKey("SelectedArcGISFeature"))
            {
                parameters.Add("SelectedArcGISFeature", selectedFeature);
            }
            else
            {
                parameters["SelectedArcGISFeature"] = selectedFeature;
            }

            // The attachment flag comes from the selected feature's table: GeodatabaseFeatureTable
            // offline and ServiceFeatureTable online. A null selectedFeature or a table of the
            // other type throws here.
            if (parameters.ContainsKey("HasAttachment"))
            {
                if (AppSetting.IsOffline)
                {
                    parameters["HasAttachment"] = (selectedFeature.FeatureTable as GeodatabaseFeatureTable).HasAttachments;
                }
                else
                {
                    parameters["HasAttachment"] = (selectedFeature.FeatureTable as ServiceFeatureTable).HasAttachments;
                }
            }
            else
            {
                if (AppSetting.IsOffline)
                {
                    parameters.Add("HasAttachment", (selectedFeature.FeatureTable as GeodatabaseFeatureTable).HasAttachments);
                }
                else
                {
                    parameters.Add("HasAttachment", (selectedFeature.FeatureTable as ServiceFeatureTable).HasAttachments);
                }
            }

            // The form gets the parameters, the non-FieldSeeker layer type and false as its last
            // argument.
            await Navigation.PushAsync(new RecordActivityUpdateForm(parameters, NewLocationType.NonFieldseekerLayer, false));
        }
        catch (Exception ex)
        {
            // Failures are only logged; the user sees no message and no page opens.
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Returning true consumes the hardware back press; PopPage decides whether the page actually
    /// closes.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        PopPage();
        return true;
    }

    #region Private Methods
    /// <summary>
    /// Does nothing while busy. When IsUpdate is set, for example by TakePicture, the user must
    /// confirm losing input, and FeaturesSubmitModel data is cleared before the pop.
    /// </summary>
    private async void PopPage()
    {
        if (!addNewLocationViewModel.IsBusy)
        {
            if (IsUpdate)
            {
                if (await DisplayAlert("Warning!", "All your input data will be lost. Do you want to continue?", "Continue", "Cancel").ConfigureAwait(true))
                {
                    Common.ClearFeaturesSubmitModelData();
                    await Navigation.PopAsync();
                }
            }
            else
            {
                await Navigation.PopAsync();
            }
        }
    }

    /// <summary>
    /// When media already exists and isInside is false, the gallery opens instead of the picker
    /// sheet. isInside set to true always shows the picker sheet.
    /// </summary>
    private async void AddMedia(bool isInside = false)
        {
            if (objImageStreamDictionaryLis != null && objImageStreamDictionaryLis.Count > 0 && !isInside)
            {
                CreateImagGallery();
            }
            else
            {
                string action = await CurrentPage.Instance.DisplayActionSheet("Choose", "Cancel", null, AppConstant.fileOptions);
                if (action == "Cancel")
                {
                    return;
                }
                // The chosen option's position in AppConstant.fileOptions picks the route: 0 goes
                // to the photo flow, and 1 to 4 fill the allowed extension list before the file
                // picker opens. A dismissed sheet gives -1 and matches no case.
                int selectedOption = AppConstant.fileOptions.ToList().IndexOf(action);
                // fileExtension is cleared before each choice, so AddPDF only accepts the
                // extensions of the latest option.
                fileExtension.Clear();
                switch (selectedOption)
                {
                    case 0:
                        TakePicture();
                        break;
                    case 1:
                        fileExtension.Add("MP4");
                        fileExtension.Add("AVI");
                        fileExtension.Add("MOV");
                        AddPDF();
                        break;
                    case 2:
                        fileExtension.Add("PDF");
                        AddPDF();
                        break;
                    case 3:
                        fileExtension.Add("DOC");
                        fileExtension.Add("DOCX");
                        fileExtension.Add("RTF");
                        fileExtension.Add("TXT");
                        AddPDF();
                        break;
                    case 4:
                        fileExtension.Add("XLS");
                        fileExtension.Add("XLSX");
                        fileExtension.Add("CSV");
                        AddPDF();
                        break;
                }
            }
        }
        /// <summary>
        /// Shared by options 1 to 4; it accepts a file only if its extension is in the
        /// fileExtension list filled by AddMedia.
        /// </summary>
        private async void AddPDF()
        {
            try
            {
                string FilPath = string.Empty;
                string checkFileExtension = string.Empty;
                var result = await FilePicker.PickAsync();
                if (result == null)
                {
                    return;
                }
                // The extension is the text after the last dot, compared in lower case, so
                // "report.Final.XLSX" gives "xlsx" and passes option 4. A name with no dot is
                // compared as a whole.
                string[] fileExtension1 = result.FileName.Split('.');
                checkFileExtension = fileExtension1[fileExtension1.Length - 1];
                checkFileExtension = checkFileExtension.ToLower();
                bool isCorrectFileType = false;
                for (int i = 0; i < fileExtension.Count; i++)
                {
                    if (checkFileExtension == fileExtension[i].ToLower())
                    {
                        isCorrectFileType = true;
                        break;
                    }
                }
                if (!isCorrectFileType)
                {
                    await DisplayAlert("Info!", "Wrong File Type is Selected", "OK");
                    return;
                }
                // The picked file is copied into a MemoryStream that stays in
                // objImageStreamDictionaryLis until save. ToArray returns every byte even though
                // the stream position is at the end after CopyTo.
                Stream imageStream = await result.OpenReadAsync();
                MemoryStream stream = new();
                imageStream.CopyTo(stream);
                byte[] imageBytes = stream.ToArray();
                FilPath = result.FullPath;
                // The key is the current date-time string plus the upper-case extension; the save
                // path later reads this extension to choose the content type. A key already in use
                // makes Add throw, which the catch only logs.
                string imageFullPath = Common.GetCurrentDateTime(null).ToString() + "." + checkFileExtension.ToUpper();
                objImageStreamDictionaryLis.Add(imageFullPath, stream);
                // The dictionary is replaced by the sorted one that Common.SortImageDictionary
                // returns. objImageFilePath then gets the same key, so both dictionaries stay
                // matched by key.
                objImageStreamDictionaryLis = Common.SortImageDictionary(objImageStreamDictionaryLis);
                SetImageCount();
                AddImageToImageLayout(imageFullPath, imageBytes);
                objImageFilePath.Add(imageFullPath, FilPath);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        
        /// <summary>
        /// IsUpdate is set before the sheet is shown, so even a cancelled choice makes a later back
        /// press ask for confirmation.
        /// </summary>
        private async void TakePicture()
        {
            try
            {
                IsUpdate = true;
                string action = await CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);
                if (action == "Cancel")
                {
                    return;
                }
                // Position 0 in AppConstant.MediaOptions opens the camera and position 1 the
                // gallery; any other result does nothing.
                switch (AppConstant.MediaOptions.ToList().IndexOf(action))
                {
                    case 0:
                        TakePictureByCamera();
                        break;
                    case 1:
                        TakePictureFromGallery();
                        break;
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
       
        /// <summary>
        /// Stores a picked photo the same way AddPDF stores a file, but without an extension
        /// filter.
        /// </summary>
        private async void TakePictureFromGallery()
        {
            try
            {
                string FilPath = string.Empty;
                await Task.Delay(100);
                // The gallery pick is skipped, and the alert is shown, whenever
                // MediaPicker.IsCaptureSupported is false.
                if (!MediaPicker.IsCaptureSupported)
                {
                    await DisplayAlert("Info!", "Permission not granted to photos.", "OK");
                    return;
                }

                FileResult photo = await MediaPicker.PickPhotoAsync();
                if (photo == null)
                {
                    return;
                }
                Stream imageStream = await photo.OpenReadAsync();
                MemoryStream stream = new();
                imageStream.CopyTo(stream);
                byte[] imageBytes = stream.ToArray();
                // The stored path only joins the cache directory and the picked file's name;
                // nothing is written to that path here.
                FilPath = Path.Combine(FileSystem.CacheDirectory, photo.FileName);
                // Keys start with the point-location layer constant and end in ".png", so at save
                // they get the image/PNG content type.
                string imageFullPath = AppSetting.Layers.PointLocation + Common.GetCurrentDateTime(null).ToString() + ".png";
                objImageStreamDictionaryLis.Add(imageFullPath, stream);
                objImageStreamDictionaryLis = Common.SortImageDictionary(objImageStreamDictionaryLis);
                SetImageCount();
                AddImageToImageLayout(imageFullPath, imageBytes);
                objImageFilePath.Add(imageFullPath, FilPath);
            }
            catch (Exception se)
            {
                Crashes.TrackError(se);
            }
        }
        #endregion Private Methods
}
