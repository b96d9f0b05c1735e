/*
 * Login page that binds to a new view model, hides the navigation bar and restores
 * enterprise-login visibility from preferences. The remember-me checkbox persists the view model's
 * flag, and the back button quits the app.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using FieldSeekerMAUI.ViewModels;
using FieldSeekerMAUI.Helpers;

namespace FieldSeekerMAUI.Views.LoginView;

public partial class LoginPageView : ContentPage
{
	private LoginPageViewModel loginPageViewModel { get; set; }

	public LoginPageView()
	{
		InitializeComponent();

		BindingContext = loginPageViewModel = new LoginPageViewModel();
		Common.DisableNavigationBar(this, true);
		Common.DisableBackOption(this, false);
		// Defaults to false when the preference was never set.
		loginPageViewModel.IsVisibleEnterpriseLogin=Preferences.Get("EnterpriseloginVisibility",false);
	}

	/// <summary>
	///  Method to On CheckedChanged RememberMe
	/// </summary>
	private void RememberMe_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		// Stores the view model's flag rather than the event's value.
		Preferences.Set("RememberMe", loginPageViewModel.IsRememberMe);
	}


	/// <summary>
	///  Method to OnBackButtonPressed app
	/// </summary>
	protected override bool OnBackButtonPressed()
	{
        ExitApplication();
        // Returning true marks the back press handled, so no default navigation follows.
        return true;
    }

    private void ExitApplication()
    {
        Application.Current.Quit(); 
    }
}
