/*
 * Handles the two ways of leaving the site-visit mosquito inspection page. Cancel may ask for
 * confirmation, then clears shared AppSetting collections and flags and pops the page. Final
 * submit checks whether a treatment should be offered. It then either saves through
 * SaveFeaturesData or calls GoToTreatment. GoToTreatment copies the collected attributes into
 * shared AppSetting and Common state, then either opens the web map to draw a treatment area or
 * pushes a SiteVisitTreatment page that reports back through On_Treatment_Save.
 */
using FieldSeeker.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using MauiPopup;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitMosquitoInspection : ContentPage
{
    /// <summary>
    /// Does nothing while the view model is busy, for example while GoToTreatment is moving to the
    /// map. No confirmation is asked when the previous form was ReviewToDayWork, or in Information
    /// mode unless editForm is set. Every other case asks before discarding.
    /// </summary>
    private async void CancelButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (!recordActivityViewModel.IsBusy)
            {
                bool option = true;
                if (ObjAttributesValueDictionary.ContainsKey("PrevioueForm") && ObjAttributesValueDictionary["PrevioueForm"].ToString() == "ReviewToDayWork")
                {
                    option = true;
                }
                else if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString())
                {
                    if (Models.AppSetting.editForm == true)
                    {
                        option = await DisplayAlert("Info!", "All your input data will be lost. Do you want to continue?", "OK", "Cancel");
                    }
                    else
                    {
                        option = true;
                    }
                }
                else
                {
                    option = await DisplayAlert("Info!", "All your input data will be lost. Do you want to continue?", "OK", "Cancel");
                }
                if (option)
                {
                    // Clears the shared AppSetting collections and edit flags so the next form
                    // opened does not start with this inspection's related data, details, habitats
                    // or containers.
                    if (Models.AppSetting.RelatedData != null)
                    {
                        Models.AppSetting.RelatedData.Clear();
                    }

                    if (Models.AppSetting.InspectionTreatmentDetailList != null)
                    {
                        Models.AppSetting.InspectionTreatmentDetailList.Clear();
                    }
                    if (Models.AppSetting.InspectionSampleDetailList.Count > 0)
                    {
                        Models.AppSetting.InspectionSampleDetailList.Clear();
                    }
                    Models.AppSetting.editForm = false;
                    Models.AppSetting.isShow = false;
                    if (poppedPages.Count > 0)
                    {
                        poppedPages.Clear();
                    }
                    if (Models.AppSetting.HabitatList.Count > 0)
                    {
                        Models.AppSetting.HabitatList.Clear();
                    }
                    if (Models.AppSetting.ContainerList.Count > 0)
                    {
                        Models.AppSetting.ContainerList.Clear();
                    }
                    // Pops only after the shared state is cleared, so the previous page never sees
                    // this inspection's leftovers.
                    await Navigation.PopAsync(true);
                }
            }
        }
        catch (Exception ex)
        {
            // This is an async void handler, so exceptions are reported to App Center here rather
            // than rethrown.
            Crashes.TrackError(ex, null);
        }
    }

    /// <summary>
    /// Method to go the next page for treatment creation and save the user input as in  model collection 
    /// </summary>

    public async Task OnFinalSubmit()
    {
        try
        {
            // Both draw flags are reset at the start of each submit. GoToTreatment sets
            // IsTreatmentDraw again only when area drawing is chosen.
            Models.AppSetting.IsPtaDraw = false;
            Models.AppSetting.IsTreatmentDraw = false;
            // The counts are read from the label text, and an empty label counts as zero. Text
            // that is not numeric throws and ends in the catch block.
            TCount = !string.IsNullOrEmpty(LblTreatmentsCount.Text) ? Convert.ToInt32(LblTreatmentsCount.Text) : 0;
            int SCount = !string.IsNullOrEmpty(LblSampleDetailsCount.Text) ? Convert.ToInt32(LblSampleDetailsCount.Text) : 0;
            // A treatment is offered only when none is recorded yet and BREEDING holds a value
            // other than null, empty or "None". Every other case saves straight away.
            if(TCount == 0 && Common.Attributes.ContainsKey("BREEDING") && Common.Attributes["BREEDING"] != null && Common.Attributes["BREEDING"].ToString() != "" && Common.Attributes["BREEDING"].ToString() != "None")
            {
                if (AppSetting.SymbologyTreatPresent)
                {
                    // Choosing Cancel or dismissing the sheet returns without saving, so the user
                    // stays on the form.
                    var result = await DisplayActionSheet("Would you like to record a treatment?", "Cancel", null, AppConstant.TreatmentOptions); ;

                    if (result == "Cancel" || result == null)
                        return;

                    // The option is matched by its position in AppConstant.TreatmentOptions. Index
                    // 0 opens the treatment flow, 1 sets treatmentReqIsNo, and 2 sets
                    // isSymbologyTreatRequired. Indexes 1 and 2 then save.
                    int selectedIndex = AppConstant.TreatmentOptions.ToList().IndexOf(result);

                    switch (selectedIndex)
                    {
                        case 0:
                            // GoToTreatment is async void and is not awaited. OnFinalSubmit
                            // returns before navigation finishes, and its exceptions do not reach
                            // this try block.
                            GoToTreatment();
                            break;

                        case 1:
                            treatmentReqIsNo = true;
                           await SaveFeaturesData();
                            break;

                        case 2:
                            isSymbologyTreatRequired = true;
                           await SaveFeaturesData();
                            break;
                    }

                     }else
                    {
                    await SaveFeaturesData();
                }
            }else
            {
                await SaveFeaturesData();
            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex, null);
        }
    }

    public async void GoToTreatment()
    {
        // Cleared before copying because Dictionary.Add throws on a key that is already present.
        AppSetting._tempAttributes.Clear();
        foreach (var item in Common.Attributes)
        {
            AppSetting._tempAttributes.Add(item.Key, item.Value);
        }
        // Stays -1 when TreatmentAreaPrompt is off, which falls through to the treatment form
        // branch at the bottom.
        int _drawOption = -1;
        if (AppSetting.TreatmentAreaPrompt)
        {
            var result = await PopupAction.DisplayPopup(new Controls.DisplaySelectionSheetPopup("Do you want to draw treatment area ? ", AppConstant.TreatmentDrawOptions.ToList()));
            // A null or empty result means the popup was dismissed. The method returns with
            // _tempAttributes already filled from Common.Attributes.
            if (result == null || result == "")
            {
                return;
            }
            else
            {
                _drawOption = AppConstant.TreatmentDrawOptions.ToList().IndexOf(result);
            }
        }
        if (_drawOption == 0)
        {
            // Marks the view model busy so Cancel is ignored during the map transition.
            recordActivityViewModel.IsBusy = true;
            AppPreFillData.IsSVTreatment = true;
            AppSetting.IsTreatmentDraw = true;
            AppSetting.IsTreatmentDrawSave = true;
            // Both dictionaries are emptied here because the loop further down refills them with
            // Add.
            AppSetting._tempAttributes.Clear();
            Common.SiteVisitFilledAttributes.Clear();

            // Marks that the site visit has attachments when the count button shows anything other
            // than empty or "0".
            if (CountBtn.Text != string.Empty && CountBtn.Text != "0")
            {
                AppSetting.hasSVAttach = true;
            }
            Common.UpdateDateAndTimeInAttributesForPtaDraw();

            // Appends each item to whatever the AppSetting string already holds, separated by " |
            // ". Starting empty with items A and B gives "A | B". Starting from "X" gives "X | A |
            // B".
            foreach (string _item in LstagesList)
            {
                if (string.IsNullOrEmpty(AppSetting.LstagesType))
                {
                    AppSetting.LstagesType = _item;
                }
                else
                {
                    AppSetting.LstagesType = AppSetting.LstagesType + " | " + _item;
                }
            }
            foreach (string _item in ActionList)
            {
                if (string.IsNullOrEmpty(AppSetting.ActionType))
                {
                    AppSetting.ActionType = _item;
                }
                else
                {
                    AppSetting.ActionType = AppSetting.ActionType + " | " + _item;
                }
            }
            foreach (string _item in SitecondList)
            {
                if (string.IsNullOrEmpty(AppSetting.SitecondType))
                {
                    AppSetting.SitecondType = _item;
                }
                else
                {
                    AppSetting.SitecondType = AppSetting.SitecondType + " | " + _item;
                }
            }

            AppSetting.ContainerList = ContainerList;
            AppSetting.HabitatList = HabitatList;

            // The current feature dictionary is kept in myList, then replaced by a new one rebuilt
            // from Common.Attributes. The same pairs also go into SiteVisitFilledAttributes and
            // _tempAttributes.
            AppSetting.myList.Add(FeaturesSubmitModel.FeatureAtteributesDictionary);
            FeaturesSubmitModel.FeatureAtteributesDictionary = new Dictionary<string, object>();
            foreach (var attribute in Common.Attributes)
            {
                Common.SiteVisitFilledAttributes.Add(attribute.Key, attribute.Value);
                AppSetting._tempAttributes.Add(attribute.Key, attribute.Value);
                FeaturesSubmitModel.FeatureAtteributesDictionary.Add(attribute.Key, attribute.Value);
            }
            // On iOS a new WebmapView is pushed. On other platforms an existing WebmapView already
            // in the stack is reused.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new Webmap.WebmapView(null,true,false,false,false,false));
            }
            else
            {
               
                var existingPage = Application.Current.MainPage.Navigation.NavigationStack
                                 .FirstOrDefault(page => page is Webmap.WebmapView);
                if (existingPage != null)
                {
                    // Walks the stack from the top and removes each page above the existing
                    // WebmapView, stopping when it reaches it, so that map becomes the visible
                    // page.
                    foreach (var page in Application.Current.MainPage.Navigation.NavigationStack.Reverse())
                    {
                        if (page == existingPage)
                            break;

                        Application.Current.MainPage.Navigation.RemovePage(page);
                    }
                }
                else
                {
                    // With no map page in the stack there is nowhere to return to, so only the
                    // busy flag is released.
                    recordActivityViewModel.IsBusy = false;
                }
            }
        }
        else
        {
            // The titles are changed in the same dictionary this page holds and then passed to
            // SiteVisitTreatment. On_Treatment_Save is subscribed so this page learns when the
            // treatment is saved.
            ObjAttributesValueDictionary["PageTitle"] = "Treatment";
            ObjAttributesValueDictionary["InfoTitle"] = "Treatment";
            AppSetting.ContinueTreatment = true;
            SiteVisitTreatment siteVisitTreatment = new SiteVisitTreatment(ObjAttributesValueDictionary,true);
            siteVisitTreatment.OnTreatmentSave += On_Treatment_Save;
            await Navigation.PushAsync(siteVisitTreatment);
        }

    }
}
