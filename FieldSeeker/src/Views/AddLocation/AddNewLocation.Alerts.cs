/*
 * Shows informational alerts on the add-location page. The zone and map-area variants wait 100 ms
 * before alerting. The three close variants show a message naming `layerType` or the popup
 * setting, then leave the page.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using View = Microsoft.Maui.Controls.View;
using System.Threading.Tasks;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
	private async void ShowNoZoneAlert()
	{
		// The 100 ms wait delays the alert. Because the method is async void, the caller continues
		// at once and cannot await it.
		await Task.Delay(100);
		await DisplayAlert("Info!", "Location will be created without Zone/Map Area", "OK");
	}

	private async void ShowNoMapAreaAlert()
	{
		await Task.Delay(100);
		await DisplayAlert("Info!", "Location will be created without Zone/Map Area", "OK");

	}

	private void ShowLayerMissingAndClose()
	{
		DisplayAlert("Info!", layerType + "  feature layer doesn't exist", "OK");
		// Neither call is awaited, so navigating back starts while the alert is still being shown.
		Navigation.PopAsync();
	}

	private void ShowNoEditableAttributesAndClose()
	{
		DisplayAlert("Info!", layerType + "  feature layer doesn't have any editable attributes", "OK");
		Navigation.PopAsync();
	}

	private void ShowPopupDisabledAndClose()
	{
		DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
		Navigation.PopAsync();
	}
}
