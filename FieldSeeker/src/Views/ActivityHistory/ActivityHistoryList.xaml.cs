/*
 * Shows a page listing the history records related to one map location. Each constructor takes one
 * kind of location information. It records the activity type and layer, fills the location label
 * when a name is available, and leaves the list empty. BindBarrierActivityHistoryList handles the
 * barrier spray route case. It reads the Treatment relationship from either an offline geodatabase
 * table or an online service table and drops records created at or before a cutoff set by
 * AppSetting.HistoryDaysLimit. It then adds each record's treatment line date, builds display
 * titles and binds the results grouped by table, newest first. When nothing is found, it shows an
 * alert and pops the page.
 */
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Symbology;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using static CommunityToolkit.Maui.Views.Popup;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace FieldSeeker.Views.ActivityHistory;

[XamlFilePath("Views/ActivityHistory/ActivityHistoryList.xaml")]
public partial class ActivityHistoryList : ContentPage
{

    /// <summary>
    /// Only the field matching the constructor that was used gets a value; the other location
    /// information fields stay null.
    /// </summary>
    BarrierSprayRouteInformation _barrierSprayRouteInformation;
    LandingCountInformation _landingCountInformation;
    PointLocationFeaturesInformation _pointLocationFeaturesInformation;
    ServicesRequestInformation _servicesRequestInformation;
    StormDrainInformation _stormDrainInformation;
    SampleCollectionInformation _sampleCollectionInformation;
    TrapDataInformation _trapDataInformation;
    ULVSprayRouteInformation _uLVSprayRouteInformation;
    RodantLocationModel _rodantLocationModel;

    /// <summary>
    /// Starts empty; keys map to in-memory streams.
    /// </summary>
    private Dictionary<string, System.IO.MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, System.IO.MemoryStream>();
    /// <summary>
    /// Constructors that set AttributesDictionary also set TempAttributesDictionary to the same
    /// instance, so a change made through one is visible through the other.
    /// </summary>
    Dictionary<String, object> AttributesDictionary;
    /// <summary>
    /// The barrier bind method declares a local variable with this same name, so inside that loop
    /// the local shadows this field.
    /// </summary>
    Dictionary<String, object> AttributeDictionary;
    Dictionary<string, object> TempAttributesDictionary;
    Dictionary<string, object> SampleAttributeDictionary = new Dictionary<string, object>();
    List<SiteVisitDetailModel> SiteVisitDetailModels = new List<SiteVisitDetailModel>();
    List<PoolDetailModel> PoolDetailModels = new List<PoolDetailModel>();
    List<List<Feature>> combinedDatas = new List<List<Feature>>();
    List<Feature> TreatmentData = new List<Feature>();
    List<Feature> SampleData = new List<Feature>();
    List<Feature> PoolData = new List<Feature>();
    List<Feature> PoolDetail = new List<Feature>();
    List<Feature> SpeciesAbundance = new List<Feature>();
    private string treatmentData = string.Empty;
    private bool _isEditFlag = false;
    /// <summary>
    /// Every constructor overwrites this default with the type matching its argument.
    /// </summary>
    private ActivityHistoryType _activityHistoryType = ActivityHistoryType.BarrierTreatment;
    private GeometryTypeLocal GeometryType;
    private LayerEnum layerType;
    private bool isGridInitialized;
    /// <summary>
    /// Only the trap data constructor sets this to true; every other constructor leaves it false.
    /// </summary>
    public bool IsPlusButtonVisible { get; set; }
    /// <summary>
    /// Holds the location's OBJECTID as text for point location, service request and storm drain
    /// locations; stays empty for the others.
    /// </summary>
    private string LPPObjectId = string.Empty;
    private ActivityHistoryViewModel activityHistoryViewModel { get; set; }

