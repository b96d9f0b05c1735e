/*
 * Lets the user pick a base map. On first appearance it loads the base-map choices into the
 * collection view. A tap stores the chosen item in Common.BaseMapItem and closes the page;
 * offline, it only shows a notice and closes. The back button returns to the screen named by
 * Route, which only the second constructor sets.
 */
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.Dashboard;
using FieldSeeker.Views.Webmap;
using FieldSeekerMAUI.Helpers;
using MauiPopup;
using System;

namespace FieldSeeker.Views.LayerManage;

public partial class BaseLayerPage : ContentPage
{
    public string Route = "";

    public BaseLayerPage()
    {
        InitializeComponent();
    }

    public BaseLayerPage(string _Route)
    {
        InitializeComponent();
        Route = _Route;
        Common.AddTopLayerMenu(mainScreenGrid, "Base Maps",0,Route);
    }

    public LayerManagerViewModel layerManagerViewModels { get; set; }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        layerManagerViewModel.TitleLableContent = "Layer Manager";
        layerManagerViewModel.IsIconVisible = false;
        layerManagerViewModel.IsActionButtonVisible = false;
        // Loads only while the source is null, so later appearances reuse the loaded list.
        if (layerManagerViewModel.BaseMapSelectorItemSource == null)
        {
            await layerManagerViewModel.InitializeBaseMapsAsync();
            BaseMapCollectionView.ItemsSource = layerManagerViewModel.BaseMapSelectorItemSource;
        }
    }

    private async void BaseLayer_Tapped(object sender, TappedEventArgs e)
    {
        if (!AppSetting.IsOffline)
        {
            // The tapped item's parameter carries the selected BaseMapSelectorModel.
            Common.BaseMapItem = (e.Parameter as BaseMapSelectorModel).BaseMapItem;
            await PopupAction.DisplayPopup(new Controls.DisplayAlertPopup(Enums.Icon.Info, " Your default basemap is changed Successfully"));
            await Application.Current.MainPage.Navigation.PopAsync();
        }
        else
        {
            await PopupAction.DisplayPopup(new Controls.DisplayAlertPopup(Enums.Icon.Info, "This Functionality requires internet connectivity and not supported in offline mode."));
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }

    protected override bool OnBackButtonPressed()
    {
        base.OnBackButtonPressed();
        // Route is compared exactly; any other value, including the empty default, does nothing
        // here but still consumes the press.
        if (Route == "DashBoardPage")
        {
            Application.Current.MainPage = new NavigationPage(new DashboardView(false));
        }
        else if (Route == "WebMapView")
        {
            var webmapviewpage = Application.Current.MainPage.Navigation.NavigationStack
    .FirstOrDefault(page => page is WebmapView);
            if (webmapviewpage != null)
            {
                // Walks the stack from the top, removing pages above the first WebmapView; for
                // [Dashboard, WebmapView, Layers, BaseLayer] it removes BaseLayer then Layers.
                foreach (var page in Application.Current.MainPage.Navigation.NavigationStack.Reverse())
                {
                    if (page == webmapviewpage)
                        break;

                    Application.Current.MainPage.Navigation.RemovePage(page);
                }
            }
            else
            {
                // If WebmapView not found, push the dashboard
                Application.Current.MainPage.Navigation.PushAsync(new DashboardView(false));
            }
        }
        // True marks the back press handled, so the default pop does not also run.
        return true;
    }
}
