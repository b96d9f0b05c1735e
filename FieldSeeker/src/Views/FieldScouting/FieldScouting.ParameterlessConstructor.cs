/*
 * Sets up the field scouting view: once its XAML loads, it switches the map view model into the
 * scouting layout, then reports any error to App Center and shows its message.
 */
using FieldSeeker.Helpers;

namespace FieldSeeker.Views.FieldScouting;

public partial class FieldScouting : ContentView
{
    public FieldScouting()
    {
        InitializeComponent();
        LogFieldScoutButton();
    }
    private async void LogFieldScoutButton()
    {
        try
        {
            var FieldScoutingIdentity = new FieldScoutingIdentity();

            webMapViewModel.ControlFrameVisibility = false;
            webMapViewModel.PTAFrameVisibility = true;
            webMapViewModel.SubmitFrameVisibility = false;
            webMapViewModel.SaveByFieldScounting();
            
            webMapViewModel.Gps_Tapped();
            this.VerticalOptions = LayoutOptions.FillAndExpand;
        }
        catch (Exception Ex)
        {
            // An async void method has no caller that can catch its exceptions, so they are logged
            // and displayed here.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(Ex.Message);
        }
    }
}
