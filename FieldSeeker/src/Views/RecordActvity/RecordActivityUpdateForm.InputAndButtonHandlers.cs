/*
 * Handles input and button events for the record activity update form. Each editor, entry or
 * picker change is passed to AddOrUpdateControl and, while dataUpdate is true, marks the form as
 * edited through IsUpdate. Cancel leaves through PopPage, and Submit hands off to
 * SaveFeaturesData.
 */
using FieldSeeker.ViewModels;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityUpdateForm : ContentPage
{
    private void ObjEditor_TextChanged(object sender, object e)
    {
        // IsUpdate is set only while dataUpdate is true; PopPage reads it to decide whether to ask
        // before leaving.
        if (dataUpdate)
        {
            IsUpdate = true;
        }
        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((Controls.CustomEditor)sender);
    }
    private void ObjEntry_TextChanged(object sender, object e)
    {
        if (dataUpdate)
        {
            IsUpdate = true;
        }
        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((Controls.CustomEntryField)sender);
    }
    private void ObjPicker_SelectedIndexChanged1(object sender, object e)
    {
        if (dataUpdate)
        {
            IsUpdate = true;
        }
        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((Controls.CustomPicker)sender);
    }
    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        PopPage();
    }
    private void SubmitButton_Clicked(object sender, EventArgs e)
    {
        SaveFeaturesData();
    }
    private async void PopPage()
    {
        // Does nothing while the view model reports IsBusy.
        if (!recordActivityUpdateFormViewModel.IsBusy)
        {
            if (IsUpdate) {
                var isUpdate = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Warning!", "All your input data will be lost. Do you want to continue?", "Continue", "Cancel");
                if (isUpdate == true)
                {
                    // Stored submit data is cleared only after a confirmed discard; the unedited
                    // exit path leaves it as it is.
                    FieldSeekerMAUI.Helpers.Common.ClearFeaturesSubmitModelData();
                    Models.AppSetting.SymbologyTreatPresent = false;
                    await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            else
            {
                Models.AppSetting.SymbologyTreatPresent = false;
                await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopAsync();
            }
        }
    }
}