    /// <summary>
    /// Barrier spray route entry point; the list stays empty until BindBarrierActivityHistoryList
    /// fills it.
    /// </summary>
    public ActivityHistoryList(BarrierSprayRouteInformation barrierSprayRouteInformation, bool isEdit = false)
    {
        InitializeComponent();
        // Every constructor sets this shared static flag to true when the page is created.
        Common.IsRecordDeleted = true;
        _activityHistoryType = ActivityHistoryType.BarrierTreatment;
        _barrierSprayRouteInformation = barrierSprayRouteInformation;
        _isEditFlag = isEdit;
        layerType = LayerEnum.BarrierSprayRoute;
        // The list starts with no source, so nothing shows until a bind method assigns grouped
        // results.
        ActivityHistoryListView.ItemsSource = null;
        Title = "History";
    }

    public ActivityHistoryList(LandingCountInformation landingCountInformation, bool isEdit = false)
    {
        InitializeComponent();
        Common.IsRecordDeleted = true;
        _activityHistoryType = ActivityHistoryType.LandingCount;
        _landingCountInformation = landingCountInformation;
        _isEditFlag = isEdit;
        layerType = LayerEnum.LandingCount;
        // The label keeps its XAML default when the location has no name.
        if (landingCountInformation.LOCATIONNAME != null)
        {
            LblLocation.Text = landingCountInformation.LOCATIONNAME;
        }
        ActivityHistoryListView.ItemsSource = null;
        Title = "History";
    }

    public ActivityHistoryList(PointLocationFeaturesInformation pointLocationFeaturesInformation, GeometryTypeLocal geometryType, bool isEdit = false)
    {
        InitializeComponent();
        Common.IsRecordDeleted = true;
        _activityHistoryType = ActivityHistoryType.PointLinePolygon;
        _pointLocationFeaturesInformation = pointLocationFeaturesInformation;
        _isEditFlag = isEdit;
        layerType = LayerEnum.PointLocation;
        // Both dictionaries point at the location's site visit dictionary rather than at a copy
        // made here.
        AttributesDictionary = TempAttributesDictionary = _pointLocationFeaturesInformation.SiteVisitValueDictionary;
        GeometryType = geometryType;
        LPPObjectId = pointLocationFeaturesInformation.OBJECTID.ToString();
        if (pointLocationFeaturesInformation.NAME != null)
        {
            LblLocation.Text = pointLocationFeaturesInformation.NAME;
        }

        ActivityHistoryListView.ItemsSource = null;
        Title = "History";
    }

    public ActivityHistoryList(ServicesRequestInformation servicesRequestInformation, bool isEdit = false)
    {
        InitializeComponent();
        Common.IsRecordDeleted = true;
        _activityHistoryType = ActivityHistoryType.ServiceRequest;
        _servicesRequestInformation = servicesRequestInformation;
        _isEditFlag = isEdit;
        layerType = LayerEnum.ServiceRequest;
        // Same aliasing as the point location case: both fields reference the request's site visit
        // dictionary.
        AttributesDictionary = TempAttributesDictionary =
            _servicesRequestInformation.SiteVisitValueDictionary;
        LPPObjectId = servicesRequestInformation.OBJECTID.ToString();
        if (servicesRequestInformation.LOCATIONNAME != null)
        {
            LblLocation.Text = servicesRequestInformation.LOCATIONNAME;
        }
        ActivityHistoryListView.ItemsSource = null;
        Title = "History";
    }

    public ActivityHistoryList(StormDrainInformation stormDrainInformation, bool isEdit = false)
    {
        InitializeComponent();
        Common.IsRecordDeleted = true;
        _activityHistoryType = ActivityHistoryType.StormDrain;
        _stormDrainInformation = stormDrainInformation;
        _isEditFlag = isEdit;
        layerType = LayerEnum.StormDrain;
        LPPObjectId = stormDrainInformation.OBJECTID.ToString();
        ActivityHistoryListView.ItemsSource = null;
        Title = "History";
    }

