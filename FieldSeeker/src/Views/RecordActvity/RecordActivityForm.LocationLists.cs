/*
 * Fills the record-activity page's list with sample, trap or rodent location features that
 * intersect the map's current visible envelope. Each method builds the same spatial query and
 * reads features from local data through Common.GetFeatureData when offline. When online it
 * queries the service feature table found by layer name in the web map and stores that table in
 * the shared _featureTable field. Each feature becomes a FeatureAttributesHelper with ids, a title
 * and, for points, geometry and an icon; the results are sorted by title and bound to
 * RecordActivityListView. An empty result alerts the user and pops the page, and IsBusy is cleared
 * on success, on the empty path and on failure.
 */
using FieldSeeker.ViewModels;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Models;
using FieldSeeker.Helpers;
using FieldSeekerMAUI.Helpers;
using Esri.ArcGISRuntime.Geometry;
using System.Drawing;
using System.Xml.Linq;
using System.Security.Policy;
using CommunityToolkit.Maui.Core;
using Map = Esri.ArcGISRuntime.Mapping.Map;
namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityForm : ContentPage
{
    private async Task BindSampleLocationList()
    {
        try
        {
            string ListTitle = string.Empty;
            Map MainWebMap = WebMapModel.Webmap;
            await Task.Delay(500);
            FeatureAttributesHelper ObjAttribute = null;
            List<FeatureAttributesHelper> lstAttribute = new List<FeatureAttributesHelper>();

            // No WhereClause is set, so only the spatial filter applies; Intersects also returns
            // features that lie partly outside the visible envelope.
            QueryParameters queryParams = new()
            {
                ReturnGeometry = true,
                Geometry = Common.GetCurrentEnvelopeGeom(WebMapModel.WebMapView),
                SpatialRelationship = SpatialRelationship.Intersects
            };

            List<Feature> lstSL = new List<Feature>();
            if (AppSetting.IsOffline)
            {
                lstSL = await Common.GetFeatureData(queryParams, AppSetting.Layers.SampleLocation);
            }
            else
            {
                // Online, the table is looked up by layer name in the web map and kept in
                // _featureTable, so after this call the field holds the sample location table
                // until another bind method replaces it.
                _featureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.SampleLocation, MainWebMap);
                // LoadAll brings every attribute, which matters because the whole attribute set is
                // copied into each list item below.
                var result = await _featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);

                string SlObjId = string.Empty;
                // The collection expression copies the query result into a List so it can be
                // checked with Any and enumerated like the offline list.
                lstSL = [.. result];
            }

            if (lstSL.Any())
            {
                lstAttribute = new List<FeatureAttributesHelper>();
                foreach (Feature item in lstSL)
                {
                    ListTitle = string.Empty;
                    ObjAttribute = new FeatureAttributesHelper();
                    // The item gets its own dictionary holding the same entries, so adding or
                    // removing keys on it does not change the feature's Attributes.
                    Dictionary<string, object> attributes = new Dictionary<string, object>(item.Attributes);
                    ObjAttribute.FeatureAttributeDictionary = attributes;
                    // A missing GlobalId throws on ToString and jumps to the catch, so no list is
                    // bound. For ObjectId, Convert.ToInt32 turns a null into 0.
                    ObjAttribute.GlobalID = item.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                    ObjAttribute.ObjcetID = Convert.ToInt32(item.GetAttributeValue(AppSetting.Field.ObjectId));

                    // Title rule: Name "Pond A" with Description "North edge" gives "Pond A, North
                    // edge"; only a Description gives "North edge"; neither gives an empty title.
                    // An empty Name also counts as empty, so Description then stands alone.
                    if (item.GetAttributeValue(AppSetting.Field.Name) != null)
                    {
                        ListTitle = item.GetAttributeValue(AppSetting.Field.Name).ToString();
                    }

                    if (item.GetAttributeValue(AppSetting.Field.Description) != null)
                    {
                        if (ListTitle == string.Empty)
                        {
                            ListTitle = item.GetAttributeValue(AppSetting.Field.Description).ToString();
                        }
                        else
                        {
                            ListTitle = ListTitle + ", " + item.GetAttributeValue(AppSetting.Field.Description).ToString();
                        }
                    }

                    // ListTitle is reset at the top of each loop pass, so a feature with neither
                    // field never inherits the previous feature's title.
                    ObjAttribute.Title = ListTitle;

                    // Only point geometries get Type, icon and geometry; features of other types
                    // are still added to the list with those properties left unset.
                    if (item.Geometry.GeometryType.ToString() == "Point")
                    {
                        ObjAttribute.Type = "PT";
                        ObjAttribute.ListIcon = "pt.png";
                        ObjAttribute.FeatureGeometry = item.Geometry;
                        // The center of the feature's extent is stored as the item's center point.
                        ObjAttribute.FeatureCenterPointGeometry = item != null ? item.Geometry.Extent.GetCenter() : null;
                    }
                    lstAttribute.Add(ObjAttribute);
                }
                
                if (lstAttribute.Count > 0)
                {
                    NoContentOverLay.IsVisible = false;

                    // OrderBy uses the default string comparison and is stable, so empty titles
                    // sort first and equal titles keep the query's order.
                    lstAttribute = lstAttribute.OrderBy(x => x.Title).ToList();
                    RecordActivityListView.ItemsSource = lstAttribute;
                }
                recordActivityViewModel.IsBusy = false;
            }
            else
            {
                // With nothing in the visible area, the user is told and the page is popped, so
                // the form is never shown with an empty list.
                await DisplayAlert("Info!", "No Sample Location found", "OK");
                await Navigation.PopAsync();
            }
            recordActivityViewModel.IsBusy = false;
        }
        catch (Exception err)
        {
            recordActivityViewModel.IsBusy = false;
            // The exception is reported to App Center as a handled error and its message is shown,
            // so the page stays open with whatever list it had before.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(err);
            Common.DisplayExceptionMessage(err.Message);
        }
    }

    private async Task BindTrapLocationList()
    {
        try
        {
            string ListTitle = string.Empty;
            Map MainWebMap = WebMapModel.Webmap;
            FeatureAttributesHelper ObjAttribute = null;
            List<FeatureAttributesHelper> lstAttribute = new List<FeatureAttributesHelper>();

            // Same query as the sample location list: geometry returned, filtered only by
            // intersection with the current view envelope.
            QueryParameters queryParams = new()
            {
                ReturnGeometry = true,
                Geometry = Common.GetCurrentEnvelopeGeom(WebMapModel.WebMapView),
                SpatialRelationship = SpatialRelationship.Intersects
            };
            List<Feature> lstTL = new List<Feature>();
            if (AppSetting.IsOffline)
            {
                lstTL = await Common.GetFeatureData(queryParams, AppSetting.Layers.TrapLocation);
            }
            else
            {
                // The trap location table replaces whatever table _featureTable held before.
                _featureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.TrapLocation, MainWebMap);
                var result = await _featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);

                string SlObjId = string.Empty;
                lstTL = [.. result];
            }

            if (lstTL.Any())
            {
                lstAttribute = new List<FeatureAttributesHelper>();
                foreach (Feature item in lstTL)
                {
                    // Titles follow the same Name-then-Description rule as the sample list, joined
                    // with a comma when both exist.
                    ListTitle = string.Empty;
                    ObjAttribute = new FeatureAttributesHelper();
                    Dictionary<string, object> attributes = new Dictionary<string, object>(item.Attributes);
                    ObjAttribute.FeatureAttributeDictionary = attributes;
                    ObjAttribute.GlobalID = item.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                    ObjAttribute.ObjcetID = Convert.ToInt32(item.GetAttributeValue(AppSetting.Field.ObjectId));

                    if (item.GetAttributeValue(AppSetting.Field.Name) != null)
                    {
                        ListTitle = item.GetAttributeValue(AppSetting.Field.Name).ToString();
                    }

                    if (item.GetAttributeValue(AppSetting.Field.Description) != null)
                    {
                        if (ListTitle == string.Empty)
                        {
                            ListTitle = item.GetAttributeValue(AppSetting.Field.Description).ToString();
                        }
                        else
                        {
                            ListTitle = ListTitle + ", " + item.GetAttributeValue(AppSetting.Field.Description).ToString();
                        }
                    }

                    ObjAttribute.Title = ListTitle;

                    if (item.Geometry.GeometryType.ToString() == "Point")
                    {
                        ObjAttribute.Type = "PT";
                        ObjAttribute.ListIcon = "pt.png";
                        ObjAttribute.FeatureGeometry = item.Geometry;
                        // For a point geometry the extent has no size, so its center is the point
                        // itself.
                        ObjAttribute.FeatureCenterPointGeometry = item != null ? item.Geometry.Extent.GetCenter() : null;
                    }
                    lstAttribute.Add(ObjAttribute);
                }
                if (lstAttribute.Count > 0)
                {
                    // Sorting happens before binding; the overlay is hidden after binding here,
                    // which has the same visible result as the sample list's order.
                    lstAttribute = lstAttribute.OrderBy(x => x.Title).ToList();
                    RecordActivityListView.ItemsSource = lstAttribute;
                    NoContentOverLay.IsVisible = false;
                }
            }
            else
            {
                // An empty trap query alerts and leaves the page; IsBusy is then cleared below
                // once the pop completes.
                await DisplayAlert("Info!", "No Trap Location found", "OK");
                await Navigation.PopAsync();
            }
            recordActivityViewModel.IsBusy = false;
        }
        catch (Exception err)
        {
            recordActivityViewModel.IsBusy = false;
            Microsoft.AppCenter.Crashes.Crashes.TrackError(err);
            Common.DisplayExceptionMessage(err.Message);
        }
    }

    private async Task BindRodentInspectionLocationList()
    {
        try
        {
            string ListTitle = string.Empty;
            
            Map MainWebMap = WebMapModel.Webmap;
            FeatureAttributesHelper ObjAttribute = null;
            List<FeatureAttributesHelper> lstAttribute = new List<FeatureAttributesHelper>();

            QueryParameters queryParams = new()
            {
                ReturnGeometry = true,
                WhereClause = "1=1",
                Geometry = Common.GetCurrentEnvelopeGeom(WebMapModel.WebMapView),
                SpatialRelationship = SpatialRelationship.Intersects
            };
            List<Feature> lstRL = new List<Feature>();
            if (AppSetting.IsOffline)
            {
                lstRL = await Common.GetFeatureData(queryParams, AppSetting.Layers.RodentLocation);
            }
            else
            {
                // The rodent location table now becomes the one held in _featureTable.
                _featureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.RodentLocation, MainWebMap);
                var result = await _featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);

                string SlObjId = string.Empty;
                lstRL = [.. result];
            }

            if (lstRL.Any())
            {

                lstAttribute = new List<FeatureAttributesHelper>();
                foreach (Feature item in lstRL)
                {
                    ObjAttribute = new FeatureAttributesHelper();
                    Dictionary<string, object> attributes = new Dictionary<string, object>(item.Attributes);
                    ObjAttribute.FeatureAttributeDictionary = attributes;
                    ObjAttribute.GlobalID = item.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                    ObjAttribute.ObjcetID = Convert.ToInt32(item.GetAttributeValue(AppSetting.Field.ObjectId));

                    // Rodent items take their title from LOCATIONNAME alone; both branches assign
                    // ListTitle, so it needs no reset at the start of each pass.
                    if (item.GetAttributeValue(AppSetting.Field.LOCATIONNAME) != null)
                    {
                        ListTitle = item.GetAttributeValue(AppSetting.Field.LOCATIONNAME).ToString();
                    }
                    else
                    {
                        // A missing LOCATIONNAME gives the fixed title "NOT AVAILABLE", which then
                        // sorts alphabetically among the real names.
                        ListTitle = "NOT AVAILABLE";
                    }

                    ObjAttribute.Title = ListTitle;

                    if (item.Geometry.GeometryType.ToString() == "Point")
                    {
                        ObjAttribute.Type = "PT";
                        ObjAttribute.ListIcon = "pt.png";
                        ObjAttribute.FeatureGeometry = item.Geometry;
                        ObjAttribute.FeatureCenterPointGeometry = item != null ? item.Geometry.Extent.GetCenter() : null;
                    }
                    lstAttribute.Add(ObjAttribute);
                }
                
                if (lstAttribute.Count > 0)
                {
                    // Items are sorted by title before binding, so "NOT AVAILABLE" entries land at
                    // their alphabetical position rather than at the end.
                    lstAttribute = lstAttribute.OrderBy(x => x.Title).ToList();
                    RecordActivityListView.ItemsSource = lstAttribute;
                    NoContentOverLay.IsVisible = false;
                }
            }
            else
            {
                // As with the other lists, an empty query ends in an alert and a pop rather than
                // an empty form.
                await DisplayAlert("Info!", "No Rodent Inspection found", "OK");
                await Navigation.PopAsync();
            }
            recordActivityViewModel.IsBusy = false;
        }
        catch (Exception err)
        {
            recordActivityViewModel.IsBusy = false;
            // Failures from the query, a missing GlobalId or the alert itself are reported to App
            // Center, and the message is shown to the user.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(err);
            Common.DisplayExceptionMessage(err.Message);
        }
    }
}
