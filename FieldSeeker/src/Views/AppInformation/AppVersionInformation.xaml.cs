/*
 * Shows a page titled with a fixed string, bound to a fresh login view model, that pushes a
 * support desk page when support is clicked.
 */
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.Views.AppInformation;

public partial class AppVersionInformation : ContentPage
{
    private LoginPageViewModel loginPageViewModel { get; set;}
    public AppVersionInformation()
	{
		InitializeComponent();
        this.Title = "VersionInfo";
        // The chained assignment stores one new instance in both the private property and the
        // binding context.
        BindingContext = loginPageViewModel = new FieldSeekerMAUI.ViewModels.LoginPageViewModel();
    }

    private async void Support_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new SupportDeskPage());
    }
}
