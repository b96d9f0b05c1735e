/*
 * Each helper shows an info alert explaining why the treatment page can't be used, then pops this
 * page off the navigation stack; neither call is awaited, so the pop is requested without waiting
 * for the user to dismiss the alert.
 */
using Microsoft.Maui.Controls;
using FieldSeeker.Models;

namespace FieldSeeker.Views.RecordActvity
{
    public partial class SiteVisitTreatment : ContentPage
    {
        private void ShowLayerMissingAlert()
        {
            // The layer name is read from AppSetting, so the message names the configured
            // treatment layer.
            DisplayAlert("Info!", AppSetting.Layers.Treatment + "  feature layer doesn't exist", "OK");
            Navigation.PopAsync();
        }
        private void ShowNoEditableAttributesAlert()
        {
            DisplayAlert("Info!", AppSetting.Layers.Treatment + "  feature layer doesn't have any editable attributes", "OK");
            Navigation.PopAsync();
        }
        private void ShowPopupNotEnabledAlert()
        {
            DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
            Navigation.PopAsync();
        }
        private void ShowRequiredFieldsMissingAlert()
        {
            DisplayAlert("Info!", "Some required fields are not displayed!", "OK");
            Navigation.PopAsync();
        }
    }
}
