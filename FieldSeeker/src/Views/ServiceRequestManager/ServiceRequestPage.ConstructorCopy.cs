/*
 * Creates the service request page, loading its XAML-defined controls on construction.
 */
using FieldSeeker.Model;
using static FieldSeeker.Model.ServiceRequest;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class ServiceRequestPage : ContentPage {
	public ServiceRequestPage() 
	{
		InitializeComponent();
	}
}
