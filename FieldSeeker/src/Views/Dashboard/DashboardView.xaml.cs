/*
 * Serves as the home dashboard page that opens the app's feature pages and lists service requests.
 * The constructor binds a DashboardViewModel built around SRCollectionView, adds the bottom menu
 * and sets the online indicator from AppSetting.IsOffline. Each Appearing event first handles a
 * pending notification tap, using a Preferences flag and App.SrNumber, then reloads service
 * requests through the view model. The tap handlers push the map, inventory, review, offline,
 * layer, calculator and service request pages onto the navigation stack.
 */
using System.Text.Json;

using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;


using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.LayerManage;
using FieldSeeker.Views.ManageOffline;
using FieldSeeker.Views.ProductCalculator;
using FieldSeeker.Views.ReviewTodayWork;
using FieldSeeker.Views.ServiceRequestManager;
using FieldSeeker.Views.TruckInventory;
using FieldSeeker.Views.Webmap;

using CommunityToolkit.Maui.Views;
using MauiPopup;

using FieldSeekerMAUI.Helpers;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using FieldSeekerMAUI;

namespace FieldSeeker.Views.Dashboard;
public partial class DashboardView : ContentPage
{
    WebmapViewModel webmapViewModel { get; set; }
    bool toggle = false;
    string defaultZone = "";
    public Dictionary<string, object> PolygonDictionary = new();
    public Dictionary<string, object> MosquitoDisctionary = new();
    /// <summary>
    /// Set only from the constructor argument.
    /// </summary>
    readonly bool IsMainMapInitialized;
    DashboardViewModel dashboardViewModel { get; set; }
    public DashboardView(bool isMapInitialized = false)
    {
        InitializeComponent();
        // The same SRCollectionView is passed again to InitializeServiceRequests on every
        // appearance.
        BindingContext = dashboardViewModel = new(SRCollectionView);
        Common.DisableNavigationBar(this);
        Common.DisableBackOption(this);
        IsMainMapInitialized = isMapInitialized;
        Console.WriteLine("IsMainMapInitialized is " + IsMainMapInitialized);
        AddBottomBar();
        // Both this Appearing handler and the OnAppearing override run each time the page appears.
        this.Appearing += DashboardView_Appearing;
        // The indicator is set only here, so it shows the offline state as it was when the page
        // was built; toggle becomes true only in the online branch.
        if (AppSetting.IsOffline)
        {
            OnlineIndicatior.Source = "offlinedot.png";
            OnlineToggleText.Text = "Offline";
            OnlineToggleText.TextColor = Colors.Red;
        }
        else
        {
            toggle = true;
            OnlineIndicatior.Source = "onlinedot.png";
            OnlineToggleText.Text = "Online";
            OnlineToggleText.TextColor = (Color)App.ResourceDictionary["Colors"]["TertiaryBrightGreen"];
        }
    }
    public async void CheckNotification()
    {
        // A missing key reads as false, so the prompt appears only after the flag was stored as
        // true.
        if (Preferences.ContainsKey("NotificationTapped") && Preferences.Get("NotificationTapped", false))
        {
            // The flag is cleared before the prompt is awaited, so one tap asks only once even
            // when closing the prompt raises Appearing again.
            Preferences.Set("NotificationTapped", false);
            var isNavigate = await PopupAction.DisplayPopup<bool>(new DisplayActionSheetPopup(Icon.Info, "Notification", "  Do you want to Navigate?  "));

            // Navigation needs both a yes answer and a non-empty request number.
            if (isNavigate && !string.IsNullOrEmpty(App.SrNumber))
            {
                // If the main page is a NavigationPage the request page is pushed onto it;
                // otherwise the main page is replaced with a new NavigationPage rooted at that
                // request page.
                var newServiceNavigation = Application.Current.MainPage as NavigationPage;
                if (newServiceNavigation != null)
                {
                    await newServiceNavigation.Navigation.PushAsync(new ServiceRequestPage(App.SrNumber));
                }
                else
                {
                    Application.Current.MainPage = new NavigationPage(new ServiceRequestPage(App.SrNumber));
                }
            }
            // The request number is cleared whatever the answer.
            App.SrNumber = string.Empty;
        }
    }
    private async void DashboardView_Appearing(object sender, EventArgs e)
    {
        try
        {
            // CheckNotification returns void and is not awaited, so loading starts while its
            // prompt may still be open.
            CheckNotification();
            await dashboardViewModel.InitializeServiceRequests(SRCollectionView);
        }
        catch (Exception ex)
        {
            // Clears the page's busy flag after a failure, then reports the exception to App
            // Center.
            IsBusy = false;
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Marks Home as the selected option in the bottom menu added to mainScreenGrid.
    /// </summary>
    private void AddBottomBar() => Common.AddBottomMenu(mainScreenGrid, "Home", (int)OptionType.Home);

    private async void Mainmap_Tapped(object sender, object e)
    {
        // Push failures are reported to App Center rather than thrown from the tap handler.
        try
        {
            await Navigation.PushAsync(new WebmapView());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        var mappage = new WebmapView(null, false, IsMainMapInitialized, false, true);
    }

    private async void Measure_Tapped(object sender, object e)
    {
        try
        {
            await Navigation.PushAsync(new WebmapView("measure"));
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    private async void OnTruckInventory_Tapped(object sender, object e)
    {
        try
        {
            await Navigation.PushAsync(new OnTruckInventory());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    private async void Review_Tapped(object sender, object e)
    {
        try
        {
            Navigation.PushAsync(new WebmapView());
            await Navigation.PushAsync(new ReviewTodayWorkPage());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    private async void ManageOffline_Tapped(object sender, object e)
    {
        try
        {
            await Navigation.PushAsync(new ManageOfflineMapArea());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    void LayerManager_Tapped(object sender, object e)
    {
        Navigation.PushAsync(new BaseLayerPage("DashBoardPage"));
    }

    void Calculator_Tapped(object sender, object e)
    {
        Navigation.PushAsync(new ProductCalculatorPage());
    }

    void field_scouting_Tapped(object sender, object e)
    {
        var mappage = new WebmapView(null, true);
        Application.Current.MainPage.Navigation.PushAsync(mappage);
    }

    private async void SRItems_Tapped(object sender, TappedEventArgs e)
    {
        var status = default(string);
        // With no parameter, status stays null and the request page gets a null status.
        if (e.Parameter != null)
        {
            var obj = e.Parameter as SRList;
            status = obj.SRStatus;
        }
        // A map page is pushed only when none is on the stack, so the request page always ends up
        // above one: a stack of Dashboard becomes Dashboard, Webmap, ServiceRequest, while a stack
        // of Dashboard, Webmap gains only ServiceRequest.
        var mappage = Application.Current.MainPage.Navigation.NavigationStack.OfType<WebmapView>().FirstOrDefault();
        if (mappage == null)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new WebmapView());
        }
        await Application.Current.MainPage.Navigation.PushAsync(new ServiceRequestPage(Status:status));
    }
}
