/*
 * Shows informational alerts on this page when the service request layer is missing, has no
 * editable attributes or has popups disabled; the first two cases also leave the page.
 */
using CommunityToolkit.Maui.Core;
using Esri.ArcGISRuntime.Editing;
using Esri.ArcGISRuntime.Location;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Models;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class AcceptedService : ContentPage
{
    #region Helper Methods

    void ShowLayerNotExistAlert()
    {
        DisplayAlert("Info!", AppSetting.Layers.ServiceRequest + "  feature layer doesn't exist", "OK");
        // DisplayAlert is not awaited, so the pop starts without waiting for OK.
        Navigation.PopAsync();

    }
    void ShowNoEditbleAttributeExistAlert()
    {
        DisplayAlert("Info!", AppSetting.Layers.ServiceRequest + "  feature layer doesn't have any editable attributes", "OK");
        Navigation.PopAsync();
    }
    /// <summary>
    /// Unlike the two helpers above, this keeps the page open.
    /// </summary>
    void ShowInvalidPopupExpressionAlert()
    {
        DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
    }

    #endregion
}
