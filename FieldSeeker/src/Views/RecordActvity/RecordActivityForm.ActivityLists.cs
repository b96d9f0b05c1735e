/*
 * Fills the record-activity page's list with map features that intersect the current map view.
 * Each feature becomes a FeatureAttributesHelper holding its attributes, ids, a display title, a
 * type code with an icon, its geometry and a centre point. Each Bind method uses an offline
 * geodatabase table or an online service table, depending on AppSetting.IsOffline, and queries it
 * with the view's envelope. It then sorts the rows by title and sets
 * RecordActivityListView.ItemsSource, or it shows an alert and leaves the page when nothing was
 * found. initAsync chooses which location list to load from _newLocationType and starts it without
 * awaiting it. The methods share the page's _featureTable, _geodatabaseTable and foreignKey
 * fields, overwrite them on each call, and each of them sets recordActivityViewModel.IsBusy.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using MauiPopup;
using Microsoft.AppCenter.Crashes;
using System.CodeDom.Compiler;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Microsoft.Maui.Controls.Xaml;
using Map = Esri.ArcGISRuntime.Mapping.Map;


namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityForm : ContentPage
{
    /// <summary>
    /// Builds one list from the features of the visible line, point and polygon location layers. It
    /// walks every operational layer of the offline map when AppSetting.IsOffline is set, and of
    /// the online web map otherwise, and loads each layer before its FeatureTable is read.
    /// </summary>
    private async Task BindSiteVisitList()
    {
        try
        {
            var ListTitle = string.Empty;
            Map MainMap;
            if (AppSetting.IsOffline)
            {
                MainMap = WebMapModel.OfflineWebmap;
            }
            else
            {
                MainMap = WebMapModel.Webmap;
            }
            // Busy is raised here and lowered both at the end of the try block and in the catch,
            // so every way out of the method clears it again.
            recordActivityViewModel.IsBusy = true;
            FeatureAttributesHelper featureAttributesHelper = null;
            // Rows from every matching layer collect in this one list, so a single sort and a
            // single ItemsSource assignment cover all three geometry layers.
            List<FeatureAttributesHelper> objFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
            for (int i = 0; i < MainMap.OperationalLayers.Count; i++)
            {
                var _featureLayer = MainMap.OperationalLayers[i] as FeatureLayer;
                // A layer that fails to load is reported to crash tracking and skipped, so one
                // broken layer does not stop the rest of the list.
                try
                {
                    await _featureLayer.LoadAsync();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    continue;
                }
                string tableName = string.Empty;
                // The offline map holds geodatabase tables and the online map holds service
                // tables, so the cast has to follow the same IsOffline flag that chose the map.
                if (AppSetting.IsOffline)
                {
                    tableName = ((GeodatabaseFeatureTable)_featureLayer.FeatureTable).TableName;
                }
                else
                {
                    tableName = ((ServiceFeatureTable)_featureLayer.FeatureTable).TableName;
                } 
                // With the splitter set to 'N' the table name is used as is; otherwise it is taken
                // as the part after the first '-', so "Zone - PointLocation" becomes
                // "PointLocation". A layer whose name has no '-' is skipped.
                if (AppSetting.LayerNameSplitter != 'N' && !tableName.Contains('-'))
                {
                    continue;
                }
                tableName = AppSetting.LayerNameSplitter == 'N' ? tableName.Trim().ToString() : tableName.Split('-')[1].Trim();
                // Only the three location layers feed this list. After the trim above, a short
                // name must equal one of the configured names exactly.
                if (tableName == AppSetting.Layers.LineLocation || tableName == AppSetting.Layers.PointLocation || tableName == AppSetting.Layers.PolygonLocation)
                {
                    // Hidden layers are left out, so the list matches what the user can see on the
                    // map.
                    if (_featureLayer.IsVisible)
                    {
                        List<Feature> features = new List<Feature>();
                        QueryParameters queryParams = new QueryParameters();

                        queryParams.ReturnGeometry = true;
                        // The query asks for geometry and selects every feature that intersects
                        // the envelope that Common.GetCurrentEnvelopeGeom builds for the map view.
                        queryParams.Geometry = Common.GetCurrentEnvelopeGeom(WebMapModel.WebMapView);
                        queryParams.SpatialRelationship = SpatialRelationship.Intersects;

                        if (AppSetting.IsOffline)
                        {
                            features = await Common.GetFeatureData(queryParams, tableName);
                        }
                        else
                        {
                            // Online, the table is looked up by its short name in the online map
                            // and stored in the shared _featureTable field.
                            // QueryFeatureFields.LoadAll loads every attribute, and the dictionary
                            // copied below needs all of them.
                            _featureTable = await Common.GetServiceFeatureTableByName(tableName, MainMap);
                            var getFeatures = await _featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                            features = getFeatures.ToList();
                        }

                        if (features.Any())
                        {
                            foreach (Feature featureResult in features)
                            {
                                ListTitle = string.Empty;
                                featureAttributesHelper = new FeatureAttributesHelper();
                                // The attributes are copied into a new dictionary, so the row
                                // keeps its own set of entries rather than the feature's live
                                // collection.
                                Dictionary<string, object> featureAttributes = new Dictionary<string, object>(featureResult.Attributes);

                                featureAttributesHelper.FeatureAttributeDictionary = featureAttributes;
                                // A null GlobalId makes ToString throw, and the outer catch then
                                // ends the whole list. A null ObjectId becomes 0 through
                                // Convert.ToInt32.
                                featureAttributesHelper.GlobalID = featureResult.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                                featureAttributesHelper.ObjcetID = Convert.ToInt32(featureResult.GetAttributeValue(AppSetting.Field.ObjectId));
                                // The title is Name, then Description after a comma. For example,
                                // Name "Pond 4" with Description "north bank" gives "Pond 4, north
                                // bank". Description alone gives "north bank", and neither field
                                // gives an empty title.
                                if (featureResult.GetAttributeValue(AppSetting.Field.Name) != null)
                                {
                                    ListTitle = featureResult.GetAttributeValue(AppSetting.Field.Name).ToString();
                                }
                                if (featureResult.GetAttributeValue(AppSetting.Field.Description) != null)
                                {
                                    if (ListTitle == string.Empty)
                                    {
                                        ListTitle = featureResult.GetAttributeValue(AppSetting.Field.Description).ToString();
                                    }
                                    else
                                    {
                                        ListTitle = ListTitle + ", " + featureResult.GetAttributeValue(AppSetting.Field.Description).ToString();
                                    }
                                }
                                featureAttributesHelper.Title = ListTitle;
                                // The geometry type is matched by its enum name. Any other type,
                                // such as a multipoint, is still added to the list, but with no
                                // type code, icon or geometry.
                                if (featureResult.Geometry.GeometryType.ToString() == "Point")
                                {
                                    featureAttributesHelper.Type = "PT";
                                    featureAttributesHelper.ListIcon = "pt.png";
                                    featureAttributesHelper.FeatureGeometry = featureResult.Geometry;
                                    featureAttributesHelper.FeatureCenterPointGeometry = featureResult.Geometry;
                                }
                                else if (featureResult.Geometry.GeometryType.ToString() == "Polyline")
                                {
                                    featureAttributesHelper.Type = "LN";
                                    featureAttributesHelper.ListIcon = "line.png";
                                    featureAttributesHelper.FeatureGeometry = featureResult.Geometry;
                                    // The centre is the point on the line nearest to the centre
                                    // of the line's extent, so it always lies on the line.
                                    featureAttributesHelper.FeatureCenterPointGeometry = featureResult != null ? GeometryEngine.NearestCoordinate(featureResult.Geometry, featureResult.Geometry.Extent.GetCenter()).Coordinate : null;
                                }
                                else if (featureResult.Geometry.GeometryType.ToString() == "Polygon")
                                {
                                    featureAttributesHelper.Type = "PL";
                                    featureAttributesHelper.ListIcon = "pl.png";
                                    featureAttributesHelper.FeatureGeometry = featureResult.Geometry;
                                    // For a polygon the centre is the centre of its boundary's
                                    // extent. That box is the same as the polygon's own extent, so
                                    // for a concave or ring-shaped polygon the centre can fall
                                    // outside the shape.
                                    featureAttributesHelper.FeatureCenterPointGeometry = featureResult != null ? GeometryEngine.Boundary(featureResult.Geometry).Extent.GetCenter() : null;
                                }
                                objFeatureAttributesHelperList.Add(featureAttributesHelper);
                            }
                        }
                    }
                }
            }

            if (objFeatureAttributesHelperList.Count > 0)
            {
                // Rows are sorted by title with the default string comparer. Rows with neither a
                // name nor a description have an empty title and come first.
                objFeatureAttributesHelperList = objFeatureAttributesHelperList.OrderBy(x => x.Title).ToList();
                RecordActivityListView.ItemsSource = objFeatureAttributesHelperList;

                NoContentOverLay.IsVisible = false;
            }
            else
            {
                // When no row was found, the user is told so and the page is closed instead of
                // showing an empty list.
                await DisplayAlert("Info!", "Sites not found.", "OK");
                await Navigation.PopAsync();
            }
            recordActivityViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            recordActivityViewModel.IsBusy = false;
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Lists the rows of the table related to the named layer, not the layer's own features,
    /// limited to the current view. Along the way it records the relationship's key field in
    /// foreignKey.
    /// </summary>
    private async Task BindNonFieldseekerActivityList(string nonFieldseekerLayer)
    {
        try
        {
            var ListTitle = string.Empty;
            // Only the online branch reads this map. Offline, the table is looked up in
            // AppSetting.OfflineMapArea.
            Map MainMap = WebMapModel.Webmap;
            recordActivityViewModel.IsBusy = true;
            FeatureAttributesHelper featureAttributesHelper = null;
            List<FeatureAttributesHelper> objFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
            QueryParameters queryParams = new QueryParameters();
            queryParams.ReturnGeometry = true;
            queryParams.Geometry = Common.GetCurrentEnvelopeGeom(WebMapModel.WebMapView);
            queryParams.SpatialRelationship = SpatialRelationship.Intersects;
            List<Feature> features = new List<Feature>();
            if (AppSetting.IsOffline)
            {
                // Offline, every relationship in which this table is the origin sets foreignKey
                // and replaces features with a query on that related table. With several such
                // relationships only the last one's rows remain. With none, features stays empty
                // and the not-found alert follows.
                _geodatabaseTable = await Common.GetGeoDatabaseTableName(nonFieldseekerLayer, AppSetting.OfflineMapArea);

                foreach (RelationshipInfo item in _geodatabaseTable.LayerInfo.RelationshipInfos)
                {
                    if (item.Role == RelationshipRole.Origin)
                    {
                        foreignKey = item.KeyField;
                        var relatedTable = await Common.GetGeoDatabaseTableNameByID((int)item.RelatedTableId, AppSetting.OfflineMapArea, item.Name);
                        features = await Common.GetFeatureData(queryParams, relatedTable.TableName);
                    }
                }
            }
            else
            {
                // Online, the first related table is queried, and foreignKey comes from the first
                // relationship info, because the name match below always resolves to that first
                // entry.
                _featureTable = await Common.GetServiceFeatureTableByName(nonFieldseekerLayer, MainMap);
                var relatedTable = _featureTable.GetRelatedTables().FirstOrDefault();
                var relationshipInfo = _featureTable.LayerInfo.RelationshipInfos.FirstOrDefault(x => x.Name == _featureTable.LayerInfo.RelationshipInfos.First().Name);
                foreignKey = relationshipInfo.KeyField;
                // The related table is queried with the same envelope, intersection rule and full
                // field load that the site list uses.
                var getFeatures = await ((ServiceFeatureTable)relatedTable).QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                features = getFeatures.ToList();
            }
            if (features.Any())
            {
                objFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
                foreach (Feature featureResult in features)
                {
                    ListTitle = string.Empty;
                    featureAttributesHelper = new FeatureAttributesHelper();
                    Dictionary<string, object> featureAttributes = new Dictionary<string, object>(featureResult.Attributes);
                    // TableName and HasAttachment describe the named layer's table, not the
                    // related table the rows came from.
                    if (AppSetting.IsOffline)
                    {
                        featureAttributesHelper.TableName = _geodatabaseTable.DisplayName;
                        featureAttributesHelper.HasAttachment = _geodatabaseTable.HasAttachments;
                    }
                    else
                    {
                        featureAttributesHelper.TableName = _featureTable.DisplayName;
                        featureAttributesHelper.HasAttachment = _featureTable.HasAttachments;
                    }
                    featureAttributesHelper.FeatureAttributeDictionary = featureAttributes;
                    featureAttributesHelper.GlobalID = featureResult.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                    featureAttributesHelper.ObjcetID = Convert.ToInt32(featureResult.GetAttributeValue(AppSetting.Field.ObjectId));

                    // Here each field is checked for presence before it is read, because a related
                    // table need not have Name, Description or Comments fields. Comments is
                    // appended as a third part, for example "Trap 2, east, refilled".
                    if (featureResult.Attributes.ContainsKey(AppSetting.Field.Name) && featureResult.GetAttributeValue(AppSetting.Field.Name) != null)
                    {
                        ListTitle = featureResult.GetAttributeValue(AppSetting.Field.Name).ToString();
                    }
                    if (featureResult.Attributes.ContainsKey(AppSetting.Field.Description) && featureResult.GetAttributeValue(AppSetting.Field.Description) != null)
                    {
                        if (ListTitle == string.Empty)
                        {
                            ListTitle = featureResult.GetAttributeValue(AppSetting.Field.Description).ToString();
                        }
                        else
                        {
                            ListTitle = ListTitle + ", " + featureResult.GetAttributeValue(AppSetting.Field.Description).ToString();
                        }
                    }
                    if (featureResult.Attributes.ContainsKey(AppSetting.Field.Comments) && featureResult.GetAttributeValue(AppSetting.Field.Comments) != null)
                    {
                        if (ListTitle == string.Empty)
                        {
                            ListTitle = featureResult.GetAttributeValue(AppSetting.Field.Comments).ToString();
                        }
                        else
                        {
                            ListTitle = ListTitle + ", " + featureResult.GetAttributeValue(AppSetting.Field.Comments).ToString();
                        }
                    }
                    featureAttributesHelper.Title = ListTitle;
                    // Geometry types are compared by enum value here. Other types are still added,
                    // with only their ids, attributes and title set.
                    if (featureResult.Geometry.GeometryType == GeometryType.Point)
                    {
                        featureAttributesHelper.Type = "PT";
                        featureAttributesHelper.ListIcon = "pt.png";
                        featureAttributesHelper.FeatureGeometry = featureResult.Geometry;
                        featureAttributesHelper.FeatureCenterPointGeometry = featureResult.Geometry;
                    }
                    else if (featureResult.Geometry.GeometryType == GeometryType.Polyline)
                    {
                        featureAttributesHelper.Type = "LN";
                        featureAttributesHelper.ListIcon = "line.png";
                        featureAttributesHelper.FeatureGeometry = featureResult.Geometry;
                        featureAttributesHelper.FeatureCenterPointGeometry = featureResult != null ? GeometryEngine.NearestCoordinate(featureResult.Geometry, featureResult.Geometry.Extent.GetCenter()).Coordinate : null;
                    }
                    else if (featureResult.Geometry.GeometryType == GeometryType.Polygon)
                    {
                        featureAttributesHelper.Type = "PL";
                        featureAttributesHelper.ListIcon = "pl.png";
                        featureAttributesHelper.FeatureGeometry = featureResult.Geometry;
                        featureAttributesHelper.FeatureCenterPointGeometry = featureResult != null ? GeometryEngine.Boundary(featureResult.Geometry).Extent.GetCenter() : null;
                    }
                    objFeatureAttributesHelperList.Add(featureAttributesHelper);
                }
                if (objFeatureAttributesHelperList.Count > 0)
                {
                    objFeatureAttributesHelperList = objFeatureAttributesHelperList.OrderBy(x => x.Title).ToList();
                    RecordActivityListView.ItemsSource = objFeatureAttributesHelperList;

                    NoContentOverLay.IsVisible = false;
                }
            }

            else
            {
                // The alert names the layer that was asked for, for example "No Larvicide found"
                // for a layer called Larvicide.
                await DisplayAlert("Info!", "No " + nonFieldseekerLayer + " found", "OK");
                await Navigation.PopAsync();
            }
            recordActivityViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            recordActivityViewModel.IsBusy = false;
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Prepares the page for the location type it was opened with. For each known type it adds the
    /// header menu, starts that type's list load without awaiting it, clears the list, sets the
    /// title and hides the icon and the action button.
    /// </summary>
    void initAsync()
    {
        recordActivityViewModel.IsBusy = true;
        if (_newLocationType == NewLocationType.SampleLocation)
        {
            AddHeaderMenu();
            // The load is started without being awaited, so the page settings below run while the
            // query is still pending.
            BindSampleLocationList().NoAwait();
            RecordActivityListView.ItemsSource = null;
            recordActivityViewModel.TitleLableContent = "Sample Activity Sites";
            recordActivityViewModel.IsIconVisible = false;
            recordActivityViewModel.IsActionButtonVisible = false;
        }
        else if (_newLocationType == NewLocationType.TrapLocation)
        {
            AddHeaderMenu();
            RecordActivityListView.ItemsSource = null;
            recordActivityViewModel.TitleLableContent = "Trap Data Sites";
            recordActivityViewModel.IsIconVisible = false;
            recordActivityViewModel.IsActionButtonVisible = false;
            // The trap case starts its load only after the page settings are made, and then
            // returns at once.
            BindTrapLocationList().NoAwait();
            return;
        }
        else if (_newLocationType == NewLocationType.LandingCountLocation)
        {
            AddHeaderMenu();
            BindLandingCountLocationList().NoAwait();
            RecordActivityListView.ItemsSource = null;
            recordActivityViewModel.TitleLableContent = "Landing Count Sites";
            recordActivityViewModel.IsIconVisible = false;
            recordActivityViewModel.IsActionButtonVisible = false;
        }
        else if (_newLocationType == NewLocationType.RodentInspection)
        {
            // IsBusy was already raised at the top of the method, so this second assignment leaves
            // it unchanged.
            recordActivityViewModel.IsBusy = true;
            AddHeaderMenu();
            BindRodentInspectionLocationList().NoAwait();
            RecordActivityListView.ItemsSource = null;
            recordActivityViewModel.TitleLableContent = "Rodent Inspection";
            recordActivityViewModel.IsIconVisible = false;
            recordActivityViewModel.IsActionButtonVisible = false;
        }
    }
    /// <summary>
    /// Lists the landing count locations that intersect the current view. This method does not
    /// raise IsBusy itself; it relies on initAsync having done so, and it lowers the flag when it
    /// ends.
    /// </summary>
    private async Task BindLandingCountLocationList()
    {
        try
        {
            var ListTitle = string.Empty;
            // Only the online branch reads this map.
            Map MainMap = WebMapModel.Webmap;
            FeatureAttributesHelper featureAttributesHelper = null;
            List<FeatureAttributesHelper> objFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
            QueryParameters queryParams = new QueryParameters();
            queryParams.ReturnGeometry = true;
            queryParams.Geometry = Common.GetCurrentEnvelopeGeom(WebMapModel.WebMapView);
            queryParams.SpatialRelationship = SpatialRelationship.Intersects;
            List<Feature> features = new List<Feature>();
            if (AppSetting.IsOffline)
            {
                // Offline, the features are read by the configured landing count layer name, with
                // no visibility or name-splitting step as in the site list.
                features = await Common.GetFeatureData(queryParams, AppSetting.Layers.LandingCountLocation);
            }
            else
            {
                _featureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.LandingCountLocation, MainMap);
                var featureQueryResult = await _featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                features = featureQueryResult.ToList();
            }

            if (features.Any())
            {
                objFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
                foreach (Feature featureResult in features)
                {
                    ListTitle = string.Empty;
                    featureAttributesHelper = new FeatureAttributesHelper();
                    Dictionary<string, object> featureAttributes = new Dictionary<string, object>(featureResult.Attributes);

                    featureAttributesHelper.FeatureAttributeDictionary = featureAttributes;
                    featureAttributesHelper.GlobalID = featureResult.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                    featureAttributesHelper.ObjcetID = Convert.ToInt32(featureResult.GetAttributeValue(AppSetting.Field.ObjectId));
                    // Name and Description are checked for presence before they are read, and they
                    // join with a comma as in the other lists.
                    if (featureResult.Attributes.ContainsKey(AppSetting.Field.Name) && featureResult.GetAttributeValue(AppSetting.Field.Name) != null)
                    {
                        ListTitle = featureResult.GetAttributeValue(AppSetting.Field.Name).ToString();
                    }
                    if (featureResult.Attributes.ContainsKey(AppSetting.Field.Description) && featureResult.GetAttributeValue(AppSetting.Field.Description) != null)
                    {
                        if (ListTitle == string.Empty)
                        {
                            ListTitle = featureResult.GetAttributeValue(AppSetting.Field.Description).ToString();
                        }
                        else
                        {
                            ListTitle = ListTitle + ", " + featureResult.GetAttributeValue(AppSetting.Field.Description).ToString();
                        }
                    }
                    featureAttributesHelper.Title = ListTitle;
                    // Only points get a type code, an icon and geometry. A feature of any other
                    // type is still listed, with its title, ids and attributes only.
                    if (featureResult.Geometry.GeometryType.ToString() == "Point")
                    {
                        featureAttributesHelper.Type = "PT";
                        featureAttributesHelper.ListIcon = "pt.png";
                        featureAttributesHelper.FeatureGeometry = featureResult.Geometry;
                        featureAttributesHelper.FeatureCenterPointGeometry = featureResult.Geometry;
                    }
                    objFeatureAttributesHelperList.Add(featureAttributesHelper);
                }
                if (objFeatureAttributesHelperList.Count > 0)
                {
                    // The rows are sorted by title, and the overlay is hidden only after a list is
                    // bound.
                    objFeatureAttributesHelperList = objFeatureAttributesHelperList.OrderBy(x => x.Title).ToList();
                    RecordActivityListView.ItemsSource = objFeatureAttributesHelperList;

                    NoContentOverLay.IsVisible = false;
                }
            }

            else
            {
                // With no landing count locations in view, the user is told so and the page is
                // closed.
                await DisplayAlert("Info!", "No LandingCount Location found", "OK");
                await Navigation.PopAsync();
            }
            // Busy is cleared whether or not the list was bound.
            recordActivityViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            // Any failure is reported to crash tracking, clears the busy flag and shows the
            // exception's message.
            Crashes.TrackError(ex);
            recordActivityViewModel.IsBusy = false;
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
}
