/*
 * Alert helpers for the pending service requests page: two report a problem with the service
 * request layer and then leave the page, while one only shows a message.
 */
using FieldSeeker.Models;
using Microsoft.Maui.Controls;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class PendingServiceRequests : ContentPage
{
	#region Service request

	void ShowServiceRequestLayerMissing()
	{
		DisplayAlert("Info!", AppSetting.Layers.ServiceRequest + "  feature layer doesn't exist", "OK");
		// The alert task is not awaited, so the page is popped without waiting for the user to
		// dismiss it.
		Navigation.PopAsync();
	}

	void ShowServiceRequestNotEditable()
	{
		DisplayAlert("Info!", AppSetting.Layers.ServiceRequest + "  feature layer doesn't have any editable attributes", "OK");
		Navigation.PopAsync();
	}

	void ShowPopupNotConfigured()
	{
		// Unlike the layer checks above, this alert leaves the user on the page.
		DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
	}

	#endregion
}
