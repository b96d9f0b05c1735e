/*
 * Settings page code-behind that builds its view model from the page's pickers and storm drain
 * entry, then copies stored AppSetting toggles into both the switch controls and the view model.
 * Switch events turn their object argument into a bool and push it into the view model. The web
 * map switch also enables or disables the group and web map pickers. The storm drain entry accepts
 * up to five numeric characters and starts with the stored area.
 */
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ValidationBehavior;
using FieldSeeker.ViewModels;

namespace FieldSeeker.Views.Profile;
public partial class ProfileView : ContentPage
{
    private ProfileViewModel profileViewModel { get; set; }
    public ProfileView()
    {
        InitializeComponent();
        // The view model must be assigned before ApplySettings, which reads it.
        BindingContext = profileViewModel = new(vehiclePicker, groupPicker, webMapPicker, TxtStromDrainMapArea);
        ApplySettings();
        TxtStromDrainMapArea.Behaviors.Add(new NumericValidationBehavior
        {
            MaxLength = 5,
        });
        TxtStromDrainMapArea.Placeholder = "Please enter treatment distance for Storm Drain.";
        TxtStromDrainMapArea.Text = AppSetting.StromDarainArea.ToString();
    }

    protected override void OnAppearing()
    {
        // Runs each time the page is shown, clearing the global flag.
        AppSetting.IsfieldSoutingVisible = false;
    }

    public void ApplySettings()
    {
        rawcontroller.IsToggled = profileViewModel.RestrictedAreaSwitcher = AppSetting.RestrictedToggeled;
        gpscontroller.IsToggled = profileViewModel.FollowGPSSwitcher = AppSetting.FollowGPSSwtToggled;
        // The web map switch starts off regardless of stored settings.
        changemapcontroller.IsToggled = profileViewModel.WebMapIdSwitcher = false;
    }

    private void changemapcontroller_EventClicked(object sender, object e)
    {
        // The view's enabled state and the view model flags are set together so both stay in step.
        profileViewModel.WebMapIdSwitcher = Convert.ToBoolean(e);
        if (profileViewModel.WebMapIdSwitcher)
        {
            webMapPicker.IsEnabled = true;
            groupPicker.IsEnabled = true;
            profileViewModel.SelectGroupPickerIsEnabled = true;
            profileViewModel.SelectWebMapPickerIsEnabled = true;
        }
        else
        {
            webMapPicker.IsEnabled = false;
            groupPicker.IsEnabled = false;
            profileViewModel.SelectGroupPickerIsEnabled = false;
            profileViewModel.SelectWebMapPickerIsEnabled = false;
        }
    }
    private void gpscontroller_EventClicked(object sender, object e)
    {
        profileViewModel.FollowGPSSwitcher = Convert.ToBoolean(e);
    }

    private void rawcontroller_EventClicked(object sender, object e)
    {
        profileViewModel.RestrictedAreaSwitcher = Convert.ToBoolean(e);
    }
}
