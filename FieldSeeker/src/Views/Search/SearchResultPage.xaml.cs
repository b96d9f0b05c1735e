/*
 * Shows a list of search results, 500 at a time once there are more than 500, with Next and
 * Previous labels moving through the pages. Tapping a row's stack expands it into a grid of its
 * attribute names and values, built in code. Tapping a row's image selects it, finds its position
 * in the full list and opens an action sheet; AddMenuType then runs the chosen action: zoom to the
 * result, show directions, open a site visit, or show activity history. Zooming pops this page and
 * raises GetZoomFeatureData, which OnImageTapped has first wired to the view model's
 * ZoomToMapAsync. Saving the search appends a name#query#layers record to SaveSearch.txt, using
 * '^' between records.
 */
using FieldSeeker.Helpers;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeeker.Views.ActivityHistory;
using FieldSeeker.Views.RecordActvity;
using System.Collections.ObjectModel;
using System.Diagnostics;
using FieldSeeker.Controls;
using CommunityToolkit.Maui.Views;
using FieldSeeker.ViewModels;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Shapes;
using static FieldSeeker.Models.AppSetting;
using Microsoft.Maui.Graphics.Text;
using Esri.ArcGISRuntime.Maui;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Data;
using Microsoft.Maui;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Authentication;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading.Tasks;
using static System.Collections.Specialized.BitVector32;
using Color = Microsoft.Maui.Graphics.Color;
using System.Linq;
using Esri.ArcGISRuntime.Geometry;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.Maui.Controls.PlatformConfiguration;
using System.Collections.Immutable;
using FieldSeeker.Models;
using FieldSeeker.Enums;
using Microsoft.Extensions.Primitives;

namespace FieldSeeker.Views.Search;

public partial class SearchResultPage : ContentPage
{
    /// <summary>
    /// Built in the constructor. Its SearchResultInformationList is the list the menu actions index
    /// into. It is not the page's final binding context, but it stays reachable through this
    /// property.
    /// </summary>
    private SearchResultViewModel searchResultViewModel{ get; set; }
    /// <summary>
    /// Copy of the results passed to the constructor. Its count decides whether paging is used and
    /// feeds SearchResultText, and OnImageTapped searches it for the tapped item's position.
    /// </summary>
    List<SearchResultInformation> searchData;
    /// <summary>
    /// Zero-based index of the chunk in SpitSearchResultList now shown. It is never reset, so
    /// OnAppearing finds it where the user left it.
    /// </summary>
    public int pages = 0;
    /// <summary>
    /// Chunks of at most 500 results, built once in the constructor; for example, 1234 results give
    /// three chunks of 500, 500 and 234.
    /// </summary>
    List<List<SearchResultInformation>> SpitSearchResultList;

    /// <summary>
    /// Raised by the "Zoom to Location" action after this page has been popped, carrying a
    /// SearchResultInformation with IsShowingResult set to true.
    /// </summary>
    public event EventHandler<SearchResultInformation> GetZoomFeatureData;

    /// <summary>
    /// Text of SaveSearch.txt as last read by OnOKSaveButtonClicked, with records split by '^' and
    /// fields by '#'. It stays empty until the first save on this page instance reads the file.
    /// </summary>
    string ReadFile = string.Empty;
    /// <summary>
    /// Query text given by the caller, stored as the second '#' field of a saved record.
    /// </summary>
    string SearchQuery = string.Empty;

    /// <summary>
    /// Counts every result, not just the shown page: 1 gives "1 Result", while 0 or 742 give "0
    /// Results" and "742 Results".
    /// </summary>
    public string SearchResultText
    {
        get
        {
            return $"{searchData.Count} {(searchData.Count == 1 ? "Result" : "Results")}";
        }
    }

    #region Public Method

    /// <summary>
    /// The view model is set as binding context and then replaced by the page itself, so XAML
    /// bindings resolve against page members such as SearchResultText. The collection is copied
    /// into a new list before it is split into chunks of 500.
    /// </summary>
    public SearchResultPage(ObservableCollection<SearchResultInformation> ObjSearchResultInformationList, string _SearchedQuery)
    {
        InitializeComponent();
        
        BindingContext =searchResultViewModel= new SearchResultViewModel(ObjSearchResultInformationList);
        searchData = new List<SearchResultInformation>(ObjSearchResultInformationList);
        SpitSearchResultList = SplitList(searchData);
        BindingContext = this;
        SearchQuery = _SearchedQuery;
    }
    #endregion

