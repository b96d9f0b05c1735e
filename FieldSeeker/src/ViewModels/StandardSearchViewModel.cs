/*
 * Turns a search form into an ArcGIS query, runs it against one or more feature layers, and shows
 * the matches sorted by distance from the device's GPS position. The search command walks the
 * visible controls of the form's StackLayout and builds an SQL-style where clause, using each
 * control's ClassId for the field name and type. CheckLayerMode then queries every layer named in
 * StandardSearchPage.FeatureLayer. Offline, it reads from the offline geodatabase and can apply
 * date filters in memory; online, it reads from the web map's service tables. FetchLayerData turns
 * each layer's features into SearchResultInformation items, adds them to static AppSetting lists
 * and opens a SearchResultPage. The cancel command clears the same form's controls.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Models;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using FieldSeeker.Views.Search;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using FieldSeekerMAUI.Constants;

namespace FieldSeeker.ViewModels
{
    /// <summary>
    /// Bindable state for the standard search page: visibility flags, the busy indicator and the
    /// two commands that take the form's StackLayout as their parameter.
    /// </summary>
    public class StandardSearchViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
    {
        #region Variables
        private string _titleLableContent;
        private bool _isIconVisible;
        private bool _IsActionButtonVisible;
        private bool _isCancleSearchGridVisible;
        private bool _isBusy;
        private string _loaderLabelText;
        #endregion
        #region  Public Properties
        /// <summary>
        /// Gets/Sets TitleLableContent
        /// </summary>
        public string TitleLableContent
        {
            get
            {
                return _titleLableContent;
            }
            // Unlike the boolean properties, this setter raises PropertyChanged on every
            // assignment, even when the value is unchanged.
            set
            {
                _titleLableContent = value;
                OnPropertyChanged(nameof(TitleLableContent));
            }
        }
        /// <summary>
        /// Gets/Sets IconVisibility
        /// </summary>
        public bool IsIconVisible
        {
            get
            {
                return _isIconVisible;
            }
            set
            {
                // The equality guard raises PropertyChanged only on a real change, so bindings are
                // not refreshed when the same value is set again.
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged(nameof(IsIconVisible));
                }
            }
        }

        /// <summary>
        /// Action Button Visibility
        /// </summary>
        public bool IsActionButtonVisible
        {
            get
            {
                return _IsActionButtonVisible;
            }
            set
            {
                if (_IsActionButtonVisible != value)
                {
                    _IsActionButtonVisible = value;
                    OnPropertyChanged(nameof(IsActionButtonVisible));
                }
            }
        }
        /// <summary>
        /// Gets/Sets SearchCancelGridVisibility
        /// </summary>
        public bool IsCancelSearchGridVisible
        {
            get
            {
                return _isCancleSearchGridVisible;
            }
            set
            {
                if (_isCancleSearchGridVisible != value)
                {
                    _isCancleSearchGridVisible = value;
                    OnPropertyChanged(nameof(IsCancelSearchGridVisible));
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether a search is in progress.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            // The search methods set this to true before querying and back to false when they show
            // an alert, navigate to results or catch an exception.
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
        /// Gets or sets a value indicating busy label text message
        /// </summary>
        public string LoaderLabelText
        {
            get
            {
                return _loaderLabelText;
            }
            // As with TitleLableContent, every assignment raises PropertyChanged, even an
            // unchanged one.
            set
            {
                _loaderLabelText = value;
                OnPropertyChanged(nameof(LoaderLabelText));
            }
        }

        /// <summary>
        /// Map used by online searches to find a layer's ServiceFeatureTable by name, so it must be
        /// set before an online search runs.
        /// </summary>
        public Esri.ArcGISRuntime.Mapping.Map objMap;
        public ICommand StandardSearchButtonCommand { get; private set; }
        public ICommand StandardCancelButtonCommand { get; private set; }
        /// <summary>
        /// Where clause built by the search command; FetchLayerData passes this field's value on to
        /// the result page.
        /// </summary>
        private string SearchQuery = string.Empty;

        public static string FeatureLayer = string.Empty;

        /// <summary>
        /// Cleared when each search starts and again in CheckLayerMode, then grows with each
        /// layer's distance-sorted results.
        /// </summary>
        public List<SearchResultInformation> SearchResultInformationList = new List<SearchResultInformation>();
        /// <summary>
        /// Lookup from a picker's display value to the code stored in the data, filtered by
        /// PickerType; the owner of the view model must fill it, because pickers with non-boolean
        /// items rely on it.
        /// </summary>
        public List<PickerHelper> ObjPickerHelperList = new List<PickerHelper>();
        /// <summary>
        /// Copy of the last where clause, assigned after CheckLayerMode has been started.
        /// </summary>
        private string StandardSearchQuery = string.Empty;
        /// <summary>
        /// Copy of the feature list that FetchLayerData was last called with, which means the last
        /// layer handled.
        /// </summary>
        List<Feature> featureSearch;
        /// <summary>
        /// Recreated for every feature that has geometry, so it holds the line from that feature to
        /// the GPS position.
        /// </summary>
        PolylineBuilder PolylineBuilderObject;

        /// <summary>
        /// Public backing field; assigning it directly skips the change notification that
        /// LayerLocation raises.
        /// </summary>
        public string _LayerLocation = "";

        public string LayerLocation
        {
            get => _LayerLocation;
            set
            {
                if (_LayerLocation != value)
                {
                    _LayerLocation = value;
                    OnPropertyChanged(nameof(LayerLocation));
                }
            }
        }

        private bool _IsVisibleLayer;

        public bool IsVisibleLayer
        {
            get => _IsVisibleLayer;
            set
            {
                if (_IsVisibleLayer != value)
                {
                    _IsVisibleLayer = value;
                    OnPropertyChanged(nameof(IsVisibleLayer));
                }
            }
        }

        public Polyline GetPolylineGeometry
        {
            get
            {
                // Reads PolylineBuilderObject, which stays null until FetchLayerData handles a
                // feature with geometry, so this getter only works after that point.
                return PolylineBuilderObject.ToGeometry();
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public StandardSearchViewModel()
        {
            // Both commands expect the view to pass the form's StackLayout as the command
            // parameter; a null parameter makes the search a no-op and the cancel a no-op.
            StandardSearchButtonCommand = new Microsoft.Maui.Controls.Command<Microsoft.Maui.Controls.StackLayout>(StandardSearchButtonClicked);
            StandardCancelButtonCommand = new Microsoft.Maui.Controls.Command<Microsoft.Maui.Controls.StackLayout>(StandardCancelButtonClicked);
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Occurs on Standard search button click
        /// </summary>
        /// <param name="MainFormStackLayout"></param>
        private async void StandardSearchButtonClicked(Microsoft.Maui.Controls.StackLayout MainFormStackLayout)
        {
            try
            {
                // Reset the clause so criteria from an earlier search do not carry over.
                SearchQuery = string.Empty;
                CustomDatePicker objDatePicker = null;
                SearchResultInformationList.Clear();
                if (MainFormStackLayout != null)
                {
                    IsBusy = true;
                    LoaderLabelText = "Processing...";
                    // Hidden controls and Labels are skipped, so only visible inputs add criteria;
                    // a field hidden by the form adds nothing even if it has text.
                    foreach (var item in MainFormStackLayout.Children.Where(x => x.Visibility == Microsoft.Maui.Visibility.Visible && x.GetType().Name != "Label"))
                    {
                        // The switch compares the exact runtime class name, so a subclass of one
                        // of these controls would not be matched and would add nothing.
                        string _currType = item.GetType().Name;
                        switch (_currType)
                        {
                            case "CustomEntryField":
                                string entrValue = ((CustomEntryField)item).Text;
                                // ClassId holds "fieldName-fieldType"; [0] is the field and [1]
                                // the type. A ClassId without a hyphen makes [1] throw, and the
                                // catch below ends the search.
                                string[] entryFormValues = ((CustomEntryField)item).ClassId.Split('-');
                                if (entrValue != null && entrValue.Trim().Length > 0)
                                {
                                    // Text fields become a substring match with single quotes
                                    // doubled: field NAME with input O'Brien gives NAME LIKE
                                    // '%O''Brien%'. Each further criterion is joined with AND.
                                    if (entryFormValues[1].ToString() == FieldType.Text.ToString())
                                    {
                                        string safeEntryValue = entrValue.Replace("'", "''");
                                        SearchQuery = SearchQuery == "" ? entryFormValues[0] + " LIKE '%" + safeEntryValue + "%'" : SearchQuery + " AND " + entryFormValues[0] + " LIKE '%" + safeEntryValue + "%'";
                                    }
                                    else if (double.TryParse(entrValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double entryNumber))
                                    {
                                        // Other field types need a number parsed with the
                                        // invariant culture; "3.50" becomes "ZONE = 3.5". Input
                                        // that does not parse is dropped without any message.
                                        string safeEntryValue = entryNumber.ToString(CultureInfo.InvariantCulture);
                                        SearchQuery = SearchQuery == "" ? entryFormValues[0] + " = " + safeEntryValue : SearchQuery + " AND " + entryFormValues[0] + " = " + safeEntryValue;
                                    }
                                }
                                break;
                            case "CustomEditor":
                                // Multi-line editors follow the same Text/number rules as entry
                                // fields.
                                string editorValue = ((CustomEditor)item).Text;
                                string[] notesFormValues = ((CustomEditor)item).ClassId.Split('-');
                                if (editorValue != null && editorValue.Trim().Length > 0)
                                {
                                    if (notesFormValues[1].ToString() == FieldType.Text.ToString())
                                    {
                                        string safeEditorValue = editorValue.Replace("'", "''");
                                        SearchQuery = SearchQuery == "" ? notesFormValues[0] + " LIKE '%" + safeEditorValue + "%'" : SearchQuery + " AND " + notesFormValues[0] + " LIKE '%" + safeEditorValue + "%'";
                                    }
                                    else if (double.TryParse(editorValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double editorNumber))
                                    {
                                        string safeEditorValue = editorNumber.ToString(CultureInfo.InvariantCulture);
                                        SearchQuery = SearchQuery == "" ? notesFormValues[0] + " = " + safeEditorValue : SearchQuery + " AND " + notesFormValues[0] + " = " + safeEditorValue;
                                    }
                                }
                                break;
                            case "BoolValueControl":
                                // Unlike the other controls, the whole ClassId is used as the
                                // field name here, with no split. "true" maps to 1, "false" to 0,
                                // and any other selection adds nothing.
                                string comboValue = ((BoolValueControl)item).SelectedItem;
                                if (!string.IsNullOrEmpty(comboValue))
                                {
                                    if (comboValue.ToLower() == "true")
                                    {
                                        SearchQuery = SearchQuery == "" ? ((BoolValueControl)item).ClassId + " = " + 1.ToString() : SearchQuery + " AND " + ((BoolValueControl)item).ClassId + " = " + 1.ToString();
                                    }
                                    else if (comboValue.ToLower() == "false")
                                    {
                                        SearchQuery = SearchQuery == "" ? ((BoolValueControl)item).ClassId + " = " + 0.ToString() : SearchQuery + " AND " + ((BoolValueControl)item).ClassId + " = " + 0.ToString();
                                    }
                                }
                                break;
                            case "CustomPicker":
                                CustomPicker objCustomPicker = (CustomPicker)item;
                                int selectedIndex = objCustomPicker.SelectedIndex;
                                string[] pickerFormValues = ((CustomPicker)item).ClassId.Split('-');
                                // Index 0 is treated as "no selection", so the first item in the
                                // list never becomes a criterion.
                                if (selectedIndex > 0)
                                {
                                    // Yes/no and true/false items are stored as numbers, so they
                                    // compare with 1 or 0 instead of the item text.
                                    if ((objCustomPicker.Items[objCustomPicker.SelectedIndex].ToLower() == "true" || objCustomPicker.Items[objCustomPicker.SelectedIndex].ToLower() == "yes") ||
                                        (objCustomPicker.Items[objCustomPicker.SelectedIndex].ToLower() == "false") || (objCustomPicker.Items[objCustomPicker.SelectedIndex].ToLower() == "no"))
                                    {
                                        // "true" or "yes" gives 1, and "false" or "no" gives 0,
                                        // whatever the case.
                                        short dbValue = (objCustomPicker.Items[objCustomPicker.SelectedIndex].ToLower() == "true" || objCustomPicker.Items[objCustomPicker.SelectedIndex].ToLower() == "yes") ? Convert.ToInt16(1) : Convert.ToInt16(0);
                                        SearchQuery = SearchQuery == "" ?
                                            pickerFormValues[0] + " = " + dbValue.ToString() :
                                            SearchQuery + " AND " + pickerFormValues[0] + " = " + dbValue.ToString();
                                    }
                                    else
                                    {
                                        // For coded items, the selected display text is looked up
                                        // in ObjPickerHelperList to get the stored code.
                                        if (((CustomPicker)item).ClassId != null && ObjPickerHelperList != null && ObjPickerHelperList.Count > 0)
                                        {
                                            string PickerSelectedValue = objCustomPicker.Items[objCustomPicker.SelectedIndex];
                                            // The helper match uses the full ClassId, such as
                                            // "ZONE-Text", while the query uses only the part
                                            // before the hyphen.
                                            List<PickerHelper> ObjpickHelp = ObjPickerHelperList.Where(x => x.PickerType == ((CustomPicker)item).ClassId.ToString()).ToList();
                                            if (ObjpickHelp.Count > 0)
                                            {
                                                ObjpickHelp = ObjpickHelp.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                                // The first helper whose PickerValue equals the
                                                // selected text supplies the quoted code. With no
                                                // such helper, indexing [0] throws and the catch
                                                // ends the search.
                                                SearchQuery = SearchQuery == "" ? pickerFormValues[0] + " = " + "'" + ObjpickHelp[0].PickerCode + "'" :
                                                    SearchQuery + " AND " + pickerFormValues[0] + " = " + "'" + ObjpickHelp[0].PickerCode + "'";
                                            }
                                        }
                                    }
                                }
                                break;
                            case "CustomDatePicker":
                                objDatePicker = (CustomDatePicker)item;
                                if (objDatePicker != null && !string.IsNullOrEmpty(objDatePicker.Text))
                                {
                                    string[] dateTimeValues = objDatePicker.ClassId.Split('-');
                                    // The text is parsed with the current culture and, as a
                                    // DateTime of unspecified kind, is shifted from local time to
                                    // UTC before formatting.
                                    DateTime objDate = Convert.ToDateTime(objDatePicker.Text);
                                    objDate = objDate.ToUniversalTime();
                                    objDatePicker = null;
                                    // The next-action-scheduled field takes the date as an upper
                                    // bound (<=); every other date field takes it as a lower bound
                                    // (>=). For example, a picker date of 3/05/2024 9:00 AM UTC on
                                    // another field gives FIELD >= '3/05/2024 09:00:00 AM'.
                                    if (dateTimeValues[0] == AppSetting.Field.NEXTACTIONDATESCHEDULED)
                                    {
                                        // With the invariant culture, '/' and "tt" give a slash
                                        // date separator and an AM/PM designator. The
                                        // pattern gives a month without a leading zero and a
                                        // 12-hour clock.
                                        SearchQuery = SearchQuery == "" ? dateTimeValues[0] + " <= '" + objDate.ToString("M/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture) + "'" :
                                        SearchQuery + " AND " + dateTimeValues[0] + " <= '" + objDate.ToString("M/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture) + "'";
                                    }
                                    else
                                    {
                                        SearchQuery = SearchQuery == "" ? dateTimeValues[0] + " >= '" + objDate.ToString("M/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture) + "'" :
                                        SearchQuery + " AND " + dateTimeValues[0] + " >= '" + objDate.ToString("M/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture) + "'";
                                    }
                                }
                                break;
                        }
                    }
                    // With no usable criterion the user is alerted and StandardSearchQuery keeps
                    // its previous value.
                    if (SearchQuery == null || string.IsNullOrEmpty(SearchQuery))
                    {
                        IsBusy = false;
                        await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Info!", "Please enter/select a search criteria.", "OK");
                        return;
                    }
                    else
                    {
                        // CheckLayerMode is async void and not awaited, so this method goes on as
                        // soon as the query first yields; its results and errors are handled
                        // inside CheckLayerMode.
                        CheckLayerMode(SearchQuery);
                    }
                }
                StandardSearchQuery = SearchQuery;
            }
            catch (Exception Ex)
            {
                // Any exception while reading the controls is reported to App Center and clears
                // the busy flag, without an alert.
                Crashes.TrackError(Ex);
                IsBusy = false;
            }
        }

        private async void CheckLayerMode(string SearchQuery, bool IsCustomSearch = false, List<CQOfflineHelper> dateValues = null)
        {
            // Queries each layer listed in StandardSearchPage.FeatureLayer with the where clause,
            // optionally narrows offline results by date rules, drops features whose TreatId is
            // present but null, and hands each layer's features to FetchLayerData.
            try
            {
                IsBusy = true;
                // The list is cleared here as well as in the button handler, so results cover only
                // this run.
                SearchResultInformationList.Clear();
                List<Feature> FeatureList = new List<Feature>();
                List<Feature> FeatureLists = new List<Feature>();
                List<Feature> FeatureListComplete = new List<Feature>();
                QueryParameters queryParams = new QueryParameters();
                queryParams.WhereClause = SearchQuery;
                // Geometry must be returned because FetchLayerData measures the distance from each
                // feature to the GPS position.
                queryParams.ReturnGeometry = true;
                // Each query returns at most 1999 features per layer.
                queryParams.MaxFeatures = 1999;
                // Layer names are comma-separated; empty entries are skipped, so
                // "PointLocation,,LineLocation" queries two layers.
                foreach (string featureIndex in StandardSearchPage.FeatureLayer.Split(','))
                {
                    if (!string.IsNullOrEmpty(featureIndex))
                    {
                        // Offline mode reads the offline geodatabase; online mode reads the web
                        // map's service table.
                        if(AppSetting.IsOffline){
                            var table = await Common.GetGeoDatabaseTableName(featureIndex, AppSetting.OfflineMapArea);
                            if (!string.IsNullOrEmpty(SearchQuery))
                            {
                                // The where clause runs in the geodatabase first, and the date
                                // rules below are then combined with this result.
                                FeatureQueryResult featureResult = await table.QueryFeaturesAsync(queryParams);
                                FeatureList = featureResult.ToList();

                            }
                            if (dateValues != null && dateValues.Count > 0)
                            {
                                // Date rules are checked in memory, so every feature of the table
                                // is fetched with the always-true clause "1=1".
                                queryParams.WhereClause = "1=1";
                                FeatureQueryResult featureResult = await table.QueryFeaturesAsync(queryParams);
                                FeatureListComplete = featureResult.ToList();
                            }
                            if (dateValues != null && dateValues.Count > 0)
                            {
                                // Each helper gives one date rule on its DateKey attribute; the
                                // rules are applied in list order and folded into FeatureList by
                                // their Operator.
                                foreach (CQOfflineHelper objCQOfflineHelper in dateValues)
                                {
                                    List<Feature> tempFeatureList = new List<Feature>();
                                    // Each case casts the attribute to DateTimeOffset, so a
                                    // feature whose DateKey is missing or null throws, and the
                                    // catch below ends the search.
                                    switch (objCQOfflineHelper.DateOperator)
                                    {
                                        // Inclusive range from DateValue up to today, compared by
                                        // calendar date: a DateValue of the 1st with today the
                                        // 10th keeps dates from the 1st through the 10th.
                                        case "is in":
                                            tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date >= objCQOfflineHelper.DateValue.Date
                                        && ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date <= DateTime.Today.Date).ToList();
                                            break;
                                        case "is on":
                                            tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date
                                            == objCQOfflineHelper.DateValue.Date).ToList(); break;
                                        case "is not on":
                                            tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date
                                            != objCQOfflineHelper.DateValue.Date).ToList(); break;
                                        case "is not in":
                                            // Keeps only dates strictly before DateValue, the same
                                            // test as "is before".
                                            tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date
                                            < objCQOfflineHelper.DateValue.Date).ToList(); break;
                                        case "in the last":

                                            // Shifts each feature date by (DateValue - now) and
                                            // keeps it if the result reaches current UTC time. If
                                            // DateValue is seven days after now, a feature from
                                            // three days ago shifts to four days ahead and is
                                            // kept; one from ten days ago shifts to three days ago
                                            // and is dropped.
                                            TimeSpan currentDateTime = objCQOfflineHelper.DateValue - DateTime.Now;
                                            tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.AddTicks(currentDateTime.Ticks) >= DateTime.UtcNow).ToList();
                                            break;
                                        case "not in the last":

                                            // The complement of "in the last": the same shift,
                                            // kept when it stays before current UTC time.
                                            TimeSpan currDateTime = objCQOfflineHelper.DateValue - DateTime.Now;
                                            tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.AddTicks(currDateTime.Ticks) < DateTime.UtcNow).ToList();
                                            break;
                                        case "is before":
                                            tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date
                                            < objCQOfflineHelper.DateValue.Date).ToList(); break;
                                        case "is after":
                                            tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date
                                            > objCQOfflineHelper.DateValue.Date).ToList(); break;
                                        case "is on or before":
                                            tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date
                                            <= objCQOfflineHelper.DateValue.Date).ToList(); break;
                                        case "is on or after":
                                            tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date
                                            >= objCQOfflineHelper.DateValue.Date).ToList(); break;
                                        case "is between":
                                            // The two bounds are ordered first, so either entry
                                            // order works; both ends are inclusive. Bounds of the
                                            // 10th and the 1st keep dates from the 1st through the
                                            // 10th.
                                            if (objCQOfflineHelper.DateValue < objCQOfflineHelper.DateValueSecondary)
                                            {
                                                tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date >= objCQOfflineHelper.DateValue.Date
                                            && ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date <= objCQOfflineHelper.DateValueSecondary.Date).ToList();
                                            }
                                            else
                                            {
                                                tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date >= objCQOfflineHelper.DateValueSecondary.Date
                                            && ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date <= objCQOfflineHelper.DateValue.Date).ToList();
                                            }
                                            break;
                                        case "is not between":
                                            // Keeps dates strictly outside the ordered range; the
                                            // bound dates themselves are excluded.
                                            if (objCQOfflineHelper.DateValue < objCQOfflineHelper.DateValueSecondary)
                                            {
                                                tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date < objCQOfflineHelper.DateValue.Date
                                            || ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date > objCQOfflineHelper.DateValueSecondary.Date).ToList();
                                            }
                                            else
                                            {
                                                tempFeatureList = FeatureListComplete.Where(x => ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date < objCQOfflineHelper.DateValueSecondary.Date
                                            || ((DateTimeOffset)(x.Attributes[objCQOfflineHelper.DateKey])).DateTime.Date > objCQOfflineHelper.DateValue.Date).ToList();
                                            }
                                            break;
                                    }
                                    // With no operator, or with an empty running list, the rule's
                                    // matches replace FeatureList outright, even under "and".
                                    if (objCQOfflineHelper.Operator == null || FeatureList.Count == 0)
                                    {
                                        FeatureList = tempFeatureList;
                                    }
                                    else if (objCQOfflineHelper.Operator.ToLower() == "and")
                                    {
                                        // "and" keeps features of the running list whose ObjectId
                                        // also occurs in this rule's matches; the join uses
                                        // ObjectId because the two lists come from separate
                                        // queries.
                                        var Join = FeatureList.Join(tempFeatureList, Item1 => Item1.Attributes[AppSetting.Field.ObjectId], Item2 => Item2.Attributes[AppSetting.Field.ObjectId], (Item1, Item2) => Item1);
                                        FeatureList = Join.ToList();
                                    }
                                    else
                                    {
                                        // Any other operator acts as OR: union the lists, then
                                        // keep one feature per ObjectId, since separate queries
                                        // can return distinct objects for the same row.
                                        var Combine = FeatureList.Union(tempFeatureList);
                                        FeatureList = Combine.ToList();
                                        FeatureList = FeatureList.GroupBy(x => x.Attributes[AppSetting.Field.ObjectId]).Select(x => x.First()).ToList();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Online, the table is found in objMap and loaded before it is
                            // queried.
                            ServiceFeatureTable _featureTable = await Common.GetServiceFeatureTableByName(featureIndex, objMap);
                            await _featureTable.LoadAsync();
                            string[] strng = { "*" };
                            // The false argument keeps features already cached in the table, and
                            // "*" asks the service for all fields.
                            FeatureQueryResult featureResult = await _featureTable.PopulateFromServiceAsync(queryParams, false, strng);
                            FeatureList = featureResult.ToList();
                        }
                        FeatureLists = new List<Feature>();
                        foreach (Feature locates in FeatureList)
                        {
                            // Features whose TreatId attribute exists but is null are dropped;
                            // features without that attribute are kept.
                            if (!locates.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.TreatId) || locates.Attributes[FieldSeeker.Models.AppSetting.Field.TreatId] != null)
                            {
                                FeatureLists.Add(locates);
                            }
                        }
                        // FetchLayerData runs once per layer, so each layer with matches opens its
                        // own result page, and each empty layer shows its own "No record found"
                        // alert.
                        await FetchLayerData(FeatureLists, featureIndex);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Query failures are reported to App Center, clear the busy flag and show the
                // exception message to the user.
                Crashes.TrackError(Ex);
                IsBusy = false;
                Common.DisplayExceptionMessage(Ex.Message);
            }
        }

        /// <summary>
        /// Fetching Data from layer
        /// </summary>
        /// <param name="features"></param>
        private async Task FetchLayerData(List<Feature> features, string featureLayer)
        {
            // Builds one SearchResultInformation per feature of a single layer, using the layer's
            // field list to pick the attributes to show and a line to the GPS position for the
            // distance. It then sorts the results, adds them to the shared lists and opens the
            // result page.
            try
            {
                featureSearch = new List<Feature>(features);
                SearchResultInformation ObjSearchResultInformation = null;
                Dictionary<string, string> ActiveFieldsDictonary = null;
                ObservableCollection<SearchResultInformation> ObjSearchResultInformationList = new ObservableCollection<SearchResultInformation>();
                if (features.Any())
                {
                    foreach (var result in features)
                    {
                        // Every feature is cast to ArcGISFeature, so a feature of another kind
                        // throws and the catch below reports it.
                        ArcGISFeature ObjArcGISFeature = (ArcGISFeature)result;
                        var ObjFeatureLayer = ObjArcGISFeature.FeatureTable.Layer;
                        Dictionary<string, object> ResultDictionary = new Dictionary<string, object>();
                        ObjSearchResultInformation = new SearchResultInformation();
                        ObjSearchResultInformation.SelectedFeature = result;
                        var ResultAttribute = result.Attributes.Keys;
                        // The layer's field list is read with the first feature and reused for the
                        // rest; if it comes back empty, it is fetched again for each feature.
                        if (ActiveFieldsDictonary == null || ActiveFieldsDictonary.Count == 0)
                        {
                            IReadOnlyList<Esri.ArcGISRuntime.Data.Field> ActiveFields = await Common.GetFieldsByLayerName(featureLayer, FieldSeeker.Models.WebMapModel.Webmap);
                            if (ActiveFields == null)
                            {
                                ActiveFields = new List<Esri.ArcGISRuntime.Data.Field>();
                            }
                            ActiveFieldsDictonary = new Dictionary<string, string>();
                            foreach (Esri.ArcGISRuntime.Data.Field fieldItem in ActiveFields)
                            {
                                // Maps field name to alias; only the names are used below, to
                                // choose which attributes appear.
                                ActiveFieldsDictonary.Add(fieldItem.Name, fieldItem.Alias);
                            }
                        }
                        // The result dictionary holds, by field name, only the layer's own fields
                        // whose value is neither null nor an empty string.
                        foreach (KeyValuePair<string, string> item in ActiveFieldsDictonary)
                        {
                            if (ResultAttribute.Contains(item.Key))
                            {
                                if (result.GetAttributeValue(item.Key) != null && !string.IsNullOrEmpty(result.GetAttributeValue(item.Key).ToString()))
                                {
                                    ResultDictionary.Add(item.Key, result.GetAttributeValue(item.Key));
                                }
                            }
                        }
                        ObjSearchResultInformation.SearchResultDictionary = ResultDictionary;
                        ObjSearchResultInformation.FeatureLayerName = featureLayer;
                        // The fields below feed dedicated properties and are copied only when
                        // present and non-null.
                        if (result.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.Name) && result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Name) != null)
                        {
                            ObjSearchResultInformation.LocationName = result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Name).ToString();
                        }
                        if (result.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.Description) && result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Description) != null)
                        {
                            ObjSearchResultInformation.Address = result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Description).ToString();
                        }
                        if (result.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.GlobalId) && result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.GlobalId) != null)
                        {
                            // The global ID goes through its string form, so its value must be in
                            // a format the Guid constructor accepts.
                            ObjSearchResultInformation.GlobalID = new Guid(result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.GlobalId).ToString());
                        }
                        if (result.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.ObjectId) && result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.ObjectId) != null)
                        {
                            ObjSearchResultInformation.OBJECTID = Convert.ToInt32(result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.ObjectId));
                        }
                        if (result.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.Zone) && result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Zone) != null)
                        {
                            ObjSearchResultInformation.Zone = result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Zone).ToString();
                        }
                        if (result.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.Zone2) && result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Zone2) != null)
                        {
                            ObjSearchResultInformation.Zone2 = result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Zone2).ToString();
                        }
                        if (result.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.HABITAT) && result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.HABITAT) != null)
                        {
                            ObjSearchResultInformation.Habitat = result.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.HABITAT).ToString();
                        }
                        if (result.Attributes.ContainsKey("FeatureGeometry") && result.GetAttributeValue("FeatureGeometry") != null)
                        {
                            ObjSearchResultInformation.FeatureGeometry = result.GetAttributeValue("FeatureGeometry") as Esri.ArcGISRuntime.Geometry.Geometry;
                        }
                        if (result.Attributes.ContainsKey("created_date") && result.GetAttributeValue("created_date") != null)
                        {
                            // The creation date is shown in local time in day/month/year order;
                            // with no culture argument, the current culture supplies the
                            // separators and the AM/PM text.
                            ObjSearchResultInformation.CreationDate = ((DateTimeOffset)result.GetAttributeValue("created_date")).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss tt");

                            // When the layer list is exactly one of the three location layers, the
                            // display name is "date, zone, location name", for example "05/03/2024
                            // 14:30:00 PM, Z1, Pond A".
                            if (StandardSearchPage.FeatureLayer == "LineLocation" || StandardSearchPage.FeatureLayer == "PolygonLocation" || StandardSearchPage.FeatureLayer == "PointLocation")
                            {
                                if (StandardSearchPage.FeatureLayer.Split(',').Count() > 1)
                                {
                                    ObjSearchResultInformation.DisplayName = ObjSearchResultInformation.FeatureLayerName + ": ";
                                }
                                ObjSearchResultInformation.DisplayName = ObjSearchResultInformation.DisplayName + ((DateTimeOffset)result.GetAttributeValue("created_date")).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss tt") + ", " + ObjSearchResultInformation.Zone + ", " + ObjSearchResultInformation.LocationName;
                            }
                            else
                            {
                                // Other layers get the same "date, zone, location name" form.
                                ObjSearchResultInformation.DisplayName = ((DateTimeOffset)result.GetAttributeValue("created_date")).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss tt") + ", " + ObjSearchResultInformation.Zone + ", " + ObjSearchResultInformation.LocationName;
                            }
                        }
                        if (result.Geometry != null)
                        {
                            ObjSearchResultInformation.FeaturesType = result.Geometry.GeometryType.ToString();
                            // The geometry is projected into the web map's spatial reference so it
                            // can share a line with the GPS point, which uses that reference too.
                            ObjSearchResultInformation.FeatureGeometry = GeometryEngine.Project(result.Geometry, FieldSeeker.Models.WebMapModel.Webmap.SpatialReference);
                            // The distance runs from the centre of the feature's extent, so
                            // polygons and lines are measured from their middle rather than from
                            // their nearest edge.
                            MapPoint Point1 = ObjSearchResultInformation.FeatureGeometry.Extent.GetCenter();
                            List<MapPoint> mapPolylineList = new List<MapPoint>();
                            string Ans = string.Empty;
                            mapPolylineList.Add(new MapPoint(Point1.X, Point1.Y, FieldSeeker.Models.WebMapModel.Webmap.SpatialReference));
                            var GPSLocation = new MapPoint(Common.CurrentXLat, Common.CurrentYLon, FieldSeeker.Models.WebMapModel.Webmap.SpatialReference);
                            double LineLength = 0;
                            mapPolylineList.Add(GPSLocation);

                            // A new builder is made per feature and kept in the field, so
                            // GetPolylineGeometry reflects the feature just measured.
                            PolylineBuilderObject = new PolylineBuilder(FieldSeeker.Models.WebMapModel.Webmap.SpatialReference);
                            if (mapPolylineList.Count > 1)
                            {
                                try
                                {
                                    this.PolylineBuilderObject.AddPoints(mapPolylineList);
                                    // The same length serves as the sort key and as the value
                                    // formatted below.
                                    LineLength = ObjSearchResultInformation.SortDistance = Common.GetLineLengthByGeom(GetPolylineGeometry);
                                }
                                catch (Exception)
                                {
                                    // If building or measuring the line throws, the feature is
                                    // skipped and does not appear in the results at all.
                                    continue;
                                }
                            }

                            // "US" is matched without regard to case; any other measurement type
                            // uses metric labels.
                            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                            {
                                // Lengths over 1 are shown as miles rounded to five decimals:
                                // 2.345678912 becomes "2.34568 Miles away".
                                if (LineLength > 1)
                                {

                                    double RoundoffValue = Math.Round(LineLength, 5);
                                    Ans = RoundoffValue.ToString() + " Miles away";
                                }
                                else
                                {
                                    // Lengths of 1 or less are multiplied by the literal factor
                                    // and labelled in feet.
                                    LineLength = LineLength * 5279.99839f;
                                    double RoundoffValue = Math.Round(LineLength, 5);
                                    Ans = RoundoffValue.ToString() + " Feet away";
                                }
                            }
                            else
                            {
                                if (LineLength > 1)
                                {
                                    // Metric: over 1, the length is converted to metres with
                                    // MILES_TO_METER, then to kilometres with the factor
                                    // Common.MeasurementConvertion returns.
                                    LineLength = LineLength * AppConstant.MILES_TO_METER;
                                    double Distvalue = await Common.MeasurementConvertion("Length", "m", "km");
                                    double RoundoffValue = Math.Round(LineLength * Distvalue, 5);
                                    Ans = RoundoffValue.ToString() + " Km away";
                                }
                                else
                                {
                                    // Up to 1, the length is converted to centimetres, then to
                                    // metres with the returned factor.
                                    LineLength = LineLength * AppConstant.MILES_TO_METER * 100; //cm
                                    double Distvalue = await Common.MeasurementConvertion("Length", "cm", "m");
                                    double RoundoffValue = Math.Round(LineLength * Distvalue, 5);
                                    Ans = RoundoffValue.ToString() + " Meters away";
                                }
                            }
                            ObjSearchResultInformation.Distance = Ans;
                        }
                        // The original feature and its layer are kept so the result page can
                        // select or edit them.
                        ObjSearchResultInformation.SelectedArcGISFeature = ObjArcGISFeature;
                        ObjSearchResultInformation.SelectedFeatureLayer = ObjFeatureLayer;
                        ObjSearchResultInformationList.Add(ObjSearchResultInformation);
                    }
                }
                //Navigate to Search Result Page
                if (ObjSearchResultInformationList.Count > 0)
                {
                    // Results are ordered by ascending SortDistance, so the nearest feature comes
                    // first.
                    List<SearchResultInformation> ObjSearchResultInformationListcopy = ObjSearchResultInformationList.OrderBy(o => o.SortDistance).ToList();
                    SearchResultInformationList.AddRange(ObjSearchResultInformationListcopy);
                    //Insert each feature response result in a static property
                    AppSetting.SearchInfo.AddRange(ObjSearchResultInformationListcopy);
                    if (ObjSearchResultInformationListcopy.Any())
                    {
                        foreach (SearchResultInformation items in ObjSearchResultInformationListcopy)
                        {
                            // One geometry is added per result, in the same sorted order as
                            // SearchInfo.
                            AppSetting.FeatureGeometry.Add(items.FeatureGeometry);
                        }
                    }
                    IsBusy = false;
                    // The page receives the collection in feature order, not the sorted copy,
                    // along with the SearchQuery field from the search command.
                    await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.Search.SearchResultPage(ObjSearchResultInformationList, SearchQuery));
                }
                else
                {
                    IsBusy = false;
                    if (ObjSearchResultInformationList == null || ObjSearchResultInformationList.Count == 0)
                    {
                        // Shown once for each layer that has no matching features.
                        await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Info!", "No record found.", "OK");
                    }
                }
            }
            catch (Exception Ex)
            {
                // Errors while building results are reported to App Center, clear the busy flag
                // and show the exception message.
                Crashes.TrackError(Ex);
                IsBusy = false;
                Common.DisplayExceptionMessage(Ex.Message);
            }
        }
        /// <summary>
        /// Occurs on Standard search cancel button click
        /// </summary>
        /// <param name="MainFormStackLayout"></param>
        private void StandardCancelButtonClicked(Microsoft.Maui.Controls.StackLayout MainFormStackLayout)
        {
            // Clears what the search command reads, so the next search starts from an empty form.
            if (MainFormStackLayout != null)
            {
                // Unlike the search, this loop also visits hidden children, so hidden inputs are
                // cleared too.
                foreach (var item in MainFormStackLayout.Children)
                {
                    string _currType = item.GetType().Name;
                    switch (_currType)
                    {
                        case "CustomEntryField":
                            ((CustomEntryField)item).Text = string.Empty;
                            break;
                        case "CustomEditor":
                            ((CustomEditor)item).Text = string.Empty;
                            break;
                        // Date-time pickers go back to showing their label frame, with the date
                        // and time grid hidden.
                        case "CustomDateTimePicker":
                            ((CustomDateTimePicker)item).IsDateLabelFrameVisible = true;
                            ((CustomDateTimePicker)item).IsDateTimeGridVisible = false;
                            break;

                        // The bool control is cleared, relabelled "Active" and returned to its
                        // default selection state.
                        case "BoolValueControl":
                            ((BoolValueControl)item).SelectedItem = null;
                                ((BoolValueControl)item).LabelText = "Active";
                                ((BoolValueControl)item).DefaultSelectionState();
                                break;
                        case "CustomPicker":
                            CustomPicker obj = (CustomPicker)item;
                            // Pickers are reset only when something is selected; a picker with
                            // nothing selected keeps its text and placeholder.
                            if (obj.SelectedItem != null)
                            {
                                obj.SelectedItem = null;
                                obj.SelectedIndex = -1;
                                obj.Text = "";
                                obj.Placeholder = "";
                            }
                                break;
                    }
                }
            }
        }
        #endregion
    }
}
