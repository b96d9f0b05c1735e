/*
 * Builds a three-tab header (Base Maps, Layers, Legends) into a caller's grid, where a tap pushes
 * the matching page, and decides whether a feature may still be edited by comparing its creation
 * date with today and its field tech with the current user. It also reads the editable fields and
 * popup definition of a named feature layer, and gathers product records from the Product layer.
 * The Product layer is read from the local geodatabase or the online service table, chosen by
 * AppSetting.IsOffline. Every method except GetUlvBarrierProductList catches any exception,
 * reports it through App Center Crashes and returns its default result (null, false, or the grid
 * passed in).
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;

using FieldSeeker.Models;

using FieldSeekerMAUI;

using Microsoft.AppCenter.Crashes;

using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FieldSeeker.Views.LayerManage;
using Map = Esri.ArcGISRuntime.Mapping.Map;
namespace FieldSeekerMAUI.Helpers
{
    /// <summary>
    /// Common Class
    /// </summary>
    public partial class Common
    {
        /// <summary>
        /// Add menu item base map/legending/layers to navigation toolbar.
        /// </summary>
        /// <param name="TopLayerGrid"></param>
        /// <param name="menu"></param>
        /// <param name="GridRowNumber"></param>
        /// <param name="_Route"></param>
        /// <returns></returns>
        public static Grid AddTopLayerMenu(Grid TopLayerGrid, string menu, int GridRowNumber, string _Route)
        {
            Grid Layout = new Grid();
            try
            {
                // The method returns the caller's own grid with the header added to it, not a
                // copy; the fresh grid made above only gives Layout a value before this
                // assignment.
                Layout = TopLayerGrid;
                // Row 0 (40 units) holds the tab labels, row 1 (2 units) the underline bars and
                // row 2 (1 unit) a separator line. The three columns are equal, one per tab, and a
                // label and its bar share a column index.
                Grid topGrid = new Grid()
                {
                    ColumnSpacing = 0,
                    Padding = new Thickness(10, 0, 10, 0),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(40) },
                        new RowDefinition { Height = new GridLength(2) },
                        new RowDefinition { Height = new GridLength(1) },
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition(),
                        new ColumnDefinition(),
                        new ColumnDefinition()
                    }
                };
                // The header background follows the app theme: off-white in light mode, black in
                // dark mode.
                topGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#F9F9FC"), Colors.Black);
                // Ob1 is the faint separator placed in row 2; its span of three columns lets it
                // run under all tabs.
                BoxView Ob1 = new BoxView()
                {
                    Color = Colors.LightGrey,
                    HeightRequest = 1,
                    Opacity = 0.5,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                topGrid.SetColumnSpan(Ob1, 3);
                // There are three underline bars, one per tab. Each starts grey (black in dark
                // theme) so it blends in, and only the selected tab's bar is turned red in the
                // switch below.
                BoxView SelectedMenu = new BoxView()
                {
                    HeightRequest = 2,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                SelectedMenu.SetAppThemeColor(BoxView.ColorProperty, Colors.LightGrey, Colors.Black);
                BoxView SelectedMenu1 = new BoxView()
                {
                    HeightRequest = 2,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                SelectedMenu1.SetAppThemeColor(BoxView.ColorProperty, Colors.LightGrey, Colors.Black);

                BoxView SelectedMenu2 = new BoxView()
                {
                    HeightRequest = 2,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                SelectedMenu2.SetAppThemeColor(BoxView.ColorProperty, Colors.LightGrey, Colors.Black);
                // Labels start at half opacity so unselected tabs look dimmed. ClassId repeats the
                // text and is what the tap handler reads, so it must match the case strings in
                // both switch statements.
                Label BaseMaps = new Label()
                {
                    Text = "Base Maps",
                    ClassId = "Base Maps",
                    Opacity = 0.5,
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };
                BaseMaps.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                Label Layer = new Label()
                {
                    Text = "Layers",
                    ClassId = "Layers",
                    Opacity = 0.5,
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };
                Layer.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                Label Legends = new Label()
                {
                    Text = "Legends",
                    ClassId = "Legends",
                    Opacity = 0.5,
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };
                Legends.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);

                // A single recognizer serves all three labels, and the handler tells them apart by
                // the sender's ClassId.
                TapGestureRecognizer recognizer = new TapGestureRecognizer();
                BaseMaps.GestureRecognizers.Add(recognizer);
                Layer.GestureRecognizers.Add(recognizer);
                Legends.GestureRecognizers.Add(recognizer);

                // The menu argument marks the current tab by giving its label full opacity and its
                // bar red. For example, "Layers" lights column 1 and SelectedMenu1. Any string
                // that matches no case leaves all three tabs dimmed with grey bars.
                switch (menu)
                {
                    case "Base Maps":
                        BaseMaps.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                        BaseMaps.Opacity = 1;
                        SelectedMenu.SetAppThemeColor(BoxView.ColorProperty, Colors.Red, Colors.Red);
                        break;
                    case "Layers":
                        Layer.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                        Layer.Opacity = 1;
                        SelectedMenu1.SetAppThemeColor(BoxView.ColorProperty, Colors.Red, Colors.Red);
                        break; ;
                    case "Legends":
                        Legends.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                        Legends.Opacity = 1;
                        SelectedMenu2.SetAppThemeColor(BoxView.ColorProperty, Colors.Red, Colors.Red);
                        break;
                }
                topGrid.Add(BaseMaps, 0, 0);
                topGrid.Add(Layer, 1, 0);
                topGrid.Add(Legends, 2, 0);

                topGrid.Add(Ob1, 0, 2);
                topGrid.Add(SelectedMenu, 0, 1);
                topGrid.Add(SelectedMenu1, 1, 1);
                topGrid.Add(SelectedMenu2, 2, 1);

                // The header goes into column 0 of row GridRowNumber of the caller's grid, so that
                // grid should already define that row.
                Layout.Add(topGrid, 0, GridRowNumber);
                // The handler is attached after layout. Each call to this method creates a new
                // recognizer and header, so calling it twice on the same grid stacks two headers.
                recognizer.Tapped += async (sender, events) =>
                {
                    string PageTitle = string.Empty;
                    // Only a Label sender yields a page title. Otherwise PageTitle stays empty, no
                    // case matches and nothing is pushed.
                    if (sender.GetType().Name == "Label")
                    {
                        PageTitle = ((Label)sender).ClassId;
                    }
                    switch (PageTitle)
                    {
                        case "Base Maps":
                            // Each tab pushes a new page onto the main page's navigation stack and
                            // passes _Route through unchanged; tapping the already selected tab
                            // pushes its page again.
                            await Application.Current.MainPage.Navigation.PushAsync(new BaseLayerPage(_Route));
                            break;
                        case "Layers":
                            await Application.Current.MainPage.Navigation.PushAsync(new LayersPage(_Route));
                            break;
                        case "Legends":
                            await Application.Current.MainPage.Navigation.PushAsync(new LegendPageNew(_Route));
                            break;
                    }
                };
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return Layout;
        }

        /// <summary>
        /// Validate feature before update.
        /// </summary>
        /// <param name="ObjAttributesValueDictionary"></param>
        /// <param name="featureTable"></param>
        /// <returns></returns>
        public static bool ValidateFeatureforUpdate(Dictionary<string, object> ObjAttributesValueDictionary, object featureTable)
        {
            // The result stays false unless one of the two rules below grants the edit or an
            // exception occurs before it is set.
            bool CanUpdation = false;
            try
            {
                string CreationDateField = string.Empty;
                // The table's concrete type follows AppSetting.IsOffline: GeodatabaseFeatureTable
                // offline, ServiceFeatureTable online. Passing the other type makes the cast
                // throw, which is caught and yields false.
                if (AppSetting.IsOffline)
                {
                    if (((GeodatabaseFeatureTable)featureTable).LayerInfo.EditFieldsInfo != null)
                    {
                        // The creation-date field name comes from the layer's edit-tracking info
                        // rather than a fixed name.
                        CreationDateField = ((GeodatabaseFeatureTable)featureTable).LayerInfo.EditFieldsInfo.CreationDateField;
                    }
                }
                else
                {
                    if (((ServiceFeatureTable)featureTable).LayerInfo.EditFieldsInfo != null)
                    {
                        CreationDateField = ((ServiceFeatureTable)featureTable).LayerInfo.EditFieldsInfo.CreationDateField;
                    }
                }
                // The attributes must contain both the creation-date field and the field tech
                // field; if either is missing, the feature cannot be updated.
                if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey(CreationDateField) && ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.FieldTech))
                {
                    DateTime TaskDate = DateTime.Now;
                    // The attribute must be a DateTimeOffset, or the cast throws and the method
                    // returns false. Its DateTime part has unspecified kind, which ToLocalTime
                    // treats as UTC before converting to local time.
                    DateTime FeatureCreationDate = ((DateTimeOffset)ObjAttributesValueDictionary[CreationDateField]).DateTime;
                    FeatureCreationDate = FeatureCreationDate.ToLocalTime();
                    // Get the date component only (ignore time component).
                    TaskDate = new DateTime(TaskDate.Year, TaskDate.Month, TaskDate.Day);
                    FeatureCreationDate = new DateTime(FeatureCreationDate.Year, FeatureCreationDate.Month, FeatureCreationDate.Day);
                    TimeSpan DateDiff = TaskDate - FeatureCreationDate;
                    int Days = DateDiff.Days;
                    // Establish if the value of the date part of d1 comes before, is the same as, or comes after d2.
                    int Result = DateTime.Compare(TaskDate, FeatureCreationDate);
                    // A feature younger than SiteVisitAddTreatLimit days may be edited by anyone.
                    // With a limit of 3, one created 2 days ago passes, and a future creation date
                    // gives negative Days and also passes.
                    if (Days < AppSetting.SiteVisitAddTreatLimit)
                    {
                        CanUpdation = true;
                    }
                    else if (Result == 0 && ObjAttributesValueDictionary[AppSetting.Field.FieldTech].ToString() == AppSetting.FieldTech)
                    {
                        CanUpdation = true;
                    }
                }
            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
            }
            return CanUpdation;
        }

        /// <summary>
        /// Validate feature before update.
        /// </summary>
        /// <param name="objAttributesValueDictionary"></param>
        /// <param name="featureTable"></param>
        /// <param name="maxDays"></param>
        /// <returns></returns>
        public static bool ValidateFeatureforUpdate(Dictionary<string, object> objAttributesValueDictionary, object featureTable, int maxDays)
        {
            // This overload uses a caller-supplied day window and always requires the current
            // field tech to match.
            bool canUpdation = false;
            try
            {
                string CreationDateField = string.Empty;
                if (AppSetting.IsOffline)
                {
                    if (((GeodatabaseFeatureTable)featureTable).LayerInfo.EditFieldsInfo != null)
                    {
                        CreationDateField = ((GeodatabaseFeatureTable)featureTable).LayerInfo.EditFieldsInfo.CreationDateField;
                    }
                }
                else
                {
                    if (((ServiceFeatureTable)featureTable).LayerInfo.EditFieldsInfo != null)
                    {
                        CreationDateField = ((ServiceFeatureTable)featureTable).LayerInfo.EditFieldsInfo.CreationDateField;
                    }
                }
                if (objAttributesValueDictionary != null && objAttributesValueDictionary.ContainsKey(CreationDateField) && objAttributesValueDictionary.ContainsKey(AppSetting.Field.FieldTech))
                {
                    // The cutoff is today minus maxDays, cut to midnight below. For example, with
                    // maxDays 7 on the 15th the cutoff is the 8th.
                    DateTime TaskDate = DateTime.Now.AddDays(-maxDays);
                    DateTime FeatureCreationDate = ((DateTimeOffset)objAttributesValueDictionary[CreationDateField]).DateTime;
                    FeatureCreationDate = FeatureCreationDate.ToLocalTime();
                    // Get the date component only (ignore time component).
                    TaskDate = new DateTime(TaskDate.Year, TaskDate.Month, TaskDate.Day);
                    FeatureCreationDate = new DateTime(FeatureCreationDate.Year, FeatureCreationDate.Month, FeatureCreationDate.Day);
                    // The creation date must fall strictly after the cutoff. In the example above,
                    // a feature created on the 9th by the current tech passes, and one created on
                    // the 8th fails.
                    if (TaskDate < FeatureCreationDate && objAttributesValueDictionary[AppSetting.Field.FieldTech].ToString() == AppSetting.FieldTech)
                    {
                        canUpdation = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return canUpdation;
        }
        /// <summary>
        /// Get list of user editable fields based on layer name.
        /// </summary>
        /// <param name="LayerName"></param>
        /// <returns></returns>
        public static async Task<IReadOnlyList<Field>> GetFieldsByLayerName(string LayerName, Map WebMap)
        {
            IReadOnlyList<Field> ObjFieldList = null;
            try
            {
                // The lookup uses the map returned by LoadWebmap, which is assigned over the
                // WebMap argument.
                WebMap = LoadWebmap();
                FeatureLayer? FeatureLayerObj = await Common.GetFeatureLayerByName(LayerName, WebMap);
                // When no layer has this name, the method returns null rather than an empty list.
                if (FeatureLayerObj != null)
                {
                    ObjFieldList = new List<Field>();
                    // Loading the layer makes its feature table metadata available before
                    // EditableAttributeFields is read.
                    await FeatureLayerObj.LoadAsync();
                    ObjFieldList = FeatureLayerObj.FeatureTable.EditableAttributeFields;
                }
            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
            }
            return ObjFieldList;
        }

        /// <summary>
        /// Get popup definition of feature.
        /// </summary>
        /// <param name="LayerName"></param>
        /// <param name="WebMap"></param>
        /// <returns></returns>
        public static async Task<PopupDefinition> GetLayerPopupDefinationByName(string LayerName, Map WebMap)
        {
            PopupDefinition ObjPopupDefinition = null;
            try
            {
                // This follows the same pattern as the field lookup: reload the web map, find the
                // layer by name, load it, then read its popup definition, or return null.
                WebMap = LoadWebmap();
                FeatureLayer FeatureLayerObj = await Common.GetFeatureLayerByName(LayerName, WebMap);
                if (FeatureLayerObj != null)
                {
                    await FeatureLayerObj.LoadAsync();
                    ObjPopupDefinition = FeatureLayerObj.PopupDefinition;
                }
            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
            }
            return ObjPopupDefinition;
        }
        /// <summary>
        /// Get Ulv Barrier Product
        /// </summary>
        public static async Task<List<ProductInventory>> GetUlvBarrierProductList()
        {
            // This method has no exception handling, so failures from the inventory load or the
            // query reach the caller.
            List<ProductInventory> AllProductList = new List<ProductInventory>();
            // The inventory list for the current vehicle supplies the ProductInventory objects
            // that are returned; the Product layer only filters them and adds the area unit.
            ObservableCollection<ProductInventory> GetAllProductList = await ProductInventory.GetProductInventoryDataList(AppSetting.VehicleName);
            var queryParams = new QueryParameters();
            // Only Product rows whose TYPE is ULV are fetched, without geometry since only
            // attributes are read.
            queryParams.WhereClause = AppSetting.Field.TYPE + " = 'ULV'";
            queryParams.ReturnGeometry = false;
            List<Feature> BarrierProduct = new List<Feature>();
            if (AppSetting.IsOffline)
            {
                BarrierProduct = await Common.GetFeatureData(queryParams, AppSetting.Layers.Product);
            }
            else
            {
                // Online, a missing Product table leaves BarrierProduct empty, so the method
                // returns an empty list.
                ServiceFeatureTable ProductTable = await Common.GetWebMapTable(AppSetting.Layers.Product);
                if (ProductTable != null)
                {
                    var result = await ProductTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                    BarrierProduct = result.ToList();
                }
            }
            // Each ULV product feature is matched to inventory entries by case-insensitive name.
            // An inventory entry whose name matches two features is added twice, and ends with the
            // area unit of the later one.
            foreach (Feature feature in BarrierProduct)
            {
                string ProductName = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                string AreaUnitType = string.Empty;
                // A null area unit leaves AreaUnitType empty, so matching inventory entries get an
                // empty AREAUNIT.
                if (feature.GetAttributeValue(AppSetting.Field.AREAUNIT) != null)
                {
                    AreaUnitType = feature.GetAttributeValue(AppSetting.Field.AREAUNIT).ToString();
                }
                if (GetAllProductList != null)
                {
                    foreach (var pr in GetAllProductList)
                    {
                        if (ProductName.ToLower() == pr.PRODUCT.ToString().ToLower())
                        {
                            // The area unit is written onto the inventory object itself, so the
                            // entry in GetAllProductList changes as well.
                            pr.AREAUNIT = AreaUnitType;
                            AllProductList.Add(pr);
                        }
                    }
                }
            }
            return AllProductList;
        }
        /// <summary>
        /// Get product details list.
        /// </summary>
        /// <param name="ProductName"></param>
        public static async Task<List<Product>> GetProductDetailsList(string ProductName)
        {
            Product ObjProduct = null;
            List<Product> ObjProductList = null;
            try
            {
                List<Feature> features = new List<Feature>();
                var queryParams = new QueryParameters();
                // Single quotes in the product name are doubled so a name containing an apostrophe
                // stays a valid SQL string literal in the where clause.
                queryParams.WhereClause = AppSetting.Field.Name + " = '" + ProductName?.Replace("'", "''") + "'";
                queryParams.ReturnGeometry = true;
                if (AppSetting.IsOffline)
                {
                    features = await Common.GetFeatureData(queryParams, AppSetting.Layers.Product);
                }
                else
                {
                    // Online, the query goes through the helper that looks up the table by name; a
                    // null result leaves features empty.
                    FeatureQueryResult Result = await Common.GetFeatureQueryResultByTableName(AppSetting.Layers.Product, queryParams);
                    if (Result != null)
                    {
                        features = Result.ToList();
                    }
                }
                // With no matching features the method returns null, not an empty list, so callers
                // must check for null.
                if (features.Any())
                {
                    // The list is created before the loop. If a conversion below throws, the
                    // exception is caught and the products added so far are still returned.
                    ObjProductList = new List<Product>();
                    foreach (Feature feature in features)
                    {
                        ObjProduct = new Product();
                        // Features whose name is null or empty are skipped entirely.
                        if (feature.GetAttributeValue(AppSetting.Field.Name) != null && feature.GetAttributeValue(AppSetting.Field.Name).ToString() != "")
                        {
                            // Numeric attributes go through Convert, so a value that cannot be
                            // converted throws and ends the loop at that feature.
                            ObjProduct.OBJECTID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                            if (feature.GetAttributeValue(AppSetting.Field.Name) != null)
                            {
                                ObjProduct.NAME = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null)
                            {
                                ObjProduct.VALUE = feature.GetAttributeValue(AppSetting.Field.Value).ToString();
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.AREAUNIT) != null)
                            {
                                ObjProduct.AREAUNIT = feature.GetAttributeValue(AppSetting.Field.AREAUNIT).ToString();
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.MeasureUnitInUpperCase) != null)
                            {
                                ObjProduct.MEASUREUNIT = feature.GetAttributeValue(AppSetting.Field.MeasureUnitInUpperCase).ToString();
                            }
                            // HRANGE and LRANGE are read by literal field name, unlike the other
                            // attributes, which take their names from AppSetting.Field.
                            if (feature.GetAttributeValue("HRANGE") != null)
                            {
                                ObjProduct.HRANGE = Convert.ToDouble(feature.GetAttributeValue("HRANGE"));
                            }
                            if (feature.GetAttributeValue("LRANGE") != null)
                            {
                                ObjProduct.LRANGE = Convert.ToDouble(feature.GetAttributeValue("LRANGE"));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.DefaultAppRateInUpperCase) != null)
                            {
                                ObjProduct.DEFAULTAPPRATE = Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.DefaultAppRateInUpperCase));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.DURATION) != null)
                            {
                                ObjProduct.DURATION = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.DURATION));
                            }
                            ObjProduct.DURATION = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.DURATION));
                            ObjProductList.Add(ObjProduct);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
            }
            return ObjProductList;
        }
    }
}
