/*
 * Keeps saved searches in SaveSearch.txt through FileHelper. Records are separated by '^', and
 * each record joins a display name, a where clause and a comma-separated layer list with '#'.
 * ReadSaveSearch parses that file into ObjSaveSearchInformationList and binds it to the
 * CollectionView passed in. The import command appends a picked text file, renames clashing names,
 * rewrites the file and reloads; the export command shares the selected records in the same
 * format. CheckLayerMode runs a saved where clause on each listed layer, and FetchLayerData turns
 * each layer's features into distance-sorted results and may open the result page.
 */
using CommunityToolkit.Mvvm.Input;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.Search;
using FieldSeekerMAUI.ViewModels;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Constants;

namespace FieldSeeker.ViewModels
{
    public class SavedSerchesViewModel : BaseViewModel
    {
        #region  ------------------------------ Local Variables  ------------------------------

        private string _titleLableContent;
        private bool _isIconVisible;
        private bool _IsActionButtonVisible;
        /// <summary>
        /// Copy of the feature list last passed to FetchLayerData; it is replaced on each call.
        /// </summary>
        List<Feature> featureSearch;
        /// <summary>
        /// Results of the current search. CheckLayerMode clears it and FetchLayerData appends each
        /// layer's batch sorted nearest first, so after a multi-layer search it holds all layers in
        /// the order they were listed.
        /// </summary>
        public List<SearchResultInformation> SearchResultInformationList = new List<SearchResultInformation>();
        /// <summary>
        /// Builds the line from a feature's center to the current location. FetchLayerData creates
        /// a new one for each feature, and GetPolylineGeometry reads whichever was built last.
        /// </summary>
        PolylineBuilder PolylineBuilderObject;
        /// <summary>
        /// Where clause of the running search, stored by CheckLayerMode and handed to the result
        /// page.
        /// </summary>
        string SearchQuery = string.Empty;
        /// <summary>
        /// Map searched for service feature tables when the app is online; it has to be set before
        /// CheckLayerMode runs in that mode.
        /// </summary>
        public Esri.ArcGISRuntime.Mapping.Map objMap;
        /// <summary>
        /// Record being built while parsing; each parse loop reassigns it for every record.
        /// </summary>
        SaveSearchInformation ObjSaveSearchInformation;
        /// <summary>
        /// Backing list for the saved searches shown in the list view; ReadSaveSearch replaces it
        /// on every load.
        /// </summary>
        List<SaveSearchInformation> _ObjSaveSearchInformationList = new List<SaveSearchInformation>();
        /// <summary>
        /// Raw text last read from SaveSearch.txt; import appends the picked file's text to it
        /// before writing it back.
        /// </summary>
        public string ReadFile = string.Empty;
        /// <summary>
        /// Set during export when any record is selected, and reset once that check passes.
        /// </summary>
        bool isSelected;
        /// <summary>
        /// List view that ReadSaveSearch binds to directly; the constructor replaces this
        /// placeholder with the page's view.
        /// </summary>
        CollectionView SavedSearchListView = new CollectionView();
        #endregion

        #region    ------------------------ Properties ------------------------
 
        /// <summary>
        /// Raises PropertyChanged on every set, even when the text is unchanged.
        /// </summary>
        public string TitleLableContent
        {
            get => _titleLableContent;
            set
            {
                _titleLableContent = value;
                OnPropertyChanged("TitleLableContent");
            }
        }
        
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes; IsActionButtonVisible below
        /// does the same.
        /// </summary>
        public bool IsIconVisible
        {
            get { return _isIconVisible; }
            set
            {
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged("IsIconVisible");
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
                    OnPropertyChanged("IsActionButtonVisible");
                }
            }
        }
       
        /// <summary>
        /// Line from the last processed feature's center to the device position; reading it before
        /// FetchLayerData has built a line throws because the builder is still null.
        /// </summary>
        public Polyline GetPolylineGeometry => PolylineBuilderObject.ToGeometry();

        /// <summary>
        /// Change notification fires only when a different list instance is assigned, so adding
        /// records to the current list raises nothing.
        /// </summary>
        public List<SaveSearchInformation> ObjSaveSearchInformationList
        {
            get
            {
                return _ObjSaveSearchInformationList;
            }
            set
            {
                if (_ObjSaveSearchInformationList != value)
                {
                    _ObjSaveSearchInformationList = value;
                    OnPropertyChanged(nameof(ObjSaveSearchInformationList));
                }
            }
        }

