/*
 * Lets the user build a custom attribute search over one or more map feature layers, run it, and
 * open a page listing the matches by distance. Each editor popup sends back a group of conditions;
 * CustomQueryPopup_OnOk turns that group into rows in QueryModelCollection. ApplyCustomSearch
 * merges the rows into a SQL-style where clause. CheckLayerMode runs that clause against each
 * comma-separated layer name in CustomSearchPage.FeatureLayer, using online service tables or
 * offline geodatabase tables; offline date conditions are filtered in memory instead.
 * FetchLayerData turns the features into SearchResultInformation items and pushes
 * SearchResultPage. Much of the state is static and shared with other screens:
 * CustomSearchPage.FeatureLayer and index, AppSetting lists, and
 * Common.ObjCustomQueryPickerHelperList.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.Search;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Windows.Input;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Map = Esri.ArcGISRuntime.Mapping.Map;
using FieldSeekerMAUI.Constants;

namespace FieldSeeker.ViewModels
{
    public class CustomSearchViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// ApplyCustomSearch clears and rebuilds SearchQuery on every apply, and CustomSearchQuery
        /// keeps a copy of the finished clause. FetchLayerData passes this field, not
        /// CheckLayerMode's parameter of the same name, to SearchResultPage.
        /// </summary>
        string SearchQuery = string.Empty, CustomSearchQuery = string.Empty;
        /// <summary>
        /// Backs AllAnySwitcher. ApplyCustomSearch does not read it; it uses booleanButton to
        /// choose the connector between groups.
        /// </summary>
        bool _allAnySwitcher;
        bool isVisible;
        bool _isBusy;
        bool _isCancleSearchGridForCustomVisible;
        string _titleLableContent;
        bool _isIconVisible;
        bool _IsActionButtonVisible;
        /// <summary>
        /// Builds the polyline from the most recent PolylineBuilderObject. Until FetchLayerData has
        /// created a builder for a feature with geometry, that object is null, so FetchLayerData
        /// reads this property only right after adding the two points.
        /// </summary>
        public Polyline GetPolylineGeometry => PolylineBuilderObject.ToGeometry();
        Map MainMap;
        /// <summary>
        /// Compared with the exact text "True": that joins groups with AND, and any other value,
        /// including null, joins them with OR.
        /// </summary>
        public string booleanButton;
        /// <summary>
        /// Holds a copy of the feature list most recently passed to FetchLayerData.
        /// </summary>
        List<Feature> featureSearch;
        PolylineBuilder PolylineBuilderObject;
        CustomPicker LayerPicker;
        /// <summary>
        /// Replaced by the constructor argument. AddExpression and AddSet refuse to open the editor
        /// while it is null or empty, and they hand it to AddSetExpressionPage.
        /// </summary>
        public Dictionary<string, FeatureQueryResult> QueryResult = new Dictionary<string, FeatureQueryResult>();
        /// <summary>
        /// Holds one row per condition. All rows created from one popup result point at the same
        /// QueryModelsCollection instance, and ApplyCustomSearch relies on that when it collapses
        /// those rows back into a single group.
        /// </summary>
        public ObservableCollection<CustomQueryModel> QueryModelCollection = new ObservableCollection<CustomQueryModel>();
        /// <summary>
        /// CheckLayerMode clears this list before each search and FetchLayerData fills it with the
        /// distance-sorted results; CheckLayerMode then reads it to decide whether to show "No
        /// record found".
        /// </summary>
        List<SearchResultInformation> SearchResultInformationList = new List<SearchResultInformation>();
        /// <summary>
        /// FetchLayerData replaces this collection on every call, fills it in the order the
        /// features were read, and hands it to SearchResultPage.
        /// </summary>
        ObservableCollection<SearchResultInformation> ObjSearchResultInformationList = new ObservableCollection<SearchResultInformation>();
        public ICommand GoToAddExpressionCommand { get; private set; }
        public ICommand GoToAddSetCommand { get; private set; }
        public ICommand CustomSearchApplyCommand { get; private set; }
        public ICommand CustomSearchCancelCommand { get; private set; }

        public ICommand EditCommand { get; private set; }
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool AllAnySwitcher
        {
            get { return _allAnySwitcher; }
            set
            {
                _allAnySwitcher = value;
                OnPropertyChanged("AllAnySwitcher");
            }
        }
        /// <summary>
        /// CustomQueryPopup_OnOk sets this to true once there is more than one row, and the cancel
        /// command sets it back to false. The equality check means an unchanged value sends no
        /// notification.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// Acts as a re-entry guard for AddExpression and AddSet. ApplyCustomSearch sets it to
        /// true; FetchLayerData, or the catch blocks of the search methods, clear it.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged(nameof(IsBusy));
                }
            }
        }

        /// <summary>
        /// Starts enabled. This class changes it only through the setter, which notifies only on a
        /// real change.
        /// </summary>
        bool layerEnable = true;
        public bool LayerEnable
        {
            get { return layerEnable; }
            set
            {
                if (layerEnable != value)
                {
                    layerEnable = value;
                    OnPropertyChanged("LayerEnable");
                }
            }
        }

        /// <summary>
        /// Starts enabled, and like LayerEnable it notifies only when the value actually changes.
        /// </summary>
        bool areaEnable = true;
        public bool AreaEnable
        {
            get { return areaEnable; }
            set
            {
                if (areaEnable != value)
                {
                    areaEnable = value;
                    OnPropertyChanged("AreaEnable");
                }
            }
        }

        /// <summary>
        /// The backing field is spelled differently from the property, but the notification uses
        /// the property's name, so bindings to the property name stay correct.
        /// </summary>
        public bool IsCancelSearchGridForCustomVisible
        {
            get { return _isCancleSearchGridForCustomVisible; }
            set
            {
                if (_isCancleSearchGridForCustomVisible != value)
                {
                    _isCancleSearchGridForCustomVisible = value;
                    OnPropertyChanged("IsCancelSearchGridForCustomVisible");
                }
            }
        }

        /// <summary>
        /// Notifies on every set, with no equality check.
        /// </summary>
        public string TitleLableContent
        {
            get { return _titleLableContent; }
            set
            {
                _titleLableContent = value;
                OnPropertyChanged(nameof(TitleLableContent));
            }
        }

        public bool IsIconVisible
        {
            get { return _isIconVisible; }
            set
            {
                if (_isIconVisible != value)
                {

                    _isIconVisible = value;
                    OnPropertyChanged(nameof(IsIconVisible));
                }
            }
        }

        public bool IsActionButtonVisible
        {
            get { return _IsActionButtonVisible; }
            set
            {
                if (_IsActionButtonVisible != value)
                {

                    _IsActionButtonVisible = value;
                    OnPropertyChanged(nameof(IsActionButtonVisible));
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The fields must be assigned before BindForm runs, because BindForm reads MainMap's
        /// operational layers. The add commands wrap async methods in lambdas whose tasks the
        /// command does not observe, so errors must be handled inside those methods; apply and
        /// cancel run synchronously on the UI action.
        /// </summary>
        public CustomSearchViewModel(Map onlineWebmap, Dictionary<string, FeatureQueryResult> queryResult, CustomPicker layerPicker)
        {
            MainMap = onlineWebmap;
            QueryResult = queryResult;
            LayerPicker = layerPicker;
            BindForm();
            GoToAddExpressionCommand = new Command(async () => await AddExpression());
            GoToAddSetCommand = new Command(async () => await AddSet());
            CustomSearchApplyCommand = new Command(CustomApplyButtonClicked);
            CustomSearchCancelCommand = new Command(CustomCancelButtonClicked);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Opens the editor for a single expression (isSet false). A layer counts as chosen when
        /// either AppSetting.SearchLayerName or CustomSearchPage.FeatureLayer is non-empty, and
        /// QueryResult must hold at least one entry. The OnOk handler attached here adds the
        /// returned conditions and closes the page.
        /// </summary>
        public async Task AddExpression()
        {
            try
            {
                // While a page is already being opened, IsBusy is true, so a second tap does
                // nothing.
                if (!IsBusy)
                {
                    if (string.IsNullOrEmpty(AppSetting.SearchLayerName) && string.IsNullOrEmpty(CustomSearchPage.FeatureLayer))
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert!", "Please select a layer", "Ok");
                        return;
                    }
                    if (QueryResult == null || QueryResult.Count == 0)
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong. Please select the layer.", "Ok");
                        return;
                    }
                    // The busy flag goes through the main-thread queue instead of being set
                    // directly, so it can take effect after this method has moved on. The
                    // one-second wait that follows runs before the editor page is built.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = true;
                    });
                    await Task.Delay(1000);
                    var popupTitle = "Add Expression";
                    var clickPage = new AddSetExpressionPage(false, QueryResult, popupTitle);
                    // Each new page gets its own subscription, so every editor instance reports
                    // back to this view model's rows.
                    clickPage.OnOk += CustomQueryPopup_OnOk;
                    await Application.Current.MainPage.Navigation.PushAsync(clickPage);
                    IsBusy = false;
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Works like AddExpression but opens the editor in set mode (true). The finally block
        /// clears IsBusy on every exit, including the early returns after an alert and swallowed
        /// exceptions.
        /// </summary>
        async Task AddSet()
        {
            try
            {
                if (!IsBusy)
                {
                    if (string.IsNullOrEmpty(AppSetting.SearchLayerName) && string.IsNullOrEmpty(CustomSearchPage.FeatureLayer))
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert!", "Please select a layer", "Ok");
                        return;
                    }
                    if (QueryResult == null || QueryResult.Count == 0)
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong. Please select the layer.", "Ok");
                        return;
                    }
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = true;
                    });
                    await Task.Delay(1000);
                    var popupTitle = "Add Set";
                    var clickPage = new AddSetExpressionPage(true, QueryResult, popupTitle);
                    clickPage.OnOk += CustomQueryPopup_OnOk;
                    await Application.Current.MainPage.Navigation.PushAsync(clickPage);
                    IsBusy = false;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Checks only CustomSearchPage.FeatureLayer before searching. The alerts are not awaited,
        /// so the method returns while the alert is still showing. An empty QueryModelCollection is
        /// not rejected here; in that case ApplyCustomSearch passes an empty where clause on to
        /// CheckLayerMode.
        /// </summary>
        void CustomApplyButtonClicked()
        {
            if (string.IsNullOrEmpty(CustomSearchPage.FeatureLayer) && string.IsNullOrEmpty(CustomSearchPage.FeatureLayer))
            {
                Application.Current.MainPage.DisplayAlert("Alert!", "Please select a layer", "Ok");
                return;
            }
            if (QueryResult == null)
            {
                Application.Current.MainPage.DisplayAlert("Alert!", "Please add a Query.", "Ok");
                return;
            }
            ApplyCustomSearch();
        }
        /// <summary>
        /// Clears the layer picker only when it has a selection, resetting its index to -1 and
        /// blanking its text. Rows are cleared and the group panel hidden only when at least one
        /// row exists.
        /// </summary>
        void CustomCancelButtonClicked()
        {
            if (LayerPicker != null && LayerPicker.SelectedItem != null)
            {
                LayerPicker.SelectedItem = null;
                LayerPicker.Placeholder = "";
                LayerPicker.SelectedIndex = -1;
                LayerPicker.Text = "";
            }
            if (QueryModelCollection.Count >= 1)
            {
                IsVisible = false;
                QueryModelCollection.Clear();
            }
        }
        /// <summary>
        /// Publishes two picker sources into static AppSetting properties, so each call replaces
        /// what other screens bind to. The first entry of each list is a prompt, followed by the
        /// real choices.
        /// </summary>
        public void BindForm()
        {
            ObservableCollection<string> layerList = new ObservableCollection<string>();
            ObservableCollection<string> typeList = new ObservableCollection<string>();
            layerList.Add("Select Layer");
            typeList.Add("Select Area Type");
            // Takes only layers that are both visible and shown in the legend at call time, sorted
            // by name. A layer hidden or shown later does not change the list until BindForm runs
            // again.
            List<string> checklist = MainMap.OperationalLayers.ToList().Where(x => x.ShowInLegend && x.IsVisible).OrderBy(x => x.Name).Select(y => y.Name).ToList();

            // List.Remove drops only the first entry whose name matches each AppSetting
            // location-layer name. For example, visible layers Traps, Sites and a layer named as
            // AppSetting.Layers.PointLocation give Select Layer, Sites, Traps.
            checklist.Remove(AppSetting.Layers.PointLocation);
            checklist.Remove(AppSetting.Layers.LineLocation);
            checklist.Remove(AppSetting.Layers.PolygonLocation);
            foreach (var item in checklist)
            {
                layerList.Add(item);
            }
            AppSetting.LayerLists = layerList;
            var list = new List<string>();
            // The area-type list is fixed: the prompt, then Point, Line and Polygon in that order.
            list.Add("Point");
            list.Add("Line");
            list.Add("Polygon");
            foreach (var item in list)
            {
                typeList.Add(item);
            }
            AppSetting.AreaTypes = typeList;
        }

        /// <summary>
        /// Fills the shared Common.ObjCustomQueryPickerHelperList with value choices for a layer's
        /// fields. It is async void, so callers cannot await it or see its errors; failures are
        /// only reported through Crashes.TrackError. Entries are appended and never cleared here,
        /// so calling it twice for the same layer adds every choice twice. A missing field list, an
        /// empty field list or a missing popup definition each show an alert and pop the current
        /// page.
        /// </summary>
        public static async void AddCodedHelpers(string featureLayer)
        {
            try
            {
                #region Assign Fields
                var FeatureLayer = featureLayer;
                var FEaturesFieldsList = await Common.GetFieldsByLayerName(FeatureLayer.ToString(), WebMapModel.Webmap);
                if (FEaturesFieldsList == null)
                {
                    // These two alerts and the page pop are queued to the main thread without
                    // awaiting, so the method returns before they appear. The popup-definition
                    // failure below awaits its alert and pop directly.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("Info!", FeatureLayer + $"  feature layer doesn't exist", "OK");
                        Application.Current.MainPage.Navigation.PopAsync();
                    });
                    return;
                }
                if (FEaturesFieldsList.Count <= 0)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("Info!", FeatureLayer + $"  feature layer doesn't have any editable attributes", "OK");
                        Application.Current.MainPage.Navigation.PopAsync();
                    });
                    return;
                }
                var ObjPopupDefination = await Common.GetLayerPopupDefinationByName(FeatureLayer.ToString(), WebMapModel.Webmap);
                if (ObjPopupDefination == null)
                {
                    await Application.Current.MainPage.DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                    await Application.Current.MainPage.Navigation.PopAsync();
                    return;
                }
                // Orders fields by their position in the popup definition. A field missing from
                // the popup gets IndexOf -1 and sorts first; OrderBy is stable, so ties keep their
                // original order. For example, popup fields B, A and layer fields A, B, C give C,
                // B, A.
                FEaturesFieldsList = FEaturesFieldsList.OrderBy(x => ObjPopupDefination.Fields.Select(y => y.FieldName).ToList().IndexOf(x.Name)).ToList();
                PickerHelper ObjPickerHelper = null;
                #endregion

                #region Assign Helper
                foreach (var field in FEaturesFieldsList)
                {
                    var fieldType = field.FieldType;
                    // Builds the key each picker entry is filed under: the field name, a dash, and
                    // the FieldType enum name. For example, a text field STATUS gives STATUS-Text.
                    var fieldTypeName = $"{field.Name}-{fieldType}";
                    var Domain = field.Domain;
                    // Float32 fields get no picker values. Only a coded-value domain supplies
                    // choices; a field with another domain type goes on to the checks below.
                    if (fieldType != FieldType.Float32)
                    {
                        // A field with a coded-value domain always takes this path, even when its
                        // name matches a Zone field. It contributes one entry per coded value,
                        // with the code as PickerCode and the domain's display name as
                        // PickerValue.
                        if (Domain is CodedValueDomain)
                        {
                            foreach (var item in ((CodedValueDomain)field.Domain).CodedValues)
                            {
                                ObjPickerHelper = new PickerHelper() { PickerType = $"{fieldTypeName}", PickerCode = item.Code.ToString(), PickerValue = item.Name.ToString() };
                                Common.ObjCustomQueryPickerHelperList.Add(ObjPickerHelper);
                            }
                            continue;
                        }
                        // A Zone field without a coded domain takes its choices from the prefilled
                        // map-area names, using each name as both code and value, but only when
                        // that list has entries. Otherwise the field adds nothing.
                        if (field.Name == AppSetting.Field.Zone && AppPreFillData.MapAreasList != null && AppPreFillData.MapAreasList.Count > 0)
                        {
                            foreach (var item in AppPreFillData.MapAreasList)
                            {
                                ObjPickerHelper = new PickerHelper() { PickerType = $"{fieldTypeName}", PickerCode = item.AreaName.ToString(), PickerValue = item.AreaName.ToString() };
                                Common.ObjCustomQueryPickerHelperList.Add(ObjPickerHelper);
                            }
                            continue;
                        }
                        else if (field.Name == AppSetting.Field.Zone2 && AppPreFillData.Zone2List != null && AppPreFillData.Zone2List.Count > 0)
                        {
                            foreach (var item in AppPreFillData.Zone2List)
                            {
                                ObjPickerHelper = new PickerHelper() { PickerType = $"{fieldTypeName}", PickerCode = item.AreaName.ToString(), PickerValue = item.AreaName.ToString() };
                                Common.ObjCustomQueryPickerHelperList.Add(ObjPickerHelper);
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Builds the where clause from the rows and starts the search. First it collapses rows
        /// that came from the same popup into one group. Each group becomes one parenthesised term,
        /// and groups are joined by the booleanButton connector. Inside a group, conditions are
        /// joined by the row's LogicalOptionSelector. A condition with comma-separated values
        /// becomes an inner parenthesis of OR terms. Offline, date conditions are kept out of the
        /// SQL and collected into dateValues for in-memory filtering. Any exception, such as a date
        /// that does not parse, is logged and clears IsBusy without showing a message.
        /// </summary>
        void ApplyCustomSearch()
        {
            try
            {
                IsBusy = true;
                // Joins the several comma-separated values of a single condition; it is always OR.
                var condition = "OR";
                SearchQuery = string.Empty;
                string queryCondition = booleanButton == "True" ? "AND" : "OR";
                bool firstCondition;
                List<CQOfflineHelper> dateValues = new List<CQOfflineHelper>();
                ObservableCollection<CustomQueryModel> uniqChoices = new ObservableCollection<CustomQueryModel>();

                // Keeps the first row of each distinct condition sequence. Rows added from one
                // popup share one collection, so SequenceEqual matches them and a popup returning
                // three conditions collapses to one group. The comparison uses QueryModel's
                // default equality.
                foreach (CustomQueryModel Ques in QueryModelCollection)
                {
                    bool flag = false;
                    foreach (CustomQueryModel items in uniqChoices)
                    {
                        if (Ques.QueryModelsCollection.SequenceEqual(items.QueryModelsCollection))
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        uniqChoices.Add(Ques);
                    }
                }
                foreach (CustomQueryModel item in uniqChoices)
                {
                    // Holds the offline date condition recorded for this group. Its Operator
                    // starts as the between-group connector and may be overwritten below by the
                    // group's own selector.
                    var dateValue = new CQOfflineHelper();

                    // Adds the group connector only from the second group onward. For example, the
                    // first group yields (…) and the second extends it to (…) OR (…).
                    if (!string.IsNullOrEmpty(SearchQuery))
                    {
                        SearchQuery = (SearchQuery + " " + queryCondition + " ");
                    }
                    dateValue.Operator = queryCondition;
                    SearchQuery += "(";
                    firstCondition = false;
                    foreach (QueryModel items in item.QueryModelsCollection)
                    {
                        // Splitting on commas means a value containing a comma is treated as
                        // several values. An empty value still produces one empty entry.
                        var selectedFieldValues = items.SelectedQueryValue.Split(',');
                        foreach (var value in selectedFieldValues)
                        {
                            // Opens the inner parenthesis for a multi-value first condition. For a
                            // later condition, the parenthesis is added after its connector, in
                            // the else branch below.
                            if (selectedFieldValues.Count() > 1 && value == selectedFieldValues.FirstOrDefault() && !firstCondition)
                            {
                                SearchQuery += "(";
                            }
                            // Doubles single quotes so the value stays one SQL string literal. For
                            // example, O'Neil becomes O''Neil.
                            string Value = value.Replace("'", "''");
                            if (AppSetting.IsOffline && items.SelectedFieldType.ToLower().Contains("date"))
                            {
                                // Removes the group opener that is already in the text when a date
                                // condition has no SQL of its own. It cuts the operator's length
                                // plus three characters, so " OR (" loses five characters and "
                                // AND (" loses six, provided the operator matches the text at the
                                // end.
                                if (dateValues.Count > 0 && (SearchQuery.EndsWith(" OR (") || SearchQuery.EndsWith(" AND (")))
                                {
                                    var count = SearchQuery.Length - (dateValue.Operator.Length + 3);
                                    SearchQuery = SearchQuery.Substring(0, count);
                                }
                                else if (SearchQuery.EndsWith("("))
                                {
                                    // When the group holds only date conditions, its opening
                                    // parenthesis is dropped. The matching close after the loop is
                                    // skipped for such groups.
                                    if (!item.QueryModelsCollection.Any(x => x.SelectedFieldType.ToLower() != "date"))
                                    {
                                        SearchQuery = SearchQuery.Substring(0, SearchQuery.Length - 1);
                                    }
                                }
                                // Trims a dangling connector, which is the operator's length plus
                                // two characters. For example, offline, the text "(X='1') OR ("
                                // before a date-only group becomes "(X='1') OR " and then
                                // "(X='1')".
                                if (SearchQuery.EndsWith(" OR ") || SearchQuery.EndsWith(" AND "))
                                {
                                    var count = SearchQuery.Length - (dateValue.Operator.Length + 2);
                                    SearchQuery = SearchQuery.Substring(0, count);
                                }
                                dateValue.DateKey = items.SelectedFieldName;
                                dateValue.DateOperator = items.SelectedQuery;
                                dateValue.DateValue = items.DateFieldValue;
                                // Only the between operators carry a second bound; for every other
                                // operator, DateValueSecondary keeps its default.
                                if (items.SelectedQuery == "is between" || items.SelectedQuery == "is not between")
                                {
                                    dateValue.DateValueSecondary = items.DateFieldValueSecondary;
                                }
                            }
                            // Inserts the connector before every condition except the first in the
                            // group. The next value of the same condition gets OR, and a new
                            // condition gets the row's selector, followed by "(" when that
                            // condition has several values.
                            if (firstCondition)
                            {
                                if (AppSetting.IsOffline && items.SelectedFieldType.ToLower().Contains("date"))
                                {
                                    if (selectedFieldValues.Count() > 1)
                                    {
                                        dateValue.Operator = condition;
                                    }
                                    else
                                    {
                                        dateValue.Operator = item.LogicalOptionSelector;
                                    }
                                }
                                else if (selectedFieldValues.Count() > 1 && value != selectedFieldValues.FirstOrDefault())
                                {
                                    // string.Format puts one space before the connector and the
                                    // connector text adds one after it. For example, "((NAME='A'"
                                    // becomes "((NAME='A' OR ".
                                    SearchQuery = string.Format("{0} {1}", SearchQuery, condition + " ");
                                }
                                else
                                {
                                    SearchQuery = string.Format("{0} {1}", SearchQuery, item.LogicalOptionSelector + " ");
                                    if (selectedFieldValues.Count() > 1 && value == selectedFieldValues.FirstOrDefault())
                                    {
                                        SearchQuery += "(";
                                    }
                                }
                            }
                            firstCondition = true;
                            // When an offline date condition shares its group with other
                            // conditions, the group's own AND/OR decides how its in-memory result
                            // combines with the SQL result.
                            if (AppSetting.IsOffline && items.SelectedFieldType.ToLower().Contains("date") && item.QueryModelsCollection.Count > 1)
                            {
                                dateValue.Operator = item.LogicalOptionSelector;
                            }
                            // Boolean text is rewritten as 1 and 0, in any letter case, and is
                            // then quoted like any other value, as in FLAG='1'.
                            switch (Value.ToLower())
                            {
                                case "true":
                                    {
                                        Value = "1";
                                        break;
                                    }
                                case "false":
                                    {
                                        Value = "0";
                                        break;
                                    }
                            }
                            if (AppSetting.IsOffline && items.SelectedFieldType.ToLower().Contains("date"))
                            {
                                dateValues.Add(dateValue);
                            }
                            else
                            {
                                // Maps each operator label to SQL. An unrecognised label appends
                                // nothing. Worked example, online, one group with NAME is A,B AND
                                // STATUS is Open: "(" then "((NAME='A'" then "((NAME='A' OR
                                // NAME='B')" then "((NAME='A' OR NAME='B') AND STATUS='Open'" and
                                // finally the group close.
                                switch (items.SelectedQuery)
                                {
                                    case "is":
                                        SearchQuery += items.SelectedFieldName + string.Format("{0}'{1}'", "=", Value);
                                        break;
                                    case "is not":
                                        SearchQuery += string.Format("{0} {1}", "NOT", items.SelectedFieldName + string.Format("{0}'{1}'", "=", Value));
                                        break;
                                    case "is blank":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} {1}", "IS", "NULL");
                                        break;
                                    case "is not blank":
                                        SearchQuery += string.Format("{0} {1}", "NOT", items.SelectedFieldName + string.Format(" {0} {1}", "IS", "NULL"));
                                        break;
                                    case "starts with":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}{2}'", "LIKE", Value, "%");
                                        break;
                                    case "ends with":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}{2}'", "LIKE", "%", Value);
                                        break;
                                    case "contains":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}{2}{3}'", "LIKE", "%", Value, "%");
                                        break;
                                    case "does not contain":
                                        SearchQuery += string.Format("{0} {1}", "NOT", items.SelectedFieldName + string.Format(" {0} '{1}{2}{3}'", "LIKE", "%", Value, "%"));
                                        break;
                                    case "is less than":
                                        // Comparison operators leave the value unquoted, so it is
                                        // inserted as a number. For example, COUNT < 5.
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} {1}", "<", Value);
                                        break;
                                    case "is greater than":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} {1}", ">", Value);
                                        break;
                                    // The value is split on the text "and", so "5 and 10" gives
                                    // COUNT BETWEEN 5  AND  10, with the spaces around "and" kept.
                                    // If there is no "and", Number[1] is out of range and the
                                    // whole apply fails in the catch.
                                    case "is between":
                                        if (items.SelectedFieldType.ToString().ToLower() == "date")
                                        {
                                            var Date = Value.Split("and");
                                            SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}' {2} '{3}'", "BETWEEN", Date[0], "AND", Date[1]);
                                        }
                                        else
                                        {
                                            var Number = Value.Split("and");
                                            SearchQuery += items.SelectedFieldName + string.Format(" {0} {1} {2} {3}", "BETWEEN", Number[0], "AND", Number[1]);
                                        }
                                        break;
                                    case "is not between":
                                        if (items.SelectedFieldType.ToString().ToLower() == "date")
                                        {
                                            var Date = Value.Split("and");
                                            SearchQuery += string.Format("{0} {1}", "NOT", items.SelectedFieldName + string.Format(" {0} '{1}' {2} '{3}'", "BETWEEN", Date[0], "AND", Date[1]));
                                        }
                                        else
                                        {
                                            // For a non-date "is not between", the two bounds are
                                            // separated by a dash, as in 5-10, rather than by
                                            // "and".
                                            var Number = Value.Split("-");
                                            SearchQuery += string.Format("{0} {1}", "NOT", items.SelectedFieldName + string.Format(" {0} {1} {2} {3}", "BETWEEN", Number[0], "AND", Number[1]));
                                        }
                                        break;
                                    case "is at most":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} {1}", "<=", Value);
                                        break;
                                    case "is at least":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} {1}", ">=", Value);
                                        break;
                                    case "is on":
                                    case "is in":
                                        {
                                            // Dashes are turned into slashes so that both
                                            // separators parse as month/day/year under the
                                            // invariant culture. Any other layout throws
                                            // FormatException and ends the apply in the catch.
                                            Value = Value.Replace('-', '/');
                                            DateTime date = DateTime.ParseExact(Value, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                            // For RECDATETIME the one-day window runs from the
                                            // previous day to the chosen day. Every other field
                                            // uses the chosen day to the next day.
                                            if (items.SelectedFieldName == "RECDATETIME")
                                            {
                                                SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}' {2} '{3}'", "BETWEEN", date.AddDays(-1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), "AND", date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                                            }
                                            else
                                            {
                                                SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}' {2} '{3}'", "BETWEEN", date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), "AND", date.AddDays(1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                                            }
                                        }
                                        break;
                                    case "is not on":
                                    case "is not in":
                                        {
                                            Value = Value.Replace('-', '/');
                                            DateTime date = DateTime.ParseExact(Value, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                            SearchQuery += string.Format("{0} {1}", "NOT", items.SelectedFieldName + string.Format(" {0} '{1}' {2} '{3}'", "BETWEEN", date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), "AND", date.AddDays(1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                                        }
                                        break;
                                    case "in the last":
                                        // The value is quoted and compared as text with ">",
                                        // exactly as typed.
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}'", ">", Value);
                                        break;
                                    case "not in the last":
                                        SearchQuery += string.Format("{0} {1}", "NOT", items.SelectedFieldName + string.Format("{0}'{1}'", ">", Value));
                                        break;
                                    case "is before":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}'", "<", Value);
                                        break;
                                    case "is after":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}'", ">", Value);
                                        break;
                                    case "is on or before":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}'", "<=", Value);
                                        break;
                                    case "is on or after":
                                        SearchQuery += items.SelectedFieldName + string.Format(" {0} '{1}'", ">=", Value);
                                        break;
                                }
                            }
                            // Closes the inner parenthesis after the last of several values.
                            if (selectedFieldValues.Count() > 1 && value == selectedFieldValues.LastOrDefault())
                            {
                                SearchQuery += ")";
                            }
                        }
                    }
                    // Offline, a group made only of date conditions had its opening parenthesis
                    // removed, so it gets no close. Online, every group closes.
                    if (AppSetting.IsOffline)
                    {
                        if (item.QueryModelsCollection.Any(x => x.SelectedFieldType.ToLower() != "date"))
                        {
                            SearchQuery += ")";
                        }
                    }
                    else
                    {
                        SearchQuery += ")";
                    }
                }

                CustomSearchQuery = SearchQuery;
                // CheckLayerMode is async void, so this method returns before the query runs.
                // IsBusy stays true until FetchLayerData or a catch block clears it.
                CheckLayerMode(SearchQuery, true, dateValues);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs the clause against every non-empty layer name in CustomSearchPage.FeatureLayer and
        /// gathers the matches into FeatureLists. The first layer name alone is then used to
        /// describe all of the results. Failures clear IsBusy, are logged, and are shown through
        /// Common.DisplayExceptionMessage.
        /// </summary>
        private async void CheckLayerMode(string SearchQuery, bool IsCustomSearch = false, List<CQOfflineHelper> dateValues = null)
        {
            try
            {
                SearchResultInformationList.Clear();
                List<Feature> FeatureList = new List<Feature>(), FeatureLists = new List<Feature>(), FeatureListComplete = new List<Feature>();
                // One parameter object is reused for every layer. Each query returns geometry and
                // at most 1999 features, including the unfiltered "1=1" query used for offline
                // dates.
                var queryParams = new QueryParameters { WhereClause = SearchQuery, ReturnGeometry = true, MaxFeatures = 1999 };
                foreach (var item in CustomSearchPage.FeatureLayer.Split(','))
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        if (AppSetting.IsOffline)
                        {
                            FeatureList = new List<Feature>();
                            var geodatabaseFeatureTable = await Common.GetGeoDatabaseTableName(item, AppSetting.OfflineMapArea);
                            // An empty clause skips the SQL query, leaving FeatureList empty, so
                            // any date filters below decide the result on their own.
                            if (!string.IsNullOrEmpty(SearchQuery))
                            {
                                var queryResult = await geodatabaseFeatureTable.QueryFeaturesAsync(queryParams);
                                FeatureList = queryResult.ToList();
                            }
                            if (dateValues != null && dateValues.Count > 0)
                            {
                                // Reads all rows (up to the cap) for in-memory date filtering,
                                // then restores the clause so that the next layer's SQL query uses
                                // it.
                                queryParams.WhereClause = "1=1";
                                var queryResultComplete = await geodatabaseFeatureTable.QueryFeaturesAsync(queryParams);
                                queryParams.WhereClause = SearchQuery;
                                FeatureListComplete = queryResultComplete.ToList();
                            }
                            if (dateValues != null && dateValues.Count > 0)
                            {
                                foreach (var dateValue in dateValues)
                                {
                                    List<Feature> featureList = new List<Feature>();
                                    if (dateValue.DateOperator == "is in")
                                    {
                                        // Each date filter casts the attribute to DateTimeOffset
                                        // and compares only the calendar day of its DateTime. A
                                        // feature with a null or missing date makes the cast throw
                                        // and ends the search in the catch.
                                        featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date >= dateValue.DateValue.Date && ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date <= DateTime.Today.Date).ToList();
                                    }
                                    else if (dateValue.DateOperator == "is on")
                                    {
                                        featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date == dateValue.DateValue.Date).ToList();
                                    }
                                    else if (dateValue.DateOperator == "is not on")
                                    {
                                        featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date != dateValue.DateValue.Date).ToList();
                                    }
                                    else if (dateValue.DateOperator == "is not in")
                                    {
                                        // "is not in" keeps only days strictly before DateValue's
                                        // day.
                                        featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date < dateValue.DateValue.Date).ToList();
                                    }
                                    else if (dateValue.DateOperator == "in the last")
                                    {
                                        // Shifts each feature time by the signed gap between
                                        // DateValue and the local current time, then compares the
                                        // result with the current UTC time.
                                        TimeSpan currentDateTime = dateValue.DateValue - DateTime.Now;
                                        featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.AddTicks(currentDateTime.Ticks) >= DateTime.UtcNow).ToList();
                                    }
                                    else if (dateValue.DateOperator == "not in the last")
                                    {
                                        var currDateTime = dateValue.DateValue - DateTime.Now;
                                        featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.AddTicks(currDateTime.Ticks) < DateTime.UtcNow).ToList();
                                    }
                                    else if (dateValue.DateOperator == "is before")
                                    {
                                        featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date < dateValue.DateValue.Date).ToList();
                                    }
                                    else if (dateValue.DateOperator == "is after")
                                    {
                                        featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date > dateValue.DateValue.Date).ToList();
                                    }
                                    else if (dateValue.DateOperator == "is on or before")
                                    {
                                        featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date <= dateValue.DateValue.Date).ToList();
                                    }
                                    else if (dateValue.DateOperator == "is on or after")
                                    {
                                        featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date >= dateValue.DateValue.Date).ToList();
                                    }
                                    else if (dateValue.DateOperator == "is between")
                                    {
                                        // The bounds are order-insensitive: whichever of the two
                                        // dates is earlier becomes the lower bound, so 10 and 5
                                        // days ago select the same range in either order.
                                        if (dateValue.DateValue < dateValue.DateValueSecondary)
                                        {
                                            featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date >= dateValue.DateValue.Date && ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date <= dateValue.DateValueSecondary.Date).ToList();
                                        }
                                        else
                                        {
                                            featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date >= dateValue.DateValueSecondary.Date && ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date <= dateValue.DateValue.Date).ToList();
                                        }
                                    }
                                    else if (dateValue.DateOperator == "is not between")
                                    {
                                        if (dateValue.DateValue < dateValue.DateValueSecondary)
                                        {
                                            featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date < dateValue.DateValue.Date || ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date > dateValue.DateValueSecondary.Date).ToList();
                                        }
                                        else
                                        {
                                            featureList = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date < dateValue.DateValueSecondary.Date || ((DateTimeOffset)x.Attributes[dateValue.DateKey]).DateTime.Date > dateValue.DateValue.Date).ToList();
                                        }
                                    }
                                    // Combines each date filter with the results so far, matching
                                    // by ObjectId. For example, SQL IDs 1, 2, 3 and date IDs 2, 3,
                                    // 4 give 2, 3 with AND, and 1, 2, 3, 4 with OR. When the
                                    // current result is empty, the date result replaces it even
                                    // under AND.
                                    if (dateValue.Operator != null && FeatureList.Count > 0)
                                    {
                                        if (dateValue.Operator.ToLower() == "and")
                                        {
                                            var joinedValue = FeatureList.Join(featureList, Item1 => Item1.Attributes[AppSetting.Field.ObjectId], Item2 => Item2.Attributes[AppSetting.Field.ObjectId],
                                            (Item1, Item2) => new { Item1 }).Select(x => x.Item1);
                                            FeatureList = joinedValue.ToList();
                                        }
                                        else
                                        {
                                            FeatureList = FeatureList.Union(featureList).ToList();
                                            // The two queries return separate Feature objects, so
                                            // Union alone keeps both copies of a shared row.
                                            // Grouping by ObjectId keeps the first copy.
                                            FeatureList = FeatureList.GroupBy(x => x.Attributes[AppSetting.Field.ObjectId]).Select(x => x.First()).ToList();
                                        }
                                    }
                                    else
                                    {
                                        FeatureList = featureList;
                                    }
                                }
                            }
                        }
                        else
                        {
                            ServiceFeatureTable _featureTable = await Common.GetServiceFeatureTableByName(item, MainMap);
                            // The table is loaded first, then filled from the service with all
                            // fields ("*"). The false argument asks the table not to clear its
                            // existing cache.
                            await _featureTable.LoadAsync();
                            string[] outfields = { "*" };
                            var queryResult = await _featureTable.PopulateFromServiceAsync(queryParams, false, outfields);
                            FeatureList = queryResult.ToList();
                        }
                        foreach (var result in FeatureList)
                        {
                            // Keeps features that lack a TreatId attribute or have a non-null
                            // TreatId; only a present-but-null TreatId is dropped.
                            if (!result.Attributes.ContainsKey(AppSetting.Field.TreatId) || result.Attributes[AppSetting.Field.TreatId] != null)
                            {
                                FeatureLists.Add(result);
                            }
                        }
                    }
                }
                // Features from every layer are passed under the first layer's name, which
                // supplies the field aliases and FeatureLayerName for all of them.
                await FetchLayerData(FeatureLists, CustomSearchPage.FeatureLayer.Split(',')[0]);
                // FetchLayerData navigates only when it produced results, so an empty search ends
                // here with an alert.
                if (SearchResultInformationList == null || SearchResultInformationList.Count == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Info!", "No record found.", "OK");
                    return;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
                Common.DisplayExceptionMessage(ex.Message);
            }
        }

        /// <summary>
        /// Describes one offline date condition. Operator says how its matches join the results so
        /// far, DateKey names the attribute, DateOperator holds the chosen label, and DateValue and
        /// DateValueSecondary hold the bounds.
        /// </summary>
        public class CQOfflineHelper
        {
            public string Operator { get; set; }
            public DateTime DateValue { get; set; }
            public DateTime DateValueSecondary { get; set; }
            public string DateKey { get; set; }
            public string DateOperator { get; set; }
        }

        /// <summary>
        /// Represents one row in the condition list. Expression, Status and SearchValue show one
        /// condition's field, operator and value. QueryModelsCollection is the whole group the row
        /// came from, and LogicalOptionSelector is the group's AND/OR.
        /// </summary>
        public class CustomQueryModel : INotifyPropertyChanged
        {
            public string LogicalOptionSelector { get; set; }
            public ObservableCollection<QueryModel> QueryModelsCollection { get; set; }
            string expression;
            string status;
            string searchValue;
            #region properties


            public string Expression
            {
                get
                {
                    return expression;

                }
                set
                {
                    expression = value;
                    OnPropertyChanged("Expression");
                }
            }

            public string Status
            {
                get
                {
                    return status;
                }
                set
                {
                    status = value;
                    OnPropertyChanged("Status");
                }
            }


            public string SearchValue
            {
                get
                {
                    return searchValue;
                }
                set
                {
                    searchValue = value;
                    OnPropertyChanged("SearchValue");
                }
            }

            #endregion

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Converts each feature into a SearchResultInformation item that carries its attributes,
        /// labels, geometry and distance from the current position. The items are sorted by
        /// distance, appended to the shared lists, and SearchResultPage is pushed. Any exception,
        /// such as a feature that is not an ArcGISFeature or a malformed GlobalID, clears IsBusy,
        /// is logged and is shown as a message.
        /// </summary>
        private async System.Threading.Tasks.Task FetchLayerData(List<Feature> features, string featureLayer)
        {
            try
            {
                featureSearch = new List<Feature>(features);
                SearchResultInformation ObjSearchResultInformation = null;
                Dictionary<string, string> ActiveFieldsDictonary = null;
                ObjSearchResultInformationList = new ObservableCollection<SearchResultInformation>();
                if (features.Any())
                {
                    foreach (Feature result in features)
                    {
                        // Show feature attributes
                        var ObjArcGISFeature = (ArcGISFeature)result;
                        var layer = ObjArcGISFeature.FeatureTable.Layer;
                        Dictionary<string, object> ResultDictionary = new Dictionary<string, object>();
                        ObjSearchResultInformation = new SearchResultInformation();
                        ObjSearchResultInformation.SelectedFeature = result;
                        var ResultAttribute = result.Attributes.Keys;

                        // The alias table is loaded once, on the first feature, from the given
                        // layer name. If that layer has no fields, the table stays empty and is
                        // reloaded for each feature. Duplicate field names would make Add throw.
                        if (ActiveFieldsDictonary == null || ActiveFieldsDictonary.Count == 0)
                        {
                            var FEaturesFieldsList = await Common.GetFieldsByLayerName(featureLayer, WebMapModel.Webmap);
                            if (FEaturesFieldsList == null)
                            {
                                FEaturesFieldsList = new List<Field>();
                            }
                            ActiveFieldsDictonary = new Dictionary<string, string>();
                            foreach (var field in FEaturesFieldsList)
                            {
                                ActiveFieldsDictonary.Add(field.Name, field.Alias);
                            }
                        }
                        foreach (var item in ActiveFieldsDictonary)
                        {
                            // Only fields that the feature has and whose value is non-null and
                            // non-empty as text appear in the result dictionary.
                            if (ResultAttribute.Contains(item.Key) && result.GetAttributeValue(item.Key) != null && !string.IsNullOrEmpty(result.GetAttributeValue(item.Key).ToString()))
                            {
                                ResultDictionary.Add(item.Key, result.GetAttributeValue(item.Key));
                            }
                        }
                        ObjSearchResultInformation.SearchResultDictionary = ResultDictionary;
                        ObjSearchResultInformation.FeatureLayerName = featureLayer;
                        if (result.Attributes.ContainsKey(AppSetting.Field.Name) && result.GetAttributeValue(AppSetting.Field.Name) != null)
                        {
                            ObjSearchResultInformation.LocationName = result.GetAttributeValue(AppSetting.Field.Name).ToString();
                        }
                        if (result.Attributes.ContainsKey(AppSetting.Field.Description) && result.GetAttributeValue(AppSetting.Field.Description) != null)
                        {
                            ObjSearchResultInformation.Address = result.GetAttributeValue(AppSetting.Field.Description).ToString();
                        }
                        if (result.Attributes.ContainsKey(AppSetting.Field.GlobalId) && result.GetAttributeValue(AppSetting.Field.GlobalId) != null)
                        {
                            // The GlobalID text must parse as a Guid; otherwise the constructor
                            // throws and the whole list fails.
                            ObjSearchResultInformation.GlobalID = new Guid(result.GetAttributeValue(AppSetting.Field.GlobalId).ToString());
                        }
                        if (result.Attributes.ContainsKey(AppSetting.Field.ObjectId) && result.GetAttributeValue(AppSetting.Field.ObjectId) != null)
                        {
                            ObjSearchResultInformation.OBJECTID = Convert.ToInt32(result.GetAttributeValue(AppSetting.Field.ObjectId));
                        }
                        if (result.Attributes.ContainsKey(AppSetting.Field.Zone) && result.GetAttributeValue(AppSetting.Field.Zone) != null)
                        {
                            ObjSearchResultInformation.Zone = result.GetAttributeValue(AppSetting.Field.Zone).ToString();
                        }
                        if (result.Attributes.ContainsKey(AppSetting.Field.Zone2) && result.GetAttributeValue(AppSetting.Field.Zone2) != null)
                        {
                            ObjSearchResultInformation.Zone2 = result.GetAttributeValue(AppSetting.Field.Zone2).ToString();
                        }
                        if (result.Attributes.ContainsKey(AppSetting.Field.HABITAT) && result.GetAttributeValue(AppSetting.Field.HABITAT) != null)
                        {
                            ObjSearchResultInformation.Habitat = result.GetAttributeValue(AppSetting.Field.HABITAT).ToString();
                        }
                        if (result.Attributes.ContainsKey("FeatureGeometry") && result.GetAttributeValue("FeatureGeometry") != null)
                        {
                            ObjSearchResultInformation.FeatureGeometry = result.GetAttributeValue("FeatureGeometry") as Geometry;
                        }
                        if (result.Attributes.ContainsKey("CreationDate") && result.GetAttributeValue("CreationDate") != null)
                        {
                            // CreationDate is converted to local time and formatted day-first with
                            // a 24-hour clock plus an AM/PM designator.
                            ObjSearchResultInformation.CreationDate = ((DateTimeOffset)result.GetAttributeValue("CreationDate")).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss tt");
                            if (CustomSearchPage.FeatureLayer == "LineLocation" || CustomSearchPage.FeatureLayer == "PolygonLocation" || CustomSearchPage.FeatureLayer == "PointLocation")
                            {
                                if ((CustomSearchPage.FeatureLayer.Split(',').Count() > 1))
                                {
                                    ObjSearchResultInformation.DisplayName = ObjSearchResultInformation.FeatureLayerName + ": ";
                                }
                                // DisplayName is the formatted creation time, then Zone, then
                                // Name, separated by commas. For example, zone North and name Trap
                                // 4 give the time followed by ", North, Trap 4".
                                ObjSearchResultInformation.DisplayName = ObjSearchResultInformation.DisplayName + ((DateTimeOffset)result.GetAttributeValue("CreationDate")).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss tt") + ", " + ObjSearchResultInformation.Zone + ", " + ObjSearchResultInformation.LocationName;
                            }
                            else
                            {
                                ObjSearchResultInformation.DisplayName = ((DateTimeOffset)result.GetAttributeValue("CreationDate")).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss tt") + ", " + ObjSearchResultInformation.Zone + ", " + ObjSearchResultInformation.LocationName;
                            }
                        }
                        if (result.Geometry != null)
                        {
                            ObjSearchResultInformation.FeaturesType = result.Geometry.GeometryType.ToString();
                            // The geometry is projected into the web map's spatial reference, so
                            // that the feature and the current position are measured in the same
                            // system.
                            ObjSearchResultInformation.FeatureGeometry = GeometryEngine.Project(result.Geometry, WebMapModel.Webmap.SpatialReference);
                            MapPoint mapActivityLocationPoint = ObjSearchResultInformation.FeatureGeometry.Extent.GetCenter();
                            List<MapPoint> CoordinatesPointPairsList = new List<MapPoint>();
                            string distanceValue = string.Empty;
                            CoordinatesPointPairsList.Add(new MapPoint(mapActivityLocationPoint.X, mapActivityLocationPoint.Y, WebMapModel.Webmap.SpatialReference));
                            // The current position comes from Common.CurrentXLat as X and
                            // Common.CurrentYLon as Y, interpreted in the web map's spatial
                            // reference.
                            MapPoint currentPoint = new MapPoint(Common.CurrentXLat, Common.CurrentYLon, WebMapModel.Webmap.SpatialReference);
                            double LineLength = 0;
                            CoordinatesPointPairsList.Add(currentPoint);
                            PolylineBuilderObject = new PolylineBuilder(WebMapModel.Webmap.SpatialReference);
                            if (CoordinatesPointPairsList.Count > 1)
                            {
                                try
                                {
                                    PolylineBuilderObject.AddPoints(CoordinatesPointPairsList);
                                    // SortDistance is set only when the line length succeeds. If
                                    // it throws, continue skips the feature entirely, so that
                                    // feature never reaches the results.
                                    ObjSearchResultInformation.SortDistance = LineLength = Common.GetLineLengthByGeom(GetPolylineGeometry);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                            // The length is treated as miles. US mode shows miles above one mile
                            // and feet otherwise, rounded to five decimals. For example, 2.1234567
                            // shows as 2.12346 Miles away, and 0.5 is multiplied by
                            // AppConstant.MILES_TO_FEET.
                            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                            {
                                if (LineLength > 1)
                                {
                                    LineLength = Math.Round(LineLength, 5);
                                    distanceValue = LineLength.ToString() + " Miles away";
                                }
                                else
                                {
                                    LineLength = LineLength * AppConstant.MILES_TO_FEET;
                                    LineLength = Math.Round(LineLength, 5);
                                    distanceValue = LineLength.ToString() + " Feet away";
                                }
                            }
                            else
                            {
                                //metrix
                                if (LineLength > 1)
                                {
                                    // In metric mode, a length above one mile is converted to
                                    // meters and then scaled by the m-to-km factor from
                                    // Common.MeasurementConvertion. The threshold is still checked
                                    // in miles, so 0.8 mile is shown in meters.
                                    LineLength = LineLength * AppConstant.MILES_TO_METER;
                                    var convetedValue = await Common.MeasurementConvertion("Length", "m", "km");
                                    LineLength = Math.Round((LineLength * convetedValue), 5);
                                    distanceValue = LineLength.ToString() + " Km away";
                                }
                                else
                                {
                                    // Multiplying meters by 100 gives centimeters, which the
                                    // cm-to-m factor then turns back into meters.
                                    LineLength = LineLength * AppConstant.MILES_TO_METER * 100;
                                    var convetedValue = await Common.MeasurementConvertion("Length", "cm", "m");
                                    LineLength = Math.Round((LineLength * convetedValue), 5);
                                    distanceValue = LineLength.ToString() + " Meters away";
                                }
                            }
                            ObjSearchResultInformation.Distance = distanceValue;
                        }
                        ObjSearchResultInformation.SelectedArcGISFeature = ObjArcGISFeature;
                        ObjSearchResultInformation.SelectedFeatureLayer = layer;
                        ObjSearchResultInformationList.Add(ObjSearchResultInformation);
                    }
                }
                if (ObjSearchResultInformationList.Count > 0)
                {
                    // OrderBy is stable, so features with equal SortDistance, including those
                    // without geometry, keep their read order.
                    var newList = ObjSearchResultInformationList.OrderBy(o => o.SortDistance).ToList();
                    SearchResultInformationList.AddRange(newList);
                    // AppSetting.SearchInfo and AppSetting.FeatureGeometry are appended to, not
                    // cleared, here.
                    AppSetting.SearchInfo.AddRange(newList);
                    if (newList.Any())
                    {
                        foreach (var item in newList)
                        {
                            AppSetting.FeatureGeometry.Add(item.FeatureGeometry);
                        }
                    }
                    // The page receives ObjSearchResultInformationList in read order, together
                    // with the clause from the SearchQuery field. The distance-sorted copy goes
                    // only to the two lists above.
                    await Application.Current.MainPage.Navigation.PushAsync(new SearchResultPage(ObjSearchResultInformationList, SearchQuery));
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Crashes.TrackError(ex);
                Common.DisplayExceptionMessage(ex.Message);
            }
        }

        #endregion

        #region PopUpResult Event for Custom Search
        /// <summary>
        /// Receives the editor result as a Tuple whose Item1 is "True" for AND and whose Item2 is
        /// the ObservableCollection of QueryModel. It adds one row per condition and then pops the
        /// editor. Errors are only written to the console, and in that case the editor page stays
        /// open.
        /// </summary>
        public async void CustomQueryPopup_OnOk(object sender, EventArgs e)
        {
            try
            {

                // When a group is being edited, CustomSearchPage.index lists the rows to replace.
                // They are removed in the order listed, and each removal shifts the positions of
                // the rows after it.
                if (CustomSearchPage.index != null)
                {
                    foreach (var item in CustomSearchPage.index)
                    {
                        QueryModelCollection.RemoveAt(item);
                    }
                }
                var custom = (Tuple<string, object>)sender;
                var QueryModel = custom.Item2 as ObservableCollection<QueryModel>;
                var andOr = custom.Item1;
                int i = -1;
                foreach (var item in QueryModel)
                {
                    i = i + 1;
                    CustomQueryModel customQueryModel = new CustomQueryModel();
                    // Concatenating onto the new row's null properties simply yields the
                    // condition's own field name, operator and value.
                    customQueryModel.Expression = customQueryModel.Expression + item.SelectedFieldName;
                    customQueryModel.Status = customQueryModel.Status + item.SelectedQuery;
                    customQueryModel.SearchValue = customQueryModel.SearchValue + item.SelectedQueryValue;
                    // Every row gets the same collection instance, which is what lets
                    // ApplyCustomSearch's SequenceEqual check fold them back into one group.
                    customQueryModel.QueryModelsCollection = QueryModel;
                    if (andOr == "True")
                    {
                        customQueryModel.LogicalOptionSelector = "AND";
                    }
                    else
                    {
                        customQueryModel.LogicalOptionSelector = "OR";
                    }
                    if (CustomSearchPage.index != null)
                    {
                        // Only the first row is inserted at index[0]; clearing the index sends the
                        // remaining rows to the end. For example, editing row 2 of five with a
                        // two-condition result puts the first row back at position 2 and the
                        // second at position 4.
                        QueryModelCollection.Insert(CustomSearchPage.index[i], customQueryModel);
                        CustomSearchPage.index = null;
                    }
                    else
                    {
                        QueryModelCollection.Add(customQueryModel);
                    }
                }
                // The group panel is shown only once there is more than one row.
                if (QueryModelCollection.Count > 1)
                {
                    IsVisible = true;
                }
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        #endregion
    }
}
