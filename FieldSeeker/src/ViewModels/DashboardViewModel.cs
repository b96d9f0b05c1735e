/*
 * Builds the dashboard's service-request summary: it queries service-request features from an
 * online web map or an offline geodatabase, turns each into a FeatureAttributesHelper, and splits
 * them into per-status lists. The size of each list is written to the shared AppSetting counters.
 * InitializeServiceRequests runs that query first and only then builds the tiles from the same
 * counters, so the tiles show the fresh totals. The resulting SRList items are bound straight to
 * the CollectionView handed to the constructor. A command on the view model opens the profile
 * page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Esri.ArcGISRuntime.Location;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using System.Windows.Input;
using System;
using CommunityToolkit.Mvvm.Messaging;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using FieldSeeker.Helpers;
using FieldSeeker.Views.Profile;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Constants;
using Esri.ArcGISRuntime.Geometry;
using FieldSeekerMAUI.Helpers;
using static FieldSeekerMAUI.Constants.AppConstant;
using View = Microsoft.Maui.Controls.View;
using FieldSeekerMAUI.ViewModels;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.ViewModels
{
    /// <summary>
    /// View model for the dashboard page; it pushes data into the page's CollectionView directly
    /// rather than exposing a bound collection.
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Web map used for the online query path; the offline path ignores it and reads from the
        /// offline map area instead.
        /// </summary>
        private Map MainMap;
        public ICommand ProfileCommand { get; private set; }
        private ObservableCollection<SRList> SRLists => srList;
        /// <summary>
        /// Full, title-sorted result of the last fetch, replaced on every call to
        /// InitializeServiceRequests.
        /// </summary>
        private List<FeatureAttributesHelper> ObjServiceRequestDataList = new List<FeatureAttributesHelper>();
        /// <summary>
        /// Per-status subsets rebuilt on each fetch; only their counts leave this class, through
        /// AppSetting.
        /// </summary>
        private List<FeatureAttributesHelper> AssignedSRDataList = new List<FeatureAttributesHelper>();
        private List<FeatureAttributesHelper> OpenSRDataList = new List<FeatureAttributesHelper>();
        private List<FeatureAttributesHelper> RectifiedSRDataList = new List<FeatureAttributesHelper>();
        private List<FeatureAttributesHelper> ClosedSRDataList = new List<FeatureAttributesHelper>();
        private List<FeatureAttributesHelper> RejectedSRDataList = new List<FeatureAttributesHelper>();
        /// <summary>
        /// Tile collection bound to the CollectionView; a new instance is created on each load
        /// rather than cleared in place.
        /// </summary>
        private ObservableCollection<SRList> srList = new ObservableCollection<SRList>();

        public DashboardViewModel(CollectionView SRCollectionView)
        {
            // Initialize map
            MainMap = null;
            // The map must already be loaded into WebMapModel before this view model is
            // constructed for the online query to find the service-request table.
            MainMap = Models.WebMapModel.OnlineWebmap;
            // Not awaited, so the constructor returns before loading ends; IsBusy is what tells
            // the page the fetch is still running.
            InitializeServiceRequests(SRCollectionView);
            ProfileCommand = new Command(() => OnProfileTapped());
        }

        /// <summary>
        /// Pushes the profile page onto the navigation stack of the application's current main
        /// page.
        /// </summary>
        private async void OnProfileTapped()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new ProfileView());
        }

        /// <summary>
        /// Loads data and rebuilds the five status tiles; any exception is reported and swallowed,
        /// leaving the previous ItemsSource detached if it fails after that point.
        /// </summary>
        public async Task InitializeServiceRequests(CollectionView collectionView)
        {
            try
            {
                IsBusy = true;
                // Must finish before the tiles are built, because this call is what sets the
                // AppSetting counts the tiles read.
                ObjServiceRequestDataList = await GetServiceRequestAllDataList(MainMap);
                if (collectionView.ItemsSource != null)
                {
                    // Detaching the old source first makes the view drop its items before the new
                    // collection is attached.
                    collectionView.ItemsSource = null;
                }
                srList = new ObservableCollection<SRList>();
                // Each tile takes its count from AppSetting, an icon file, and a status color
                // picked once from the current app theme, with a darker variant in dark mode; a
                // later theme change does not recolor existing tiles.
                srList.Add(new SRList { SR = 1, SRStatus = "Open", Count = AppSetting.OpenSRCount, SrIcon = ImageSource.FromFile("dash_open.png"), ThemeColor = Application.Current.RequestedTheme == AppTheme.Dark ? (Color)App.ResourceDictionary["Colors"]["OpenDark"] : (Color)App.ResourceDictionary["Colors"]["Open"], CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryGold"] });
                srList.Add(new SRList { SR = 2, SRStatus = "Assigned", Count = AppSetting.AssignedSRCount, SrIcon = ImageSource.FromFile("dash_assigned.png"), ThemeColor = Application.Current.RequestedTheme == AppTheme.Dark ? (Color)App.ResourceDictionary["Colors"]["AssignedDark"] : (Color)App.ResourceDictionary["Colors"]["Assigned"], CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryBrightBlue"] });
                srList.Add(new SRList { SR = 3, SRStatus = "Rectified", Count = AppSetting.RectifiedSRCount, SrIcon = ImageSource.FromFile("dash_rectified.png"), ThemeColor = Application.Current.RequestedTheme == AppTheme.Dark ? (Color)App.ResourceDictionary["Colors"]["RectifiedDark"] : (Color)App.ResourceDictionary["Colors"]["Rectified"], CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryGreen"] });
                srList.Add(new SRList { SR = 4, SRStatus = "Closed", Count = AppSetting.ClosedSRCount, SrIcon = ImageSource.FromFile("dash_closed.png"), ThemeColor = Application.Current.RequestedTheme == AppTheme.Dark ? (Color)App.ResourceDictionary["Colors"]["ClosedDark"] : (Color)App.ResourceDictionary["Colors"]["Closed"], CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryPurple"] });
                srList.Add(new SRList { SR = 4, SRStatus = "Rejected", Count = AppSetting.RejectedSRCount, SrIcon = ImageSource.FromFile("dash_rejected.png"), ThemeColor = Application.Current.RequestedTheme == AppTheme.Dark ? (Color)App.ResourceDictionary["Colors"]["RejectedDark"] : (Color)App.ResourceDictionary["Colors"]["Rejected"], CountBGColor = (Color)App.ResourceDictionary["Colors"]["TertiaryOrange"] });
                // The view is bound to the new collection only after all five tiles are added.
                collectionView.ItemsSource = srList;
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // Reset here too, so a failed load does not leave the page showing as busy.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns every matching request as a FeatureAttributesHelper sorted by Title and, as a
        /// side effect, updates the five AppSetting counts; IsFirstTimeLoad is not read here.
        /// </summary>
        public async Task<List<FeatureAttributesHelper>> GetServiceRequestAllDataList(Map WebMap, bool IsFirstTimeLoad = true)
        {
            FeatureAttributesHelper ObjFeatureAttributesHelper = null;
            List<FeatureAttributesHelper> ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
            try
            {
                string ListTitle = string.Empty;
                List<Feature> ListFeatureServiceRequests = new List<Feature>();
                string SelectedZone = AppSetting.SelectedZoneName;
                // Selects requests that are Assigned or Accepted in any zone, plus those in any
                // other status except Unverified and Transfer that lie in the selected zone.
                // Single quotes in the zone name are doubled for the SQL literal, so O'Neil
                // becomes 'O''Neil'; a null zone concatenates as nothing, giving = ''.
                string queryStr = "(" + AppSetting.Field.Status + " in ('Assigned', 'Accepted')) OR (" + AppSetting.Field.Status + " not in ('Unverified', 'Assigned', 'Transfer', 'Accepted') AND " + AppSetting.Field.Zone + " = '" + SelectedZone?.Replace("'", "''") + "')";
                QueryParameters queryParameters = new QueryParameters
                {
                    WhereClause = queryStr,
                    ReturnGeometry = true
                };
                if (AppSetting.IsOffline)
                {
                    // The offline table is looked up by layer name within the stored offline map
                    // area.
                    string? offlineArea = AppSetting.OfflineMapArea;
                    GeodatabaseFeatureTable ServiceRequestFeatureLayer = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ServiceRequest, offlineArea);
                    // Newest-first ordering by the layer's creation-date field is added only when
                    // the layer reports edit-tracking fields; otherwise the query runs unordered.
                    if (ServiceRequestFeatureLayer.LayerInfo != null && ServiceRequestFeatureLayer.LayerInfo.EditFieldsInfo != null)
                    {
                        string creationField = ServiceRequestFeatureLayer.LayerInfo.EditFieldsInfo.CreationDateField;
                        queryParameters.OrderByFields.Add(new OrderBy(creationField, SortOrder.Descending));
                    }
                    // The offline features come from the shared helper using the same where clause
                    // and ordering.
                    ListFeatureServiceRequests = await Common.GetFeatureData(queryParameters, AppSetting.Layers.ServiceRequest);
                }
                else
                {
                    ServiceFeatureTable ServiceRequestFeatureLayer = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, WebMap);
                    if (ServiceRequestFeatureLayer.LayerInfo != null && ServiceRequestFeatureLayer.LayerInfo.EditFieldsInfo != null)
                    {
                        string creationField = ServiceRequestFeatureLayer.LayerInfo.EditFieldsInfo.CreationDateField;
                        queryParameters.OrderByFields.Add(new OrderBy(creationField, SortOrder.Descending));
                    }
                    // LoadAll asks for every attribute, which the helper dictionary and the field
                    // lookups below depend on.
                    ListFeatureServiceRequests = (await ServiceRequestFeatureLayer.QueryFeaturesAsync(queryParameters, QueryFeatureFields.LoadAll)).ToList();
                }
                // On an empty result the list stays empty, and the AppSetting counts below become
                // zero.
                if (ListFeatureServiceRequests.Any())
                {
                    ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
                    foreach (Feature ObjFeature in ListFeatureServiceRequests)
                    {
                        ObjFeatureAttributesHelper = new FeatureAttributesHelper();
                        ListTitle = string.Empty;
                        // Copies the attribute entries so the helper keeps its own dictionary
                        // rather than the feature's live attribute collection.
                        Dictionary<string, object> featureAttributeDictionary = new Dictionary<string, object>(ObjFeature.Attributes);
                        ObjFeatureAttributesHelper.FeatureAttributeDictionary = featureAttributeDictionary;
                        ObjFeatureAttributesHelper.GlobalID = ObjFeature.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                        // The object id attribute is converted to a 32-bit int, so it must be
                        // numeric and within int range.
                        ObjFeatureAttributesHelper.ObjcetID = Convert.ToInt32(ObjFeature.GetAttributeValue(AppSetting.Field.ObjectId));
                        // Each optional field is read only when the key exists and its value is
                        // non-null; otherwise the helper property keeps its default.
                        if (ObjFeature.Attributes.ContainsKey(AppSetting.Field.Status))
                        {
                            if (ObjFeature.GetAttributeValue(AppSetting.Field.Status) != null)
                            {
                                ObjFeatureAttributesHelper.STATUS = Convert.ToString(ObjFeature.GetAttributeValue(AppSetting.Field.Status));
                            }
                        }
                        if (ObjFeature.Attributes.ContainsKey(AppSetting.Field.AssignedTech))
                        {
                            if (ObjFeature.GetAttributeValue(AppSetting.Field.AssignedTech) != null)
                            {
                                ObjFeatureAttributesHelper.AssignedTech = Convert.ToString(ObjFeature.GetAttributeValue(AppSetting.Field.AssignedTech));
                            }
                        }
                        if (ObjFeature.Attributes.ContainsKey(AppSetting.Field.RECDATETIME))
                        {
                            if (ObjFeature.GetAttributeValue(AppSetting.Field.RECDATETIME) != null)
                            {
                                // The value goes through a string and back to DateTime, so the
                                // parse depends on the current culture's date format.
                                var reportDate = Convert.ToDateTime(Convert.ToString(ObjFeature.GetAttributeValue(AppSetting.Field.RECDATETIME)));
                                // The title starts with the report date as MM-dd-yyyy when one is
                                // present.
                                ListTitle = Convert.ToDateTime(reportDate).ToString("MM-dd-yyyy");
                            }
                        }
                        if (ObjFeature.Attributes.ContainsKey(AppSetting.Field.REQADDR1))
                        {
                            if (ObjFeature.GetAttributeValue(AppSetting.Field.REQADDR1) != null)
                            {
                                // Address and city are joined with commas only after something is
                                // already in the title; a record with address 12 Main St, city
                                // Springfield and no date gets 12 Main St,Springfield.
                                if (ListTitle == string.Empty)
                                {
                                    ListTitle = Convert.ToString(ObjFeature.GetAttributeValue(AppSetting.Field.REQADDR1));
                                }
                                else
                                {
                                    ListTitle += "," + Convert.ToString(ObjFeature.GetAttributeValue(AppSetting.Field.REQADDR1));
                                }
                            }
                        }
                        if (ObjFeature.Attributes.ContainsKey(AppSetting.Field.REQCITY))
                        {
                            if (ObjFeature.GetAttributeValue(AppSetting.Field.REQCITY) != null)
                            {
                                if (ListTitle == string.Empty)
                                {
                                    ListTitle = Convert.ToString(ObjFeature.GetAttributeValue(AppSetting.Field.REQCITY));
                                }
                                else
                                {
                                    ListTitle += "," + Convert.ToString(ObjFeature.GetAttributeValue(AppSetting.Field.REQCITY));
                                }
                            }
                        }
                        ObjFeatureAttributesHelper.Title = ListTitle;
                        if (ObjFeature.Attributes.ContainsKey(AppSetting.Field.Priority))
                        {
                            if (ObjFeature.GetAttributeValue(AppSetting.Field.Priority) != null)
                            {
                                string priority = Convert.ToString(ObjFeature.GetAttributeValue(AppSetting.Field.Priority));
                                switch (priority)
                                {
                                    case "Low":
                                        break;
                                    case "Medium":
                                        break;
                                    case "High":
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        // Geometry is stored even when null; Type is set only for non-null
                        // geometry, holding the runtime class name such as MapPoint or Polygon.
                        ObjFeatureAttributesHelper.FeatureGeometry = ObjFeature.Geometry;
                        if (ObjFeature.Geometry != null)
                        {
                            ObjFeatureAttributesHelper.Type = Convert.ToString(ObjFeature.Geometry.GetType().Name);
                        }
                        ObjFeatureAttributesHelperList.Add(ObjFeatureAttributesHelper);
                    }
                    if (ObjFeatureAttributesHelperList.Count > 0)
                    {
                        // String ordering on Title replaces the creation-date order from the
                        // query; titles that begin with a date sort by month, then day, then year.
                        ObjFeatureAttributesHelperList = ObjFeatureAttributesHelperList.OrderBy(x => x.Title).ToList();
                    }
                }
                if (ObjFeatureAttributesHelperList != null)
                {
                    // Assigned covers both Accepted and Assigned, compared case-insensitively
                    // against the enum names, and counts only requests whose assigned technician
                    // equals the current AppSetting.FieldTech.
                    AssignedSRDataList = ObjFeatureAttributesHelperList.Where(x => (x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.ACCEPTED.ToString().ToLower() || x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Assigned.ToString().ToLower())
                   && (string)x.FeatureAttributeDictionary[AppSetting.Field.AssignedTech] == AppSetting.FieldTech).ToList();

                    // Open, FieldRectified and Closed are counted for every technician; the query
                    // has already limited these to the selected zone.
                    OpenSRDataList = ObjFeatureAttributesHelperList.Where(x => x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Open.ToString().ToLower()).ToList();

                    RectifiedSRDataList = ObjFeatureAttributesHelperList.Where(x => x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.FieldRectified.ToString().ToLower()).ToList();

                    ClosedSRDataList = ObjFeatureAttributesHelperList.Where(x => x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Closed.ToString().ToLower()).ToList();

                    // Rejected, like Assigned, is restricted to the current technician.
                    RejectedSRDataList = ObjFeatureAttributesHelperList.Where(x => x.STATUS.ToLower() == AppConstant.ServiceRequestStatus.Rejected.ToString().ToLower()
                                                                       && (string)x.FeatureAttributeDictionary[AppSetting.Field.AssignedTech] == AppSetting.FieldTech).ToList();

                    // These counts are the values the dashboard tiles read right after this method
                    // returns.
                    if (AssignedSRDataList != null)
                        AppSetting.AssignedSRCount = AssignedSRDataList.Count;
                    if (OpenSRDataList != null)
                        AppSetting.OpenSRCount = OpenSRDataList.Count;
                    if (RectifiedSRDataList != null)
                        AppSetting.RectifiedSRCount = RectifiedSRDataList.Count;
                    if (ClosedSRDataList != null)
                        AppSetting.ClosedSRCount = ClosedSRDataList.Count;
                    if (RejectedSRDataList != null)
                        AppSetting.RejectedSRCount = RejectedSRDataList.Count;
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported and swallowed. The caller gets whatever list exists at
                // that point, possibly empty, and the counts are only updated if filtering finished.
                Crashes.TrackError(ex);
            }
            return ObjFeatureAttributesHelperList;
        }
    }
    /// <summary>
    /// Data for one dashboard tile: an ordinal, the status label, its request count, the tile and
    /// badge colors, and the icon, all set by InitializeServiceRequests and bound by the
    /// dashboard's CollectionView.
    /// </summary>
    public class SRList
    {
        /// <summary>
        /// Ordinal of the tile as assigned in InitializeServiceRequests; nothing in this class
        /// reads it.
        /// </summary>
        public int SR { get; set; }
        public string SRStatus { get; set; }
        /// <summary>
        /// A snapshot copied from AppSetting when the tile is built; it does not follow later count
        /// changes.
        /// </summary>
        public int Count { get; set; }
        public Color ThemeColor { get; set; }
        public Color CountBGColor { get; set; }
        public ImageSource SrIcon { get; set; }
    }
}