        public ICommand ImportCommand { get; private set; }

        public ICommand ExportCommand { get; private set; }

        #endregion

        #region   ------------------------------ Contructor  ------------------------------

        /// <summary>
        /// Takes the page's CollectionView so loaded searches can be put into its ItemsSource
        /// directly rather than through a binding.
        /// </summary>
        public SavedSerchesViewModel(CollectionView _SavedSearchListView)
        {
            
            // Both commands wrap async void handlers, so the command returns before the file work
            // ends, and each handler catches and reports its own errors.
            ImportCommand = new Command(ImportClicked);
            ExportCommand = new Command(ExportClicked);
            SavedSearchListView = _SavedSearchListView;
        }

        #endregion

        #region  ------------------------------ Methods  ------------------------------

        /// <summary>
        /// Method to Read Search History
        /// </summary>
        public async void ReadSaveSearch()
        {
            // Runs as async void, so callers such as ImportClicked cannot await it; any exception
            // is logged to App Center Crashes and the list view keeps its old items.
            try
            {
                // A fresh list instance is assigned first, so a missing or empty file ends with an
                // empty view.
                ObjSaveSearchInformationList = new List<SaveSearchInformation>();
                if (FileHelper.IsFileExist("SaveSearch.txt"))
                {
                    ReadFile = await FileHelper.ReadFileAsync("SaveSearch.txt");

                    if (ReadFile.ToString().Length > 0)
                    {
                        // Example: 'Ponds#STATUS=1#PointLocation^Roads#1=1#LineLocation' gives two
                        // records; empty segments from a leading, trailing or doubled '^' are
                        // skipped below.
                        var allDataSplit = ReadFile.ToString().Split('^');

                        foreach (string fd in allDataSplit)
                        {
                            if (!string.IsNullOrEmpty(fd))
                            {
                                // Adding Save Search
                                ObjSaveSearchInformation = new SaveSearchInformation();
                                // Each record needs at least three '#'-separated parts; with
                                // fewer, the index throws and the whole load stops in the catch.
                                // Parts after the third are ignored.
                                string SearchDisplayName = fd.Split('#')[0];
                                string SearchSearchQuery = fd.Split('#')[1];
                                string FeatureLayer = fd.Split('#')[2];
                                ObjSaveSearchInformation.DisplayName = SearchDisplayName;
                                ObjSaveSearchInformation.SearchQuery = SearchSearchQuery;
                                ObjSaveSearchInformation.FeaturelayerName = FeatureLayer;
                                ObjSaveSearchInformationList.Add(ObjSaveSearchInformation);
                            }
                        }
                    }                   
                }
                // An empty result clears the view with null rather than with an empty list.
                if (ObjSaveSearchInformationList.Count > 0)
                    SavedSearchListView.ItemsSource = ObjSaveSearchInformationList;
                else
                    SavedSearchListView.ItemsSource = null;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Method to Select File
        /// </summary>
        private async void ImportClicked()
        {
            // Reads a text file chosen by the user, appends it to the stored searches, rewrites
            // the file with unique display names and reloads the list.
            try
            {
                string FinalString = "";
                var file = await FilePicker.PickAsync();
                // Re-prompts until the chosen name contains '.txt' in any letter case; choosing
                // Cancel in the alert returns, and cancelling the picker yields null and ends the
                // import.
                while (file != null && !file.FileName.ToLower().Contains(".txt"))
                {
                    var ans = await App.Current.MainPage.DisplayAlert("Error", "Incorrect File! Please choose a valid file.", "Ok", "Cancel");
                    if (!ans)
                        return;
                    file = await FilePicker.PickAsync();
                }
                if (file != null)
                {
                    // Copies the picked stream into memory so its bytes can be decoded in one
                    // step.
                    var stream = await file.OpenReadAsync();

                    var txt = new MemoryStream();
                    stream.CopyTo(txt);
                    var ImportedFileTxt = txt.ToArray();

                    ReadFile = await FileHelper.ReadFileAsync("SaveSearch.txt");
                    // Joined with '^' so imported records follow the stored ones; if the stored
                    // text is empty, the leading '^' gives an empty segment that the loop below
                    // skips. ASCII decoding turns any byte above 127 into '?'.
                    string SaveDataValue = ReadFile + "^" + System.Text.Encoding.ASCII.GetString(ImportedFileTxt);
                    await FileHelper.WriteFileAsync("SaveSearch.txt", SaveDataValue.ToString());

                    // The file is read back and re-parsed so both old and imported records pass
                    // through the renaming below.
                    ReadFile = await FileHelper.ReadFileAsync("SaveSearch.txt");
                    if (ReadFile.ToString().Length > 0)
                    {
                        var allDataSplit = ReadFile.ToString().Split('^');
                        foreach (string fd in allDataSplit)
                        {
                            if (!string.IsNullOrEmpty(fd))
                            {
                                // Adding Save Search
                                ObjSaveSearchInformation = new SaveSearchInformation();
                                string SearchDisplayName = fd.Split('#')[0];
                                // The counter restarts at zero for each record.
                                int SerchNameCount = 0;
                                // A name counts as taken when the records already kept in
                                // FinalString contain it followed by '#', so the first record with
                                // a name keeps it and later ones are renamed. Example: a second
                                // 'Ponds' becomes 'Ponds_1'; a third first becomes 'Ponds_1',
                                // meets it, finds '_' as second-to-last character, parses the last
                                // digit 1, raises it to 2 and ends as 'Ponds_2'.
                                while (!string.IsNullOrEmpty(FinalString) && (FinalString.Contains(SearchDisplayName + "#")))
                                {
                                    char NamePrefix = SearchDisplayName[SearchDisplayName.Length - 2];

                                    // Only the final character is parsed as the number, so '_9'
                                    // becomes '_10'; a non-digit there makes int.Parse throw into
                                    // the catch.
                                    if (NamePrefix.ToString() == "_")
                                    {
                                        NamePrefix = SearchDisplayName[SearchDisplayName.Length - 1];
                                        SerchNameCount = int.Parse(NamePrefix.ToString());
                                        SerchNameCount++;
                                        var CountString = SerchNameCount.ToString();
                                        SearchDisplayName = SearchDisplayName.Substring(0, SearchDisplayName.Length - 1) + CountString;
                                    }
                                    else
                                    {
                                        SerchNameCount++;
                                        SearchDisplayName = SearchDisplayName + "_" + SerchNameCount.ToString();
                                    }
                                }
                                string SearchSearchQuery = fd.Split('#')[1];
                                string FeatureLayer = fd.Split('#')[2];
                                ObjSaveSearchInformation.DisplayName = SearchDisplayName;
                                ObjSaveSearchInformation.SearchQuery = SearchSearchQuery;
                                ObjSaveSearchInformation.FeaturelayerName = FeatureLayer;
                                ObjSaveSearchInformationList.Add(ObjSaveSearchInformation);

                                // FinalString is rebuilt in the stored format, one renamed record
                                // per '^' segment, and then replaces the whole file.
                                if (string.IsNullOrEmpty(FinalString))
                                    FinalString = SearchDisplayName + "#" + SearchSearchQuery + "#" + FeatureLayer;
                                else
                                    FinalString = FinalString + "^" + SearchDisplayName + "#" + SearchSearchQuery + "#" + FeatureLayer;
                            }
                        }
                        await FileHelper.WriteFileAsync("SaveSearch.txt", FinalString.ToString());
                        // Not awaited, because ReadSaveSearch is async void; the reload finishes
                        // on its own after this handler has moved on.
                        ReadSaveSearch();
                    }
                    FinalString = null;
                    file = null;
                    ImportedFileTxt = null;
                }
               
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed record, is logged and reported with an alert;
                // by then the first write may already have stored the appended text.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await App.Current.MainPage.DisplayAlert("Info!", "Error in importing the file", "OK");
            }
        }
    
        /// <summary>
        /// Method to Export File
        /// </summary>
        private async void ExportClicked()
        {
            // Shares the selected saved searches as a file in the same '^' and '#' format that
            // ImportClicked reads.
            try
            {
                string StringData = "";
                foreach (SaveSearchInformation selectedData in ObjSaveSearchInformationList)
                {
                    if (selectedData.IsSearchSelect)
                    {
                        isSelected = true;
                    }
                }

                // Returns with an alert when nothing is selected, which also covers an empty list.
                if (!isSelected)
                {
                    await App.Current.MainPage.DisplayAlert("Info!", "No data selected", "OK");
                    return;
                }

                // Reset here because the flag is a field and would otherwise stay set for the next
                // export.
                isSelected = false;

                if(ObjSaveSearchInformationList.Count>0)
                {
                    foreach (SaveSearchInformation saveSearchInformation in ObjSaveSearchInformationList)
                    {
                        if (saveSearchInformation.IsSearchSelect)
                        {
                            // Example: selected 'Ponds' and 'Roads' give
                            // 'Ponds#STATUS=1#PointLocation^Roads#1=1#LineLocation'.
                            if (string.IsNullOrEmpty(StringData))
                                StringData = saveSearchInformation.DisplayName + "#" + saveSearchInformation.SearchQuery + "#" + saveSearchInformation.FeaturelayerName;
                            else
                                StringData = StringData + "^" + saveSearchInformation.DisplayName + "#" + saveSearchInformation.SearchQuery + "#" + saveSearchInformation.FeaturelayerName;
                        }
                    }
                }
                if (ObjSaveSearchInformationList.Count <= 0)
                {
                    await App.Current.MainPage.DisplayAlert("Info!", "No records found", "OK");
                    return;
                }
                // Write the string in file
                var fileName = "SaveSearch.txt";
                // Written to the cache directory, replacing any earlier file of that name there.
                var file = Path.Combine(FileSystem.CacheDirectory, fileName);
                File.WriteAllText(file, StringData.ToString());
                // Opens the platform share sheet for the written file.
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = "Saved Searches",
                    File = new ShareFile(file)
                });
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await App.Current.MainPage.DisplayAlert("Info!", "Error in exporting the file", "OK");
            }
        }