    public ActivityHistoryList(SampleCollectionInformation sampleCollectionInformation, bool isEdit = false)
    {
        InitializeComponent();
        Common.IsRecordDeleted = true;
        _activityHistoryType = ActivityHistoryType.SampleActivity;
        _sampleCollectionInformation = sampleCollectionInformation;
        _isEditFlag = isEdit;
        layerType = LayerEnum.SampleCollection;
        if (sampleCollectionInformation.LOCATIONNAME != null)
        {
            LblLocation.Text = sampleCollectionInformation.LOCATIONNAME;
        }
        ActivityHistoryListView.ItemsSource = null;
        Title = "History";
    }

    public ActivityHistoryList(TrapDataInformation trapDataInformation, bool isEdit = false)
    {
        InitializeComponent();
        Common.IsRecordDeleted = true;
        _activityHistoryType = ActivityHistoryType.TrapData;
        _trapDataInformation = trapDataInformation;
        _isEditFlag = isEdit;
        // Trap data is the only history type that turns on the plus button flag.
        IsPlusButtonVisible = true;
        layerType = LayerEnum.TrapData;
        if (trapDataInformation.LOCATIONNAME != null)
        {
            LblLocation.Text = trapDataInformation.LOCATIONNAME;
        }
        ActivityHistoryListView.ItemsSource = null;
        Title = "History";
    }

    public ActivityHistoryList(ULVSprayRouteInformation uLVSprayRouteInformation, bool isEdit = false)
    {
        InitializeComponent();
        Common.IsRecordDeleted = true;
        _activityHistoryType = ActivityHistoryType.ULVTreatmentHistory;
        _uLVSprayRouteInformation = uLVSprayRouteInformation;
        _isEditFlag = isEdit;
        layerType = LayerEnum.ULVSprayRoute;
        ActivityHistoryListView.ItemsSource = null;
        Title = "History";

    }
    public ActivityHistoryList(RodantLocationModel rodantModel, bool isEdit = false)
    {
        InitializeComponent();
        Common.IsRecordDeleted = true;
        _activityHistoryType = ActivityHistoryType.RodentLocation;
        _rodantLocationModel = rodantModel;
        _isEditFlag = isEdit;
        layerType = LayerEnum.RodentLocation;
        ActivityHistoryListView.ItemsSource = null;
        Title = "History";

    }
    /// <summary>
    /// For layers outside the known set, the page works from a raw attribute dictionary instead of
    /// a typed information object, and it does not store an object id.
    /// </summary>
    public ActivityHistoryList(Dictionary<string, object> AttributesValueDictionary, GeometryTypeLocal geometryType)
    {

        InitializeComponent();
        Common.IsRecordDeleted = true;
        _activityHistoryType = ActivityHistoryType.NonFieldseekerLayer;
        layerType = LayerEnum.NonFieldseekerLayer;
        AttributesDictionary = TempAttributesDictionary = AttributesValueDictionary;
        GeometryType = geometryType;
        // Both checks are needed: the key may be absent, or present with a null value. In either
        // case, the label is left unchanged.
        if (AttributesDictionary.ContainsKey(AppSetting.Field.Name) && AttributesDictionary[AppSetting.Field.Name] != null)
        {
            LblLocation.Text = AttributesDictionary[AppSetting.Field.Name].ToString();
        }

        ActivityHistoryListView.ItemsSource = null;
        Title = "History";
    }


