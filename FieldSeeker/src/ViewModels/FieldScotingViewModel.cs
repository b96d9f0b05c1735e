/*
 * Fills a ListView with one row per feature from a map layer: barrier spray routes, ULV spray
 * routes, or polygon locations that intersect the map's current visible extent. Each Bind method
 * reads features from local data when AppSetting.IsOffline is true, or otherwise from the web
 * map's service feature table. It wraps each feature in a FeatureAttributesHelper that holds a
 * copy of its attributes, its IDs, a title, an icon, the geometry and a centre point. It then
 * sorts the rows by title and assigns them to the ListView given to the constructor. When a query
 * returns nothing, the user gets an alert and the page is popped from the navigation stack. All
 * three methods raise IsBusy while working and lower it either on success or in the catch block,
 * which logs the error to App Center and shows its message.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.Input;
using Esri.ArcGISRuntime.Ogc;
using Newtonsoft.Json.Linq;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Models;
using System;
using FieldSeeker.Controls;
using System.Linq;
using FieldSeeker.Helpers;
using FieldSeeker.Enums;
using FieldSeekerMAUI.Helpers;
using FieldSeeker.Views;
using MauiPopup;
using FieldSeekerMAUI.ViewModels;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Views;
using Microsoft.AppCenter.Crashes;
using CommunityToolkit.Maui.Core.Primitives;
using System.Security.Cryptography.X509Certificates;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Maui.Graphics;
using Color = Microsoft.Maui.Graphics.Color;
using Font = Microsoft.Maui.Graphics.Font;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using System.Threading;
using Microsoft.Maui.Devices.Sensors;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.ViewModels
{
    public partial class FieldScotingViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the service feature table from the latest online route query; the offline path and
        /// the polygon method leave it unchanged.
        /// </summary>
        ServiceFeatureTable _featureTable = null;
        Dictionary<string, object> AttributesDictionary = null;
        NewLocationType _newLocationType;
        /// <summary>
        /// ListView supplied by the page; each Bind method writes its sorted rows straight into its
        /// ItemsSource.
        /// </summary>
        ListView _ExistingLocationListView;
        List<FeatureAttributesHelper> _featureAttributesHelpersList;
        /// <summary>
        /// Raises PropertyChanged on each set. The Bind methods build local lists of the same name,
        /// so their results reach the page through the ListView's ItemsSource and not through this
        /// property.
        /// </summary>
        public List<FeatureAttributesHelper> FeatureAttributesHelpersList
        {
            get => _featureAttributesHelpersList;
            set
            {
                _featureAttributesHelpersList = value;
                OnPropertyChanged(nameof(FeatureAttributesHelpersList));
            }
        }


        public FieldScotingViewModel(ListView ExistingLocationListView)
        {
            _ExistingLocationListView = ExistingLocationListView;
        }

        /// <summary>
        /// Lists every barrier spray route. When online, it expects WebMapModel.Webmap to be
        /// loaded, because that map is passed to the feature table lookup.
        /// </summary>
        public async Task BindBarrierSprayRouteList()
        {
            try
            {
                string ListTitle = string.Empty;
                Map MainMap = WebMapModel.Webmap;
                IsBusy = true;

                FeatureAttributesHelper featureAttributesHelper = null;
                List<FeatureAttributesHelper> FeatureAttributesHelpersList = new List<FeatureAttributesHelper>();
                List<Feature> featureList = new List<Feature>();
                // The where clause compares the object-id field with zero, so it matches every row
                // with a positive object ID; there is no spatial filter, and geometry is returned
                // so that centre points can be computed.
                QueryParameters queryParams = new QueryParameters()
                {
                    ReturnGeometry = true,
                    WhereClause = AppSetting.Field.ObjectId + " >0"
                };

                ListTitle = string.Empty;

                // Offline reads go through the local data helper with the same query parameters;
                // online reads load all fields from the service table.
                if (AppSetting.IsOffline == true)
                {
                    featureList = await FieldSeekerMAUI.Helpers.Common.GetFeatureData(queryParams, AppSetting.Layers.BarrierSprayRoute);
                }
                else
                {
                    _featureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.BarrierSprayRoute, MainMap);
                    FeatureQueryResult  barrierQueryResult = await _featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                    featureList = barrierQueryResult.ToList();
                }

                if (featureList.Any())
                {
                    FeatureAttributesHelpersList = new List<FeatureAttributesHelper>();
                    foreach (var feature in featureList)
                    {
                        featureAttributesHelper = new FeatureAttributesHelper();
                        // The attributes are copied into a new dictionary, so each row keeps its
                        // own set of entries separate from feature.Attributes.
                        Dictionary<string, object> attDict = new Dictionary<string, object>(feature.Attributes);
                        featureAttributesHelper.FeatureAttributeDictionary = attDict;
                        // If the global ID value is null, ToString throws and the whole list is
                        // abandoned through the catch block; Convert.ToInt32 turns a null object
                        // ID into 0.
                        featureAttributesHelper.GlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                        featureAttributesHelper.ObjcetID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                        // The name is read only when the field exists and holds a value; otherwise
                        // Title keeps the helper's default.
                        if (feature.Attributes.ContainsKey(AppSetting.Field.Name) && feature.GetAttributeValue(AppSetting.Field.Name) != null)
                        {
                            featureAttributesHelper.Title = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                        }

                        featureAttributesHelper.ListIcon = "LN.png";
                        featureAttributesHelper.FeatureGeometry = feature.Geometry;
                        // The centre is the point on the route nearest to the centre of the
                        // route's whole extent, so it always lies on the line.
                        featureAttributesHelper.FeatureCenterPointGeometry = (feature != null) ?
                                                              GeometryEngine.NearestCoordinate(feature.Geometry, feature.Geometry.Extent.GetCenter()).Coordinate :
                                                              null;
                        FeatureAttributesHelpersList.Add(featureAttributesHelper);
                    }

                    if (FeatureAttributesHelpersList.Count > 0)
                    {
                        // Sorting uses the default string order on Title, in which a null Title
                        // comes before any text.
                        FeatureAttributesHelpersList = FeatureAttributesHelpersList.OrderBy(x => x.Title).ToList();
                        _ExistingLocationListView.ItemsSource = FeatureAttributesHelpersList;
                    }
                }
                else
                {
                    // With no routes, the alert is shown first and then the current page is
                    // popped, so the user returns to the previous page; IsBusy is lowered only
                    // after both awaits finish.
                    await Application.Current.MainPage.DisplayAlert("Info!", "No Barrier Spray Route found", "OK");
                    await Application.Current.MainPage.Navigation.PopAsync();
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Any failure during the query or while building rows leaves the ListView's
                // ItemsSource as it was, lowers IsBusy and shows the exception message.
                Crashes.TrackError(ex);
                IsBusy = false;
                Common.DisplayExceptionMessage(ex.Message);
            }
        }

        /// <summary>
        /// Follows the same flow as the barrier route list, applied to the ULV spray route layer
        /// with the pl.png icon; the name is used whenever GetAttributeValue returns a non-null
        /// value.
        /// </summary>
        public async Task BindUlvSprayRouteList()
        {
            try
            {
                string ListTitle = string.Empty;
                Map MainMap = WebMapModel.Webmap;
                IsBusy = true;

                FeatureAttributesHelper featureAttributesHelper = null;
                List<FeatureAttributesHelper> FeatureAttributesHelpersList = new List<FeatureAttributesHelper>();
                List<Feature> featureList = new List<Feature>();
                QueryParameters queryParams = new QueryParameters()
                {
                    ReturnGeometry = true
                    ,
                    WhereClause = AppSetting.Field.ObjectId + " >0"
                };

                ListTitle = string.Empty;

                if (AppSetting.IsOffline == true)
                {
                    featureList = await FieldSeekerMAUI.Helpers.Common.GetFeatureData(queryParams, AppSetting.Layers.ULVSprayRoute);
                }
                else
                {
                    _featureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ULVSprayRoute, MainMap);
                    FeatureQueryResult barrierQueryResult = await _featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                    featureList = barrierQueryResult.ToList();
                }

                if (featureList.Any())
                {
                    FeatureAttributesHelpersList = new List<FeatureAttributesHelper>();
                    foreach (var feature in featureList)
                    {
                        featureAttributesHelper = new FeatureAttributesHelper();
                        Dictionary<string, object> attDict = new Dictionary<string, object>(feature.Attributes);
                        featureAttributesHelper.FeatureAttributeDictionary = attDict;
                        featureAttributesHelper.GlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                        featureAttributesHelper.ObjcetID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));

                        if (feature.GetAttributeValue(AppSetting.Field.Name) != null)
                        {
                            featureAttributesHelper.Title = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                        }

                        featureAttributesHelper.ListIcon = "pl.png";
                        featureAttributesHelper.FeatureGeometry = feature.Geometry;
                        // The centre here is the middle of the envelope around the geometry's
                        // boundary, not a point snapped onto the shape, so it can fall outside the
                        // route itself.
                        featureAttributesHelper.FeatureCenterPointGeometry = (feature != null) ?
                                                              GeometryEngine.Boundary(feature.Geometry).Extent.GetCenter() :
                                                              null;
                        FeatureAttributesHelpersList.Add(featureAttributesHelper);
                    }

                    if (FeatureAttributesHelpersList.Count > 0)
                    {
                        FeatureAttributesHelpersList = FeatureAttributesHelpersList.OrderBy(x => x.Title).ToList();
                        _ExistingLocationListView.ItemsSource = FeatureAttributesHelpersList;
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Info!", "No ULV Spray Route found", "OK");
                    await Application.Current.MainPage.Navigation.PopAsync();
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
                Common.DisplayExceptionMessage(ex.Message);
            }
        }

        /// <summary>
        /// Lists polygon locations that intersect the area the map view currently shows, each
        /// titled by its name and description.
        /// </summary>
        public async Task BindExistingNearByPoligonsList()
        {
            try
            {
                string ListTitle = string.Empty;
                Map MainMap = WebMapModel.Webmap;
                IsBusy = true;
                // Pauses half a second after raising IsBusy; the map view's current envelope is
                // read only after this delay.
                await Task.Delay(500);

                FeatureAttributesHelper featureAttributesHelper = null;
                List<FeatureAttributesHelper> FeatureAttributesHelpersList = new List< FeatureAttributesHelper>();
                // Unlike the route lists, this query has no where clause: the spatial filter alone
                // selects features whose geometry intersects the visible envelope.
                QueryParameters queryParams = new QueryParameters()
                {
                    ReturnGeometry = true,
                    Geometry = Common.GetCurrentEnvelopeGeom(WebMapModel.WebMapView),
                    SpatialRelationship = SpatialRelationship.Intersects

                };

                List<Feature> featureList = new List<Feature>();
                if (AppSetting.IsOffline == true)
                {
                    featureList = await FieldSeekerMAUI.Helpers.Common.GetFeatureData(queryParams, AppSetting.Layers.PolygonLocation);
                }
                else
                {
                    var featureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.PolygonLocation, MainMap);

                    FeatureQueryResult barrierQueryResult = await featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                    ListTitle = string.Empty;
                    featureList = barrierQueryResult.ToList();
                }

                if (featureList.Any())
                {
                    FeatureAttributesHelpersList = new List<FeatureAttributesHelper>();
                    foreach (var feature in featureList)
                    {
                        featureAttributesHelper = new FeatureAttributesHelper();
                        // ListTitle is reset for each feature so that text from the previous
                        // feature never carries over.
                        ListTitle = string.Empty;

                        Dictionary<string, object> attDict = new Dictionary<string, object>(feature.Attributes);
                        featureAttributesHelper.FeatureAttributeDictionary = attDict;
                        featureAttributesHelper.GlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                        featureAttributesHelper.ObjcetID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));

                        if (feature.GetAttributeValue(AppSetting.Field.Name) != null)
                        {

                            ListTitle = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                        }

                        // The title joins name and description with a comma. For name "Pond 4" and
                        // description "North edge" the title is "Pond 4,North edge"; with only a
                        // description it is "North edge"; with neither, it stays empty.
                        if (feature.GetAttributeValue(AppSetting.Field.Description) != null)
                        {
                            if (ListTitle == string.Empty)
                            {
                                ListTitle = feature.GetAttributeValue(AppSetting.Field.Description).ToString();
                            }
                            else
                            {
                                ListTitle = ListTitle + ',' + feature.GetAttributeValue(AppSetting.Field.Description).ToString();
                            }
                        }

                        featureAttributesHelper.Title = ListTitle;

                        // The geometry type is matched by its enum name. Only polygons get the PL
                        // type, icon, geometry and centre point, while any other feature is still
                        // added with just its title, attributes and IDs.
                        if (feature.Geometry.GeometryType.ToString() == "Polygon")
                        {
                            featureAttributesHelper.Type = "PL";
                            featureAttributesHelper.ListIcon = "pl.png";
                            featureAttributesHelper.FeatureGeometry = feature.Geometry;
                            featureAttributesHelper.FeatureCenterPointGeometry = (feature != null) ?
                                                                  GeometryEngine.Boundary(feature.Geometry).Extent.GetCenter() :
                                                                  null; 
                        }
                        FeatureAttributesHelpersList.Add(featureAttributesHelper);
                    }      

                    if(FeatureAttributesHelpersList.Count > 0)
                    {
                        FeatureAttributesHelpersList = FeatureAttributesHelpersList.OrderBy(x => x.Title).ToList();
                        _ExistingLocationListView.ItemsSource = FeatureAttributesHelpersList;
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Info!", "No Nearby Existing Polygon found", "OK");
                    await Application.Current.MainPage.Navigation.PopAsync();
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
                Common.DisplayExceptionMessage(ex.Message);
            }
        }
    }
}
