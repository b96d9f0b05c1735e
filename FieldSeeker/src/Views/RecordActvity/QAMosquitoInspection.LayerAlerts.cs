/*
 * Three helpers for the QA mosquito inspection page each show an informational alert about why the
 * form can't be used, then pop the page off the navigation stack.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using System.Text.Json;
using CommunityToolkit.Maui.Views;

namespace FieldSeeker.Views.RecordActvity;

public partial class QAMosquitoInspection : ContentPage
{
    private void ShowLayerDoesNotExistAlert()
    {
        // Neither call is awaited, so the pop starts without waiting for the user to press OK.
        DisplayAlert("Info!", AppSetting.Layers.QAMosquitoInspection + "  feature layer doesn't exist", "OK");
        Navigation.PopAsync();
    }

    private void ShowNoEditableAttributesAlert()
    {
        DisplayAlert("Info!", AppSetting.Layers.QAMosquitoInspection + "  feature layer doesn't have any editable attributes", "OK");
        Navigation.PopAsync();
    }

    private void ShowPopupNotEnabledAlert()
    {
        // Unlike the other two messages, this one doesn't name the layer.
        DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
        Navigation.PopAsync();
    }
}
