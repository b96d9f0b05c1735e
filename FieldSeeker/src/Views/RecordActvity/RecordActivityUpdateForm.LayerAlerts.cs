/*
 * Two helpers tell the user that the layer named by layerType can't be edited here, because it is
 * missing or has no editable attributes, and then leave this page by popping the main page's
 * navigation stack.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Editing;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using MauiPopup;
using Font = Microsoft.Maui.Graphics.Font;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityUpdateForm : ContentPage
{
    #region Function declaration
    private void ShowLayerMissingAlert()
    {
        Application.Current.MainPage.DisplayAlert("Info!", layerType + "  feature layer doesn't exist", "OK");
        // Neither call is awaited, so the pop starts as soon as the alert is shown, without
        // waiting for OK.
        Application.Current.MainPage.Navigation.PopAsync();
    }
    /// <summary>
    /// Follows the same alert-then-pop sequence as ShowLayerMissingAlert.
    /// </summary>
    private void ShowNoEditableAttributesAlert()
    {
        Application.Current.MainPage.DisplayAlert("Info!",
            layerType + "  feature layer doesn't have any editable attributes", "OK");
        Application.Current.MainPage.Navigation.PopAsync();
    }
    #endregion
}