    /// <summary>
    /// Loads barrier spray route treatment history and binds it to the list. It pops the page after
    /// an alert when no history is available. The loading overlay is hidden on every path out,
    /// including the catch block.
    /// </summary>
    private async Task BindBarrierActivityHistoryList()
    {
        DisplayModalLoading(true);
        string ListTitle = string.Empty;
        try
        {
            // This may be null when the route came from a search; the offline branch then falls
            // back to AppSetting.searchFeatureTable.
            var selectedFeature = _barrierSprayRouteInformation.SelectedArcGISFeature;

            ServiceFeatureTable _featureTable = null;
            List<RelationshipInfo> relationships;
            // Offline data uses GeodatabaseFeatureTable layer info, and online data uses the
            // ServiceFeatureTable. The online branch reads the table from the selected feature
            // directly.
            if (AppSetting.IsOffline)
            {
                if (selectedFeature != null)
                {
                    relationships = (selectedFeature.FeatureTable as GeodatabaseFeatureTable).LayerInfo.RelationshipInfos.ToList();
                }
                else
                {
                    relationships = ((AppSetting.searchFeatureTable as GeodatabaseFeatureTable).LayerInfo.RelationshipInfos).ToList();
                }
            }
            else
            {
                _featureTable = selectedFeature.FeatureTable as ServiceFeatureTable;
                relationships = (_featureTable).LayerInfo.RelationshipInfos.ToList();
            }

            if (relationships.Count > 0)
            {
                // Computes the history cutoff. With a local offset of UTC-5, local midnight
                // becomes 05:00 UTC. Rebuilding from its parts gives 05:00 with Unspecified kind.
                // The string round trip keeps that, and ToUniversalTime then treats Unspecified as
                // local, giving 10:00 UTC.
                DateTime today = DateTime.Today;
                var todayUtc = today.ToUniversalTime();
                today = new DateTime(todayUtc.Year, todayUtc.Month, todayUtc.Day);
                today = today.Add(todayUtc.TimeOfDay);
                // Converting to a string and back uses the current culture for both formatting and
                // parsing.
                var todayofday = Convert.ToDateTime(today.ToString());
                todayofday = todayofday.ToUniversalTime();


                // For example, with a limit of 30, the cutoff is the time above moved back 30
                // days.
                DateTime HistoryDate= todayofday.AddDays(-AppSetting.HistoryDaysLimit);

                foreach (var query in relationships)
                {
                    RelatedQueryParameters relParameters = new RelatedQueryParameters(query);
                    // A where clause of "1=1" matches every related row, so the only filtering
                    // applied is the date check below.
                    relParameters.WhereClause = "1=1";
                    // Of all the relationships on the route table, only the one named Treatment is
                    // processed.
                    if (query != null && query.Name == AppSetting.Layers.Treatment)
                    {
                        IReadOnlyList<RelatedFeatureQueryResult> relatedFeaturesResults = null;
                        EditFieldsInfo editFieldsInfo;
                        if (AppSetting.IsOffline)
                        {
                            // Offline, edit field info comes from the selected feature's table or
                            // the search table. However, related features are only queried when a
                            // feature is selected, so results stay null otherwise.
                            var gdbTable = (selectedFeature?.FeatureTable ?? AppSetting.searchFeatureTable) as GeodatabaseFeatureTable;
                            editFieldsInfo = gdbTable.LayerInfo.EditFieldsInfo;
                            if (selectedFeature != null)
                                relatedFeaturesResults = await gdbTable.QueryRelatedFeaturesAsync(selectedFeature, relParameters);
                        }
                        else
                        {
                            editFieldsInfo = (_featureTable).LayerInfo.EditFieldsInfo;
                            // Online queries request all fields, so the attribute copies below
                            // include every column.
                            relatedFeaturesResults = await _featureTable.QueryRelatedFeaturesAsync(selectedFeature, relParameters, QueryFeatureFields.LoadAll);
                        }

                        // When this block has results, it always ends in either continue or
                        // return. So the "No activity location found" alert below is reached only
                        // when the query returned nothing.
                        if (relatedFeaturesResults != null && relatedFeaturesResults.ToList().Any())
                        {
                            var ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();

                            foreach (var relatedFeatureResultItem in relatedFeaturesResults.ToArray())
                            {
                                // Skips result sets that come from any other relationship.
                                if (relatedFeatureResultItem.RelationshipInfo.Name == AppSetting.Layers.Treatment)
                                {

                                    foreach (var inspection in relatedFeatureResultItem.ToArray())
                                    {
                                        var ObjFeatureAttributesHelper = new FeatureAttributesHelper();
                                        await (inspection as ArcGISFeature).LoadAsync();
                                        // Copies the attributes so that the extra keys added below
                                        // do not change the feature itself.
                                        var AttributeDictionary = new Dictionary<string, object>(inspection.Attributes);
                                        var date = inspection.GetAttributeValue(editFieldsInfo.CreationDateField);
                                        // A record without a creation date is kept, and its
                                        // CreatedDate stays at the default value, so it sorts
                                        // last.
                                        if (AttributeDictionary.ContainsKey(editFieldsInfo.CreationDateField) && date != null)
                                        {
                                            var datevalue = (DateTimeOffset)date;
                                            // Comparing a DateTimeOffset with a DateTime converts
                                            // the DateTime first. Records created exactly at the
                                            // cutoff are excluded.
                                            if (datevalue <= HistoryDate)
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                // Takes the offset's wall-clock DateTime and applies
                                                // ToLocalTime, which treats an Unspecified kind as
                                                // UTC.
                                                ObjFeatureAttributesHelper.CreatedDate = Convert.ToDateTime((((DateTimeOffset)inspection.GetAttributeValue(editFieldsInfo.CreationDateField)).DateTime)).ToLocalTime();
                                            }
                                        }
                                        IReadOnlyList<RelatedFeatureQueryResult> TreatmentLineRelatedFeatureResults = null;

                                        if (!AppSetting.IsOffline)
                                        {
                                            // Online, the treatment record's own relationships are
                                            // queried through the Treatment table found in the web
                                            // map by name; offline, they are queried through the
                                            // record's geodatabase table.
                                            var webmap = await Common.GetServiceFeatureTableByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
                                            TreatmentLineRelatedFeatureResults = await webmap.QueryRelatedFeaturesAsync(inspection as ArcGISFeature);
                                        }
                                        else
                                        {
                                            var gdbTable = inspection.FeatureTable as GeodatabaseFeatureTable;
                                            TreatmentLineRelatedFeatureResults = await gdbTable.QueryRelatedFeaturesAsync(inspection as ArcGISFeature);
                                        }

                                        if (TreatmentLineRelatedFeatureResults != null && TreatmentLineRelatedFeatureResults.ToList().Any())
                                        {
                                            foreach (var RelatedFeatureItem in TreatmentLineRelatedFeatureResults.ToArray())
                                            {
                                                // Only TreatmentLine rows supply data here. Each one
                                                // writes TREATDATE into the same key, so the last
                                                // row processed sets the value shown.
                                                if (RelatedFeatureItem.RelationshipInfo.Name == AppSetting.Layers.TreatmentLine)
                                                {
                                                    foreach (var TreatmentLineData in RelatedFeatureItem.ToArray())
                                                    {
                                                        await (TreatmentLineData as ArcGISFeature).LoadAsync();
                                                        if (TreatmentLineData.Attributes.ContainsKey(AppSetting.Field.TREATDATE))
                                                        {
                                                            // Add is used only when the key is new; otherwise
                                                            // the existing entry is overwritten. This keeps
                                                            // repeated lines from throwing.
                                                            if (!AttributeDictionary.ContainsKey(AppSetting.Field.TREATDATE))
                                                            {
                                                                AttributeDictionary.Add(AppSetting.Field.TREATDATE, TreatmentLineData.GetAttributeValue(AppSetting.Field.TREATDATE));
                                                            }
                                                            else
                                                            {
                                                                AttributeDictionary[AppSetting.Field.TREATDATE] = TreatmentLineData.GetAttributeValue(AppSetting.Field.TREATDATE);
                                                            }
                                                        }

                                                    }

                                                }

                                            }
                                        }

                                        // Here Add requires that the copied attributes do not
                                        // already hold a TreatObjID key; otherwise an exception
                                        // reaches the catch block.
                                        AttributeDictionary.Add(AppSetting.Field.TreatObjID, inspection.Attributes[AppSetting.Field.ObjectId]);
                                        ObjFeatureAttributesHelper.FeatureAttributeDictionary = AttributeDictionary;
                                        ObjFeatureAttributesHelper.GlobalID = (inspection.GetAttributeValue(AppSetting.Field.GlobalId)).ToString();
                                        ObjFeatureAttributesHelper.ObjcetID = Convert.ToInt32(inspection.GetAttributeValue(AppSetting.Field.ObjectId));
                                        ObjFeatureAttributesHelper.TableName = inspection.FeatureTable.TableName;
                                        // Builds a title like "product (start to end)". Each part
                                        // appears only when its attribute is present and not null,
                                        // so a record with a start but no end keeps an unclosed
                                        // parenthesis.
                                        if (inspection.Attributes.ContainsKey(AppSetting.Field.PRODUCT) && inspection.GetAttributeValue(AppSetting.Field.PRODUCT) != null)
                                        {
                                            string product = inspection.GetAttributeValue(AppSetting.Field.PRODUCT).ToString();
                                            ListTitle = product;
                                        }
                                        if (inspection.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey) && inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey) != null)
                                        {
                                            // Formats with AppSetting.DateFormats when it is set,
                                            // otherwise with "MM-dd-yyyy HH:mm:ss", after the same
                                            // local time conversion used for CreatedDate.
                                            string startdate = (Convert.ToDateTime(((DateTimeOffset)inspection.GetAttributeValue(AppSetting.Field.StartDateTimeKey)).DateTime).ToLocalTime()).ToString(AppSetting.DateFormats == null ? "MM-dd-yyyy HH:mm:ss" : AppSetting.DateFormats);
                                            ListTitle = ListTitle + " (" + startdate;
                                        }
                                        if (inspection.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME) && inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME) != null)
                                        {
                                            string enddate = (Convert.ToDateTime(((DateTimeOffset)inspection.GetAttributeValue(AppSetting.Field.ENDDATETIME)).DateTime).ToLocalTime()).ToString(AppSetting.DateFormats == null ? "MM-dd-yyyy HH:mm:ss" : AppSetting.DateFormats);
                                            ListTitle = ListTitle + " to " + enddate + ")";
                                        }
                                        ObjFeatureAttributesHelper.Title = ListTitle;
                                        ObjFeatureAttributesHelperList.Add(ObjFeatureAttributesHelper);
                                        // The title is reset so the next record does not start
                                        // with this record's text.
                                        ListTitle = string.Empty;
                                    }

                                }

                            }
                            if(ObjFeatureAttributesHelperList.Count>0)
                            {
                                // GroupBy keeps the sorted order, so records within each table
                                // group run newest first. Groups appear in the order their tables
                                // first occur in that sorted list.
                                var grp = ObjFeatureAttributesHelperList
                                               .OrderByDescending(x => x.CreatedDate)
                                               .GroupBy(p => p.TableName).ToList();
                                var grouping = new List<FeatureAttributesHelperGroupList>();
                                foreach (var group in grp)
                                {
                                    grouping.Add(new FeatureAttributesHelperGroupList(group.Key, group.ToList()));
                                }
                                // Assigning a new list replaces any earlier binding instead of
                                // adding to it.
                                ActivityHistoryListView.ItemsSource = grouping;
                                DisplayModalLoading(false);
                                // Continues to the remaining relationships after binding. A later
                                // Treatment relationship would replace this list.
                                continue;
                            }
                            else
                            {
                                // Reached when every related record fell at or before the cutoff.
                                DisplayModalLoading(false);
                                await DisplayAlert("Info!", "No related history found for this location", "OK");
                                await Navigation.PopAsync();
                                return;
                            }
                        }


                        await DisplayAlert("Info!", "No activity location found", "OK");
                        await Navigation.PopAsync();
                    }
                }
            }
            else
            {
                // The route's table has no relationships at all.
                await DisplayAlert("Info!", "No related history found for this location", "OK");
                await Navigation.PopAsync();
            }
            // Hides the overlay after the relationship loop on the paths that did not hide it
            // earlier.
            DisplayModalLoading(false);
        }
        catch (Exception ee)
        {
            // Errors are reported to App Center and otherwise swallowed, so the page stays open
            // with whatever list it already had.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ee);
            DisplayModalLoading(false);
        }

    }

   
  
}
