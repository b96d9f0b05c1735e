/*
 * Shows the day's review list, which the view model builds into fifteen stack layouts from the
 * page markup. When online and the layers are not all loaded, appearing only shows a busy loader;
 * a later WRLayerLoaded message runs the bind and clears the busy state. When offline, or once the
 * layers are loaded, each appearance binds straight away. Both the hardware and on-screen back
 * actions go to the view model.
 */
using FieldSeeker.ViewModels;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using CommunityToolkit.Mvvm.Messaging;
using FieldSeeker.Models.WeakReferences;

namespace FieldSeeker.Views.ReviewTodayWork;

public partial class ReviewTodayWorkPage : ContentPage
{
    string FolderName;

    public ReviewTodayWorkPage()
    {
        FolderName = string.Empty;
        try
        {

            InitializeComponent();

            // Registers for the layer-loaded message so that a deferred bind can run once loading
            // finishes.
            Weakreferences();

            BindingContext = reviewTodayWorkViewModel = new ReviewTodayWorkViewModel();

            reviewTodayWorkViewModel.TitleLableContent = "Review Today's Work";
            // Both flags are set again in OnAppearing, so every return to the page re-arms them.
            FieldSeekerMAUI.Helpers.Common.IsToRefreshReviewTodaysWork = true;
            FieldSeekerMAUI.Helpers.Common.IsRecordDeleted = true;
            Title = "Review Today's Work";
            // The back option is changed only on phone platforms.
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {
                FieldSeekerMAUI.Helpers.Common.DisableBackOption(this, false);
            }
        }
        catch (Exception ex)
        {
            // Errors are only reported, so the page can be left partly built.
            Crashes.TrackError(ex);
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        FieldSeekerMAUI.Helpers.Common.IsToRefreshReviewTodaysWork = true;
        FieldSeekerMAUI.Helpers.Common.IsRecordDeleted = true;
        if (!AppSetting.IsOffline)
        {
            if (!FieldSeekerMAUI.App.AllLayerLoading)
            {
                // No bind happens on this path; it waits for the WRLayerLoaded handler.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    reviewTodayWorkViewModel.IsBusy = true;
                    reviewTodayWorkViewModel.LoaderLabelText = "Layer Loading in Progress, Please Wait...";
                });
            }
            else
            {
                BindData();
            }
        }
        else
        {
            BindData();
        }
    }

    public void Weakreferences()
    {
        WeakReferenceMessenger.Default.Register<WRLayerLoaded>(this, (r, m) =>
        {
            // The message value is passed through, but OnMessageReceived does not use it.
            OnMessageReceived(m.Value);
        });
    }

    void OnMessageReceived(string value)
    {
        BindData();
        reviewTodayWorkViewModel.IsBusy = false;
    }

    void BindData()
    {
        // This busy state is queued to the main thread, while the bind below runs synchronously on
        // the calling thread.
        MainThread.BeginInvokeOnMainThread(new Action(() =>
        {
            reviewTodayWorkViewModel.IsBusy = true;
            reviewTodayWorkViewModel.LoaderLabelText = "Processing...";
        }));
        // The view model takes the fifteen layouts in this fixed order.
        reviewTodayWorkViewModel.BindReviewList(MainFormStackLayout1, MainFormStackLayout2, MainFormStackLayout3, MainFormStackLayout4, MainFormStackLayout5, MainFormStackLayout6, MainFormStackLayout7, MainFormStackLayout8, MainFormStackLayout9, MainFormStackLayout10, MainFormStackLayout11, MainFormStackLayout12, MainFormStackLayout13, MainFormStackLayout14, MainFormStackLayout15);
        reviewTodayWorkViewModel.IsBusy = false;
    }

    protected override bool OnBackButtonPressed()
    {
        reviewTodayWorkViewModel.OnBackButtonClicked();
        // Returning true stops the default back navigation, so the view model's handler is the
        // only one that runs.
        return true;
    }

    void OnBackButtonClicked(object sender, EventArgs e)
    {
        reviewTodayWorkViewModel.OnBackButtonClicked();
    }

    private void DownloadReportButton_Tapped(object sender, TappedEventArgs e)
    {

    }

    private void DownloadChemicalReportButton_Tapped(object sender, TappedEventArgs e)
    {

    }

    private ReviewTodayWorkViewModel reviewTodayWorkViewModel
    {
        get;
        set;
    }
}
