/*
 * Handles the QA mosquito inspection page's input events, the prefill of read-only fields, and
 * leaving the page. Edits to entries and switch cells set IsUpdate, which PopPage checks to decide
 * whether to warn before discarding input. Each entry change is passed to
 * Common.AddOrUpdateControl. ApplyPrefillData fills CustomEntryField children of a StackLayout
 * from LoggedUser, AppSetting and ObjAttributesValueDictionary, choosing the source by each
 * control's ClassId prefix. Exceptions in these handlers are sent to Crashes.TrackError instead of
 * propagating.
 */
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Constants;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FieldSeeker.Views.RecordActvity;

public partial class QAMosquitoInspection : ContentPage
{
    #region Methods

    #region Events
    /// <summary>
    /// Keeps an entry's integer within AppConstant.Min16Value to Max16Value. If the limit allowed
    /// up to 99 and the text became 123, an alert is shown and the last character is dropped,
    /// leaving 12.
    /// </summary>
    private void OnEntry_16TypeChanged(object sender, object e)
    {
        try
        {
            // Any keystroke marks the page as changed, so a later cancel asks for confirmation.
            IsUpdate = true;
            CustomEntryField entry = sender as CustomEntryField;


            if (entry.Text.Length > 0)
            {
                string _text = ((CustomEntryField)sender).Text;
                // Text that is not an integer makes Convert.ToInt32 throw. The catch records it,
                // and AddOrUpdateControl is then not called for that change.
                Int32 val = Convert.ToInt32(entry.Text);
                int max = AppConstant.Max16Value;
                int min = AppConstant.Min16Value;
                if (!(val >= min && val <= max))
                {
                    Application.Current.MainPage.DisplayAlert("OK", "You can enter upto " + max.ToString(), "OK");
                    entry.Text = _text.Remove(_text.Length - 1);
                }

                Common.AddOrUpdateControl(entry);
            }
            else
            {
                // An emptied entry is still registered, so a cleared value replaces the earlier
                // one.
                Common.AddOrUpdateControl(entry);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Only direct children whose runtime type name is exactly CustomEntryField are filled.
    /// Controls inside nested layouts are not reached.
    /// </summary>
    public void ApplyPrefillData(StackLayout ObjStackLayout)
    {
        try
        {
            if (ObjStackLayout != null && ObjStackLayout.Children.Count > 0)
            {
                var ObjViewList = ObjStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField").Cast<CustomEntryField>();

                foreach (var control in ObjViewList)
                {
                    // The key is the ClassId text before the first '-', lowercased, so "Zone-3"
                    // selects "zone". A null ClassId throws, which ends the prefill for all
                    // remaining controls.
                    switch (control.ClassId.Split('-')[0].ToLower())
                    {
                        // The field technician is always the logged-in user and cannot be edited.
                        case "fieldtech":
                            control.Text = LoggedUser.UserName;
                            control.IsEnabled = false;
                            break;
                        // Each attribute-backed field is filled only when its key exists and its
                        // value is not null; otherwise the current text stays. The control is
                        // disabled in either case.
                        case "zone":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.Zone] != null)
                                    control.Text = ObjAttributesValueDictionary[AppSetting.Field.Zone].ToString();
                            }
                            control.IsEnabled = false;
                            break;
                        case "zone2":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone2))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.Zone2] != null)
                                    control.Text = ObjAttributesValueDictionary[AppSetting.Field.Zone2].ToString();
                            }
                            control.IsEnabled = false;
                            break;
                        case "locationname":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Name))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                                    control.Text = ObjAttributesValueDictionary[AppSetting.Field.Name].ToString();
                            }
                            control.IsEnabled = false;
                            break;
                        case "pintlocid":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.POINTLOCID))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.POINTLOCID] != null)
                                    control.Text = ObjAttributesValueDictionary[AppSetting.Field.POINTLOCID].ToString();
                            }
                            control.IsEnabled = false;
                            break;
                        case "linelocid":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.LINELOCID))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.LINELOCID] != null)
                                    control.Text = ObjAttributesValueDictionary[AppSetting.Field.LINELOCID].ToString();
                            }
                            control.IsEnabled = false;
                            break;
                        case "polygonlocid":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.POLYGONLOCID))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.POLYGONLOCID] != null)
                                    control.Text = ObjAttributesValueDictionary[AppSetting.Field.POLYGONLOCID].ToString();
                            }
                            control.IsEnabled = false;
                            break;
                        case "loctype":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.LOCTYPE))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] != null)
                                    control.Text = ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE].ToString();
                            }
                            control.IsEnabled = false;
                            break;
                        // The lr field shows the configured landing count duration, locked.
                        case "lr":
                            control.Text = AppSetting.LandingCountDuration.ToString();
                            control.IsEnabled = false;
                            break;
                        // Acres are prefilled the same way, but unlike the other cases this field
                        // stays editable.
                        case "totalacres":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.ACRES))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.ACRES] != null)
                                    control.Text = ObjAttributesValueDictionary[AppSetting.Field.ACRES].ToString();
                            }
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    private void Cell_OnChanged(object sender, ToggledEventArgs e)
    {
        try
        {
            // Toggling any switch cell marks the page as changed before the ClassId is read, so
            // the flag is set even if that read throws.
            IsUpdate = true;
            string _text = string.Empty;
            var data = ((SwitchCell)sender).ClassId.Split('-')[0].Trim();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        // Cancel goes through PopPage so that unsaved edits trigger the warning.
        PopPage();
    }

    private void SubmitButton_Clicked(object sender, EventArgs e)
    {
        // Submit saves without consulting IsUpdate.
        SaveFeaturesData();
    }
    #endregion

    #region UI Methods
    /// <summary>
    /// Ignored while the view model is busy, so the page cannot be popped during a save. Being
    /// async void, its exceptions are not caught by any caller.
    /// </summary>
    private async void PopPage()
    {
        if (!qaMosquitoInspectionViewModel.IsBusy)
        {
            if (IsUpdate)
            {
                // Choosing Continue clears the shared submit model and resets
                // SymbologyTreatPresent before popping. Choosing Cancel keeps the page and its
                // input.
                if (await Application.Current.MainPage.DisplayAlert("Warning!", "All your input data will be lost. Do you want to continue?", "Continue", "Cancel"))
                {
                    Common.ClearFeaturesSubmitModelData();
                    AppSetting.SymbologyTreatPresent = false;
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            else
            {
                // With no edits the page closes without a prompt. The symbology flag is still
                // reset, but the submit model is not cleared on this path.
                AppSetting.SymbologyTreatPresent = false;
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }
    }
    #endregion
    #endregion
}