        /// <summary>
        /// Method to Check Layer Mode Online/Ofline
        /// </summary>
        public async void CheckLayerMode(string SearchQuery, string FeatureLayers, List<CQOfflineHelper> dateValues = null)
        {
            // Runs SearchQuery on each layer in the comma-separated FeatureLayers, one after
            // another, and hands the kept features of each layer to FetchLayerData. Offline it
            // queries the geodatabase table and can apply date filters; online it fills the
            // service table from the service.
            try
            {
                // IsBusy stays true until the finally block, though FetchLayerData may clear it
                // earlier.
                IsBusy = true;
                this.SearchQuery = SearchQuery;
                // Cleared so results from an earlier search do not mix in; AppSetting.SearchInfo
                // and AppSetting.FeatureGeometry are not cleared here.
                SearchResultInformationList.Clear();
                List<Feature> FeatureList = new List<Feature>();
                List<Feature> FeatureLists = new List<Feature>();
                List<Feature> FeatureListComplete = new List<Feature>();
                QueryParameters queryParams = new QueryParameters();
                queryParams.WhereClause = SearchQuery;
                queryParams.ReturnGeometry = true;
                // Each query returns at most 4000 features.
                queryParams.MaxFeatures = 4000;
                // Empty entries from stray commas are skipped, matching the RemoveEmptyEntries
                // split FetchLayerData uses to find the last layer.
                foreach (string featureLayer in FeatureLayers.Split(','))
                {
                    if (!string.IsNullOrEmpty(featureLayer))
                    {
                        if (AppSetting.IsOffline)
                        {
                            var _GeodatabaseFeatureTable = await FieldSeekerMAUI.Helpers.Common.GetGeoDatabaseTableName(featureLayer, AppSetting.OfflineMapArea);
                            // With an empty where clause no base query runs, and only the date
                            // filters below add features.
                            if (!string.IsNullOrEmpty(SearchQuery))
                            {
                                var result = await _GeodatabaseFeatureTable.QueryFeaturesAsync(queryParams);
                                FeatureList = result.ToList();
                            }
                            if (dateValues != null && dateValues.Count > 0)
                            {
                                // Date filters are applied in memory, so every feature of the
                                // table is fetched with the always-true clause 1=1, up to the 4000
                                // limit.
                                queryParams.WhereClause = "1=1";
                                var result = await _GeodatabaseFeatureTable.QueryFeaturesAsync(queryParams);
                                FeatureListComplete = result.ToList();
                                // Each filter selects from the full table and is then merged into
                                // FeatureList according to its Operator.
                                foreach (var item in dateValues)
                                {
                                    List<Feature> lstDateFilterSelected = new List<Feature>();
                                    switch (item.DateOperator)
                                    {
                                        case "is in":
                                            // 'is in' keeps dates from DateValue through today,
                                            // both days included. All date cases cast the
                                            // attribute to DateTimeOffset, so a null or non-date
                                            // value throws and ends the search in the catch.
                                            lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date >= item.DateValue.Date && ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date <= DateTime.Today.Date).ToList();
                                            break;
                                        case "is on":
                                            lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date == item.DateValue.Date).ToList();
                                            break;
                                        case "is not on":
                                            lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date != item.DateValue.Date).ToList();
                                            break;
                                        case "is not in":
                                            // 'is not in' keeps dates strictly before DateValue.
                                            lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date < item.DateValue.Date).ToList();
                                            break;
                                        case "in the last":
                                            // Adds the gap between DateValue and the local current
                                            // time to each feature time and keeps those at or
                                            // after the current UTC time; 'not in the last' below
                                            // keeps the rest.
                                            TimeSpan currentDateTime = item.DateValue - DateTime.Now;
                                            lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.AddTicks(currentDateTime.Ticks) >= DateTime.UtcNow).ToList();
                                            break;
                                        case "not in the last":
                                            TimeSpan currDateTime = item.DateValue - DateTime.Now;
                                            lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.AddTicks(currDateTime.Ticks) < DateTime.UtcNow).ToList();
                                            break;
                                        case "is before":
                                            lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date < item.DateValue.Date).ToList();
                                            break;
                                        case "is after":
                                            lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date > item.DateValue.Date).ToList();
                                            break;
                                        case "is on or before":
                                            lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date <= item.DateValue.Date).ToList();
                                            break;
                                        case "is on or after":
                                            lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date >= item.DateValue.Date).ToList();
                                            break;
                                        case "is between":
                                            // The two bounds are ordered first, so the range works
                                            // whichever date was entered first; both ends are
                                            // included.
                                            if (item.DateValue < item.DateValueSecondary)
                                            {
                                                lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date >= item.DateValue.Date && ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date <= item.DateValueSecondary.Date).ToList();
                                            }
                                            else
                                            {
                                                lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date >= item.DateValueSecondary.Date && ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date <= item.DateValue.Date).ToList();
                                            }
                                            break;
                                        case "is not between":
                                            // Same bound ordering as 'is between', keeping dates
                                            // strictly outside the range.
                                            if (item.DateValue < item.DateValueSecondary)
                                            {
                                                lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date < item.DateValue.Date || ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date > item.DateValueSecondary.Date).ToList();
                                            }
                                            else
                                            {
                                                lstDateFilterSelected = FeatureListComplete.Where(x => ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date < item.DateValueSecondary.Date || ((DateTimeOffset)x.Attributes[item.DateKey]).DateTime.Date > item.DateValue.Date).ToList();
                                            }
                                            break;

                                        // An unknown operator leaves the selection empty, which is
                                        // then merged like any other result.
                                        default:
                                            break;
                                    }

                                    #region Filtering for the and or operator

                                    // With no Operator, or nothing in FeatureList yet, the date
                                    // result replaces FeatureList; so an 'and' filter on an empty
                                    // list takes the full date result.
                                    if (item.Operator == null || FeatureList.Count == 0)
                                    {
                                        FeatureList = lstDateFilterSelected;
                                    }
                                    else
                                    {
                                        if (item.Operator.ToLower() == "and")
                                        {

                                            // Joining by object id keeps base features that also
                                            // passed the date filter. Example: base ids {1,2,3}
                                            // and date ids {2,4} give {2}.
                                            var resultAnd = FeatureList.Join(lstDateFilterSelected,
                                                  Item1 => Item1.Attributes[AppSetting.Field.ObjectId],
                                                  Item2 => Item2.Attributes[AppSetting.Field.ObjectId],
                                                  (Item1, Item2) => Item1
                                                  );

                                            FeatureList = resultAnd.ToList();
                                        }
                                        else
                                        {
                                            // Union compares Feature objects rather than ids, so
                                            // the grouping by object id then keeps the first
                                            // feature for each id. Example: {1,2,3} or {2,4} gives
                                            // {1,2,3,4}.
                                            FeatureList = FeatureList.Union(lstDateFilterSelected).ToList();
                                            FeatureList = FeatureList.GroupBy(x => x.Attributes[AppSetting.Field.ObjectId]).Select(x => x.First()).ToList();
                                        }
                                    }

                                    #endregion
                                }
                            }

                        }
                        else
                        {
                            // Online, the service table is loaded and then filled from the service
                            // with all fields ('*') without clearing its existing cache; the
                            // returned features become FeatureList.
                            var _featureTable = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(featureLayer, objMap);
                            await _featureTable.LoadAsync();
                            string[] outfields = new string[] { "*" };
                            FeatureQueryResult resultFeature = await _featureTable.PopulateFromServiceAsync(queryParams, false, outfields);
                            FeatureList = resultFeature.ToList();
                        }

                        // Features that have a treatment id field with a null value are dropped;
                        // features without that field are kept.
                        FeatureLists = new List<Feature>();
                        foreach (Feature feature in FeatureList)
                        {
                            if (feature.Attributes.ContainsKey(AppSetting.Field.TreatId))
                            {
                                if (feature.Attributes[AppSetting.Field.TreatId] == null)
                                    continue;
                            }
                            FeatureLists.Add(feature);
                        }

                        // Awaited so layers are processed and appended in the order listed.
                        await FetchLayerData(FeatureLists, featureLayer, FeatureLayers);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error in any layer stops the remaining layers; it is logged and its message
                // is shown to the user.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fetches the data from the feature layer
        /// </summary>
        /// <param name="features">Features</param>
        /// <param name="featureLayer">Feature Layer</param>
        /// <param name="FeatureLayers">FeatureLayers</param>
        /// <returns></returns>
        async Task FetchLayerData(List<Feature> features, string featureLayer, string FeatureLayers)
        {
            // Builds one SearchResultInformation per feature, with its displayed attributes,
            // display name and distance from the current location. The results are sorted nearest
            // first and appended to this view model's list and to AppSetting's shared lists; after
            // the last listed layer, SearchResultPage is opened.
            try
            {
                featureSearch = new List<Feature>(features);
                SearchResultInformation ObjSearchResultInformation = null;
                Dictionary<string, string> ActiveFieldsDictonary = null;
                ObservableCollection<SearchResultInformation> ObjSearchResultInformationList = new ObservableCollection<SearchResultInformation>();
                if (features.Any())
                {
                    foreach (Feature feature in features)
                    {
                        // Every feature is cast to ArcGISFeature; any other type throws into the
                        // catch and drops the whole layer.
                        ArcGISFeature ObjArcGISFeature = (ArcGISFeature)feature;
                        Layer SelectedFeatureLayer = ObjArcGISFeature.FeatureTable.Layer;
                        var ResultDictionary = new Dictionary<string, object>();
                        ObjSearchResultInformation = new SearchResultInformation();
                        ObjSearchResultInformation.SelectedFeature = feature;
                        var ResultAttribute = feature.Attributes.Keys;

                        // Field aliases are fetched from the web map once per call, on the first
                        // feature; if the layer yields no fields, the empty dictionary triggers
                        // the lookup again on the next feature.
                        if (ActiveFieldsDictonary == null || ActiveFieldsDictonary.Count == 0)
                        {
                            var acitveFields = await FieldSeekerMAUI.Helpers.Common.GetFieldsByLayerName(featureLayer, WebMapModel.Webmap);

                            if (acitveFields == null)
                                acitveFields = new List<Esri.ArcGISRuntime.Data.Field>();

                            ActiveFieldsDictonary = new Dictionary<string, string>();
                            foreach (var item in acitveFields)
                            {
                                ActiveFieldsDictonary.Add(item.Name, item.Alias);
                            }
                        }
                        
                        // Only active fields present on the feature with a non-null, non-empty
                        // value reach SearchResultDictionary.
                        foreach (var activeField in ActiveFieldsDictonary)
                        {
                            if (ResultAttribute.Contains(activeField.Key))
                            {
                                if ((feature.GetAttributeValue(activeField.Key) != null) && (!string.IsNullOrEmpty(feature.GetAttributeValue(activeField.Key).ToString())))
                                    ResultDictionary.Add(activeField.Key, feature.GetAttributeValue(activeField.Key));
                            }
                        }

                        ObjSearchResultInformation.SearchResultDictionary = ResultDictionary;

                        ObjSearchResultInformation.FeatureLayerName = featureLayer;

                        // Each known field is copied only when present and non-null, so a missing
                        // field leaves its property at the default.
                        if (feature.Attributes.ContainsKey(AppSetting.Field.Name))
                        {
                            if (feature.GetAttributeValue(AppSetting.Field.Name) != null)
                                ObjSearchResultInformation.LocationName = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                        }

                        if (feature.Attributes.ContainsKey(AppSetting.Field.Description))
                        {
                            if (feature.GetAttributeValue(AppSetting.Field.Description) != null)
                                ObjSearchResultInformation.Address = feature.GetAttributeValue(AppSetting.Field.Description).ToString();
                        }

                        if (feature.Attributes.ContainsKey(AppSetting.Field.GlobalId))
                        {
                            // A global id that is not a valid Guid string makes the constructor
                            // throw and drops this layer's results.
                            if (feature.GetAttributeValue(AppSetting.Field.GlobalId) != null)
                                ObjSearchResultInformation.GlobalID = new Guid(feature.GetAttributeValue(AppSetting.Field.GlobalId).ToString());
                        }

                        if (feature.Attributes.ContainsKey(AppSetting.Field.ObjectId))
                        {
                            if (feature.GetAttributeValue(AppSetting.Field.ObjectId) != null)
                                ObjSearchResultInformation.OBJECTID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                        }

                        if (feature.Attributes.ContainsKey(AppSetting.Field.Zone))
                        {
                            if (feature.GetAttributeValue(AppSetting.Field.Zone) != null)
                                ObjSearchResultInformation.Zone = feature.GetAttributeValue(AppSetting.Field.Zone).ToString();
                        }

                        if (feature.Attributes.ContainsKey(AppSetting.Field.Zone2))
                        {
                            if (feature.GetAttributeValue(AppSetting.Field.Zone2) != null)
                                ObjSearchResultInformation.Zone2 = feature.GetAttributeValue(AppSetting.Field.Zone2).ToString();
                        }

                        if (feature.Attributes.ContainsKey(AppSetting.Field.HABITAT))
                        {
                            if (feature.GetAttributeValue(AppSetting.Field.HABITAT) != null)
                                ObjSearchResultInformation.Habitat = feature.GetAttributeValue(AppSetting.Field.HABITAT).ToString();
                        }

                        // When the feature has a Geometry, this value is overwritten further down
                        // by a projected copy.
                        if (feature.Attributes.ContainsKey("FeatureGeometry"))
                        {
                            if (feature.GetAttributeValue("FeatureGeometry") != null)
                                ObjSearchResultInformation.FeatureGeometry = feature.GetAttributeValue("FeatureGeometry") as Esri.ArcGISRuntime.Geometry.Geometry;
                        }

                        if (feature.Attributes.ContainsKey("created_date"))
                        {
                            if (feature.GetAttributeValue("created_date") != null)
                            {
                                // Formatted in local time as day/month/year, with 24-hour hours
                                // followed by the AM/PM designator.
                                ObjSearchResultInformation.CreationDate = ((DateTimeOffset)(feature.GetAttributeValue("created_date"))).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss tt");

                                // For the three location layers, a comma-separated static
                                // StandardSearchPage.FeatureLayer adds a layer-name prefix. The
                                // display name is creation time, zone and location name, so a
                                // missing zone or name leaves an empty slot between commas.
                                if (StandardSearchPage.FeatureLayer == "LineLocation" || StandardSearchPage.FeatureLayer == "PolygonLocation" || StandardSearchPage.FeatureLayer == "PointLocation")
                                {
                                    if (StandardSearchPage.FeatureLayer.Split(',').Count() > 1)
                                        ObjSearchResultInformation.DisplayName = ObjSearchResultInformation.FeatureLayerName + ": ";

                                    ObjSearchResultInformation.DisplayName = ObjSearchResultInformation.DisplayName + ((DateTimeOffset)(feature.GetAttributeValue("created_date"))).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss tt") + ", " + ObjSearchResultInformation.Zone + ", " + ObjSearchResultInformation.LocationName;

                                }
                                else
                                    ObjSearchResultInformation.DisplayName = ((DateTimeOffset)(feature.GetAttributeValue("created_date"))).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss tt") + ", " + ObjSearchResultInformation.Zone + ", " + ObjSearchResultInformation.LocationName;
                            }
                        }

                        // Features without geometry keep the default SortDistance and no Distance
                        // text, and sort by that default.
                        if (feature.Geometry != null)
                        {
                            ObjSearchResultInformation.FeaturesType = feature.Geometry.GeometryType.ToString();

                            // Projected into the web map's spatial reference so the center and the
                            // device point share one coordinate system.
                            ObjSearchResultInformation.FeatureGeometry = GeometryEngine.Project(feature.Geometry, WebMapModel.Webmap.SpatialReference);

                            MapPoint CentralPoint = ObjSearchResultInformation.FeatureGeometry.Extent.GetCenter();

                            List<MapPoint> mapPoints = new List<MapPoint>();

                            string Distance = string.Empty;

                            mapPoints.Add(new MapPoint(CentralPoint.X, CentralPoint.Y, WebMapModel.Webmap.SpatialReference));
                            // Common.CurrentXLat is used as X and CurrentYLon as Y, both taken as
                            // coordinates in the web map's spatial reference.
                            MapPoint p2 = new MapPoint(FieldSeekerMAUI.Helpers.Common.CurrentXLat, FieldSeekerMAUI.Helpers.Common.CurrentYLon, WebMapModel.Webmap.SpatialReference);

                            double LineLength = 0;

                            mapPoints.Add(p2);
                            PolylineBuilderObject = new PolylineBuilder(WebMapModel.Webmap.SpatialReference);

                            if (mapPoints.Count > 1)
                            {
                                // If building or measuring the line fails, the feature is skipped
                                // and never added to the results.
                                try
                                {
                                    PolylineBuilderObject.AddPoints(mapPoints);


                                    // The length is treated as miles by the unit branches below.
                                    ObjSearchResultInformation.SortDistance = LineLength = FieldSeekerMAUI.Helpers.Common.GetLineLengthByGeom(GetPolylineGeometry);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                            // The threshold of 1 is tested on the mile value in both branches.
                            // Above it the distance is shown in miles or kilometres, otherwise in
                            // feet or metres, and it is always rounded to five decimals.
                            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                            {
                                if (LineLength > 1)
                                {
                                    var distanceRound = Math.Round(LineLength, 5);
                                    Distance = distanceRound.ToString() + " Miles away";
                                }
                                else
                                {
                                    LineLength = LineLength * AppConstant.MILES_TO_FEET;
                                    var distanceRound = Math.Round(LineLength, 5);
                                    Distance = distanceRound.ToString() + " Feet away";
                                }
                            }
                            else
                            {
                                if (LineLength > 1)
                                {
                                    // Miles go to metres by MILES_TO_METER, and then the factor
                                    // from MeasurementConvertion turns metres into kilometres.
                                    LineLength = LineLength * AppConstant.MILES_TO_METER;

                                    var measureValue = await FieldSeekerMAUI.Helpers.Common.MeasurementConvertion("Length", "m", "km");

                                    var distanceRound = Math.Round(LineLength * measureValue, 5);
                                    Distance = distanceRound.ToString() + " Km away";
                                }
                                else
                                {
                                    // Below one mile the metres are multiplied by 100 to get
                                    // centimetres, and the conversion factor turns them back into
                                    // metres.
                                    LineLength = LineLength * AppConstant.MILES_TO_METER * 100;

                                    var measureValue = await FieldSeekerMAUI.Helpers.Common.MeasurementConvertion("Length", "cm", "m");

                                    var distanceRound = Math.Round(LineLength * measureValue, 5);
                                    Distance = distanceRound.ToString() + " Meters away";
                                }
                            }
                            ObjSearchResultInformation.Distance = Distance;
                        }
                        ObjSearchResultInformation.SelectedArcGISFeature = ObjArcGISFeature;
                        ObjSearchResultInformation.SelectedFeatureLayer = SelectedFeatureLayer;

                        ObjSearchResultInformationList.Add(ObjSearchResultInformation);
                    }
                }

                if (ObjSearchResultInformationList.Count > 0)
                {
                    // OrderBy is stable, so features with equal distances keep their original
                    // order.
                    var orderedList = ObjSearchResultInformationList.OrderBy(o => o.SortDistance).ToList();
                    SearchResultInformationList.AddRange(orderedList);

                    // AppSetting.SearchInfo and AppSetting.FeatureGeometry are shared app-wide and
                    // only appended to here, one geometry per result.
                    AppSetting.SearchInfo.AddRange(orderedList);
                    if (orderedList.Any())
                    {
                        foreach (var item in orderedList)
                        {
                            AppSetting.FeatureGeometry.Add(item.FeatureGeometry);
                        }
                    }

                    // Cleared before navigating, rather than waiting for CheckLayerMode's finally
                    // block.
                    IsBusy = false;

                    // Navigation happens only when this layer is the last non-empty name in
                    // FeatureLayers and produced results. The page receives this layer's results
                    // in their original order, together with the stored where clause.
                    if (FeatureLayers.Split(",", StringSplitOptions.RemoveEmptyEntries).LastOrDefault() == featureLayer)
                    {
                        await App.Current.MainPage.Navigation.PushAsync(new Views.Search.SearchResultPage(ObjSearchResultInformationList, SearchQuery));

                    }
                    
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and shown but not rethrown, so CheckLayerMode goes on with the
                // next layer.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
            }            
        }
        #endregion

    }
}
