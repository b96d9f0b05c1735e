/*
 * Page for downloading offline maps: it builds a view model that is handed the page's zone layout
 * and told whether the page was opened for an update, and it sends both back paths to that view
 * model.
 */
using FieldSeeker.Controls;
using FieldSeeker.Views.ManageOffline;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;

namespace FieldSeeker.Views.ManageOffline;

public partial class DownloadOfflineMap : ContentPage
{
    DownloadOfflineMapViewModel downloadOfflineMapViewModel;
    public DownloadOfflineMap(bool UpdateScreenAvailable = false,string UpdateArea=null)
    {
        InitializeComponent();
        // This must follow InitializeComponent, because ZoneStackLayout is only assigned once the
        // XAML has loaded.
        BindingContext = downloadOfflineMapViewModel = new DownloadOfflineMapViewModel("DownloadOffline", ZoneStackLayout);
        downloadOfflineMapViewModel.ScreenFromUpdate = UpdateScreenAvailable;
        if (UpdateScreenAvailable)
        {
            downloadbtn.Text = "Update Available";
        }
        downloadOfflineMapViewModel.UpdateMapZone = UpdateArea;
        downloadOfflineMapViewModel.TitleLableContent = "Download Offline Map";
        if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
        {
            Common.DisableBackOption(this, false);
        }
    }

    protected override bool OnBackButtonPressed()
    {
        downloadOfflineMapViewModel.OnBackButtonClicked();
        // Returning true stops the system from popping the page, so the view model's back handler
        // decides what happens.
        return true;
    }

    void OnBackButtonClicked(object sender, EventArgs e)
    {
        downloadOfflineMapViewModel.OnBackButtonClicked();
    }
}
