/*
 * Handles the back navigation, edit and delete actions on the add-or-update location page. Back
 * presses and page pops both go through PopPage, which does nothing while the view model is busy.
 * For an update it leaves only after the user confirms, since leaving clears the pending submit
 * data. Edit unlocks the form and sets the edit flags. It also recomputes the zone values from the
 * feature's stored geometry before prefilled data is applied.
 */
using FieldSeekerMAUI.Helpers;
using FieldSeeker.ViewModels;
using MauiPopup;
using Esri.ArcGISRuntime.Data;
using Microsoft.Maui.Controls.Shapes;
using static Esri.ArcGISRuntime.Mapping.FeatureCollection;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Models;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
    private async void PopPage()
    {
        if (!addNewLocationViewModel.IsBusy)
        {
            if (IsUpdate)
            {
                var answer = await DisplayAlert("Warning!", "All your input data will be lost. Do you want to continue?", "Continue", "Cancel");
                if (answer)
                {
                    // Runs only after confirmation, so cancelling keeps the user's input and stays
                    // on the page.
                    Common.ClearFeaturesSubmitModelData();
                    AppSetting.SymbologyTreatPresent = false;
                    await Navigation.PopAsync();
                }
            }
            else
            {
                AppSetting.SymbologyTreatPresent = false;
                await Navigation.PopAsync();
            }
        }
    }
    protected override bool OnBackButtonPressed()
    {

        PopPage();
        // Returning true stops the default back navigation. PopPage runs without being awaited and
        // decides whether to leave.
        return true;
    }

    private async void EditButton_Clicked(object sender, TappedEventArgs e)
    {
        if (!AppSetting.IsSrEdit && layerType == "ServiceRequest")
        {
            await DisplayAlert("Info!", "This operation is not allowed", "Ok");
            return;
        }
        MainFormStackLayout.IsEnabled = true;
        (sender as Frame).IsEnabled = false;
        ApplyButton.IsEnabled = true;
        IsEditFlag = true;
        IsEditAttachment = true;

        // Zone values come from the stored feature geometry before the form is prefilled.
        ZoneArea = Common.GetCurrentZoneSpatial(ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
        Zone2Area = Common.GetCurrentZone2Spatial(ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);

        Common.EnableDataFormControls(MainFormLayout, true);
        this.ApplyPrefillData(MainFormLayout);
        Common.EnableDataFormControls1(MainFormLayout, true);
    }
    private async void DeleteButton_Clicked(object sender, TappedEventArgs e)
    {
        // Features without edit rights get a message instead of deletion.
        if (EdittableFlag)
        {
            DeleteInformation();
        }
        else
        {
            await DisplayAlert("Info!", "You are not allowed to delete this feature", "OK");
        }
    }
}
