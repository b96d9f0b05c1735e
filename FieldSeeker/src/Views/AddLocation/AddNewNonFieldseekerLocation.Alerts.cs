/*
 * Shows information alerts for the location page: the three error helpers show a message and then
 * leave the page, while the no-zone notice only informs and keeps the page open.
 */
using CommunityToolkit.Mvvm.Messaging;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Models;
using System;
using System.Threading.Tasks;

namespace FieldSeeker.Views.AddLocation;

public sealed partial class AddNewNonFieldseekerLocation : ContentPage
{
    async void ShowNoZoneAlert()
    {
        // Waits 100 ms before the alert; callers of this async void method cannot await it.
        await Task.Delay(100);
        await DisplayAlert("Info!", "Location will be created without Zone/Map Area", "OK");
    }
    void ErrorMessage()
    {
        DisplayAlert("Info!", layerName + "  feature layer doesn't exist", "OK");
        // The alert is not awaited, so the page pop starts right away.
        Navigation.PopAsync();
    }
    void ErrorFieldMessage()
    {
        DisplayAlert("Info!", layerName + "  feature layer doesn't have any editable attributes", "OK");
        Navigation.PopAsync();
    }
    void popupErrorMessage()
    {
        DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
        Navigation.PopAsync();
    }
}
