/*
 * Shows a page listing the kinds of record the user can create, as sorted tool titles built from
 * the legend-visible operational layers of the offline or online web map picked in the
 * constructor. When online layers are still loading, it shows a loader and waits for a
 * WRLayerLoaded message, which rebuilds the list. Tapping an entry goes back to, or opens, a
 * WebmapView and then sends a WRCreateFeature message carrying the tap parameter.
 */
using Esri.ArcGISRuntime.Mapping;
using Microsoft.AppCenter.Crashes;
using CommunityToolkit.Mvvm.Messaging;
using FieldSeeker.Models;
using FieldSeeker.Models.WeakReferences;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Helpers;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.Views.CreateFeature;

public partial class CreateNewRecords : ContentPage
{

    #region Properties

    private ViewModels.CreateNewRecordsViewModel createNewRecordsViewModel { get; set; }

    private Map MainMap;

    #endregion Properties

    #region Constructor

    public CreateNewRecords()
    {
        InitializeComponent();
        BindingContext = createNewRecordsViewModel = new CreateNewRecordsViewModel();
        createNewRecordsViewModel.TitleLableContent = "Create New Location";
        createNewRecordsViewModel.IsIconVisible = false;
        createNewRecordsViewModel.IsActionButtonVisible = false;
        FieldSeekerMAUI.Helpers.Common.DisableBackOption(this, false);
        // Registration comes before AddLocation so that a page still waiting on online layers
        // receives the layer-loaded message that refills its list.
        Weakreferences();
        if (AppSetting.IsOffline)
            MainMap = WebMapModel.OfflineWebmap;
        else
        {
            MainMap = WebMapModel.OnlineWebmap;
        }

        AddLocation();
        Common.AddBottomMenu(mainScreenGrid, "CreateNewLocation", 2, null);
    }

    #endregion Constructor

    #region Misc Methods

    private void AddLocation()
    {
        try
        {
            // Only online mode waits for layers; the offline map is used as is. Returning here
            // leaves ItemsSource unset until OnMessageReceived runs AddLocation again.
            if (!AppSetting.IsOffline && !App.AllLayerLoading)
            {
                loader.IsVisible = true;
                loader.LoaderText = "Layer Loading in Progress, Please Wait...";

                return;
            }

            // Only layers shown in the legend feed the tool list, ordered by layer name.
            List<Layer> layerList = MainMap.OperationalLayers.ToList().Where(x => x.ShowInLegend).OrderBy(x => x.Name).ToList();
            List<string> sortedToolsList = new List<string>();
            List<Helpers.ToolsList> addLocationToolList = Helpers.ToolsList.AddLocation(layerList);

            if (addLocationToolList != null && addLocationToolList.Count > 0)
            {
                foreach (var eachItem in addLocationToolList)
                {
                    // The ULV spray entry is skipped unless the app setting turns those tools on.
                    if (eachItem.ToolTitle == "ULV Spray Treatment")
                    {
                        if (!AppSetting.ShowUlvSprayTools)
                        {
                            continue;
                        }
                    }
                    
                    sortedToolsList.Add(eachItem.ToolTitle);
                }
            }
            // The final order is alphabetical by title, whatever order ToolsList.AddLocation
            // returned.
            sortedToolsList.Sort();
            CreateRecordsCollectionView.ItemsSource = sortedToolsList.ToList();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    private async void CreateLocationItem_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            if (e.Parameter != null)
            {
                var AddLocationIndex = e.Parameter.ToString();

                Page webpageView = null;
                List<Page> navPages = new List<Page>();
                // lastPageIndex starts at the stack count and drops by one per page, so the check
                // below matches only on the second page from the top, the one beneath this page.
                // Example: a stack of Main, WebmapView, this page has count 3, so the check
                // matches at the second iteration and picks the WebmapView.
                var lastPageIndex = Navigation.NavigationStack.Count;
                foreach (var page in Navigation.NavigationStack.Reverse())
                {
                    if (lastPageIndex == Navigation.NavigationStack.Count - 1)
                    {
                        if (page is Webmap.WebmapView)
                        {
                            webpageView = page;
                        }
                    }
                    navPages.Add(page);
                    lastPageIndex--;
                }
                Page mainPage = Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault(page => page is Webmap.WebmapView);

                // Pop back only when the page right beneath is a WebmapView; otherwise a new
                // WebmapView is pushed, including when none exists anywhere in the stack.
                var index = navPages.IndexOf(webpageView);
                if (mainPage != null)
                {

                    if (index == -1)
                        await Application.Current.MainPage.Navigation.PushAsync(new Webmap.WebmapView(null, false, false, false, false, false));
                    else
                        await Application.Current.MainPage.Navigation.PopAsync();
                    
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new Webmap.WebmapView(null, false, false, false, false, false));
                }
                // The message is sent only after the push or pop has been awaited.
                WeakReferenceMessenger.Default.Send(new WRCreateFeature(AddLocationIndex));
            }
        }
        catch (Exception ex)
        {
            // IsBusy is cleared so a failed tap does not leave the page busy.
            createNewRecordsViewModel.IsBusy = false;
            Crashes.TrackError(ex);
        }
    }

    #endregion Misc Methods
    #region WeakReferencesCalls

    public void Weakreferences()
    {
        WeakReferenceMessenger.Default.Register<WRLayerLoaded>(this, (r, m) =>
        {
            OnMessageReceived(m.Value);
        });
    }

    /// <summary>
    /// The message value is ignored. Clearing ItemsSource before AddLocation makes the view take
    /// the rebuilt list.
    /// </summary>
    private void OnMessageReceived(string value)
    {
        loader.IsVisible = false;
        CreateRecordsCollectionView.ItemsSource = null;
        AddLocation();
    }

    #endregion Weakreferences
}
