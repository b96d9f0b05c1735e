/*
 * Edits product inventory transaction records and drives the site-visit inspection page's
 * treatment, sample, attachment, submit and floater actions. UpdateTransaction finds transaction
 * features by treatment id, in either the offline geodatabase or the web map service table, and
 * writes quantity, product and balance values into them. The tap handlers first snapshot
 * Common.Attributes into AppSetting._tempAttributes. They then either open a child page with a
 * shallow copy of ObjAttributesValueDictionary or, for a drawn treatment area, stage state in
 * AppSetting and pop back to the map page. The child pages report back through
 * On_InspectionSampleDetails_Save and On_Treatment_Save, which append the returned dictionaries to
 * shared lists and refresh the count labels. The FeaturesMode entry of
 * ObjAttributesValueDictionary picks create or edit behaviour throughout, so that key must be
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using MauiPopup;
using Microsoft.AppCenter.Crashes;
using CoreFeature = FieldSeeker.Helpers.FeaturesSubmitModel;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitMosquitoInspection : ContentPage
{
    /// <summary>
    /// Returns true when at least one matched transaction feature was updated (offline) or one edit
    /// result came back without errors (online). It returns false when nothing matched or a step
    /// throws. A missing QTY entry, or a TreatedGUID that is not a valid Guid string, throws inside
    /// the try and ends in the catch with false.
    /// </summary>
    async Task<bool> UpdateTransaction(Dictionary<string, object> attributes, string TreatedGUID)
    {
        bool Success = false;

        try
        {
            // The parsed quantity is only used by the online branch, where a zero or negative
            // value leaves the stored QTY untouched; the offline branch copies the raw attribute
            // value as it is.
            double qty = Convert.ToDouble(attributes[AppSetting.Field.QTY]);

            // Matches TreatId against the Guid in braced form. The tripled braces in the
            // interpolated string produce one literal brace on each side, and UPPER turns the
            // literal into upper-case text for the comparison.
            QueryParameters queryParams = new QueryParameters
            {
                WhereClause = $"{AppSetting.Field.TreatId} = UPPER('{{{new Guid(TreatedGUID)}}}')",
                ReturnGeometry = false
            };

            ArcGISFeature FeaturesInfo;
            List<Feature> result;

            if (AppSetting.IsOffline)
            {
                // Offline edits go to the local geodatabase table of the offline map area; no
                // ApplyEditsAsync is called in this branch.
                GeodatabaseFeatureTable table = await FieldSeekerMAUI.Helpers.Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventoryTransactions, AppSetting.OfflineMapArea);
                result = (await table.QueryFeaturesAsync(queryParams)).ToList();

                foreach (Feature features in result)
                {
                    FeaturesInfo = (ArcGISFeature)features;
                    await FeaturesInfo.LoadAsync();

                    // AppSetting.GlobalID is overwritten for each feature, so with several matches
                    // it ends up holding the last one's GlobalId.
                    AppSetting.GlobalID = (FeaturesInfo.GetAttributeValue(AppSetting.Field.GlobalId)).ToString();
                    FeaturesInfo.Attributes[AppSetting.Field.QTY] = attributes[AppSetting.Field.QTY];
                    // The OldProduct key only acts as a flag. The value written is the PRODUCT
                    // entry, which must also be present or the lookup throws into the catch.
                    if (attributes.ContainsKey("OldProduct"))
                    {
                        FeaturesInfo.Attributes[AppSetting.Field.PRODUCT] = attributes[AppSetting.Field.PRODUCT];
                    }
                    // Balances come from the page's tempStartingBalance and tempendingbalance
                    // fields, not from attributes, and are written only to features whose schema
                    // has those fields.
                    if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE))
                        FeaturesInfo.Attributes[AppSetting.Field.STARTINGBALANCE]= tempStartingBalance;
                    if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE))
                        FeaturesInfo.Attributes[AppSetting.Field.ENDINGBALANCE] = tempendingbalance;

                    await table.UpdateFeatureAsync(FeaturesInfo);

                    // Set per updated feature, so an empty query result leaves Success false.
                    Success = true;
                }
            }
            else
            {
                var ProductInventoryTransactionFeatureTable = await FieldSeekerMAUI.Helpers.Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions, null);

                FeatureQueryResult data = await ProductInventoryTransactionFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                List<Feature> featuresList = data.ToList();

                // Edits are only queued and applied when the query returned something; with no
                // match the method returns false.
                if (featuresList != null && featuresList.Count > 0 && featuresList.Any())
                {
                    foreach (Feature features in data)
                    {
                        FeaturesInfo = (ArcGISFeature)features;
                        await FeaturesInfo.LoadAsync();

                        // Quantity is written only when positive, e.g. 0 keeps the record's
                        // existing QTY.
                        if (qty > 0)
                        {
                            double qty1 = qty;

                            FeaturesInfo.Attributes[AppSetting.Field.QTY] = qty1;
                        }
                        if (attributes.ContainsKey("OldProduct"))
                        {
                            FeaturesInfo.Attributes[AppSetting.Field.PRODUCT] = attributes[AppSetting.Field.PRODUCT];
                        }
                        if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE))
                            FeaturesInfo.Attributes[AppSetting.Field.STARTINGBALANCE] = tempStartingBalance;
                        if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE))
                            FeaturesInfo.Attributes[AppSetting.Field.ENDINGBALANCE] = tempendingbalance;

                        await ProductInventoryTransactionFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                    }

                    // Pushes the queued updates to the feature service; each returned result is
                    // checked separately.
                    IReadOnlyList<EditResult> edits = await ProductInventoryTransactionFeatureTable.ApplyEditsAsync();
                    foreach (EditResult edit in edits)
                    {
                        // A failed edit shows an alert, but Success still turns true if any other
                        // result succeeded, so mixed results return true.
                        if (edit.CompletedWithErrors)
                        {
                            recordActivityViewModel.IsBusy = false;
                            await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                        }
                        else
                        {
                            Success = true;
                        }
                    }
                }
            }
            // The busy indicator is also cleared in the catch, so it is reset whether or not the
            // update throws.
            recordActivityViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            recordActivityViewModel.IsBusy = false;
            return Success;
        }

        return Success;
    }

    /// <summary>
    /// Prompts when a key converts to a positive number, the visit has no treatment yet, and
    /// neither isSymbologyTreatRequired nor treatmentReqIsNo is set. The other conditions don't
    /// change inside the loop, so the first positive key decides: Yes opens the treatment page via
    /// GoToTreatment and returns true, No returns false. E.g. keys "0","2" with an empty treatment
    /// list prompt once, on "2". A non-numeric key throws from Convert.ToInt32 with no catch here.
    /// </summary>
    private async Task<bool> GetTreatment(List<string> keys)
    {
        foreach (var val in keys)
        {
            if (Convert.ToInt32(val) > 0 && SVisiteTreatmentList.Count == 0 && !isSymbologyTreatRequired && !treatmentReqIsNo)
            {
                var result = await DisplayAlert("Info!", "Would you like to record a treatment?", "Yes", "No");
                if (result)
                {
                    GoToTreatment();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        return false;
    }

    private async void SubmitButton_Clicked(object sender, EventArgs e)
    {
        AppSetting.isShow = false;
        // RelatedData is emptied, when it exists, before OnFinalSubmit runs.
        if (AppSetting.RelatedData != null)
        {
            AppSetting.RelatedData.Clear();
        }
        await OnFinalSubmit();
    }

    private void dynamicFloater_ExpandedChanged(object sender, ExpandedChangedEventArgs e)
    {
        // Swaps the expander icon between cross (expanded) and plus (collapsed), each with a light
        // and dark theme image; the size is 30 in both states.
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

    private async void AddAttachment_Tapped(object sender, TappedEventArgs e)
    {
        // Once any image stream is held, tapping opens the gallery of existing attachments instead
        // of the file picker.
        if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
        {
            CreateImageGallery();
        }
        else
        {
            string action = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet("Choose", "Cancel", null, FieldSeekerMAUI.Constants.AppConstant.fileOptions);
            if (action == "Cancel")
                return;

            // An answer not found in fileOptions gives -1, matches no case and does nothing.
            int index = FieldSeekerMAUI.Constants.AppConstant.fileOptions.ToList().IndexOf(action);
            // fileExtension is cleared and refilled on each tap so AddPDF only sees the extensions
            // of the chosen type; every option except the camera goes through AddPDF with that
            // list.
            fileExtension.Clear();
            switch (index)
            {
                case 0:// Camera
                    TakePicture();
                    break;

                case 1:// Video
                    fileExtension.Add("MP4");
                    fileExtension.Add("AVI");
                    fileExtension.Add("MOV");
                    AddPDF();
                    break;

                case 2:// PDF
                    fileExtension.Add("PDF");
                    AddPDF();
                    break;

                case 3:// Document
                    fileExtension.Add("DOC");
                    fileExtension.Add("DOCX");
                    fileExtension.Add("RTF");
                    fileExtension.Add("TXT");
                    AddPDF();
                    break;

                case 4:// Spreadsheet
                    fileExtension.Add("XLS");
                    fileExtension.Add("XLSX");
                    fileExtension.Add("CSV");
                    AddPDF();
                    break;
            }
        }
    }
    private async void AddSample_Tapped(object sender, TappedEventArgs e)
    {
        // Clearing before copying keeps Add from throwing on keys left by a previous tap.
        AppSetting._tempAttributes.Clear();
        foreach (var item in FieldSeekerMAUI.Helpers.Common.Attributes)
        {
            AppSetting._tempAttributes.Add(item.Key, item.Value);
        }

        // In create mode the sample detail page gets a shallow copy of the page dictionary, so the
        // PageTitle and InfoTitle overrides don't change this page's dictionary, though the values
        // themselves are shared.
        if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
        {
            Dictionary<string, object> Objdic = new Dictionary<string, object>();
            foreach (var dic in ObjAttributesValueDictionary)
            {
                Objdic.Add(dic.Key, dic.Value);
            }
            Objdic["PageTitle"] = "Sample";
            Objdic["InfoTitle"] = "Sample";

            var sampleDetail = new SiteVisitInspectionSampleDetail(Objdic, true);
            sampleDetail.OnInspectionSampleDetail += On_InspectionSampleDetails_Save;
            await Navigation.PushAsync(sampleDetail);
        }
        else
        {
            Dictionary<string, object> Objdic = new Dictionary<string, object>();
            foreach (var dic in ObjAttributesValueDictionary)
            {
                Objdic.Add(dic.Key, dic.Value);
            }
            // In edit mode the generic record form opens with the existing SampleData list and the
            // editForm flag.
            var recordActivityForm=new RecordActivityForm(Objdic, SampleData, Enums.NewLocationType.SiteVisitSampleList ,AppSetting.editForm);
            recordActivityForm.OnSampleUpdatedSave += On_InspectionSampleDetails_Save;
            await Navigation.PushAsync(recordActivityForm);
        }
    }

    private async void On_InspectionSampleDetails_Save(object sender, Dictionary<string, object> ObjDictionary)
    {
        // IsUpdate is set even when an empty or null dictionary comes back.
        IsUpdate = true;
        if (ObjDictionary != null && ObjDictionary.Count > 0)
        {
            SVisiteInspectionSampleDetailList.Add(ObjDictionary);
            // AppSetting now refers to the same list, so later additions show there too.
            AppSetting.InspectionSampleDetailList = SVisiteInspectionSampleDetailList;
            // Create mode shows the list size. Edit mode adds one to the label only for a
            // dictionary without an ObjectId, treating an empty label as 0, e.g. "3" becomes "4";
            // a dictionary carrying an ObjectId leaves the count unchanged.
            if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
            {
                LblSampleDetailsCount.Text = SVisiteInspectionSampleDetailList.Count.ToString();
            }
            else
            {
                if (!ObjDictionary.ContainsKey(AppSetting.Field.ObjectId))
                {
                    int NoOfSample = 0;
                    if (!string.IsNullOrEmpty(LblSampleDetailsCount.Text))
                    {
                        NoOfSample = Convert.ToInt32(LblSampleDetailsCount.Text);
                    }
                    LblSampleDetailsCount.Text = (NoOfSample + 1).ToString();
                }
            }
            await DisplayAlert("Info!", "Sample data submitted", "OK");
        }
    }

    private async void AddTreatment_Tapped(object sender, TappedEventArgs e)
    {
        // Same attribute snapshot as in AddSample_Tapped.
        AppSetting._tempAttributes.Clear();
        foreach (var item in FieldSeekerMAUI.Helpers.Common.Attributes)
        {
            AppSetting._tempAttributes.Add(item.Key, item.Value);
        }

        if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
        {
            // index stays -1 when TreatmentAreaPrompt is off, which sends the flow to the
            // treatment page below instead of the drawing path.
            int index = -1;
            if (AppSetting.TreatmentAreaPrompt)
            {
                string action = await PopupAction.DisplayPopup(new DisplaySelectionSheetPopup("Do you want to draw treatment area ? ", FieldSeekerMAUI.Constants.AppConstant.TreatmentDrawOptions.ToList()));
                // A null or empty answer cancels without opening anything; IsTreatmentDrawSave is
                // set for any other answer, before checking which one it was.
                if (action == null || action == "")
                    return;
                index = FieldSeekerMAUI.Constants.AppConstant.TreatmentDrawOptions.ToList().IndexOf(action);
                AppSetting.IsTreatmentDrawSave = true;
            }

            // Option 0 starts drawing a treatment area: the site visit state is staged in
            // AppSetting and the pages above the web map page are popped.
            if (index == 0)
            {
                recordActivityViewModel.IsBusy = true;
                AppPreFillData.IsSVTreatment = true;
                AppSetting.isSymbologyRequired = false;
                AppSetting.IsTreatmentDraw = true;
                AppSetting.IsTreatmentDrawSave = true;

                AppSetting._tempAttributes.Clear();
                FieldSeekerMAUI.Helpers.Common.SiteVisitFilledAttributes.Clear();
                // Attachments are flagged only when the counter button shows something other than
                // empty or "0".
                if (CountBtn.Text != string.Empty && CountBtn.Text != "0")
                {
                    AppSetting.hasSVAttach = true;
                }
                FieldSeekerMAUI.Helpers.Common.UpdateDateAndTimeInAttributesForPtaDraw();

                // Each list is joined with " | " onto whatever AppSetting already holds, since the
                // value is not reset here. E.g. an empty LstagesType and "L1","L2" give "L1 | L2",
                // but a leftover "L0" would give "L0 | L1 | L2".
                foreach (var item in LstagesList)
                {
                    if (string.IsNullOrEmpty(AppSetting.LstagesType))
                    {
                        AppSetting.LstagesType = item;
                    }
                    else
                    {
                        AppSetting.LstagesType = AppSetting.LstagesType + " | " + item;
                    }
                }

                foreach (var item in ActionList)
                {
                    if (string.IsNullOrEmpty(AppSetting.ActionType))
                    {
                        AppSetting.ActionType = item;
                    }
                    else
                    {
                        AppSetting.ActionType = AppSetting.ActionType + " | " + item;
                    }
                }

                foreach (var item in SitecondList)
                {
                    if (string.IsNullOrEmpty(AppSetting.SitecondType))
                    {
                        AppSetting.SitecondType = item;
                    }
                    else
                    {
                        AppSetting.SitecondType = AppSetting.SitecondType + " | " + item;
                    }
                }

                AppSetting.ContainerList = ContainerList;
                AppSetting.HabitatList = HabitatList;

                // The current dictionary is kept in myList before a new instance replaces it, so
                // the stored entry keeps its old contents while the new one is filled from
                // Common.Attributes.
                AppSetting.myList.Add(CoreFeature.FeatureAtteributesDictionary);
                CoreFeature.FeatureAtteributesDictionary = new Dictionary<string, object>();

                // The same attributes go into three dictionaries; the two cleared above and the
                // fresh one start empty, so Add finds no duplicate keys.
                foreach (var item in FieldSeekerMAUI.Helpers.Common.Attributes)
                {
                    FieldSeekerMAUI.Helpers.Common.SiteVisitFilledAttributes.Add(item.Key, item.Value);
                    AppSetting._tempAttributes.Add(item.Key, item.Value);
                    CoreFeature.FeatureAtteributesDictionary.Add(item.Key, item.Value);
                }

                AppSetting.FeatureName = null;
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Name) && ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                {
                    AppSetting.FeatureName = ObjAttributesValueDictionary[AppSetting.Field.Name].ToString();
                }

                // Works on a snapshot of the stack: pages are popped from the top down to, but not
                // including, the first WebmapView, and each is recorded in poppedPages. The Count
                // > 1 check reads the snapshot, which does not shrink as pages are popped.
                var navigationStack = Application.Current.MainPage.Navigation.NavigationStack.ToList();
                var targetpage = navigationStack.FirstOrDefault(page => page is Webmap.WebmapView);
                if (targetpage != null)
                {
                    for (int i = navigationStack.Count - 1; i >= 0; i--)
                    {
                        var page1 = navigationStack[i];
                        if (page1 == targetpage)
                            break;

                        if (navigationStack.Count > 1)
                        {
                            poppedPages.Add(page1);
                            await Application.Current.MainPage.Navigation.PopAsync();
                        }
                    }
                }
                else
                {
                    // Busy is cleared here only when no map page is found; on the pop path this
                    // method leaves it set.
                    recordActivityViewModel.IsBusy = false;
                }
            }
            else
            {
                // Any other answer, or no prompt at all, opens the treatment page with a shallow
                // copy titled Treatment.
                Dictionary<string, object> Objdic = new Dictionary<string, object>();
                foreach (var dic in ObjAttributesValueDictionary)
                {
                    Objdic.Add(dic.Key, dic.Value);
                }
                Objdic["PageTitle"] = "Treatment";
                Objdic["InfoTitle"] = "Treatment";

                var SVTreatment = new SiteVisitTreatment(Objdic, true);
                SVTreatment.OnTreatmentSave += On_Treatment_Save;
                await Navigation.PushAsync(SVTreatment);
            }
        }
        else
        {
            Dictionary<string, object> Objdic = new Dictionary<string, object>();
            foreach (var dic in ObjAttributesValueDictionary)
            {
                Objdic.Add(dic.Key, dic.Value);
            }
            // Edit mode opens the record form with the existing TreatmentData list.
            var recordActivityForm = new RecordActivityForm(Objdic, TreatmentData, Enums.NewLocationType. SiteVisitTreatmentList, AppSetting.editForm);
            recordActivityForm.OnTreatmentUpdatedSave += On_Treatment_Save;
            await Navigation.PushAsync(recordActivityForm);
        }
    }

    /// <summary>
    /// Stores the returned treatment and, when the treatments end with a productDuration entry,
    /// schedules the next action date from the longest duration.
    /// </summary>
    private async void On_Treatment_Save(object sender, Dictionary<string, object> ObjDictionary)
    {
        IsUpdate = true;
        if (ObjDictionary != null && ObjDictionary.Count > 0)
        {
            // Attributes refers to the returned dictionary itself, not a copy.
            Attributes = ObjDictionary;
            SVisiteTreatmentList.Add(ObjDictionary);
            AppSetting.InspectionTreatmentDetailList.Add(ObjDictionary);

            string lastKey = string.Empty;
            // Takes the greatest last key, by string comparison, across all treatment
            // dictionaries, using each dictionary's enumeration order; the checks below depend on
            // productDuration being the last entry.
            lastKey = SVisiteTreatmentList.AsEnumerable().Max(x => x.LastOrDefault().Key);
            int maxVal = -1;
            foreach (var dict in SVisiteTreatmentList)
            {
                // maxVal keeps the largest productDuration among dictionaries whose last key is
                // productDuration, e.g. 7 and 14 give 14; it stays -1 if there is none.
                if (dict.ContainsKey("productDuration") && dict.LastOrDefault().Key == "productDuration")
                {
                    maxVal = Convert.ToInt32(dict["productDuration"]) > maxVal ? Convert.ToInt32(dict["productDuration"]) : maxVal;
                }
            }
            // The date update, count label and confirmation alert all sit inside this check, so a
            // save whose greatest last key differs only changes the lists.
            if (lastKey == "productDuration")// longest product duration
            {
                int? longestDuration = maxVal;
                if (longestDuration != -1)
                {
                    int NumberOfDays = Convert.ToInt32(longestDuration);
                    List<CustomDatePick> CDP = new List<CustomDatePick>();
                    // Pickers are found by runtime type name and the scheduled next-action
                    // ClassId, among MainFormLayout's direct children only.
                    foreach (var x in MainFormLayout.Children)
                    {
                        if (x.GetType().Name == "CustomDatePick")
                        {
                            CustomDatePick customDatePic = (CustomDatePick)x;
                            if (customDatePic.ClassId == "NEXTACTIONDATESCHEDULED-Date-True-True" || customDatePic.ClassId == "NEXTACTIONDATESCHEDULED-Date-True-True")
                            {
                                CDP.Add((CustomDatePick)x);
                            }
                        }
                    }

                    List<CustomTimePick> CTP = new List<CustomTimePick>();
                    foreach (var x in MainFormLayout.Children)
                    {
                        if (x.GetType().Name == "CustomTimePick")
                        {
                            CustomTimePick customTimePick = (CustomTimePick)x;
                            if (customTimePick.ClassId == "NEXTACTIONDATESCHEDULED-Date-True-True" || customTimePick.ClassId == "NEXTACTIONDATESCHEDULED-Date-True-True")
                            {
                                CTP.Add((CustomTimePick)x);
                            }
                        }
                    }

                    // Only when a matching date picker exists: dates become now plus the longest
                    // duration, e.g. 14 days from today, and matching time pickers get the current
                    // time of day.
                    if (CDP.Count > 0)
                    {
                        DateTime currentdatetime = DateTime.Now;
                        CustomDatePick cd = new CustomDatePick();
                        cd.DateValue = currentdatetime;

                        CustomTimePick ctpick = new CustomTimePick();
                        ctpick.Time = new TimeSpan(currentdatetime.Hour, currentdatetime.Minute, currentdatetime.Second);
                        ctpick.FormatValue = "hh:mm tt";

                        foreach (var x in CDP)
                        {
                            x.DateValue = currentdatetime.AddDays(NumberOfDays);
                        }

                        foreach (var x in CTP)
                        {
                            x.Time = currentdatetime.TimeOfDay;
                        }
                    }
                }

                // Create mode shows the size of the shared
                // AppSetting.InspectionTreatmentDetailList. Edit mode adds one only for a
                // treatment without an ObjectId, treating an empty label as 0.
                if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
                {
                    LblTreatmentsCount.Text = AppSetting.InspectionTreatmentDetailList.Count.ToString();
                }
                else
                {
                    if (!ObjDictionary.ContainsKey(AppSetting.Field.ObjectId))
                    {
                        int NoOfTreatments = 0;
                        if (!string.IsNullOrEmpty(LblTreatmentsCount.Text))
                        {
                            NoOfTreatments = Convert.ToInt32(LblTreatmentsCount.Text);
                        }
                        LblTreatmentsCount.Text = (NoOfTreatments + 1).ToString();
                    }
                }
                await DisplayAlert("Info!", "Treatment data submitted", "OK");
            }
        }
    }

    private async void TakePicture()
    {
        try
        {
            // IsUpdate is set before the mode check, so it turns true even when the method returns
            // without doing anything. Only info mode, an edit form or field scouting go on to the
            // media choice.
            IsUpdate = true;
            if (!IsInfoMode && !AppSetting.editForm && !IsFieldScouting)
                return;

            string action = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, FieldSeekerMAUI.Constants.AppConstant.MediaOptions);
            if (action == "Cancel")
                return;

            // Option 0 opens the camera and option 1 the gallery; an answer not in MediaOptions
            // gives -1 and does nothing.
            switch (FieldSeekerMAUI.Constants.AppConstant.MediaOptions.ToList().IndexOf(action))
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
            // Exceptions are reported and swallowed here, since the caller cannot observe an
            // exception escaping an async void method.
            Crashes.TrackError(ex);
        }
    }
}