    #region Private Method


    /// <summary>
    /// Only the item list and the page label are set here. The enabled state and colour of the
    /// Previous and Next labels are left as the tap handlers last set them.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Paging appears only above 500 results, so exactly 500 still shows as one list. The
        // page shown last is shown again when the user comes back to this list.
        if (searchData.Count > 500)
        {
            pagingStack.IsVisible = true;
            pageNumber.IsVisible = true;
            // ItemsSource is cleared before the new list is set, as every place in this page that
            // swaps the list does.
            SearchResultCollection.ItemsSource = null;
            SearchResultCollection.ItemsSource = SpitSearchResultList[pages].ToList();
            if (pages == 0)
            {
                pageNumber.Text = "(1-500)";
            }
        }
        else
        {
            pagingStack.IsVisible = false;
            pageNumber.IsVisible = false; 
            SearchResultCollection.ItemsSource = null;
            SearchResultCollection.ItemsSource = searchData;
        }
    }
    /// <summary>
    /// Steps through the list nSize items at a time, and GetRange copies each span into its own
    /// list. For example, 1001 items give spans (0,500), (500,500) and (1000,1). An empty list
    /// gives an empty result, and nSize must be positive, since 0 would never advance i.
    /// </summary>
    public static List<List<SearchResultInformation>> SplitList(List<SearchResultInformation> searchData, int nSize=500)
    {
        var list = new List<List<SearchResultInformation>>();
        for (int i = 0; i < searchData.Count; i += nSize)
        {
            list.Add(searchData.GetRange(i, Math.Min(nSize, searchData.Count - i)));
        }
        return list;
    }
    /// <summary>
    /// When anything in the try block throws, the error is logged, selectedIndex stays -1, and the
    /// action sheet still opens.
    /// </summary>
    async void OnImageTapped(object sender, TappedEventArgs e)
    {
        int selectedIndex = -1;
        try
        {
            Image img = (Image)sender;
            // Relies on the item template placing the image exactly five levels below the
            // CollectionView. With "as", any other ancestor type gives null, the GetType call
            // below then throws, and the catch logs it.
            var clone =img.Parent.Parent.Parent.Parent.Parent as CollectionView;
            if (clone.GetType()==typeof(CollectionView))
            {
                var selectedData = img.BindingContext;
                clone.SelectedItem=selectedData;
                int index = 0;
                // The index is the tapped item's position in the whole result list, which the
                // menu actions read, whichever page of 500 is shown. Only the first item equal to
                // the tapped binding context is matched.
                foreach (var item in searchData)
                {
                    if(item.Equals(selectedData))
                    {
                        selectedIndex = index;
                        break;
                    }
                    index++;
                }
                // Removing ZoomToMapAsync before adding it leaves a single subscription, however
                // many times a row is tapped. The collection's selection is then cleared so the
                // same row can be tapped again.
                if(clone.SelectedItem!=null)
                {
                    GetZoomFeatureData -= searchResultViewModel.ZoomToMapAsync;
                    GetZoomFeatureData += searchResultViewModel.ZoomToMapAsync;
                    SearchResultCollection.SelectedItem = null;
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

        // The reply is the text of the chosen entry from AppConstant.SearchMenuList, or "Cancel".
        var menuChoice = await Application.Current.MainPage.DisplayActionSheet(
       "Select your choice", "Cancel", null,AppConstant.SearchMenuList);

        // Only the "Cancel" text returns early. Any other reply goes to AddMenuType, whose switch
        // does nothing for text that matches no case.
        if (menuChoice == "Cancel")
        {
            return;
        }
        else
        {
            var validMenuChoice = menuChoice;
            AddMenuType(validMenuChoice, selectedIndex);
        }
    }

    /// <summary>
    /// Copies the feature, GlobalID, location name and geometry of
    /// SearchResultInformationList[index] into a fresh ObjSearchResultInformation on the view
    /// model. It then builds the information object that ActivityHistoryList takes for the layer
    /// named by FeatureName, and pushes that page. A FeatureName matching no case pushes nothing.
    /// </summary>
    public async void GetHistoryDetails(int index)
    {
        Dictionary<string, object> SiteDetails = new Dictionary<string, object>();
        searchResultViewModel.ObjSearchResultInformation = new SearchResultInformation();
        searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature = searchResultViewModel.SearchResultInformationList[index].SelectedArcGISFeature;
        searchResultViewModel.ObjSearchResultInformation.GlobalID = searchResultViewModel.SearchResultInformationList[index].GlobalID;
        searchResultViewModel.ObjSearchResultInformation.LocationName = searchResultViewModel.SearchResultInformationList[index].LocationName;
        searchResultViewModel.ObjSearchResultInformation.FeatureGeometry = searchResultViewModel.SearchResultInformationList[index].FeatureGeometry;
        // The three location layers share one branch, and the geometry kind comes from the layer
        // name.
        switch (searchResultViewModel.FeatureName)
        {
            case "PointLocation":
            case "LineLocation":
            case "PolygonLocation":
                GeometryTypeLocal GeometryType;
                if (searchResultViewModel.FeatureName == "PointLocation")
                {
                    GeometryType = GeometryTypeLocal.Point;
                }
                else if (searchResultViewModel.FeatureName == "LineLocation")
                {
                    GeometryType = GeometryTypeLocal.Line;
                }
                else
                {
                    GeometryType = GeometryTypeLocal.Polygon;
                }
                // FeaturesType is PointLocation for all three location layers; line versus polygon
                // reaches ActivityHistoryList only through GeometryType.
                PointLocationFeaturesInformation PointInformation = new()
                {
                    FeaturesType = AppSetting.Layers.PointLocation
                };
                var IsGlobalID = searchResultViewModel.ObjSearchResultInformation.GlobalID;
                PointInformation.GlobalID = searchResultViewModel.ObjSearchResultInformation.GlobalID;
                if (searchResultViewModel.ObjSearchResultInformation.LocationName != null)
                    PointInformation.NAME = searchResultViewModel.ObjSearchResultInformation.LocationName;
                if (searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature != null)
                    PointInformation.SelectedArcGISFeature = searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature;

                // Reads from PointInformation.SelectedArcGISFeature, so this line needs a feature
                // to have been set just above. The date is copied as a string only when the
                // attribute exists and is not null.
                if (PointInformation.SelectedArcGISFeature.Attributes.ContainsKey(AppSetting.Field.NEXTACTIONDATESCHEDULED) && PointInformation.SelectedArcGISFeature.GetAttributeValue(AppSetting.Field.NEXTACTIONDATESCHEDULED) !=null)
                {
                    PointInformation.NEXTACTIONDATESCHEDULED = PointInformation.SelectedArcGISFeature.GetAttributeValue(AppSetting.Field.NEXTACTIONDATESCHEDULED).ToString();
                }

                // The centre of the geometry's extent goes under "FeatureCenterPointGeometry". The
                // key is absent when the result has no geometry.
                if (searchResultViewModel.ObjSearchResultInformation.FeatureGeometry != null)
                    SiteDetails.Add("FeatureCenterPointGeometry", searchResultViewModel.ObjSearchResultInformation.FeatureGeometry.Extent.GetCenter());
                PointInformation.SiteVisitValueDictionary = SiteDetails;
                await Navigation.PushAsync(new ActivityHistoryList(PointInformation, GeometryType, false));
                break;
            // Each of the remaining layers copies GlobalID, LOCATIONNAME and the feature into its
            // own information type, then uses the two-argument ActivityHistoryList constructor.
            case "LandingCountLocation":
                LandingCountInformation LandingCountInformation = new();
                var IsGlobaIDLanding = searchResultViewModel.ObjSearchResultInformation.GlobalID;
                LandingCountInformation.GlobalID = searchResultViewModel.ObjSearchResultInformation.GlobalID;
                if (searchResultViewModel.ObjSearchResultInformation.LocationName != null)
                    LandingCountInformation.LOCATIONNAME = searchResultViewModel.ObjSearchResultInformation.LocationName;
                if (searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature != null)
                    LandingCountInformation.SelectedArcGISFeature = searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature;

                await Navigation.PushAsync(new ActivityHistoryList(LandingCountInformation, false));
                break;
            case "SampleLocation":
                SampleCollectionInformation sampleLocationInformationInformation = new ();
                var IsGlobaIDSampleLocation = searchResultViewModel.ObjSearchResultInformation.GlobalID;
                sampleLocationInformationInformation.GlobalID = searchResultViewModel.ObjSearchResultInformation.GlobalID;
                if (searchResultViewModel.ObjSearchResultInformation.LocationName != null)
                    sampleLocationInformationInformation.LOCATIONNAME = searchResultViewModel.ObjSearchResultInformation.LocationName;
                if (searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature != null)
                    sampleLocationInformationInformation.SelectedArcGISFeature = searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature;

                await Navigation.PushAsync(new ActivityHistoryList(sampleLocationInformationInformation, false));
                break;
            case "TrapLocation":
                TrapDataInformation TrapLocationInformation = new();
                var IsGlobaIDTrap = searchResultViewModel.ObjSearchResultInformation.GlobalID;
                TrapLocationInformation.GlobalID = searchResultViewModel.ObjSearchResultInformation.GlobalID;
                if (searchResultViewModel.ObjSearchResultInformation.LocationName != null)
                    TrapLocationInformation.LOCATIONNAME = searchResultViewModel.ObjSearchResultInformation.LocationName;
                if (searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature != null)
                    TrapLocationInformation.SelectedArcGISFeature = searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature;

                await Navigation.PushAsync(new ActivityHistoryList(TrapLocationInformation, false));
                break;
            case "ServiceRequest":
                ServicesRequestInformation ServicesRequestInformation = new();
                var IsGlobaIDServiceRequest = searchResultViewModel.ObjSearchResultInformation.GlobalID;
                ServicesRequestInformation.GlobalID = searchResultViewModel.ObjSearchResultInformation.GlobalID;
                if (searchResultViewModel.ObjSearchResultInformation.LocationName != null)
                    ServicesRequestInformation.LOCATIONNAME = searchResultViewModel.ObjSearchResultInformation.LocationName;
                if (searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature != null)
                    ServicesRequestInformation.SelectedArcGISFeature = searchResultViewModel.ObjSearchResultInformation.SelectedArcGISFeature;

                await Navigation.PushAsync(new ActivityHistoryList(ServicesRequestInformation, false));
                break;
        }
    }

    /// <summary>
    /// MenuChoiceIndex holds the menu text, not a number. The attribute dictionary is filled from
    /// SearchResultInformationList[index] for every choice, before the try block, so index must be
    /// a valid position in that list.
    /// </summary>
    public async void AddMenuType(string MenuChoiceIndex, int index)
    {
        Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>
        {
            { "FeaturesMode", AppConstant.FeaturesMode.Create.ToString() },
            { "FeaturesType", AppConstant.GeomType.Point.ToString() },
            { AppSetting.Field.FieldTech, AppSetting.FieldTech },
            { AppSetting.Field.Name, searchResultViewModel.SearchResultInformationList[index].LocationName },
            {AppSetting.Field.Zone,searchResultViewModel.SearchResultInformationList[index].Zone},   
            {AppSetting.Field.Zone2,searchResultViewModel.SearchResultInformationList[index].Zone2},         
             { AppSetting.Field.GlobalId, searchResultViewModel.SearchResultInformationList[index].GlobalID },
            { AppSetting.Field.ObjectId, searchResultViewModel.SearchResultInformationList[index].OBJECTID },
            {"FeatureGeometry", searchResultViewModel.SearchResultInformationList[index].FeatureGeometry },
             { AppSetting.Field.HABITAT, searchResultViewModel.SearchResultInformationList[index].Habitat }
        };
        // The initializer never adds NEXTACTIONDATESCHEDULED, so this adds it with an empty
        // string. The Site Visit page therefore receives the key.
        if (AttributesDictionary != null)
        {
            if (!AttributesDictionary.ContainsKey(AppSetting.Field.NEXTACTIONDATESCHEDULED))
            {
                AttributesDictionary.Add(AppSetting.Field.NEXTACTIONDATESCHEDULED,"");
            }
        }

        // Present only when the result has a geometry, as in GetHistoryDetails.
        if (searchResultViewModel.SearchResultInformationList[index].FeatureGeometry != null)
            AttributesDictionary.Add("FeatureCenterPointGeometry", searchResultViewModel.SearchResultInformationList[index].FeatureGeometry.Extent.GetCenter());


        try
        {

            // Cases match the menu text exactly, including case and spacing.
            switch (MenuChoiceIndex)
            {
                // Does nothing when the result has no geometry. Otherwise only geometry, layer,
                // feature and OBJECTID are carried over, and the page is popped before the event
                // is raised.
                case "Zoom to Location":

                    if (searchResultViewModel.SearchResultInformationList[index].FeatureGeometry != null)
                    {
                        SearchResultInformation SearchResult = new()
                        {
                            FeatureGeometry = searchResultViewModel.SearchResultInformationList[index].FeatureGeometry,
                            SelectedFeatureLayer = searchResultViewModel.SearchResultInformationList[index].SelectedFeatureLayer,
                            SelectedArcGISFeature = searchResultViewModel.SearchResultInformationList[index].SelectedArcGISFeature,
                            OBJECTID = searchResultViewModel.SearchResultInformationList[index].OBJECTID,
                            IsShowingResult = true
                        };
                        if (Navigation.NavigationStack.Count > 0)
                        {
                            await Navigation.PopAsync();
                        }
                        // Invoke is called on the event directly. With no handler attached it
                        // throws, and the catch below logs the error.
                        GetZoomFeatureData.Invoke(this, SearchResult);
                    }
                    break;
                // Directions are requested only when the result has a geometry.
                case "Show Directions":
                    searchResultViewModel.ObjSearchResultInformation = new SearchResultInformation();
                    searchResultViewModel.ObjSearchResultInformation.FeatureGeometry = searchResultViewModel.SearchResultInformationList[index].FeatureGeometry;
                    if (searchResultViewModel.ObjSearchResultInformation.FeatureGeometry != null)
                        Common.ShowDirection(searchResultViewModel.ObjSearchResultInformation.FeatureGeometry);
                    break;
                // The dictionary gets a title, an info title, the address as description, and a
                // location type code: PT, LN or PL for point, line and polygon layers. Other
                // layers get no LOCTYPE entry. Before the push, the layer's fields are checked for
                // a coded "treat" symbology value.
                case "Site Visit":
                    searchResultViewModel.ObjSearchResultInformation = new SearchResultInformation();
                    searchResultViewModel.ObjSearchResultInformation.Address = searchResultViewModel.SearchResultInformationList[index].Address;

                    AttributesDictionary.Add("PageTitle", "Site Visit");
                    AttributesDictionary.Add("InfoTitle", "Inspection");
                    AttributesDictionary.Add(AppSetting.Field.Description, searchResultViewModel.ObjSearchResultInformation.Address);
                    if (searchResultViewModel.FeatureName == AppSetting.Layers.PointLocation)
                    {
                        AttributesDictionary.Add(AppSetting.Field.LOCTYPE, "PT");
                    }
                    else if (searchResultViewModel.FeatureName == AppSetting.Layers.LineLocation)
                    {
                        AttributesDictionary.Add(AppSetting.Field.LOCTYPE, "LN");
                    }
                    else if (searchResultViewModel.FeatureName == AppSetting.Layers.PolygonLocation)
                    {
                        AttributesDictionary.Add(AppSetting.Field.LOCTYPE, "PL");
                    }
                    if (searchResultViewModel.FeatureName != null)
                    {
                        var result = await Common.GetFieldsByLayerName(searchResultViewModel.FeatureName, WebMapModel.Webmap);
                        if (result != null)
                        {
                            foreach (var fields in result)
                            {
                                // Both the field name and the code are compared in lower case, so
                                // "Symbology" and "TREAT" also match.
                                if (fields.Name.ToLower() == "symbology")
                                {
                                    if (fields.Domain != null)
                                    {
                                        // A Domain of another type makes this cast throw. The
                                        // catch below logs it, and the site visit page is not
                                        // pushed.
                                        foreach (CodedValue codedvalue in (((CodedValueDomain)fields.Domain).CodedValues).ToList())
                                        {
                                            if (codedvalue.Code.ToString().ToLower() == "treat")
                                            {
                                                // A static application-wide flag that this code only
                                                // ever sets to true. The break leaves only the inner
                                                // loop, so the remaining fields are still scanned.
                                                FieldSeeker.Models.AppSetting.SymbologyTreatPresent = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    await Navigation.PushAsync(new SiteVisitMosquitoInspection(AttributesDictionary,true));
                    break;
                // GetHistoryDetails is async void and not awaited, so exceptions it throws after
                // its first await do not reach this catch.
                case "View Activity History":
                    GetHistoryDetails(index);
                    break;
            }
        }
        catch(Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }
    /// <summary>
    /// Toggles the item's nested "stackVisible" layout. On opening, it clears ResultStackLayout and
    /// rebuilds a two-column grid from SearchResultDictionary. Height is 180 plus a per-platform
    /// row height times the entry count; with 6 entries that is 354 on iOS, 402 on Android and 390
    /// elsewhere. On closing, HeightRequest is reset to -1, which lets the layout size itself
    /// again.
    /// </summary>
    private void OnStackTapped(object sender, TappedEventArgs e)
    {
        StackLayout tappedStackLayout = (StackLayout)sender;
        SearchResultInformation SearchResultInformation = (SearchResultInformation)tappedStackLayout.BindingContext;
        StackLayout nestedStackLayout = tappedStackLayout.FindByName("stackVisible") as StackLayout;
        StackLayout resultStackLayout = tappedStackLayout.FindByName("ResultStackLayout") as StackLayout;
        // Toggle the visibility of the nested StackLayout
        nestedStackLayout.IsVisible = !nestedStackLayout.IsVisible;

        if (nestedStackLayout.IsVisible)
        {
            try
            {
                if (resultStackLayout != null)
                {
                    if (resultStackLayout.Children.Count > 0)
                    {
                        resultStackLayout.Children.Clear();
                    }
                }

                Dictionary<string, object> keyValuePairs = SearchResultInformation.SearchResultDictionary;
                if(DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    tappedStackLayout.HeightRequest = 180 + (keyValuePairs.Count * 29);

                }
                else if(DeviceInfo.Platform == DevicePlatform.Android)
                {
                    tappedStackLayout.HeightRequest = 180 + (keyValuePairs.Count * 37);

                }
                else
                {
                    tappedStackLayout.HeightRequest = 180 + (keyValuePairs.Count * 35);

                }
                var layoutVisibleContainer = resultStackLayout;
                var newLayout = new Grid();
                int count = 0;
                foreach (KeyValuePair<string, object> keyValue in keyValuePairs)
                {
                    string ValueString;
                    // DateTimeOffset values are shown in local time as "dd/MM/yyyy HH:mm:ss tt", a
                    // 24-hour clock followed by the AM/PM designator. A null value makes GetType
                    // throw; the catch logs it and no grid is added.
                    if (keyValue.Value.GetType() == typeof(DateTimeOffset))
                    {
                        DateTimeOffset datetimeoffsetValue = (DateTimeOffset)keyValue.Value;
                        datetimeoffsetValue = datetimeoffsetValue.ToLocalTime();
                        ValueString = datetimeoffsetValue.ToString("dd/MM/yyyy HH:mm:ss tt");
                    }
                    else
                    {
                        ValueString = keyValue.Value.ToString();
                    }

                    // For a key named "active" in any case, "1" shows as True and every other
                    // value as False.
                    if (keyValue.Key.ToLower() == "active")
                    {
                        ValueString = keyValue.Value.ToString() == "1" ? "True" : "False";
                    }
                    var labelLeft = new Label
                    {
                        Text = keyValue.Key,
                        Margin = new Thickness(0, 5),
                        HorizontalOptions = LayoutOptions.Start,
                        FontAttributes = Microsoft.Maui.Controls.FontAttributes.None,
                        TextColor = Color.FromArgb("#6E6E6E")
                    }; 
                    labelLeft.LineBreakMode = LineBreakMode.TailTruncation;
                    labelLeft.SetDynamicResource(Label.StyleProperty, "labelStyle");
                    var labelRight = new Label
                    {
                        Text = ValueString,
                        HorizontalOptions = LayoutOptions.End,
                        FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold
                    };
                    labelRight.LineBreakMode = LineBreakMode.TailTruncation;
                    labelRight.SetDynamicResource(Label.StyleProperty, "labelStyle");

                    // One auto-height row per entry, with the key label in column 0 and the value
                    // label in column 1 of the same row.
                    newLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    newLayout.Add(labelLeft, 0, count);
                    newLayout.Add(labelRight, 1, count);
                    count++;
                }
                layoutVisibleContainer.Children.Add(newLayout);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        else
        {
            tappedStackLayout.HeightRequest = -1;
        }
    }
    /// <summary>
    /// Navigation back to the map is handled entirely by the view model.
    /// </summary>
    private void Button_Clicked(object sender, EventArgs e)
    {
        searchResultViewModel.GoToMapView();
    }
    /// <summary>
    /// Saves the current search under the name typed into the overlay. The name is trimmed and must
    /// not be empty. The duplicate test looks for Name + "#" as a substring of the last text read,
    /// so an existing "MyPark" record also blocks the name "Park".
    /// </summary>
    private async void OnOKSaveButtonClicked(object sender, EventArgs args)
    {
        try
        {
            EnteredName.Unfocus();
            string Name = EnteredName.Text?.Trim();
            if (string.IsNullOrEmpty(Name) || string.IsNullOrWhiteSpace(Name))
            {
                await DisplayAlert("Info!", "Please Enter Search Result Name", "OK");
                return;
            }
            if (!string.IsNullOrEmpty(ReadFile))
            {
                if (ReadFile.Contains(Name + "#"))
                {
                    await DisplayAlert("Info!", Name + " Already Exists.", "OK");
                    return;
                }
            }           
            // The overlay closes and the success message shows before the file is written. A
            // failure in writing is only logged.
            overlay.IsVisible = false;
            await DisplayAlert("Info!", "Save search name as " + Name + " saved Successfully.", "OK");
            string featureLayers;
            // The layer list comes from StandardSearchPage.FeatureLayer when that is set, and
            // otherwise from CustomSearchPage.FeatureLayer; both are static.
            if (!string.IsNullOrEmpty(StandardSearchPage.FeatureLayer))
            {
                featureLayers = StandardSearchPage.FeatureLayer;
            }
            else
            {
                featureLayers = CustomSearchPage.FeatureLayer;
            }
            // The file is read again here, so the appended text keeps records saved since the last
            // read.
            if (FileHelper.IsFileExist("SaveSearch.txt"))
            {
                ReadFile = await FileHelper.ReadFileAsync("SaveSearch.txt");
            }
            // For example, name "North", query "Q" and layers "L" give "North#Q#L" in an empty
            // file, or "...^North#Q#L" appended to existing text.
            if (string.IsNullOrEmpty(ReadFile))
            {
                ReadFile = Name + "#" + SearchQuery+"#"+ featureLayers;
            }
            else
            {
                ReadFile = ReadFile + "^" + Name + "#" + SearchQuery + "#"+ featureLayers;
            }
            // The whole text is written back, not just the new record.
            await FileHelper.WriteFileAsync("SaveSearch.txt", ReadFile);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Hides the save overlay without writing anything.
    /// </summary>
    private void OnCancelSaveButtonClicked(object sender, EventArgs e)
    {
        overlay.IsVisible = false;
    }

    /// <summary>
    /// Shows the save overlay that OnOKSaveButtonClicked and OnCancelSaveButtonClicked close.
    /// </summary>
    private void Bookmark_Clicked(object sender, EventArgs e)
    {
        overlay.IsVisible = true;
    }


    /// <summary>
    /// Shows the busy state for 500 ms, then moves to the next chunk unless the last one is already
    /// shown. The range label is set only for pages 0 to 3; from page 4 on it keeps its previous
    /// text. For example, with three chunks, tapping on page 1 moves to page 2, which is the last,
    /// so Next is greyed and disabled and the label reads "(1000-1500)".
    /// </summary>
    private async void NextLabel_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            searchResultViewModel.IsBusy = true;
            await Task.Delay(500);
            if (pages < SpitSearchResultList.Count - 1)
            {
                pages++;
                SearchResultCollection.ItemsSource = null;
                SearchResultCollection.ItemsSource =SpitSearchResultList[pages].ToList();
            }
            if (pages == 0)
            {
                pageNumber.Text = "(1-500)";
            }
            else if (pages == 1)
            {
                pageNumber.Text = "(500-1000)";
            }
            else if (pages == 2)
            {
                pageNumber.Text = "(1000-1500)";
            }
            else if (pages == 3)
            {
                pageNumber.Text = "(1500-2000)";
            }
            // On the first page Previous is greyed and disabled; on the last page Next is greyed
            // and disabled. In between, both are enabled with theme colours, black in light theme
            // and white in dark.
            if (pages == 0)
            {
                PreLabel.TextColor = Colors.LightGray;
                PreLabel.IsEnabled = false;
                NextLabel.IsEnabled = true;
                NextLabel.SetAppTheme(Label.TextColorProperty, Colors.Black, Colors.White);
            }
            else if (pages == SpitSearchResultList.Count - 1)
            {
                NextLabel.TextColor = Colors.LightGray;
                NextLabel.IsEnabled = false;
                PreLabel.IsEnabled = true;
                PreLabel.SetAppTheme(Label.TextColorProperty, Colors.Black, Colors.White);
            }
            else
            {
                PreLabel.SetAppTheme(Label.TextColorProperty, Colors.Black, Colors.White);
                NextLabel.SetAppTheme(Label.TextColorProperty, Colors.Black, Colors.White);
                NextLabel.IsEnabled = true;
                PreLabel.IsEnabled = true;
            }
            searchResultViewModel.IsBusy = false;

        }
        catch (Exception ex)
        {
            // IsBusy is cleared on the error path as well, so the busy state does not stay on
            // after a failure.
            searchResultViewModel.IsBusy = false;
            Crashes.TrackError(ex);
            Console.WriteLine(" Exception occurred  in  Search reasult " + ex.Message);
        }
    }
    /// <summary>
    /// Mirrors NextLabel_Tapped: after the same 500 ms busy delay it moves back one chunk unless on
    /// page 0, then sets the range label and the label states by the same rules.
    /// </summary>
    private async void PreLabel_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            searchResultViewModel.IsBusy = true;
            await Task.Delay(500);
            if (pages > 0)
            {
                pages--;
                SearchResultCollection.ItemsSource = null;
                SearchResultCollection.ItemsSource =SpitSearchResultList[pages].ToList();
            }
            if (pages == 0)
            {
                pageNumber.Text = "(1-500)";
            }
            else if (pages == 1)
            {
                pageNumber.Text = "(500-1000)";
            }
            else if (pages == 2)
            {
                pageNumber.Text = "(1000-1500)";
            }
            else if (pages == 3)
            {
                pageNumber.Text = "(1500-2000)";
            }
            if (pages == 0)
            {
                PreLabel.TextColor = Colors.LightGray;
                PreLabel.IsEnabled = false;
                NextLabel.IsEnabled = true;
                NextLabel.SetAppTheme(Label.TextColorProperty, Colors.Black, Colors.White);
            }
            else if (pages == SpitSearchResultList.Count - 1)
            {
                NextLabel.TextColor = Colors.LightGray;
                NextLabel.IsEnabled = false;
                PreLabel.IsEnabled = true;
                PreLabel.SetAppTheme(Label.TextColorProperty, Colors.Black, Colors.White);
            }
            else
            {
                PreLabel.SetAppTheme(Label.TextColorProperty, Colors.Black, Colors.White);
                NextLabel.SetAppTheme(Label.TextColorProperty, Colors.Black, Colors.White);
                NextLabel.IsEnabled = true;
                PreLabel.IsEnabled = true;
            }
            searchResultViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            searchResultViewModel.IsBusy = false;
            Crashes.TrackError(ex);
            Console.WriteLine(" Exception occurred  in  Search reasult " + ex.Message);
        }
    }
    #endregion
}
