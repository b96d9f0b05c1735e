using Esri.ArcGISRuntime.Maui;

namespace FieldSeeker.ViewModels;

public partial class WebmapViewModel
{
    /// <summary>
    /// Map tap handler attached to WebMapView.GeoViewTapped; hands the tap to OnGeoViewTappedCommand.
    /// </summary>
    private async void OnMapViewTapped(object sender, GeoViewInputEventArgs e)
    {
        await OnGeoViewTappedCommand(e);
    }
}
