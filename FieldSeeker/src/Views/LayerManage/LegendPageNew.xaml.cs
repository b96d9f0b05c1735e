/*
 * Shows the legend groups in the layer manager, loading them from the view model when the page
 * appears and binding them to the GroupLegends layout. The Route passed to the constructor decides
 * what the back button does: make a fresh dashboard the root page, or go back to a web map page
 * that is already on the navigation stack.
 */
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.Dashboard;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Views.LayerManage;

public partial class LegendPageNew : ContentPage
{
    /// <summary>
    /// Only the second constructor sets this. With the parameterless one it stays null, so back
    /// matches neither branch.
    /// </summary>
    public string Route;

    public LegendPageNew()
    {
        InitializeComponent();

    }

    public LegendPageNew(string _Route)
    {
        InitializeComponent();

        Route = _Route;
        Common.AddTopLayerMenu(mainScreenGrid, "Legends", 0, Route);
    }
    protected override async void OnAppearing()
    {

        try
        {
            base.OnAppearing();
            layerManagerViewModel.TitleLableContent = "Layer Manager";
            layerManagerViewModel.IsIconVisible = false;
            layerManagerViewModel.IsActionButtonVisible = false;
            // Legends are fetched and bound only while the list is still null.
            if (layerManagerViewModel.LegendGroupList == null)
            {
                await layerManagerViewModel.GetLegends();
                BindableLayout.SetItemsSource(GroupLegends, layerManagerViewModel.LegendGroupList.AsEnumerable());
            }
        }
        catch (Exception ex)
        {
            // OnAppearing is async void, so an uncaught exception would escape. Errors are
            // reported here instead.
            Crashes.TrackError(ex);
        }
    }
    protected override bool OnBackButtonPressed()
    {
        base.OnBackButtonPressed();
        if (Route == "DashBoardPage")
        {
            Application.Current.MainPage = new NavigationPage(new DashboardView(false));

        }
        else if (Route == "WebMapView")
        {

            var page = Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault(page => page is Webmap.WebmapView);
            if (page is not null)
            {
                // Walk the stack from the top down, removing each page until the map is
                // reached so it shows again. ToList snapshots the stack so the removals don't
                // alter the loop.
                foreach (var p in Application.Current.MainPage.Navigation.NavigationStack.Reverse().ToList())
                {
                    if (p == page)
                        break;
                    Application.Current.MainPage.Navigation.RemovePage(p);
                }
            }
            else
            {
                // When no map page is on the stack, only this page is popped.
                Application.Current.MainPage.Navigation.PopAsync();
            }
        }

        // Returning true marks the back press as handled, even when Route matches neither value.
        return true;
    }
}
