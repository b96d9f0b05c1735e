/*
 * Runs a custom search screen where the user picks either one named layer or one or more area
 * location types, then queries every feature of each chosen table and hands the results to
 * CustomSearchViewModel. The page and the view model share a QueryResult dictionary keyed by table
 * name; each selection handler rebuilds or edits it and then reassigns it to the view model.
 * Queries go to an offline geodatabase table when AppSetting.IsOffline is set, otherwise to a
 * service feature table from the web map. Picking a layer disables the area selector, and picking
 * areas disables the layer picker. Expression rows can be edited through AddSetExpressionPage,
 * which reports back through the view model's CustomQueryPopup_OnOk, or deleted in place.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FieldSeeker.Views.Search;

public partial class CustomSearchPage : ContentPage
{
    /// <summary>
    /// Area type selector built in the map constructor; its MultiOptionSelect event drives
    /// AreaTypePicker_SelectionChanged.
    /// </summary>
    private MultiOption ObjMultiOption;
    /// <summary>
    /// To get temporary data 
    /// </summary>
    private CustomSearchViewModel customSearchViewModel { get; set; }

    /// <summary>
    /// Stores search result information
    /// </summary>
    private List<SearchResultInformation> SearchResultInformationList = new List<SearchResultInformation>();

    /// <summary>
    /// Stores the query result of multiple features and their layers
    /// </summary>
    private Dictionary<string, FeatureQueryResult> QueryResult = new Dictionary<string, FeatureQueryResult>();

    /// <summary>
    /// Selected search layers list
    /// </summary>
    public List<string> LayerList = new List<string>();

    /// <summary>
    /// Dictionary that holds the list of features and its active field name
    /// </summary>
    private Dictionary<string, string> ActiveFieldsDictonary;

    /// <summary>
    /// To get map details and load in our page
    /// </summary>
    private Esri.ArcGISRuntime.Mapping.Map MainMap;

    /// <summary>
    /// To get the selection of layer in a list 
    /// </summary>
    private Label objLabel;

    /// <summary>
    /// Stores the current QueryModels index for setExpression
    /// </summary>
    public static List<int> index;

    /// <summary>
    /// Constructor for CustomSearchPage
    /// </summary>
    public CustomSearchPage()
    {
        this.InitializeComponent();
        // The view model reads the map's layers at once, so a map is needed here too.
        this.MainMap = WebMapModel.OnlineWebmap ?? new Esri.ArcGISRuntime.Mapping.Map();
        // The view model receives this page's QueryResult dictionary and layerPicker control, but
        // the handlers later replace or change the dictionary, so they assign it back to the view
        // model after each query.
        this.BindingContext = this.customSearchViewModel = new CustomSearchViewModel(this.MainMap, this.QueryResult, this.layerPicker);
        this.customSearchViewModel.TitleLableContent = "Search";
        this.customSearchViewModel.IsIconVisible = false;
        this.customSearchViewModel.IsActionButtonVisible = false;
        this.customSearchViewModel.IsCancelSearchGridForCustomVisible = false;
        // An empty FeatureLayer means neither a layer nor an area type is chosen.
        FeatureLayer = "";
    }

    /// <summary>
    /// Constructor for CustomSearchPage
    /// </summary>
    /// <param name="map">map object</param>
    public CustomSearchPage(Esri.ArcGISRuntime.Mapping.Map map)
    {
        this.SearchResultInformationList = new List<SearchResultInformation>();
        this.QueryResult = new Dictionary<string, FeatureQueryResult>();
        this.LayerList = new List<string>();
        this.InitializeComponent();
        this.MainMap = map;
        this.BindingContext = this.customSearchViewModel = new CustomSearchViewModel(this.MainMap, this.QueryResult, this.layerPicker);
        this.customSearchViewModel.TitleLableContent = "Search";
        this.customSearchViewModel.IsIconVisible = false;
        this.customSearchViewModel.IsActionButtonVisible = false;
        // The expression list shows the view model's QueryModelCollection itself, so rows removed
        // from that collection disappear from the list.
        this.AddExpressionsSetData.ItemsSource = this.customSearchViewModel.QueryModelCollection;
        this.layerPicker.Items = AppSetting.LayerLists;
        this.AddBottomBar();
        Common.AddTopSearchMenu(searchScreenGrid, "Custom", 0, null);
        this.customSearchViewModel.IsCancelSearchGridForCustomVisible = false;
        // The handler builds table keys by appending "Location", so a frame whose ClassId is
        // "Point" maps to the key "PointLocation".
        var options = new List<string> { "Point", "Line", "Polygon" };
        ObjMultiOption = new MultiOption("Select Area Type", options, null);
        ObjMultiOption.MultiOptionSelect += AreaTypePicker_SelectionChanged;

        this.layerTypeSelect.Add(ObjMultiOption);
    }

    /// <summary>
    /// To add bottom menu bar
    /// </summary>
    private void AddBottomBar()
    {
        Common.AddBottomMenu(searchScreenGrid, "Search", 4, null);
    }

    /// <summary>
    /// To query layers when clicked 
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event of sender</param>
    private async void LayerPicker_SelectionChanged(object sender, object e)
    {
        try
        {
            this.customSearchViewModel.IsBusy = true;
            this.SearchResultInformationList.Clear();
            if (this.customSearchViewModel.QueryModelCollection.Count > 0)
            {
                this.customSearchViewModel.QueryModelCollection.Clear();
            }

            this.customSearchViewModel.IsVisible = false;
            this.customSearchViewModel.AreaEnable = false;
            // A new dictionary is created rather than cleared, so results from earlier area
            // selections are dropped, and if the query below throws, the view model keeps its
            // previous dictionary.
            this.QueryResult = new Dictionary<string, FeatureQueryResult>();
            this.ActiveFieldsDictonary = new Dictionary<string, string>();

            CollectionView selectionList = e as CollectionView;

            // The placeholder text "Select Layer" means the selection was cleared; this runs after
            // the resets above, so clearing the picker also wipes earlier results and expression
            // rows, then re-enables the area selector without querying.
            if (this.layerPicker.Placeholder == "Select Layer")
            {
                FeatureLayer = string.Empty;
                this.layerTypeSelect.IsEnabled = true;
                AppSetting.SearchLayerName = string.Empty;
                return;
            }

            this.layerTypeSelect.IsEnabled = false;
            // The selected item's text is the layer name used both as table name and as dictionary
            // key.
            FeatureLayer = selectionList.SelectedItem.ToString();
            // SearchLayerName is set before the offline rename below, so for "treatmentline" it
            // keeps the picked name while the dictionary key becomes "BarrierSpray".
            AppSetting.SearchLayerName = FeatureLayer;
            CustomSearchViewModel.AddCodedHelpers(FeatureLayer);
            QueryParameters queryParams = new QueryParameters();
            // "1=1" matches every row, so each query returns all features of the table along with
            // their geometry.
            queryParams.WhereClause = "1=1";
            queryParams.ReturnGeometry = true;
            this.customSearchViewModel.IsCancelSearchGridForCustomVisible = true;

            if (AppSetting.IsOffline)
            {
                // Offline, a layer named "treatmentline" in any letter case is looked up as the
                // "BarrierSpray" table.
                if (FeatureLayer.ToLower() == "treatmentline")
                {
                    FeatureLayer = "BarrierSpray";
                }
                var objShapefileTable = await Common.GetGeoDatabaseTableName(FeatureLayer, AppSetting.OfflineMapArea);
                FeatureQueryResult featureQueryResult = await objShapefileTable.QueryFeaturesAsync(queryParams);
                this.QueryResult.Add(FeatureLayer, featureQueryResult);
            }
            else
            {
                // If the table is not found in the web map, nothing is added and the view model
                // receives an empty dictionary.
                ServiceFeatureTable serviceFeatureTable = await Common.GetServiceFeatureTableByName(FeatureLayer, WebMapModel.Webmap);
                if (serviceFeatureTable != null)
                {
                    // Online queries load all fields of each feature; the offline query above uses
                    // the default field loading.
                    FeatureQueryResult featureQueryResult = await serviceFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                    this.QueryResult.Add(FeatureLayer, featureQueryResult);
                }
            }

            this.customSearchViewModel.QueryResult = this.QueryResult;
            this.layerTypeSelect.IsEnabled = false;
        }
        catch (Exception ex)
        {
            // Failures are reported to App Center and the finally block always clears the busy
            // state.
            Crashes.TrackError(ex);
        }
        finally
        {
            this.customSearchViewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// To query layers when Area type clicked 
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event of sender</param>
    private async void AreaTypePicker_SelectionChanged(object sender, object e)
    {
        try
        {
            this.customSearchViewModel.IsBusy = true;
            this.SearchResultInformationList.Clear();
            // Area selection disables the layer picker and resets it to its first item;
            // QueryResult is not replaced here, so results for several area types build up across
            // calls.
            this.customSearchViewModel.LayerEnable = false;
            this.layerPicker.SelectedIndex = 0;
            this.ActiveFieldsDictonary = new Dictionary<string, string>();

            var selectedFrame = e as Frame;
            string loc = selectedFrame.ClassId + "Location";

            HorizontalStackLayout horizontalStackLayout = selectedFrame.Content as HorizontalStackLayout;
            // FeatureLayer is cleared so the loop below rebuilds it from LayerList alone.
            FeatureLayer = null;

            // The last Label in the frame wins; its Text plus "Location" keys the table queries,
            // while loc comes from ClassId, so the two must match for the add and remove steps to
            // agree.
            foreach (var child in horizontalStackLayout.Children)
            {
                if (child.GetType().Name == "Label")
                {
                    this.objLabel = (Label)child;
                }
            }

            // The frame's background colour "D2121F" marks it as selected: a selected frame adds
            // its key to LayerList, and an unselected one removes it.
            if (selectedFrame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                this.LayerList.Add(loc);
            }
            else
            {
                if (this.LayerList.Contains(loc))
                {
                    this.LayerList.Remove(loc);
                }
            }

            // When no area type remains selected, the layer picker is re-enabled and all results
            // are cleared.
            if (this.LayerList == null || this.LayerList.Count <= 0)
            {
                this.customSearchViewModel.LayerEnable = true;
                FeatureLayer = string.Empty;
                AppSetting.SearchLayerName = FeatureLayer;
                this.QueryResult.Clear();
                return;
            }
            
            if (this.LayerList != null && this.LayerList.Count > 0)
            {
                // Joins the keys with commas; for example ["PointLocation", "PolygonLocation"]
                // gives "PointLocation,PolygonLocation".
                foreach (var layer in this.LayerList)
                {
                    if (string.IsNullOrEmpty(FeatureLayer))
                    {
                        FeatureLayer = layer;
                    }
                    else
                    {
                        FeatureLayer = FeatureLayer + "," + layer;
                    }
                }

                // A deselected area only loses its own entry; the other tables' results stay and
                // no query runs.
                if (!this.LayerList.Contains(loc))
                {
                    this.QueryResult.Remove(this.objLabel.Text + "Location");
                    this.customSearchViewModel.QueryResult = this.QueryResult;
                    return;
                }

                // Only the newly selected table is queried and added; Dictionary.Add throws on a
                // key already present, and that exception is caught below.
                CustomSearchViewModel.AddCodedHelpers(this.objLabel.Text + "Location");
                QueryParameters queryParams = new QueryParameters();
                queryParams.WhereClause = "1=1";
                queryParams.ReturnGeometry = true;
                this.customSearchViewModel.IsCancelSearchGridForCustomVisible = true;

                // Unlike the layer handler, no table name is remapped here when offline.
                if (AppSetting.IsOffline)
                {
                    var objShapefileTable = await Common.GetGeoDatabaseTableName(this.objLabel.Text + "Location", AppSetting.OfflineMapArea);
                    FeatureQueryResult featureQueryResult = await objShapefileTable.QueryFeaturesAsync(queryParams);
                    this.QueryResult.Add(this.objLabel.Text + "Location", featureQueryResult);
                }
                else
                {
                    ServiceFeatureTable serviceFeatureTable = await Common.GetServiceFeatureTableByName(this.objLabel.Text + "Location", WebMapModel.Webmap);
                    if (serviceFeatureTable != null)
                    {
                        FeatureQueryResult featureQueryResult = await serviceFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                        this.QueryResult.Add(this.objLabel.Text + "Location", featureQueryResult);
                    }
                }
                this.customSearchViewModel.QueryResult = this.QueryResult;
            }
        }

        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        finally
        {
            this.customSearchViewModel.IsBusy = false;
        }

    }

    /// <summary>
    /// Method to edit QueryModel
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event of sender</param>
    private async void EditButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            // IsBusy is set through the main thread so the indicator updates from the UI thread.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                this.customSearchViewModel.IsBusy = true;
            });
            // The one-second wait comes after the busy state is queued and before the page is
            // built, so the indicator shows for at least that long.
            await Task.Delay(1000);
            CustomSearchViewModel.CustomQueryModel queryModel = ((Button)sender).CommandParameter as CustomSearchViewModel.CustomQueryModel;
            // The static index list is rebuilt on each edit and is shared by all instances of this
            // page.
            index = new List<int>();
            AddSetExpressionPage addSetExpressionPage = new AddSetExpressionPage(queryModel, this.QueryResult);

            // For each expression in the edited row, records the position of the first row in
            // QueryModelCollection that contains it, or -1 if none does; editing the third row
            // normally gives 2 for each entry.
            foreach (QueryModel ind in queryModel.QueryModelsCollection)
            {
                int currentListIndex = -1;

                var result = this.customSearchViewModel.QueryModelCollection.Select((x, outerIndex) => new { x, outerIndex })
                                                                             .Where(pair => pair.x.QueryModelsCollection.Contains(ind))
                                                                             .FirstOrDefault();
                if (result != null)
                {
                    currentListIndex = result.outerIndex;
                }

                index.Add(currentListIndex);
            }
            // Confirming on the expression page calls the view model's CustomQueryPopup_OnOk,
            // which applies the edit.
            addSetExpressionPage.OnOk += this.customSearchViewModel.CustomQueryPopup_OnOk;
            await Application.Current.MainPage.Navigation.PushAsync(addSetExpressionPage);
            this.customSearchViewModel.IsBusy = false;
        }
        catch (Exception exception)
        {
            // Unlike the selection handlers, errors here are written to the console rather than
            // reported to App Center, and the busy state is cleared by hand.
            Console.WriteLine(exception.StackTrace);
            this.customSearchViewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// Method to delete the queryModel
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event of sender</param>
    private void DeleteButton_Clicked(object sender, object e)
    {
        // The button's CommandParameter carries the row to remove.
        CustomSearchViewModel.CustomQueryModel queryModel = ((Button)sender).CommandParameter as CustomSearchViewModel.CustomQueryModel;
        this.customSearchViewModel.QueryModelCollection.Remove(queryModel);
        // With one row or none left, IsVisible is set to false; for example, deleting one of two
        // rows hides it.
        if (this.customSearchViewModel.QueryModelCollection.Count <= 1)
        {
            this.customSearchViewModel.IsVisible = false;
        }
    }

    /// <summary>
    /// Method to change custom Boolean data
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event of sender</param>
    private void AllAnycontroller_EventClicked(object sender, object e)
    {
        // Convert.ToBoolean parses a boolean or a "True"/"False" string and throws FormatException
        // on other text; the raw value is also kept as a string in booleanButton.
        this.customSearchViewModel.AllAnySwitcher = Convert.ToBoolean(e);
        this.customSearchViewModel.booleanButton = e.ToString();
    }
}
