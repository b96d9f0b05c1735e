/*
 * Lists the activity types a user can record and opens the matching form or map page when one is
 * tapped. On construction the page binds a new view model, subscribes to the layer-loaded message,
 * picks the offline or online web map and fills the list. While online layers are still loading,
 * only a loader is shown. When a WRLayerLoaded message arrives, the loader is hidden and the list
 * is rebuilt from the map's legend-visible layers. A tap routes on the item's title text, and any
 * title without its own case is treated as a non-FieldSeeker layer looked up by name.
 */
using CommunityToolkit.Mvvm.Messaging;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Models.WeakReferences;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.Webmap;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Map = Esri.ArcGISRuntime.Mapping.Map;
namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityList : ContentPage
{
    RecordActivityViewModel recordActivityViewModel { get; set; }
    /// <summary>
    /// Set once in the constructor, so later rebuilds triggered by the layer-loaded message reuse
    /// this same map.
    /// </summary>
    Map MainMap;
    /// <summary>
    /// Rebuilt for each tap that needs it and handed to the pushed form as its page settings.
    /// </summary>
    Dictionary<string, object> InfoAttributeDictionary;
    public RecordActivityList()
    {
        InitializeComponent();

        BindingContext = recordActivityViewModel = new RecordActivityViewModel();

        recordActivityViewModel.TitleLableContent = "Record Activity";
        recordActivityViewModel.IsIconVisible = false;
        recordActivityViewModel.IsActionButtonVisible = false;

        Common.DisableBackOption(this, false);
        // Subscribing before the first build means the page is already listening when it shows the
        // loading state and waits for the layer-loaded message.
        Weakreferences();

        MainMap = AppSetting.IsOffline ? WebMapModel.OfflineWebmap : WebMapModel.OnlineWebmap;
        AddRecordActivity();
        Common.AddBottomMenu(mainScreenGrid, "RecordActivity", 2);
    }

    #region Add Record Activity
    private void AddRecordActivity()
    {
        try
        {
            // Offline maps never wait; online, the list is built only after all layers have
            // loaded, otherwise the loader stays until OnMessageReceived calls this method again.
            if (!AppSetting.IsOffline && !FieldSeekerMAUI.App.AllLayerLoading)
            {
                loader.IsVisible = true;
                loader.LoaderText = "Layer Loading in Progress, Please Wait...";
            }
            else
            {
                // Only layers shown in the legend, ordered by name, are passed to
                // ToolsList.RecordeActivity to become tool entries.
                var layerList = MainMap.OperationalLayers.ToList()
                                            .Where(x => x.ShowInLegend == true)
                                            .OrderBy(x => x.Name)
                                            .ToList();

                List<string> activityInfoDataModelList = new();
                //activity Info List
                List<ToolsList> _activityList = ToolsList.RecordeActivity(layerList);
                // A null or empty tool list leaves the collection empty instead of throwing.
                if (_activityList != null && _activityList.Count > 0)
                {
                    foreach (var item in _activityList)
                    {
                        activityInfoDataModelList.Add(item.ToolTitle);
                    }
                }

                // Titles are sorted alphabetically here because tool titles need not follow the
                // layer-name order used above.
                activityInfoDataModelList.Sort();

                //add Record Activity Toos List
                RecordActivityCollectionView.ItemsSource = activityInfoDataModelList.ToList();
            }
        }
        catch (Exception ex)
        {
            // Errors are reported to App Center and the list keeps whatever it showed before.
            Crashes.TrackError(ex);
        }
    }

    #endregion

    #region WeakReferences
    public void Weakreferences()
    {
        // Each WRLayerLoaded message hides the loader and rebuilds the list.
        WeakReferenceMessenger.Default.Register<WRLayerLoaded>(this, (r, m) => { OnMessageReceived(m.Value); });
    }

    private void OnMessageReceived(string value)
    {
        loader.IsVisible = false;
        // Clearing the source first makes the view drop its old items before the rebuilt list is
        // assigned; a repeated message simply rebuilds again.
        RecordActivityCollectionView.ItemsSource = null;

        AddRecordActivity();
    }
    #endregion

    #region Selected RecordActivity Item
    private async void RecordActivityItem_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // The parameter carries the tapped item's title, and a tap without one does nothing.
            if (e.Parameter != null)
            {
                string title = e.Parameter.ToString();

                // Matching is exact, case-sensitive text against the titles from ToolsList, so a
                // title that differs at all falls through to the default branch.
                switch (title)
                {
                    case "Site Visit":
                        {
                            // Site Visit and QA Activity open the same SiteVisitList form and
                            // differ only in the page title and site type entries.
                            InfoAttributeDictionary = new Dictionary<string, object>();
                            InfoAttributeDictionary.Add("PageTitle", "Site Visit");
                            InfoAttributeDictionary.Add("SiteType", AppConstant.SiteVisitType.SiteVisitType.ToString());
                            await Navigation.PushAsync(new RecordActivityForm(InfoAttributeDictionary, NewLocationType.SiteVisitList));
                        }
                        break;
                    case "Landing Count":
                        {
                            await Navigation.PushAsync(new RecordActivityForm(NewLocationType.LandingCountLocation));
                        }
                        break;
                    case "Field Scouting":
                        {
                            // Opens the map view instead of a form, pushed through the
                            // application's main page navigation.
                            Application.Current.MainPage.Navigation.PushAsync(new WebmapView(null, true, false));
                        }
                        break;
                    case "Activities and Time":
                        {
                            var activitesAndTimeInformation = new ActivitesAndTimeInformation();
                            // The form gets no existing record, together with a new information
                            // object in create mode with point geometry.
                            activitesAndTimeInformation.FeaturesMode = AppConstant.FeaturesMode.Create.ToString();
                            activitesAndTimeInformation.FeaturesType = AppConstant.GeomType.Point.ToString();
                            await Navigation.PushAsync(new RecordActivityUpdateForm(null, NewLocationType.ActivitiesTime, false, false, activitesAndTimeInformation));
                        }
                        break;
                    case "QA Activity":
                        {
                            InfoAttributeDictionary = new Dictionary<string, object>();
                            InfoAttributeDictionary.Add("PageTitle", "QA Activity Sites");
                            InfoAttributeDictionary.Add("SiteType", AppConstant.SiteVisitType.QAActivityType.ToString());
                            await Navigation.PushAsync(new RecordActivityForm(InfoAttributeDictionary, NewLocationType.SiteVisitList));
                        }
                        break;
                    case "Storm Drain Treatment":
                        {
                            // The shared storm-drain flag is set before the map view is pushed.
                            AppSetting.IsStormDrainVisible = true;
                            await Application.Current.MainPage.Navigation.PushAsync(new WebmapView(null, false, false, true));
                        }
                        break;
                    case "Sample Activity":
                        {
                            await Navigation.PushAsync(new RecordActivityForm(NewLocationType.SampleLocation));
                        }
                        break;
                    case "Trap Data":
                        {
                            await Navigation.PushAsync(new RecordActivityForm(NewLocationType.TrapLocation));
                        }
                        break;
                    case "Rodent Inspection":
                        {
                            await Navigation.PushAsync(new RecordActivityForm(NewLocationType.RodentInspection));
                        }
                        break;
                    default:
                        {
                            //which to add new  (Non-Fieldseeker) 
                            string selectedNFLayer = title.Replace(" ", string.Empty);
                            // Spaces are stripped from the title to form the layer name, so "Test
                            // Layer" is looked up as "TestLayer" in WebMapModel.Webmap rather than
                            // in MainMap; the table's DisplayName then becomes the page title.
                            ServiceFeatureTable serviceFeatureTable = await Common.GetServiceFeatureTableByName(selectedNFLayer, WebMapModel.Webmap);
                            InfoAttributeDictionary = new Dictionary<string, object>();
                            InfoAttributeDictionary.Add("PageTitle", serviceFeatureTable.DisplayName);
                            InfoAttributeDictionary.Add("Layer", selectedNFLayer);

                            await Navigation.PushAsync(new RecordActivityForm(InfoAttributeDictionary, NewLocationType.NonFieldseekerLayer));
                        }
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            // Lookup or navigation failures are reported and the page stays on the list.
            Crashes.TrackError(ex);
        }
    }
    #endregion
}
