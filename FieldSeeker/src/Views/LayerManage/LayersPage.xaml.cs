/*
 * Builds a layer manager screen from the operational layers of the shared web map and routes the
 * hardware back button. On every appearance GetFeaturesLayerSwitcherAsync clears and rebuilds the
 * rows: one switch row per legend layer, keyed in objDictionary, whose toggle sets that layer's
 * IsVisible. The ServiceRequest, PointLocation, PolygonLocation and LineLocation rows also get
 * hidden, indented checkbox rows, taken from legend infos or from the SYMBOLOGY coded-value
 * domain, and shown by tapping the row's label or arrow. Each checkbox updates a visible flag in a
 * static model list and rebuilds a NOT IN definition expression on the matching feature layer.
 * Because those lists are static and filled only while empty, the choices carry over between
 * visits.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.Dashboard;
using FieldSeeker.Views.Webmap;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Layouts;


namespace FieldSeeker.Views.LayerManage;

public partial class LayersPage : ContentPage
{
    /// <summary>
    /// Leaves Route null and adds no top menu, so on a back press OnBackButtonPressed matches
    /// neither route branch and only consumes the press.
    /// </summary>
    public LayersPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Compared against "DashBoardPage" and "WebMapView" in OnBackButtonPressed, and passed on to
    /// the top menu built in the constructor.
    /// </summary>
    public string Route;
    /// <summary>
    /// Set to the ServiceRequest layer each time that layer's row is built.
    /// </summary>
    Layer ServiceRequestLayer;
    /// <summary>
    /// Operational layers with ShowInLegend set, ordered by Name, taken afresh on every rebuild.
    /// </summary>
    List<Layer> LayerListItem;


    /// <summary>
    /// The top menu is added once per page instance here, while the layer rows are rebuilt on every
    /// appearance.
    /// </summary>
    public LayersPage(string _Route)
    {
        InitializeComponent();
        Route = _Route;
        Common.AddTopLayerMenu(mainScreenGrid, "Layers", 0, Route);
    }

    /// <summary>
    /// The list is rebuilt on each appearance, so switches and checkboxes start from the map's
    /// current visibility and the stored flags.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        layerManagerViewModel.TitleLableContent = "Layer Manager";
        layerManagerViewModel.IsIconVisible = false;
        layerManagerViewModel.IsActionButtonVisible = false;
        // The returned task is not awaited, so OnAppearing returns while rows after the first
        // awaited symbology fetch are still being added.
        GetFeaturesLayerSwitcherAsync();
    }

    /// <summary>
    /// Maps a toggled switch back to its operational layer: the switch's ClassId holds the full
    /// layer name, which is stored as a value (not a key) in objDictionary. The lookup therefore
    /// searches by value. Any exception, such as no operational layer with that name, is reported
    /// to App Center and swallowed.
    /// </summary>
    private void SwitchLayer_Toggled(object sender, ToggledEventArgs e)
    {
        try
        {
            Switch cell = (Switch)sender;
            // FirstOrDefault on the dictionary yields a default pair with a null Value when
            // nothing matches, which the check below skips. Example with splitter '-': key
            // "Traps", value "Traps - Active"; a switch with ClassId "Traps - Active" matches that
            // value.
            string keyvalue = layerManagerViewModel.objDictionary.FirstOrDefault(x=>x.Value==cell.ClassId).Value;
            if (!string.IsNullOrEmpty(keyvalue))
            {
                // First throws if no operational layer carries that name; only the first layer
                // with the name is changed.
                layerManagerViewModel.MainMap.OperationalLayers.ToArray().First(x => x.Name == keyvalue).IsVisible = e.Value;
            }
        }

        catch(Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Returns true in every case, which consumes the press so the platform's default back
    /// navigation does not run; any navigation happens through the branches below.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
       base.OnBackButtonPressed();

        if (Route == "DashBoardPage")
        {
            // Replaces the whole main page with a new navigation stack rooted at a fresh
            // dashboard, discarding the current stack.
            Application.Current.MainPage = new NavigationPage(new DashboardView(false));
        }
        else if (Route == "WebMapView")
        {
            // Looks for a WebmapView anywhere in the stack so that every page above it can be
            // dropped, not just this one.
            var webMapView = Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault(page => page is WebmapView);

            if (webMapView != null)
            {
                // Enumerable.Reverse buffers the stack before yielding, so removing pages inside
                // the loop does not disturb the enumeration. Example: stack [Home, WebmapView,
                // Settings, Layers] removes Layers, then Settings, then stops at WebmapView.
                foreach (var view in Application.Current.MainPage.Navigation.NavigationStack.Reverse())
                {
                    if (view == webMapView) break;
                    Application.Current.MainPage.Navigation.RemovePage(view);
                }
            }
            else
            {
                // No WebmapView is on the stack, so only this page is popped; the returned task is
                // not awaited.
                Application.Current.MainPage.Navigation.PopAsync();
            }
        }
        return true;
    }

    /// <summary>
    /// Builds the whole layer list into LayerStack. For each sorted legend layer it derives a key,
    /// skips duplicates, adds a label-plus-switch row, and for the four named layers adds their
    /// hidden checkbox rows directly below. It awaits FetchLocationSymbology before building the
    /// checkbox rows for the three location layers, so the static lists are filled first.
    /// </summary>
    private async Task GetFeaturesLayerSwitcherAsync()
    {
        // Reads the web map from the static WebMapModel every time, so a map replaced elsewhere is
        // picked up on the next appearance.
        layerManagerViewModel.MainMap = WebMapModel.Webmap;
       LayerStack.Padding = 10;
       // Clearing both the visual rows and the key dictionary keeps repeated appearances from
       // stacking duplicate rows or throwing on duplicate dictionary keys.
       LayerStack.Children.Clear();
        layerManagerViewModel.objDictionary = new Dictionary<string,string>();
        if (layerManagerViewModel.MainMap.OperationalLayers.ToList() != null)
        {
            LayerListItem = layerManagerViewModel.MainMap.OperationalLayers.ToList().Where(x => x.ShowInLegend).ToList().OrderBy(x => x.Name).ToList();

            if (LayerListItem != null)
            {
                foreach (var layer in LayerListItem)
                {
                    // Only layers whose key is not already present get a row.
                    if (!layerManagerViewModel.objDictionary.ContainsKey(AppSetting.LayerNameSplitter != 'N' ? layer.Name.Split(AppSetting.LayerNameSplitter)[0].Trim() : layer.Name.Trim()))
                    {

                        // A splitter of 'N' turns splitting off and the whole trimmed name is the
                        // key; otherwise the key is the trimmed text before the first splitter.
                        // Example with '-': "Traps - Active" and "Traps - Old" both give "Traps",
                        // so only "Traps - Active", which comes first in name order, gets a row.
                        if (AppSetting.LayerNameSplitter != 'N')
                        {
                            layerManagerViewModel.objDictionary.Add(layer.Name.Split(AppSetting.LayerNameSplitter)[0].Trim().ToString(), layer.Name);
                        }
                        else
                        {
                            layerManagerViewModel.objDictionary.Add(layer.Name.Trim().ToString(), layer.Name);
                        }

                        // ClassId carries the full layer name that SwitchLayer_Toggled looks up;
                        // the initial toggle state mirrors the layer's current visibility.
                        Switch e = new Switch
                        {
                            ClassId = layer.Name,
                            IsToggled = layer.IsVisible,
                        };

                        // Row layout: an arrow frame and the label sit on the left, and the
                        // FlexLayout with SpaceBetween pushes the switch to the far end.
                        StackLayout f = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal };
                        // The label splits on the hyphen character whenever splitting is on,
                        // independent of which splitter character built the key.
                        Label SwitchLabel = new Label { Text = AppSetting.LayerNameSplitter != 'N' ? layer.Name.Split('-')[0].Trim() : layer.Name.Trim() };
                        SwitchLabel.SetAppTheme(Label.TextColorProperty, Colors.Black, Colors.White);
                        Frame Imageframe = new Frame { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, WidthRequest = 20, HeightRequest = 20, Padding = 0, Margin = 0, BorderColor = Colors.Transparent, Background = Colors.Transparent };
                        // Hidden by default; only the four named layers that get checkbox rows
                        // make the arrow visible.
                        Image Arrow = new Image { Source = "expander_p.png", HeightRequest = 15, VerticalOptions = LayoutOptions.Center, WidthRequest = 15, Aspect = Aspect.AspectFit, IsVisible = false };
                        Imageframe.Content = Arrow;
                        f.Children.Add(Imageframe);
                        f.Children.Add(SwitchLabel);
                        FlexLayout flx = new FlexLayout() { Direction = FlexDirection.Row, JustifyContent = FlexJustify.SpaceBetween, Children = { f, e } };
                        LayerStack.Children.Add(flx);
                        // Attached after IsToggled is set in the initializer, so building the row
                        // does not fire the handler or change the map.
                        e.Toggled += SwitchLayer_Toggled;
                        if (layer.Name == "ServiceRequest")
                        {
                            Arrow.IsVisible = true;
                            // The static status list is filled only while empty, with one entry
                            // per legend info of the ServiceRequest layer; .Result waits
                            // synchronously for the legend infos.
                            if (ServiceStatusItemModel.ServiceStatusList.Count == 0)
                            {
                                foreach (var item in layerManagerViewModel.MainMap.OperationalLayers.ToList().Where(x => x.Name == layer.Name && x.ShowInLegend).ToList().OrderBy(x => x.Name).ToList()[0].GetLegendInfosAsync().Result)
                                {
                                    ServiceStatusItemModel.ServiceStatusList.Add(new ServiceStatusItemModel { Status = item.Name });
                                }
                            }
                            ServiceRequestLayer = layer;
                            // Index 0 of this list gives the layer whose visibility seeds each
                            // checkbox below.
                            var LocationListItems = layerManagerViewModel.MainMap.OperationalLayers.ToList().Where(x => x.Name == layer.Name).ToList();
                            // Only entries with a status get a row, sorted by status text; each
                            // row starts hidden and indented 30 units under its layer row.
                            foreach (ServiceStatusItemModel item in ServiceStatusItemModel.ServiceStatusList.Where(item => item.Status != null).OrderBy(item => item.Status).ToList())
                            {
                                var flex2 = new StackLayout { };
                                flex2.Margin = new Thickness(30, 0, 0, 0);
                                flex2.Orientation = StackOrientation.Horizontal;
                                flex2.Padding = new Thickness(10, 2);
                                flex2.IsVisible = false;
                                // IsChecked is true only when both the layer is visible and the
                                // stored flag is set, so a hidden layer shows every box unchecked.
                                // It is assigned before the handler is attached, so no filter is
                                // applied while building.
                                CheckBox cb = new CheckBox()
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    Margin = new Thickness(0, 0, 10, 0),
                                    IsChecked = LocationListItems[0].IsVisible && item.visible,
                                };

                                flex2.Children.Add(cb);
                                flex2.Children.Add(new Label { Text = item.Status, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End }); ;
                                // The row is captured per iteration for the tap commands. One
                                // recognizer per checkbox row is added to the label and to the
                                // arrow frame, so a single tap flips every checkbox row of this
                                // layer together. Example: three statuses give three recognizers,
                                // and one tap shows all three rows.
                                var view = flex2;

                                TapGestureRecognizer tap = new()
                                {
                                    Command = new Command((sender) =>
                                    {
                                        view.IsVisible = !view.IsVisible;
                                    }),
                                };

                                TapGestureRecognizer tap1 = new()
                                {
                                    Command = new Command((sender) =>
                                    {
                                        view.IsVisible = !view.IsVisible;
                                    }),
                                };
                                SwitchLabel.GestureRecognizers.Add(tap);
                                Imageframe.GestureRecognizers.Add(tap1);
                                // Finds which status this box belongs to by reading the text of
                                // the sibling Label in the same row; the row holds one label, so
                                // the loop keeps that one.
                                cb.CheckedChanged += async (senders, even) =>
                                {

                                    StackLayout flx = (StackLayout)((CheckBox)senders).Parent;
                                    string Label = "";
                                    foreach (var item in flx.Children)
                                    {
                                        if (item is Label l)
                                        {
                                            Label = l.Text;
                                        }
                                    }


                                    // Collects every status whose flag is false across the whole
                                    // list, not just the one changed, so the expression always
                                    // reflects all unchecked entries. Example: Closed just
                                    // unchecked and Pending already off gives STATUS NOT IN
                                    // ('Closed','Pending'), in list order.
                                    var checkboxNames = new List<string>();
                                    foreach (ServiceStatusItemModel item in ServiceStatusItemModel.ServiceStatusList)
                                    {
                                        if (item.Status == Label)
                                        {
                                            // The stored flag is set from the checkbox's
                                            // IsChecked. Because the list is static,
                                            // the flag carries over to later visits of this page.
                                            item.visible = ((CheckBox)senders).IsChecked;
                                        }

                                        if (!item.visible)
                                        {
                                            checkboxNames.Add(item.Status);
                                        }
                                    }

                                    // Single quotes inside a status are doubled below so each
                                    // value stays one SQL string literal; for example O'Neil
                                    // becomes 'O''Neil'.
                                    FeatureLayer featureLayer = await Common.GetFeatureLayerByName("ServiceRequest", WebMapModel.Webmap);
                                    // Construct the definition expression to hide features with any of the types in the list
                                    string definitionExpression = "STATUS NOT IN ('" + string.Join("','", checkboxNames.Select(name => name?.Replace("'", "''"))) + "')";

                                    // Apply the definition expression to the feature layer
                                    featureLayer.DefinitionExpression = definitionExpression;
                                    await featureLayer.RetryLoadAsync();
                                };

                                LayerStack.Children.Add(view);
                            }

                        }

                        // Awaiting the fetch first ensures the static PointLocation list holds the
                        // coded values before its rows are built.
                        if (layer.Name == "PointLocation")
                        {
                            Arrow.IsVisible = true;
                            await FetchLocationSymbology("PointLocation");
                            // Index 0 of this list gives the layer whose visibility seeds each
                            // checkbox below.
                            var PointLayers = layerManagerViewModel.MainMap.OperationalLayers.ToList().Where(x => x.Name == layer.Name).ToList();
                            // Only entries with a display name get a row, sorted by that name;
                            // each starts hidden and indented.
                            foreach (FeatureLayerItemModel item in FeatureLayerItemModel.PonintLocationSymbologyList.Where(item => item.Symbology != null).OrderBy(item => item.Symbology).ToList())
                            {
                                var flex2 = new StackLayout { };
                                flex2.Margin = new Thickness(30, 0, 0, 0);
                                flex2.Orientation = StackOrientation.Horizontal;
                                flex2.Padding = new Thickness(10, 2);
                                flex2.IsVisible = false;
                                CheckBox cb = new CheckBox()
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    Margin = new Thickness(0, 0, 10, 0),
                                    IsChecked = PointLayers[0].IsVisible && item.visible,
                                };

                                flex2.Children.Add(cb);
                                // The label shows the domain's display name, while ClassId carries
                                // the coded value that the handler matches and writes into the
                                // expression.
                                flex2.Children.Add(new Label { Text = item.Symbology, ClassId = item.Code, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End }); ;
                                var view = flex2;

                                TapGestureRecognizer tap = new()
                                {
                                    Command = new Command((sender) =>
                                    {
                                        view.IsVisible = !view.IsVisible;
                                    }),
                                };

                                TapGestureRecognizer tap1 = new()
                                {
                                    Command = new Command((sender) =>
                                    {
                                        view.IsVisible = !view.IsVisible;
                                    }),
                                };
                                // As for ServiceRequest, each checkbox row adds its own
                                // recognizers, so one tap toggles all of this layer's checkbox
                                // rows.
                                SwitchLabel.GestureRecognizers.Add(tap);
                                Imageframe.GestureRecognizers.Add(tap1);

                                cb.CheckedChanged += async (senders, even) =>
                                {
                                    // logic for Making calls to remove from Point Location


                                    StackLayout flx = (StackLayout)((CheckBox)senders).Parent;
                                    string Label = "";
                                    foreach (var item in flx.Children)
                                    {
                                        if (item is Label l)
                                        {
                                            // The coded value comes from ClassId, not the shown
                                            // text, because the filter compares codes.
                                            Label = l.ClassId;
                                        }
                                    }


                                    // Every code whose flag is false goes into the expression,
                                    // whichever box changed. Example: codes "2" and "5" off give
                                    // SYMBOLOGY NOT IN ('2','5').
                                    var checkboxNames = new List<string>();
                                    foreach (FeatureLayerItemModel item in FeatureLayerItemModel.PonintLocationSymbologyList)
                                    {
                                        if (item.Code == Label)
                                        {
                                            item.visible = ((CheckBox)senders).IsChecked;
                                        }

                                        if (!item.visible)
                                        {
                                            checkboxNames.Add(item.Code);
                                        }
                                    }

                                    // The layer is looked up by its literal name in the shared web
                                    // map each time a box changes.
                                    FeatureLayer featureLayer = await Common.GetFeatureLayerByName("PointLocation", WebMapModel.Webmap);
                                    // Construct the definition expression to hide features with any of the types in the list
                                    string definitionExpression = "SYMBOLOGY NOT IN ('" + string.Join("','", checkboxNames.Select(name => name?.Replace("'", "''"))) + "')";

                                    // Apply the definition expression to the feature layer
                                    featureLayer.DefinitionExpression = definitionExpression;
                                    await featureLayer.RetryLoadAsync();
                                };

                                LayerStack.Children.Add(view);
                            }
                        }

                        // Same pattern as PointLocation, driven by the static polygon list and the
                        // PolygonLocation layer.
                        if (layer.Name == "PolygonLocation")
                        {
                            Arrow.IsVisible = true;
                            // Fills the polygon list from the SYMBOLOGY domain before its rows are
                            // built; the list is fetched only while it is empty.
                            await FetchLocationSymbology("PolygonLocation");
                            var TypeListItems = layerManagerViewModel.MainMap.OperationalLayers.ToList().Where(x => x.Name == layer.Name).ToList();
                            foreach (FeatureLayerItemModel item in FeatureLayerItemModel.PolygonLocationSymbologyList.Where(item => item.Symbology != null).OrderBy(item => item.Symbology).ToList())
                            {
                                var flex2 = new StackLayout { };
                                flex2.Margin = new Thickness(30, 0, 0, 0);
                                flex2.Orientation = StackOrientation.Horizontal;
                                flex2.Padding = new Thickness(10, 2);
                                flex2.IsVisible = false;
                                // Checked only when the layer is visible and the stored flag is
                                // set; assigned before the handler is attached.
                                CheckBox cb = new CheckBox()
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    Margin = new Thickness(0, 0, 10, 0),
                                    IsChecked = TypeListItems[0].IsVisible && item.visible,
                                };

                                flex2.Children.Add(cb);
                                flex2.Children.Add(new Label { Text = item.Symbology, ClassId = item.Code, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End }); ;
                                var view = flex2;

                                TapGestureRecognizer tap = new()
                                {
                                    Command = new Command((sender) =>
                                    {
                                        view.IsVisible = !view.IsVisible;
                                    }),
                                };

                                TapGestureRecognizer tap1 = new()
                                {
                                    Command = new Command((sender) =>
                                    {
                                        view.IsVisible = !view.IsVisible;
                                    }),
                                };
                                SwitchLabel.GestureRecognizers.Add(tap);
                                Imageframe.GestureRecognizers.Add(tap1);

                                cb.CheckedChanged += async (senders, even) =>
                                {
                                    // logic for Making calls to remove from Polygon Location

                                    StackLayout flx = (StackLayout)((CheckBox)senders).Parent;
                                    string Label = "";
                                    foreach (var item in flx.Children)
                                    {
                                        if (item is Label l)
                                        {
                                            // Reads the coded value from ClassId, which the loop
                                            // below compares with each item's Code.
                                            Label = l.ClassId;
                                        }
                                    }


                                    // Every polygon code whose flag is false is collected, so the
                                    // expression lists all unchecked codes, not only the changed
                                    // one.
                                    var checkboxNames = new List<string>();
                                    foreach (FeatureLayerItemModel item in FeatureLayerItemModel.PolygonLocationSymbologyList)
                                    {
                                        if (item.Code == Label)
                                        {
                                            item.visible = ((CheckBox)senders).IsChecked;
                                        }

                                        if (!item.visible)
                                        {
                                            checkboxNames.Add(item.Code);
                                        }
                                    }

                                    // The filter is written against the SYMBOLOGY field of the
                                    // layer found here by name.
                                    FeatureLayer featureLayer = await Common.GetFeatureLayerByName("PolygonLocation", WebMapModel.Webmap);
                                    // Construct the definition expression to hide features with any of the types in the list
                                    string definitionExpression = "SYMBOLOGY NOT IN ('" + string.Join("','", checkboxNames.Select(name => name?.Replace("'", "''"))) + "')";

                                    // Apply the definition expression to the feature layer
                                    featureLayer.DefinitionExpression = definitionExpression;
                                    await featureLayer.RetryLoadAsync();
                                };
                                LayerStack.Children.Add(view);
                            }
                        }

                        // Same pattern as PointLocation, driven by the static line list and the
                        // LineLocation layer.
                        if (layer.Name == "LineLocation")
                        {
                            Arrow.IsVisible = true;
                            // Fills the line list from the SYMBOLOGY domain before its rows are
                            // built; the list is fetched only while it is empty.
                            await FetchLocationSymbology("LineLocation");
                            var TypeListItems = layerManagerViewModel.MainMap.OperationalLayers.ToList().Where(x => x.Name == layer.Name).ToList();
                            foreach (FeatureLayerItemModel item in FeatureLayerItemModel.LineLocationSymbologyList.Where(item => item.Symbology != null).OrderBy(item => item.Symbology).ToList())
                            {
                                var flex2 = new StackLayout { };
                                flex2.Margin = new Thickness(30, 0, 0, 0);
                                flex2.Orientation = StackOrientation.Horizontal;
                                flex2.Padding = new Thickness(10, 2);
                                flex2.IsVisible = false;
                                CheckBox cb = new CheckBox()
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    Margin = new Thickness(0, 0, 10, 0),
                                    IsChecked = TypeListItems[0].IsVisible && item.visible,
                                };

                                flex2.Children.Add(cb);
                                flex2.Children.Add(new Label { Text = item.Symbology, ClassId = item.Code, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End }); ;
                                var view = flex2;

                                TapGestureRecognizer tap = new()
                                {
                                    Command = new Command((sender) =>
                                    {
                                        view.IsVisible = !view.IsVisible;
                                    }),
                                };

                                TapGestureRecognizer tap1 = new()
                                {
                                    Command = new Command((sender) =>
                                    {
                                        view.IsVisible = !view.IsVisible;
                                    }),
                                };
                                SwitchLabel.GestureRecognizers.Add(tap);
                                Imageframe.GestureRecognizers.Add(tap1);

                                cb.CheckedChanged += async (senders, even) =>
                                {
                                    // logic for Making calls to remove from Line Location

                                    StackLayout flx = (StackLayout)((CheckBox)senders).Parent;
                                    string Label = "";
                                    foreach (var item in flx.Children)
                                    {
                                        if (item is Label l)
                                        {
                                            // Reads the coded value from ClassId, which the loop
                                            // below compares with each item's Code.
                                            Label = l.ClassId;
                                        }
                                    }


                                    // Every line code whose flag is false is collected, so the
                                    // expression lists all unchecked codes.
                                    var checkboxNames = new List<string>();
                                    foreach (FeatureLayerItemModel item in FeatureLayerItemModel.LineLocationSymbologyList)
                                    {
                                        if (item.Code == Label)
                                        {
                                            item.visible = ((CheckBox)senders).IsChecked;
                                        }

                                        if (!item.visible)
                                        {
                                            checkboxNames.Add(item.Code);
                                        }
                                    }

                                    // The expression for this layer names the field as Symbology.
                                    FeatureLayer featureLayer = await Common.GetFeatureLayerByName("LineLocation", WebMapModel.Webmap);
                                    // Construct the definition expression to hide features with any of the types in the list
                                    string definitionExpression = "Symbology NOT IN ('" + string.Join("','", checkboxNames.Select(name => name?.Replace("'", "''"))) + "')";

                                    // Apply the definition expression to the feature layer
                                    featureLayer.DefinitionExpression = definitionExpression;
                                    await featureLayer.RetryLoadAsync();
                                };

                                LayerStack.Children.Add(view);
                            }
                        }


                    }
                }
                



            }

           
        }
       
    }

    /// <summary>
    /// Fills the static symbology list of one location layer from the coded-value domain of its
    /// SYMBOLOGY field. It fills a list only while it is empty, so the fields are read once for the
    /// app's lifetime. A name other than the three listed does nothing.
    /// </summary>
    public async Task FetchLocationSymbology(string LocationName)
    { 
        if (LocationName == "PointLocation")
        {
            if (FeatureLayerItemModel.PonintLocationSymbologyList.Count == 0)
            {
                Field Symbologyitem = null;
                // The fields come from the layer named in AppSetting.Layers, while the checkbox
                // handlers look layers up by literal name.
                IReadOnlyList<Field> Fields = await Common.GetFieldsByLayerName(AppSetting.Layers.PointLocation, WebMapModel.Webmap);
                foreach (Field f in Fields)
                {
                    // If more than one field matches, the last one wins. If none matches,
                    // Symbologyitem stays null and the domain access below throws.
                    if (f.Name == "SYMBOLOGY")
                    {
                        Symbologyitem = f;
                    }
                }
                // The field's domain must be a CodedValueDomain, or the cast throws. Each coded
                // value is stored with its display name and its code as a string; for example code
                // 3 becomes "3", which later sits quoted in the NOT IN list.
                foreach (var item in (((CodedValueDomain)Symbologyitem.Domain).CodedValues).ToList())
                {
                    FeatureLayerItemModel.PonintLocationSymbologyList.Add(new FeatureLayerItemModel { Symbology = item.Name, Code = item.Code.ToString() });
                }

            }

        }

        if (LocationName == "LineLocation")
        {
            if (FeatureLayerItemModel.LineLocationSymbologyList.Count == 0)
            {
                Field Symbologyitem = null;
                // Same lookup as for points, using the LineLocation layer named in
                // AppSetting.Layers.
                IReadOnlyList<Field> Fields = await Common.GetFieldsByLayerName(AppSetting.Layers.LineLocation, WebMapModel.Webmap);
                foreach (Field f in Fields)
                {
                    if (f.Name == "SYMBOLOGY")
                    {
                        Symbologyitem = f;
                    }
                }
                foreach (var item in (((CodedValueDomain)Symbologyitem.Domain).CodedValues).ToList())
                {
                    FeatureLayerItemModel.LineLocationSymbologyList.Add(new FeatureLayerItemModel { Symbology = item.Name, Code = item.Code.ToString() });
                }

            }

        }

        if (LocationName == "PolygonLocation")
        {
            if (FeatureLayerItemModel.PolygonLocationSymbologyList.Count == 0)
            {
                Field Symbologyitem = null;
                // Same lookup as for points, using the PolygonLocation layer named in
                // AppSetting.Layers.
                IReadOnlyList<Field> Fields = await Common.GetFieldsByLayerName(AppSetting.Layers.PolygonLocation, WebMapModel.Webmap);
                foreach (Field f in Fields)
                {
                    if (f.Name == "SYMBOLOGY")
                    {
                        Symbologyitem = f;
                    }
                }
                foreach (var item in (((CodedValueDomain)Symbologyitem.Domain).CodedValues).ToList())
                {
                    FeatureLayerItemModel.PolygonLocationSymbologyList.Add(new FeatureLayerItemModel { Symbology = item.Name, Code = item.Code.ToString() });
                }

            }
        }

   
            }
}
