/*
 * Lets the inspection page bail out when it cannot be used: each helper shows an "Info!" alert
 * giving the reason, such as a missing layer, no editable attributes or missing popup setup, then
 * pops this page off the navigation stack.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Layouts;
using CommunityToolkit.Maui.Core.Extensions;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Portal;
using Microsoft.Maui.Animations;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitMosquitoInspection : ContentPage
{
    /// <summary>
    /// Static, so one list is shared by every instance of this page type.
    /// </summary>
    static List<Page> poppedPages = new List<Page>();

    #region Helper Method

    private void ArcgisServerConnectionNotFound()
    {
        // Neither call here is awaited, so the method returns at once and the page pop starts
        // without waiting for the user to press OK.
        DisplayAlert("Info!", AppSetting.Layers.MosquitoInspection + "  feature layer doesn't exist", "OK");
        Navigation.PopAsync();
    }

    private void FeatureLayerDoesnotHaveAnyEditableAttribute()
    {
        DisplayAlert("Info!", AppSetting.Layers.MosquitoInspection + "  feature layer doesn't have any editable attributes", "OK");
        Navigation.PopAsync();
    }

    private void HabitatLayerNotFound()
    {
        DisplayAlert("Info!", AppSetting.Layers.HabitatRelate + "  feature layer doesn't exist", "OK");
        Navigation.PopAsync();
    }

    private void PopupNotFound()
    {
        // Unlike the layer helpers, this message names no layer.
        DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
        Navigation.PopAsync();
    }

    private void PopupFieldNotFound()
    {
        DisplayAlert("Info!", "Some required fields are not displayed!", "OK");
        Navigation.PopAsync();
    }

    #endregion Helper Method
}
