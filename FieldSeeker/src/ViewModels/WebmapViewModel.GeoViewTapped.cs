/*
 * Turns a tap on the map into one of three outcomes: an attribute search while the filter panel is
 * open, a point added to the polygon being drawn, or, when no drawing mode is set, an identify
 * whose chosen feature opens a location form, a spray form, the storm drain symbology menu or the
 * route details panel. GeometryType decides between identify and drawing, and BottomMenuType
 * "MoveTo" adds a distance check measured from previousTapLocation, which every tap updates.
 * ObjAttributeValueDictionary carries the chosen feature's attributes, geometry, layer and
 * attachments to the page being opened, and the next tap reads it again to clear the map
 * selection. The Move To choices hand that same dictionary to the static FeaturesSubmitModel,
 * start a sketch and move GeometryType off None, so later taps stop identifying until GeometryType
 * is set back to None, as CancelClicked does.
 */
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Diagnostics;

using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Dispatching;

using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;

using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Maui;
using Esri.ArcGISRuntime.Mapping;

using ICSharpCode.SharpZipLib.Zip;

using FieldSeeker.ViewModels;
using FieldSeeker.Views;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Models;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Enums;

using FieldSeekerMAUI.Constants;

// MauiPopup for SelectSymbology and Select FeatureLayer
using MauiPopup;
using CommunityToolkit.Maui.Behaviors;

// AppCenter analytics and crashes
using Microsoft.AppCenter.Crashes;

using Microsoft.Maui.ApplicationModel;

using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace FieldSeeker.ViewModels
{
    public partial class WebmapViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
    {
        /// <summary>
        /// Handles a tap on the map. With no drawing mode active it identifies the features under
        /// the tap, lets the user pick one when several are found, and opens the form or action for
        /// that feature's layer. In a drawing mode it adds the tapped point to the polygon being
        /// drawn. Any exception is reported to App Center and clears the busy flag.
        /// </summary>
        private async Task OnGeoViewTappedCommand(GeoViewInputEventArgs e)
        {
            // The loader text is reset on every tap because the storm drain branches change it.
            this.LoaderLabelText = "Loading";
            // Holds the popup title with its placeholders filled from the tapped feature's
            // attributes. It stays empty unless a FieldSeeker layer with a popup definition and a
            // single identified element is opened, and it is read only by the alerts shown for the
            // treatment line and restricted area layers.
            string tempString = string.Empty;
            // Every early return inside this try either clears IsBusy on its own path or returns
            // after the flag was already cleared, because those returns skip the cleanup after the
            // layer routing that drops the locals and resets the busy flag.
            try
            {
                // The attribute search runs when offline or when SearchOriginalSymbol is off, and
                // only while the filter panel is visible.
                if (AppSetting.IsOffline || !AppSetting.SearchOriginalSymbol)
                {
                    // FilterFrame is a view element read directly from the view model. While it is
                    // hidden no attribute search runs, and the tap goes on to the MoveTo check and
                    // then to the identify or drawing branch, just as when the search setting is
                    // off.
                    if (this.FilterFrame.IsVisible)
                    {
                        // A usable search layer is any non-empty name other than the "Select
                        // Layer" placeholder, and the geometry kind passed as the third argument
                        // is picked from substrings of that name. For example "TrapLocation" goes
                        // to the point search, while "BarrierSprayRoute" matches no point
                        // substring and goes to the line search.
                        if (!string.IsNullOrEmpty(AppSetting.SearchLayerName) && AppSetting.SearchLayerName != "Select Layer")
                        {
                            // Routing is by substring and the first match wins. A name that
                            // contains both "Service" and "Line" goes to the point search because
                            // the point test runs first. These search calls are not awaited, so
                            // they run alongside the identify below.
                            if (AppSetting.SearchLayerName.Contains("PointLocation") || AppSetting.SearchLayerName.Contains("TrapLocation") || AppSetting.SearchLayerName.Contains("Sample") || AppSetting.SearchLayerName.Contains("LandingCountLocation") || AppSetting.SearchLayerName.Contains("StormDrain") || AppSetting.SearchLayerName.Contains("Service"))
                            {
                                this.SearchResultLine(e.Location, AppSetting.SearchLayerName, "Point");
                            }
                            else if (AppSetting.SearchLayerName.Contains("Barrier") || AppSetting.SearchLayerName.Contains("Polyline") || AppSetting.SearchLayerName.Contains("Line") || AppSetting.SearchLayerName.Contains("Wet"))
                            {
                                // Names containing Barrier, Polyline, Line or Wet, and none of the
                                // point substrings, search with the line kind. For example
                                // "LineLocation" lands here, because it contains "Line" but not
                                // "PointLocation" or "Service".
                                this.SearchResultLine(e.Location, AppSetting.SearchLayerName, "Line");
                            }
                            else if (AppSetting.SearchLayerName.Contains("Polygon"))
                            {
                                // Names containing "Polygon" and none of the point or line
                                // substrings use GetSearchGeometryAsync instead of the line
                                // search. For example "PolygonLocation" lands here, while
                                // "ProposedTreatmentArea" contains none of the tested substrings
                                // and falls to the activity search.
                                this.GetSearchGeometryAsync(e.Location, AppSetting.SearchLayerName, "Polygon");
                            }
                            else
                            {
                                // Every real layer name that matched none of the substrings above
                                // ends here and is searched with SearchActivityResult and the
                                // point kind.
                                this.SearchActivityResult(e.Location, AppSetting.SearchLayerName, "Point");
                            }
                        }
                        else
                        {
                            // An empty name or the "Select Layer" placeholder still runs the line
                            // search, with that name passed through unchanged.
                            this.SearchResultLine(e.Location, AppSetting.SearchLayerName, "Line");
                        }
                    }
                }

                // The literal "MoveTo" is the name that
                // AppConstant.BottomMenuType.MoveTo.ToString() yields, and the Move To choices
                // further down assign exactly that value, so this check runs on the taps that
                // follow such a choice.
                if (this.BottomMenuType == "MoveTo")
                {
                    // endPoint and previousTapLocation both come straight from event locations,
                    // before the projection below, so the geodetic distance is measured between
                    // two points in the same spatial reference.
                    var endPoint = e.Location;
                    // Geodesic distance in feet between the previous tap and this one. For
                    // example, with a limit of 100 and a tap 150 feet away, the alert shows "The
                    // distance is 150." The alert only informs; the move is not cancelled here.
                    var endPointDistance = GeometryEngine.DistanceGeodetic(
                        this.previousTapLocation,
                        endPoint,
                        LinearUnits.Feet,
                        AngularUnits.Degrees,
                        GeodeticCurveType.Geodesic
                        ).Distance;
                    // Warn when the move exceeds the allowed distance for the layer
                    if ((this.layerName == "ServiceRequest" && endPointDistance > AppSetting.ServiceRequestMoveToLimit) ||
                        (this.layerName == "StormDrain" && endPointDistance > AppSetting.StormDrainMoveToLimit))
                    {
                        // The distance is printed in the current culture's default double format
                        // with no unit, so a move of 150.25 feet reads "The distance is 150.25.".
                        // The alert is awaited, so the rest of the tap waits until OK is pressed.
                        await Application.Current.MainPage.DisplayAlert("Info!", "The distance is " + endPointDistance + ".", "OK");
                    }
                }

                // previousTapLocation is updated on every tap, and only after the MoveTo check above, so that
                // check always measures from the previous tap. In MoveTo mode the previous tap is
                // the one that picked the feature, not the feature's own geometry.
                previousTapLocation = e.Location;
                // Convert the tapped position to a map point
                var mapPoint = e.Location;
                // Project the map point to the map's spatial reference.
                mapPoint = (MapPoint)GeometryEngine.Project(e.Location, FieldSeeker.Models.WebMapModel.Webmap.SpatialReference);

                // In a drawing mode the previously selected feature is cleared before the tap is
                // used.
                if (GeometryType != null && GeometryType != AppConstant.GeomType.None.ToString())
                {
                    // The dictionary is the one built by the last identify tap. In drawing mode
                    // only its layer entry is read, to remove that layer's highlight, and the
                    // dictionary itself is left in place.
                    if (this.ObjAttributeValueDictionary != null && this.ObjAttributeValueDictionary.ContainsKey("SelectedFeatureLayer"))
                    {
                        // The as cast gives null when the entry holds something other than a
                        // FeatureLayer, and the clear is then skipped instead of throwing.
                        var selectedFeatureLayer = this.ObjAttributeValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
                        if (selectedFeatureLayer != null)
                        {
                            selectedFeatureLayer.ClearSelection();
                        }
                    }
                }

                // A null GeometryType counts as None, so the identify runs when no drawing mode
                // was ever set. Any other value, including the Move To update types set further
                // down, goes to the drawing branch at the end.
                if (GeometryType == AppConstant.GeomType.None.ToString() || GeometryType == null)
                {
                    // IsBusy stays true through the identify, the selection sheet and the
                    // attachment loading, and each exit below clears it, either directly or
                    // through the final cleanup.
                    this.IsBusy = true;
                    // Identify tolerance, in device-independent pixels around the tap. The third
                    // argument is false, so features are returned, not only popups.
                    double tolerance = 5;
                    // Stays null when the identify times out or throws, and the empty check below
                    // treats that the same as tapping empty map.
                    IReadOnlyList<IdentifyLayerResult> featureLayerList = null;
                    try
                    {
                        // Identify works on the screen position of the tap, while the search,
                        // MoveTo and drawing code use the map location; both come from the same
                        // event.
                        var tappedPoint = e.Position;
                        // A new token source is created on each tap, so one tap's identify never
                        // cancels another tap's.
                        var cancellationTokenSource = new CancellationTokenSource();
                        // Both identify attempts share this one 10-second budget. A timeout or
                        // failure is only logged, and the tap then ends at the empty check below.
                        cancellationTokenSource.CancelAfter(10000);
                        featureLayerList = await WebmapViewModel.WebMapView.IdentifyLayersAsync(tappedPoint, tolerance, false, cancellationTokenSource.Token);
                        if (featureLayerList == null)
                        {
                            // A null result is retried once with the same token.
                            featureLayerList = await WebmapViewModel.WebMapView.IdentifyLayersAsync(tappedPoint, tolerance, false, cancellationTokenSource.Token);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The failure is written to the console only, not to App Center as in the
                        // outer catch. The flow then reaches the empty check with whatever was
                        // stored, which is null when no identify attempt completed.
                        Console.WriteLine(ex.ToString());
                    }
                    // Nothing was identified, so the busy flag is cleared and the current
                    // selection is left as it is.
                    if (featureLayerList == null || featureLayerList.Count == 0)
                    {
                        this.IsBusy = false;
                        return;
                    }
                    // Entries are added in identify order, one for each layer that passes the
                    // filters below, so the selection sheet lists layers in the order the identify
                    // returned them.
                    var featureLayerLists = new List<KeyValuePair<string, string>>();
                    // The field each listed layer's features are keyed by.
                    var globalIdFields = new Dictionary<IdentifyLayerResult, string>();

                    // Results whose LayerContent is not a FeatureLayer, such as a group layer,
                    // fail the cast and are not listed, and their sublayer results are not
                    // examined.
                    foreach (var obj in featureLayerList)
                    {
                        var layer = obj.LayerContent as FeatureLayer;
                        // Only layers with popups enabled are listed, and the zone layers are
                        // never offered.
                        if (layer != null && layer.IsPopupEnabled && layer.FeatureTable.TableName != AppSetting.Layers.Zones && layer.FeatureTable.TableName != AppSetting.Layers.Zones2)
                        {
                            // While a storm drain treatment is in progress only storm drain
                            // features are offered.
                            if (isStormDrainTreatmentInProgress && layer.FeatureTable.TableName != AppSetting.Layers.StormDrain)
                            {
                                // A skipped layer gets neither a label nor a key field, so it can
                                // never be chosen later in this tap.
                                continue;
                            }

                            // The label begins with the layer's display name from LayerContent,
                            // which is not necessarily the name used for routing further down.
                            string featureLayerName = obj.LayerContent.Name;
                            // Only the first feature identified in each layer is listed and used.
                            if (obj.GeoElements[0].Attributes.ContainsKey(AppSetting.Field.Name))
                            {
                                // A present but null Name leaves the label as the bare layer name.
                                // For example a feature named T-7 in a layer shown as TrapLocation
                                // is listed as "TrapLocation: T-7", and with a null name simply as
                                // "TrapLocation".
                                if (obj.GeoElements[0].Attributes[AppSetting.Field.Name] != null)
                                {
                                    featureLayerName = featureLayerName + ": " + obj.GeoElements[0].Attributes[AppSetting.Field.Name];
                                }
                            }

                            // The key field starts as the configured GlobalID field name and is
                            // replaced only when the first feature's attributes lack that field.
                            var globalIdField = AppSetting.Field.GlobalId;
                            if (!obj.GeoElements[0].Attributes.ContainsKey(globalIdField))
                            {
                                foreach (var field in layer.FeatureTable.Fields)
                                {
                                    // FieldType is an enum, so its ToString gives the member name,
                                    // and "OID" matches the object id field type.
                                    if (field.FieldType.ToString() == "OID")
                                    {
                                        // Only this layer is keyed by the OID field found here;
                                        // the shared field name is left as configured. The loop
                                        // stops at the first OID field.
                                        globalIdField = field.Name;
                                        break;
                                    }
                                }

                                // If there is no OBJECTID field in fieldcollection then we assign GlobalId to the globalIdField
                                if (!obj.GeoElements[0].Attributes.ContainsKey(globalIdField))
                                {
                                    // If the feature has neither the configured field, nor the OID
                                    // field found above, nor "GlobalID" among its attributes,
                                    // building the key below throws KeyNotFoundException and the
                                    // tap ends in the outer catch.
                                    globalIdField = "GlobalID";
                                }
                            }
                            // Keyed by the result object, so each later lookup reads the key field
                            // chosen for that result's own layer rather than one shared field
                            // name.
                            globalIdFields[obj] = globalIdField;

                            // The key is the feature's GlobalID or object id as text. The value is
                            // the label shown in the selection sheet: the layer name, plus ": "
                            // and the Name attribute when that attribute is not null.
                            featureLayerLists.Add(new KeyValuePair<string, string>(obj.GeoElements[0].Attributes[globalIdField].ToString(), featureLayerName));
                        }
                    }

                    // Every identified layer was filtered out, so there is nothing to open.
                    if (featureLayerLists.Count == 0)
                    {
                        this.IsBusy = false;
                        return;
                    }

                    // If no result matches the chosen key, FirstOrDefault leaves this null and
                    // reading LayerContent further down throws into the outer catch.
                    IdentifyLayerResult layerResult = null;
                    // With one candidate, no selection sheet is shown.
                    if (featureLayerLists.Count == 1)
                    {
                        // With exactly one candidate its key is used directly, so this path skips
                        // both the sheet and the service request point location lookup, and the
                        // point location values kept in AppSetting by an earlier tap are left as
                        // they were.
                        var selectedObject = featureLayerLists[0];
                        var selectedKey = selectedObject.Key;
                        // Matches by each listed layer's own key text. If another listed layer has
                        // a feature with the same key, the first result in identify order wins.
                        layerResult = featureLayerList.Where(x => globalIdFields.TryGetValue(x, out var idField) && x.GeoElements[0].Attributes[idField].ToString() == selectedKey).FirstOrDefault();
                    }
                    else
                    {
                        // The sheet shows only the labels and returns the chosen label's text, so
                        // the matching key is found again by comparing labels, not by position in
                        // the list.
                        var selectedFeature = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet(@"Select a feature", "Cancel", null, featureLayerLists.Select(x => x.Value).ToArray());
                        // The sheet returns null when dismissed, and that is treated the same as
                        // Cancel.
                        if (selectedFeature == "Cancel" || selectedFeature == null)
                        {
                            this.IsBusy = false;
                            return;
                        }
                        // Taken only when the chosen entry is exactly "ServiceRequest", meaning
                        // the service request's label had no name value appended. The point
                        // location found at the request's geometry is kept in AppSetting for the
                        // form; when none is found those settings are cleared.
                        if (selectedFeature == "ServiceRequest" && AppSetting.EnterPriseLogin)
                        {
                            // The entry whose label equals AppSetting.Layers.ServiceRequest is the
                            // service request listed without a name suffix, and its key then finds
                            // the identify result for that request.
                            var selectedObject = featureLayerLists.Where(x => x.Value == AppSetting.Layers.ServiceRequest).FirstOrDefault();
                            var serviceRequestKey = selectedObject.Key;
                            var layerResult1 = featureLayerList.Where(x => globalIdFields.TryGetValue(x, out var idField) && x.GeoElements[0].Attributes[idField].ToString() == serviceRequestKey).FirstOrDefault();
                            // Only Geometry is set on these parameters, so the point locations are
                            // selected by their spatial relation to the service request's
                            // geometry, with no attribute filter.
                            var queryParams = new QueryParameters();
                            List<Feature> oidFeatureList = new List<Feature>();
                            var feature = layerResult1.GeoElements[0] as Feature;
                            queryParams.Geometry = feature.Geometry;
                            // The point location table is fetched by layer name from MainMap, and
                            // the query below loads all fields, so the kept feature carries every
                            // attribute.
                            var pointLocation = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(AppSetting.Layers.PointLocation, this.MainMap);
                            var queryResults = await pointLocation.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                            oidFeatureList = queryResults.ToList();
                            if (oidFeatureList.Any())
                            {
                                // Only the first matching point location is kept, together with
                                // its feature layer and the marker text "ServiceRequest" in
                                // locationSR.
                                AppSetting.locationSR = "ServiceRequest";
                                AppSetting.pointSymbFeature = oidFeatureList[0];
                                AppSetting.pointSymbFeatureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.PointLocation, MainMap);
                            }
                            else
                            {
                                AppSetting.pointSymbFeatureLayer = null;
                                AppSetting.pointSymbFeature = null;
                            }
                            queryParams = null;
                        }
                        else
                        {
                            // Any other choice clears the point location kept from an earlier
                            // service request.
                            AppSetting.pointSymbFeatureLayer = null;
                            AppSetting.pointSymbFeature = null;
                        }
                        // When two entries show the same text, the first one in the list is taken.
                        var selectedObject2 = featureLayerLists.Where(x => x.Value == selectedFeature).FirstOrDefault();
                        var selectedKey = selectedObject2.Key;
                        layerResult = featureLayerList.Where(x => globalIdFields.TryGetValue(x, out var idField) && x.GeoElements[0].Attributes[idField].ToString() == selectedKey).FirstOrDefault();
                    }

                    // A layer that is not a feature layer ends the tap here.
                    var selectedFeatureLayer = layerResult.LayerContent as FeatureLayer;
                    if (selectedFeatureLayer == null)
                    {
                        IsBusy = false;
                        return;
                    }
                    // The routing name comes from this helper for the chosen feature layer, not
                    // from the label shown in the sheet, and it may still carry the prefix that
                    // the splitter handling below removes.
                    var layerName = FieldSeekerMAUI.Helpers.Common.GetLayerNameFromFeatureLayer(selectedFeatureLayer, this.MainMap);
                    // Clears the selection made by the previous tap. With no earlier dictionary,
                    // the restricted-area selection held in tempLayer is cleared instead.
                    if (this.ObjAttributeValueDictionary != null)
                    {
                        if (this.ObjAttributeValueDictionary.ContainsKey("SelectedFeatureLayer"))
                        {
                            var previousFeatureLayer = this.ObjAttributeValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
                            if (previousFeatureLayer != null)
                            {
                                previousFeatureLayer.ClearSelection();
                            }
                        }
                    }
                    else
                    {
                        // restrictedAreaSelectedFeature and tempLayer must both be set for that
                        // earlier selection to be cleared.
                        if (this.restrictedAreaSelectedFeature != null && this.tempLayer != null)
                        {
                            this.tempLayer.ClearSelection();
                        }
                    }

                    // this.layerName keeps the name before trimming and splitting. The MoveTo
                    // distance check and the attachment capability lookup in the storm drain menu
                    // both read this untrimmed value, while the local copy below is the one
                    // matched against the layer lists.
                    this.layerName = layerName;
                    // Zone layers are checked again by resolved name, and they end the tap with
                    // nothing opened. this.layerName has already been set at this point.
                    if (layerName == AppSetting.Layers.Zones || layerName == AppSetting.Layers.Zones2)
                    {
                        this.IsBusy = false;
                        return;
                    }
                    // A null or empty name skips all routing below and goes straight to the
                    // cleanup that clears the busy flag, so the tap opens nothing.
                    if (layerName != null && layerName != String.Empty && layerName != "")
                    {
                        // With the splitter set to 'N' the name is only trimmed; any other setting
                        // splits on hyphens as described below.
                        if (AppSetting.LayerNameSplitter == 'N')
                        {
                            layerName = layerName.Trim().ToString();
                        }
                        else
                        {
                            // With the splitter on, the name is expected as "prefix - name" and
                            // the part after the first hyphen is used. For example "District -
                            // TrapLocation" gives "TrapLocation". A name with no hyphen throws and
                            // ends in the outer catch.
                            layerName = layerName.Split('-')[1].Trim();
                        }

                        // for all layers
                        if (layerName == AppSetting.Layers.PointLocation || layerName == AppSetting.Layers.LineLocation ||
                            layerName == AppSetting.Layers.PolygonLocation || layerName == AppSetting.Layers.ServiceRequest ||
                            layerName == AppSetting.Layers.ProposedTreatmentArea || layerName == AppSetting.Layers.TrapLocation ||
                            layerName == AppSetting.Layers.LandingCountLocation || layerName == AppSetting.Layers.SampleLocation ||
                            layerName == AppSetting.Layers.StormDrain || layerName == AppSetting.Layers.BarrierSpray ||
                            layerName == AppSetting.Layers.TreatmentArea || layerName == AppSetting.Layers.RestrictedArea ||
                            layerName == AppSetting.Layers.ULVSprayRoute || layerName == AppSetting.Layers.BarrierSprayRoute ||
                            layerName == AppSetting.Layers.RodentLocation)
                        {
                            // Placeholder names found in the popup title are collected here and
                            // later filled from the feature's attributes to build the title text.
                            // The condition above lists the FieldSeeker layers; any other
                            // non-empty name takes the generic branch further down, which opens
                            // the non-FieldSeeker page.
                            List<string> jsonParamList = new List<string>();
                            // A listed layer without a popup definition falls to the branch after
                            // this block, which shows an alert and ends the tap.
                            if (selectedFeatureLayer != null && selectedFeatureLayer.PopupDefinition != null)
                            {
                                var title = selectedFeatureLayer.PopupDefinition.Title;
                                // The lazy quantifier makes each placeholder its own match. For
                                // example "{NAME} ({ZONE})" yields "{NAME}" and "{ZONE}" rather
                                // than one match running from the first brace to the last.
                                string pattern = @"\{(.*?)\}";
                                foreach (Match match in Regex.Matches(title, pattern))
                                {
                                    // Turns each title placeholder into the attribute name to
                                    // read. Every run of characters other than letters, digits and
                                    // underscore becomes one space, and the ends are trimmed. For
                                    // example "{NAME}" gives "NAME" and "{site.zone}" gives "site
                                    // zone".
                                    var jsonParams = Regex.Replace(match.Value, "[^0-9a-zA-Z_]+", " ").Trim();
                                    // A placeholder that appears twice in the title is added
                                    // twice; the second pass finds nothing left to replace, so the
                                    // duplicate changes nothing.
                                    jsonParamList.Add(jsonParams);
                                }

                                // A single identified element is required. With more than one, the
                                // tap ends without opening anything.
                                if (layerResult.GeoElements.Count == 1)
                                {
                                    // The element is read through the Feature type so its
                                    // attribute values can be fetched by name below.
                                    var feature = layerResult.GeoElements[0] as Feature;
                                    // Braces, dots and hyphens in the title become spaces, so the
                                    // placeholder names stand bare for the replacement below. For
                                    // example, title "Trap {NAME}" with NAME "A12" ends as "Trap
                                    // A12 ".
                                    var popUpString = Regex.Replace(title, "[{}.-]+", " ");

                                    // Placeholders are replaced in the order they appear in the
                                    // title. Because each replacement works on the whole text, a
                                    // value that contains a later placeholder's name has that part
                                    // replaced as well.
                                    foreach (var item in jsonParamList)
                                    {
                                        // A missing or null attribute is written into the title as
                                        // an empty string.
                                        var value = feature.GetAttributeValue(item) != null ? feature.GetAttributeValue(item).ToString() : "";
                                        if (popUpString.Contains(item))
                                        {
                                            // string.Replace swaps every occurrence of the name,
                                            // including title text outside the placeholders that
                                            // happens to match it.
                                            popUpString = popUpString.Replace(item, value);
                                        }
                                    }
                                    // The finished title is kept in tempString for the alerts that
                                    // show it.
                                    tempString = popUpString;

                                    // Quick storm drain mode: with a StormDrainType chosen and the
                                    // map selection menu off, a tapped storm drain is updated
                                    // directly and no form opens. A feature whose object id is
                                    // null is passed over.
                                    if (layerName == AppSetting.Layers.StormDrain && !string.IsNullOrEmpty(StormDrainType) && !IsStromDrainTreatFromMapSelected)
                                    {
                                        if (feature.GetAttributeValue(AppSetting.Field.ObjectId) != null)
                                        {
                                            // With Compositetype set, the same storm drain is
                                            // updated twice, once with each of the two product
                                            // data lists kept in AppSetting.
                                            if (this.Compositetype == true)
                                            {
                                                FieldSeeker.Models.ActivityStromDrainInformation.ActivityStromDrainInformationList = AppSetting.firstProductData;
                                            }
                                            // In composite mode the first product's data is set
                                            // before the first update and the second product's
                                            // before the second. The counters and the message
                                            // follow the first update's result only; the second
                                            // update's result is not checked.
                                            if (await this.UpdateStromDrainFromMapCLick(feature))
                                            {
                                                if (this.Compositetype == true)
                                                {
                                                    FieldSeeker.Models.ActivityStromDrainInformation.ActivityStromDrainInformationList = AppSetting.secondProductData;
                                                    await this.UpdateStromDrainFromMapCLick(feature);
                                                }

                                                // StormDrainType decides which counter rises and
                                                // what the alert says. For a type other than
                                                // "Treatment" or "Dry" only the visit counter rises,
                                                // and StormDrainMsg keeps its earlier text.
                                                if (this.StormDrainType == "Treatment")
                                                {
                                                    AppSetting.TotlaStromDrainTreated += 1;
                                                    this.StormDrainMsg = "Treated";
                                                }
                                                else if (this.StormDrainType == "Dry")
                                                {
                                                    AppSetting.TotalMarkedStromDrain += 1;
                                                    this.StormDrainMsg = "dry";
                                                }
                                                AppSetting.TotalVisitStromdrain += 1;
                                                await Application.Current.MainPage.DisplayAlert("Info!", "One storm drain updated as " + this.StormDrainMsg + " successfully.", "OK");
                                            }
                                            // The busy flag and loader text are reset whether or
                                            // not the update succeeded. No form opens, and the tap
                                            // then falls through to the final cleanup.
                                            this.IsBusy = false;
                                            this.LoaderLabelText = "Loading";
                                        }
                                    }
                                    else if (layerName == AppSetting.Layers.TreatmentLine)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", tempString, "OK");
                                        this.IsBusy = false;
                                        return;
                                    }
                                    else
                                    {
                                        // The busy flag stays up while the feature and its
                                        // attachments load; the cases below or the final cleanup
                                        // clear it.
                                        this.IsBusy = true;
                                        // The cast throws InvalidCastException when the element is
                                        // not an ArcGISFeature, and the tap then ends in the outer
                                        // catch.
                                        var popUpfeature = (ArcGISFeature)feature;
                                        // Loading fills in every attribute, since identify can
                                        // return features with only some of their fields, so the
                                        // copies made below hold the full record.
                                        await popUpfeature.LoadAsync();
                                        // The selection highlights the feature on the map until a
                                        // later tap clears it through the SelectedFeatureLayer
                                        // entry of the dictionary.
                                        selectedFeatureLayer.SelectFeature(popUpfeature);
                                        // The attachment list request starts here and its Result
                                        // is read by the loop below, which waits until the list is
                                        // available.
                                        var fileStreamList = popUpfeature.GetAttachmentsAsync();
                                        // Attachment names map to in-memory copies of the
                                        // supported attachments; attachments of any other content
                                        // type are left out.
                                        Dictionary<string, MemoryStream> imageMemoryStreamList = new Dictionary<string, MemoryStream>();
                                        // Retriving the Memory Stream from the featur attachement (Image) 
                                        foreach (var attachmentFile in fileStreamList.Result)
                                        {
                                            // Contains is case-sensitive, which is why both
                                            // "application/pdf" and "application/PDF" are listed.
                                            // "image/" and "text/" accept every subtype.
                                            if (attachmentFile.ContentType.Contains("image/") || attachmentFile.ContentType.Contains("application/octet-stream") || attachmentFile.ContentType.Contains("application/msword") || attachmentFile.ContentType.Contains("application/pdf") || attachmentFile.ContentType.Contains("application/PDF") || attachmentFile.ContentType.Contains("application/vnd.ms-excel") || attachmentFile.ContentType.Contains("text/") || attachmentFile.ContentType.Contains("video/mp4") || attachmentFile.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") || attachmentFile.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                                            {
                                                // The using declaration closes each downloaded
                                                // stream at the end of its iteration, after its data
                                                // has been copied.
                                                using var fileStream = await attachmentFile.GetDataAsync();
                                                // Attachments are keyed by file name; when two share
                                                // a name, only the first is kept.
                                                if (!imageMemoryStreamList.ContainsKey(attachmentFile.Name))
                                                {
                                                    // The data is copied into a new MemoryStream that
                                                    // stays open for the form.
                                                    imageMemoryStreamList.Add(attachmentFile.Name, await FieldSeekerMAUI.Helpers.Common.CopyToMemoryStream(fileStream));
                                                }
                                            }
                                        }
                                        // Each layer is matched under two spellings, the plain
                                        // name and a name with a "fieldseekerservice_" prefix. The
                                        // match is case-sensitive, and a name that passed the
                                        // layer list above but fits no case falls to default and
                                        // opens nothing.
                                        switch (layerName)
                                        {
                                            // The location cases share one pattern: copy the
                                            // attributes, add the geometry, mode, layer, loaded
                                            // feature and attachment entries, clear the busy flag
                                            // and push AddNewLocation. They differ only in the
                                            // NewLocationType passed to the page.
                                            case "PointLocation":
                                            case "fieldseekerservice_pointlocation":
                                                {
                                                    // The feature's attributes are copied, so the extra
                                                    // keys below do not touch the feature. Add throws if
                                                    // an attribute already uses one of these key names,
                                                    // which ends in the outer catch.
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    // In this identify branch GeometryType is None or
                                                    // null, so FeaturesType records that no drawing mode
                                                    // was active when the feature was opened.
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    // A later tap reads this entry to clear the
                                                    // selection, and the Move To handoff reads it back
                                                    // for FeaturesSubmitModel.
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    // The attachment copies reach the page under this
                                                    // key; the local reference is dropped after the
                                                    // switch, but the dictionary still holds the
                                                    // streams.
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    this.IsBusy = false;
                                                    // The page receives the same dictionary instance the
                                                    // view model keeps in ObjAttributeValueDictionary,
                                                    // not a copy of it.
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.PointLocation));
                                                    break;
                                                }
                                            case "RodentLocation":
                                            case "fieldseekerservice_rodentlocation":
                                                {
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    this.IsBusy = false;
                                                    // Rodent locations open the same form as point
                                                    // locations, with the rodent location type.
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.RodentLocation));
                                                    break;
                                                }
                                            case "LineLocation":
                                            case "fieldseekerservice_linelocation":
                                                {
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    this.IsBusy = false;
                                                    // Line locations open the shared form with the line
                                                    // location type.
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.LineLocation));
                                                    break;
                                                }
                                            case "PolygonLocation":
                                            case "fieldseekerservice_polygonlocation":
                                                {
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    this.IsBusy = false;
                                                    // Polygon locations open the shared form with the
                                                    // polygon location type.
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.PolygonLocation));
                                                    break;
                                                }
                                            case "ProposedTreatmentArea":
                                            case "fieldseekerservice_proposedtreatmentarea":
                                                {
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    // Only this case adds IsPTANearBy, set to false, to
                                                    // the dictionary.
                                                    this.ObjAttributeValueDictionary.Add("IsPTANearBy", false);

                                                    this.IsBusy = false;

                                                    // Proposed treatment areas open the shared form as a
                                                    // PTA location.
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.PTALocation));
                                                    break;
                                                }
                                            case "ServiceRequest":
                                            case "fieldseekerservice_servicerequest":
                                                {
                                                    // A service request without attributes opens
                                                    // nothing.
                                                    if (feature.Attributes == null)
                                                    {
                                                        // Breaking here still runs the cleanup after the
                                                        // switch, which clears the busy flag.
                                                        break;
                                                    }
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    // The object id and GlobalID are added under the
                                                    // configured field names, read through
                                                    // GetAttributeValue, only when the attribute set
                                                    // lacks them.
                                                    if (!feature.Attributes.ContainsKey(AppSetting.Field.ObjectId))
                                                    {
                                                        // GetAttributeValue may return null, and that null
                                                        // is then stored as the entry's value.
                                                        this.ObjAttributeValueDictionary.Add(AppSetting.Field.ObjectId, feature.GetAttributeValue(AppSetting.Field.ObjectId));
                                                    }
                                                    if (!feature.Attributes.ContainsKey(AppSetting.Field.GlobalId))
                                                    {
                                                        this.ObjAttributeValueDictionary.Add(AppSetting.Field.GlobalId, feature.GetAttributeValue(AppSetting.Field.GlobalId));
                                                    }
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    if (!this.ObjAttributeValueDictionary.ContainsKey(AppSetting.Field.LASTMODDATE) && feature.Attributes.ContainsKey(AppSetting.Field.LASTMODDATE))
                                                    {
                                                        this.ObjAttributeValueDictionary.Add(AppSetting.Field.LASTMODDATE, feature.GetAttributeValue(AppSetting.Field.LASTMODDATE));
                                                    }
                                                    if (!this.ObjAttributeValueDictionary.ContainsKey(AppSetting.Field.LASTMODBY) && feature.Attributes.ContainsKey(AppSetting.Field.LASTMODDATE))
                                                    {
                                                        this.ObjAttributeValueDictionary.Add(AppSetting.Field.LASTMODBY, feature.GetAttributeValue(AppSetting.Field.LASTMODBY));
                                                    }

                                                    // A service request offers a choice between opening
                                                    // its form and moving it, instead of opening the
                                                    // form directly as the other location layers do.
                                                    var list = new List<string>() { "Open", "Move To" };
                                                    var result1 = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet("Select Option", "Cancel", null, list.ToArray());
                                                    // Only Cancel returns early. A dismissed sheet gives
                                                    // null, matches neither option and only clears the
                                                    // busy flag.
                                                    if (result1 == "Cancel")
                                                    {
                                                        this.IsBusy = false;
                                                        return;
                                                    }

                                                    // Open pushes the service request form with the
                                                    // dictionary built above.
                                                    if (result1 == "Open")
                                                    {
                                                        await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.ServiceRequestLocation));
                                                    }
                                                    else if (result1 == "Move To")
                                                    {
                                                        // Moving GeometryType off None sends the next tap
                                                        // past identify into the drawing branch at the end.
                                                        // BottomMenuType MoveTo makes that tap run the
                                                        // distance check against this layer's limit.
                                                        GeometryType = AppConstant.GeomType.ServiceRequestUpdate.ToString();
                                                        this.BottomMenuType = AppConstant.BottomMenuType.MoveTo.ToString();
                                                        this.EditFormFrameVisibility = false;
                                                        // These frame settings hide the map tools for the
                                                        // move, matching the storm drain layout in
                                                        // CancelClicked; the other branch of CancelClicked
                                                        // turns the profile, tools, layer manager, GPS and
                                                        // compass frames back on.
                                                        this.ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
                                                        this.ProfileFrameVisibility = false;
                                                        this.DynamicFloaterFrameVisibility = true;
                                                        this.ToolsFrameVisibility = false;
                                                        this.LayerManagerFrameVisibility = false;
                                                        this.GPSFrameVisibility = false;
                                                        this.CompassFrameVisibility = false;
                                                        // Row 1 of the main grid receives the submit menu
                                                        // used to finish the move.
                                                        FieldSeekerMAUI.Helpers.Common.AddSubmitBottomMenu(MainScreenGrid, 1, this);
                                                        // DrawButtonClick is async void, so it returns at
                                                        // its first await and the submit model below is
                                                        // filled while the sketch is still in progress. The
                                                        // 0 is cast to SketchCreationMode inside
                                                        // DrawButtonClick.
                                                        DrawButtonClick(0);

                                                        // FeaturesSubmitModel is static and holds what the
                                                        // submit step needs: the MoveTo mode, the layer
                                                        // name, the attribute dictionary and the feature
                                                        // layer.
                                                        FeaturesSubmitModel.FeatureMode = "MoveTo";
                                                        FeaturesSubmitModel.LayerName = AppSetting.Layers.ServiceRequest;
                                                        FeaturesSubmitModel.FeatureAtteributesDictionary = this.ObjAttributeValueDictionary;
                                                        // The layer is read back from the entry added above,
                                                        // so it is the layer of the tapped service request.
                                                        FeaturesSubmitModel.FFeatureLayer = this.ObjAttributeValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
                                                    }

                                                    // Reached after Open, after Move To, and after a
                                                    // dismissed sheet; the case then breaks to the
                                                    // cleanup.
                                                    this.IsBusy = false;
                                                    break;
                                                }
                                            case "LandingCountLocation":
                                            case "fieldseekerservice_landingcountlocation":
                                                {
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    this.IsBusy = false;
                                                    // Landing count locations open the shared form with
                                                    // their own location type.
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.LandingCountLocation));

                                                    break;
                                                }
                                            case "SampleLocation":
                                            case "fieldseekerservice_samplelocation":
                                                {
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    this.IsBusy = false;
                                                    // Sample locations are pushed with animation
                                                    // requested explicitly; the other pushes use the
                                                    // overload without that argument.
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.SampleLocation), true);
                                                    break;
                                                }
                                            case "TrapLocation":
                                            case "fieldseekerservice_trapLocation":
                                                {
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    this.IsBusy = false;
                                                    // Trap locations open the shared form with the trap
                                                    // location type.
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.TrapLocation));
                                                    break;
                                                }
                                            // A storm drain reaches this case when no
                                            // StormDrainType is chosen or the map selection menu
                                            // is on; every other storm drain tap is handled by the
                                            // quick update above.
                                            case "StormDrain":
                                            case "fieldseekerservice_stormdrain":
                                                {
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    this.IsBusy = false;

                                                    // tempAttributeValueDictionary is a separate copy,
                                                    // so later additions to ObjAttributeValueDictionary
                                                    // do not reach it.
                                                    this.tempAttributeValueDictionary = new Dictionary<string, object>(this.ObjAttributeValueDictionary);
                                                    // The attachment streams are also kept on the view
                                                    // model itself, outside the dictionary copy made
                                                    // above.
                                                    this.ObjImageStreamDictionaryLis = imageMemoryStreamList;

                                                    // With the map selection menu on, the user picks a
                                                    // new symbology or an action instead of opening the
                                                    // storm drain form.
                                                    if (this.IsStromDrainTreatFromMapSelected == true)
                                                    {
                                                        // The fields come from the web map by the routing
                                                        // name; a null result is treated as an empty list,
                                                        // so the loop below then does nothing.
                                                        var fieldsItem1 = await FieldSeekerMAUI.Helpers.Common.GetFieldsByLayerName(layerName, FieldSeeker.Models.WebMapModel.Webmap);
                                                        if (fieldsItem1 == null)
                                                        {
                                                            fieldsItem1 = new List<Esri.ArcGISRuntime.Data.Field>();
                                                        }
                                                        if (fieldsItem1.Count != 0)
                                                        {
                                                            // Only the field whose alias is "Symbology" supplies
                                                            // the menu choices.
                                                            fieldsItem1 = fieldsItem1.Where(x => x.Alias == "Symbology").ToList();
                                                        }

                                                        // With no Symbology field, or one without a domain,
                                                        // the loop does nothing and the case breaks with no
                                                        // menu shown and no form opened.
                                                        foreach (var field in fieldsItem1)
                                                        {
                                                            if (field.Domain != null)
                                                            {
                                                                // The choices are the field's coded values, sorted
                                                                // by name. A domain of another kind makes the cast
                                                                // null, and the call then throws into the outer
                                                                // catch.
                                                                var domainList = (field.Domain as CodedValueDomain).CodedValues.OrderBy(x => x.Name).ToList();
                                                                // Menu entries are built in order: the symbology
                                                                // names first, then Delete, Move To and Attachment
                                                                // where allowed.
                                                                var selectionSheetObjects = new List<string>() { };

                                                                foreach (var codedValue in domainList)
                                                                {
                                                                    // Choices containing "Needs Treatment" are never
                                                                    // offered.
                                                                    if (!codedValue.Name.Contains("Needs Treatment"))
                                                                    {
                                                                        selectionSheetObjects.Add(codedValue.Name);
                                                                    }
                                                                }

                                                                // Delete, Move To and Attachment are offered only
                                                                // when the matching permission or layer capability
                                                                // is on. They follow the symbology names, in this
                                                                // order.
                                                                if( AppSetting.TechSdDelete ) {
                                                                    selectionSheetObjects.Add("Delete");
                                                                }

                                                                if (AppSetting.TechAllowEdit)
                                                                {
                                                                    selectionSheetObjects.Add("Move To");
                                                                }
                                                                // The attachment capability is looked up with
                                                                // this.layerName, the untrimmed name kept before
                                                                // splitting, not the routing name used by the
                                                                // switch.
                                                                bool status = await FieldSeekerMAUI.Helpers.Common.GetLayerAttachmnetCapability(this.layerName);
                                                                if (status)
                                                                {
                                                                    selectionSheetObjects.Add("Attachment");
                                                                }

                                                                // The popup returns the chosen entry's text, which
                                                                // is compared below against both the action names
                                                                // and the symbology names.
                                                                var result1 = await MauiPopup.PopupAction.DisplayPopup(
                                                                    new DisplaySelectionSheetPopup(
                                                                        @"Select Symbology",
                                                                        selectionSheetObjects.ToList()));

                                                                var selectedSymbologyFeature = result1;
                                                                // Cancel, null or an empty result leaves without the
                                                                // cleanup at the end of the method. The busy flag
                                                                // was already cleared before the menu opened.
                                                                if (selectedSymbologyFeature == "Cancel" || selectedSymbologyFeature == null || selectedSymbologyFeature == string.Empty)
                                                                {
                                                                    return;
                                                                }
                                                                var activityTypeObj = selectedSymbologyFeature;
                                                                // This comparison ignores case. "Treated" and
                                                                // "Treatment" both map to "Treatment", and "dry"
                                                                // maps to lowercase "dry". activityTypeObj keeps the
                                                                // text as chosen, and that text is what gets written
                                                                // below.
                                                                if (activityTypeObj.ToLower() == "Treated".ToLower() || activityTypeObj.ToLower() == "Treatment".ToLower())
                                                                {
                                                                    this.StormDrainType = "Treatment";
                                                                }
                                                                else if (activityTypeObj.ToLower() == "dry".ToLower())
                                                                {
                                                                    this.StormDrainType = "dry";
                                                                }
                                                                else
                                                                {
                                                                    this.StormDrainType = activityTypeObj;
                                                                }

                                                                // The helper runs for every choice that got past
                                                                // Cancel, including Delete, Move To and Attachment,
                                                                // before the choice is acted on.
                                                                FieldSeekerMAUI.Helpers.Common.UpdateDateAndTimeInAttributesForPtaDraw();

                                                                // Offline, the GlobalID and geometry are set only
                                                                // when the edit succeeds; online they are set for
                                                                // each queried feature before the edits are sent.
                                                                // isRelatedTblPresent comes from the layer's
                                                                // relationships whatever the edit's outcome, and all
                                                                // three decide the follow-on call after the edit.
                                                                var treatRelationGlobalId = string.Empty;
                                                                Esri.ArcGISRuntime.Geometry.Geometry selectedStormdrainGeometry = null;
                                                                var isRelatedTblPresent = false;
                                                                // Delete removes the feature by object id. Offline
                                                                // it goes through the local table named after the
                                                                // layer; online it goes through the service.
                                                                if (selectedSymbologyFeature == "Delete")
                                                                {
                                                                    // Delete shows the same loader text as a symbology
                                                                    // update while it runs.
                                                                    this.LoaderLabelText = "Storm drain is being updated.";
                                                                    this.IsBusy = true;
                                                                    System.Threading.Thread.Sleep(100);

                                                                    // Offline, the delete goes through the shared helper
                                                                    // with the object id and the layer's name, and its
                                                                    // bool result picks the alert shown.
                                                                    if (AppSetting.IsOffline)
                                                                    {
                                                                        var featureLayer = this.ObjAttributeValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
                                                                        // A missing object id key throws into the outer
                                                                        // catch, while Convert.ToInt32 turns a null value
                                                                        // into 0.
                                                                        if (await FieldSeekerMAUI.Helpers.Common.DeleteFeature(Convert.ToInt32(this.ObjAttributeValueDictionary[AppSetting.Field.ObjectId]), featureLayer.Name))
                                                                        {
                                                                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature deleted successfully.", "OK");
                                                                        }
                                                                        else
                                                                        {
                                                                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature not deleted successfully.", "OK");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Online the layer's table is cast to
                                                                        // ServiceFeatureTable, and the cast throws when the
                                                                        // table is of another kind.
                                                                        var serviceUri = (ServiceFeatureTable)selectedFeatureLayer.FeatureTable;
                                                                        var queryParams = new QueryParameters();
                                                                        // Selects the single feature by object id, for
                                                                        // example "OBJECTID = 42" when the configured field
                                                                        // is OBJECTID. No geometry is needed for a delete.
                                                                        // SelectionMode.New replaces any earlier selection,
                                                                        // so only this feature is deleted.
                                                                        queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(this.ObjAttributeValueDictionary[AppSetting.Field.ObjectId]);
                                                                        queryParams.ReturnGeometry = false;
                                                                        await selectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);

                                                                        // The features just selected are read back to pass
                                                                        // to the delete; after a New selection they are only
                                                                        // the matches of the object id query.
                                                                        var queryResultFromPointLocationServer = await selectedFeatureLayer.GetSelectedFeaturesAsync();

                                                                        // DeleteFeaturesAsync only marks the features for
                                                                        // deletion in the table; nothing reaches the service
                                                                        // until ApplyEditsAsync runs.
                                                                        await serviceUri.DeleteFeaturesAsync(queryResultFromPointLocationServer);

                                                                        // ApplyEditsAsync sends the queued delete and
                                                                        // returns one result per edited feature.
                                                                        var editResults = await serviceUri.ApplyEditsAsync();
                                                                        // One alert is shown per edit result, and none when
                                                                        // there are no results.
                                                                        foreach (EditResult editResult in editResults)
                                                                        {
                                                                            // A result counts as failed only when it is marked
                                                                            // CompletedWithErrors and also carries an Error;
                                                                            // anything else is reported as deleted.
                                                                            if (editResult.CompletedWithErrors && editResult.Error != null)
                                                                            {
                                                                                await Application.Current.MainPage.DisplayAlert("Info!", "Feature not deleted successfully.", "OK");
                                                                            }
                                                                            else
                                                                            {
                                                                                await Application.Current.MainPage.DisplayAlert("Info!", "Feature deleted successfully.", "OK");
                                                                            }
                                                                        }
                                                                        serviceUri = null;
                                                                    }
                                                                }
                                                                else if (selectedSymbologyFeature == "Move To")
                                                                {
                                                                    // Move To for a storm drain sets the
                                                                    // StormDrainUpdate drawing type and the same MoveTo
                                                                    // layout as for a service request, and also hides
                                                                    // the storm drain floater.
                                                                    GeometryType = AppConstant.GeomType.StormDrainUpdate.ToString();
                                                                    this.BottomMenuType = AppConstant.BottomMenuType.MoveTo.ToString();
                                                                    this.EditFormFrameVisibility = false;
                                                                    this.ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
                                                                    this.ProfileFrameVisibility = false;
                                                                    this.StormDrainFloaterFrameVisibility = false;
                                                                    this.DynamicFloaterFrameVisibility = true;
                                                                    this.ToolsFrameVisibility = false;
                                                                    this.LayerManagerFrameVisibility = false;
                                                                    this.GPSFrameVisibility = false;
                                                                    this.CompassFrameVisibility = false;
                                                                    FieldSeekerMAUI.Helpers.Common.AddSubmitBottomMenu(MainScreenGrid, 1, this);
                                                                    // As for a service request, the sketch starts
                                                                    // without being awaited and the submit model is
                                                                    // filled straight away.
                                                                    DrawButtonClick(0);

                                                                    FeaturesSubmitModel.FeatureMode = "MoveTo";
                                                                    // The layer name tells the submit step that the
                                                                    // moved feature is a storm drain.
                                                                    FeaturesSubmitModel.LayerName = AppSetting.Layers.StormDrain;
                                                                    FeaturesSubmitModel.FeatureAtteributesDictionary = this.ObjAttributeValueDictionary;
                                                                    FeaturesSubmitModel.FFeatureLayer = this.ObjAttributeValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
                                                                }
                                                                else if (selectedSymbologyFeature == "Attachment")
                                                                {
                                                                    // After AddMedia, the gallery is created only when
                                                                    // no supported attachments were loaded for the
                                                                    // feature.
                                                                    await this.AddMedia(false);
                                                                    if (imageMemoryStreamList == null || imageMemoryStreamList.Count == 0)
                                                                    {
                                                                        this.CreateImagGallery();
                                                                    };
                                                                }
                                                                else if (activityTypeObj != "Treated")
                                                                {
                                                                    this.LoaderLabelText = "Storm drain is being updated.";
                                                                    this.IsBusy = true;
                                                                    System.Threading.Thread.Sleep(100);

                                                                    if (AppSetting.IsOffline)
                                                                    {
                                                                        // A relationship named for storm drain inspection or
                                                                        // mosquito inspection means an inspection record is
                                                                        // created after the edit, at the end of this block.
                                                                        var relatedTableInfos = ((GeodatabaseFeatureTable)selectedFeatureLayer.FeatureTable).LayerInfo.RelationshipInfos.ToList();
                                                                        if (relatedTableInfos.Any())
                                                                        {
                                                                            foreach (var relatedTableInfo in relatedTableInfos)
                                                                            {
                                                                                if (relatedTableInfo.Name == AppSetting.Layers.StormDrainInspectionRelate || relatedTableInfo.Name == AppSetting.Layers.MosquitoInspection)
                                                                                {
                                                                                    isRelatedTblPresent = true;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }

                                                                        // The offline edit is an attribute set passed to
                                                                        // EditFeature, and the symbology is always part of
                                                                        // it.
                                                                        var attributes = new Dictionary<string, object>();
                                                                        // The symbology field is written with the chosen
                                                                        // text as it appeared in the menu, for example "Dry"
                                                                        // or a custom symbology name.
                                                                        attributes.Add(AppSetting.Field.SymbologyCamel, activityTypeObj);
                                                                        if (!string.IsNullOrEmpty(activityTypeObj))
                                                                        {
                                                                            var treatInterval = string.Empty;
                                                                            // The interval is in days. It is the custom value
                                                                            // for this symbology when one is set, otherwise the
                                                                            // default; the text "skip" also falls back to the
                                                                            // default.
                                                                            if (FieldSeeker.Models.AppSetting.SDCustomretreat.ContainsKey(activityTypeObj))
                                                                            {
                                                                                // SDCustomretreat maps a symbology name to its
                                                                                // interval text. For example a custom value of "14"
                                                                                // for the chosen name sets the next treatment date
                                                                                // fourteen days ahead.
                                                                                treatInterval = FieldSeeker.Models.AppSetting.SDCustomretreat[activityTypeObj];
                                                                            }
                                                                            else
                                                                            {
                                                                                treatInterval = AppSetting.SDTreatInterval.ToString();
                                                                            }
                                                                            if (treatInterval == "skip")
                                                                            {
                                                                                treatInterval = AppSetting.SDTreatInterval.ToString();
                                                                            }
                                                                            // int.Parse throws on any other non-numeric
                                                                            // interval, which ends in the outer catch. For
                                                                            // example, an interval of "7" sets the next
                                                                            // treatment date to seven days from now, time of day
                                                                            // included.
                                                                            var nexttreatmentdate = DateTime.Now.AddDays(int.Parse(treatInterval));
                                                                            // The indexer adds the next treatment date to the
                                                                            // new attribute set.
                                                                            attributes[AppSetting.Field.NextTreatmentDate] = nexttreatmentdate;
                                                                            // LastTreatDate is copied from the feature's value
                                                                            // in the creation-date field named by
                                                                            // EditFieldsInfo. The dictionary indexer throws if
                                                                            // that field is missing from the copied attributes.
                                                                            if (((GeodatabaseFeatureTable)popUpfeature.FeatureTable).LayerInfo.EditFieldsInfo != null)
                                                                            {
                                                                                // lasttreatmentdate holds the name of the
                                                                                // creation-date field, not a date, and the value is
                                                                                // looked up under that name in the copied
                                                                                // attributes.
                                                                                var lasttreatmentdate = ((GeodatabaseFeatureTable)popUpfeature.FeatureTable).LayerInfo.EditFieldsInfo.CreationDateField;
                                                                                attributes.Add(AppSetting.Field.LastTreatDate, this.ObjAttributeValueDictionary[lasttreatmentdate]);
                                                                            }
                                                                            // Only the exact text "Dry" also writes LastAction
                                                                            // and LastStatus as "Dry".
                                                                            if (activityTypeObj == "Dry")
                                                                            {
                                                                                attributes.Add(AppSetting.Field.LastAction, "Dry");
                                                                                attributes.Add(AppSetting.Field.LastStatus, "Dry");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            attributes.Add(AppSetting.Field.NextTreatmentDate, null);
                                                                        }
                                                                        // The offline edit is located by object id in the
                                                                        // "StormDrain" table.
                                                                        if (!await FieldSeekerMAUI.Helpers.Common.EditFeature(Convert.ToInt32(this.ObjAttributeValueDictionary[AppSetting.Field.ObjectId]), false, null, null, attributes, "StormDrain", null))
                                                                        {
                                                                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                                                                        }
                                                                        else
                                                                        {
                                                                            // The GlobalID and geometry are kept for the related
                                                                            // inspection record created below.
                                                                            treatRelationGlobalId = this.ObjAttributeValueDictionary[AppSetting.Field.GlobalId].ToString();
                                                                            selectedStormdrainGeometry = ((GeoElement)feature).Geometry;

                                                                            if (activityTypeObj == "Dry")
                                                                            {
                                                                                AppSetting.TotalMarkedStromDrain += 1;
                                                                            }
                                                                            // Offline, the counters rise once for each
                                                                            // successful edit call.
                                                                            AppSetting.TotalVisitStromdrain += 1;
                                                                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature updated successfully.", "OK");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        var serviceUri = (ServiceFeatureTable)selectedFeatureLayer.FeatureTable;
                                                                        // Online the relationships are read from the service
                                                                        // table's layer info, with the same name check as
                                                                        // offline.
                                                                        var relatedTableInfos = serviceUri.LayerInfo.RelationshipInfos.ToList();
                                                                        if (relatedTableInfos.Any())
                                                                        {
                                                                            foreach (var relatedTableInfo in relatedTableInfos)
                                                                            {
                                                                                if (relatedTableInfo.Name == AppSetting.Layers.StormDrainInspectionRelate || relatedTableInfo.Name == AppSetting.Layers.MosquitoInspection)
                                                                                {
                                                                                    isRelatedTblPresent = true;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }

                                                                        var queryParams = new QueryParameters();
                                                                        // The same object id filter as the delete selects
                                                                        // the single storm drain to edit.
                                                                        queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(this.ObjAttributeValueDictionary[AppSetting.Field.ObjectId]);
                                                                        queryParams.ReturnGeometry = false;

                                                                        await selectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                                                                        var queryResultFromServer = await selectedFeatureLayer.GetSelectedFeaturesAsync();

                                                                        // The selected features are edited in memory and
                                                                        // queued with UpdateFeatureAsync. ApplyEditsAsync
                                                                        // below sends them in one call.
                                                                        foreach (var getFeature in queryResultFromServer)
                                                                        {
                                                                            // The as cast gives null for a feature that is not
                                                                            // an ArcGISFeature, and LoadAsync then throws into
                                                                            // the outer catch.
                                                                            var feature1 = getFeature as ArcGISFeature;
                                                                            // Loading makes sure every field is present before
                                                                            // the attributes are changed.
                                                                            await feature1.LoadAsync();

                                                                            feature1.Attributes[AppSetting.Field.SymbologyCamel] = activityTypeObj;
                                                                            if (!string.IsNullOrEmpty(activityTypeObj))
                                                                            {
                                                                                var treatInterval = string.Empty;
                                                                                if (FieldSeeker.Models.AppSetting.SDCustomretreat.ContainsKey(activityTypeObj))
                                                                                {
                                                                                    treatInterval = FieldSeeker.Models.AppSetting.SDCustomretreat[activityTypeObj];
                                                                                }
                                                                                else
                                                                                {
                                                                                    treatInterval = AppSetting.SDTreatInterval.ToString();
                                                                                }
                                                                                if (treatInterval == "skip")
                                                                                {
                                                                                    treatInterval = AppSetting.SDTreatInterval.ToString();
                                                                                }
                                                                                // The interval rule is the same as offline; a
                                                                                // non-numeric interval other than "skip" throws from
                                                                                // int.Parse into the outer catch.
                                                                                var nexttreatmentdate = DateTime.Now.AddDays(int.Parse(treatInterval));
                                                                                feature1.Attributes[AppSetting.Field.NextTreatmentDate] = nexttreatmentdate;
                                                                                if (((ArcGISFeatureTable)feature1.FeatureTable).LayerInfo.EditFieldsInfo != null)
                                                                                {
                                                                                    // LastTreatDate takes the value of the feature's own
                                                                                    // creation-date field, whose name comes from
                                                                                    // EditFieldsInfo.
                                                                                    feature1.Attributes[AppSetting.Field.LastTreatDate] = feature1.Attributes[((ArcGISFeatureTable)feature1.FeatureTable).LayerInfo.EditFieldsInfo.CreationDateField];
                                                                                }
                                                                                if (activityTypeObj == "Dry")
                                                                                {
                                                                                    feature1.Attributes[AppSetting.Field.LastAction] = "Dry";
                                                                                    feature1.Attributes[AppSetting.Field.LastStatus] = "Dry";
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                feature1.Attributes[AppSetting.Field.NextTreatmentDate] = null;
                                                                            }

                                                                            // The server query ran with ReturnGeometry off, so
                                                                            // feature1 carries no geometry. The geometry for the
                                                                            // follow-on record comes from the tapped feature
                                                                            // instead.
                                                                            selectedStormdrainGeometry = ((GeoElement)feature).Geometry;
                                                                            // With several matches, the GlobalID of the last one
                                                                            // is kept.
                                                                            treatRelationGlobalId = feature1.Attributes[AppSetting.Field.GlobalId].ToString();
                                                                            // UpdateFeatureAsync queues the change in the table;
                                                                            // nothing is sent until ApplyEditsAsync below.
                                                                            await serviceUri.UpdateFeatureAsync(feature1);
                                                                        }
                                                                        // All queued updates are sent together, and one
                                                                        // result comes back per feature.
                                                                        var editResults = await serviceUri.ApplyEditsAsync();

                                                                        // The counters rise once for each edit result that
                                                                        // has no error.
                                                                        foreach (EditResult editResult in editResults)
                                                                        {
                                                                            // One alert is shown per result; a failed result
                                                                            // neither raises the counters nor stops the
                                                                            // remaining results from being reported.
                                                                            if (editResult.CompletedWithErrors && editResult.Error != null)
                                                                            {
                                                                                await Application.Current.MainPage.DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                                                                            }
                                                                            else
                                                                            {
                                                                                if (activityTypeObj == "Dry")
                                                                                {
                                                                                    AppSetting.TotalMarkedStromDrain += 1;
                                                                                }
                                                                                AppSetting.TotalVisitStromdrain += 1;
                                                                                await Application.Current.MainPage.DisplayAlert("Info!", "Feature updated successfully.", "OK");
                                                                            }
                                                                        }

                                                                        serviceUri = null;
                                                                    }
                                                                }

                                                                // The busy flag is cleared before the follow-on
                                                                // treatment form is created.
                                                                this.IsBusy = false;
                                                                // "Treated" skipped the edit above and opens the
                                                                // treatment form with no related id or geometry.
                                                                if (activityTypeObj == "Treated")
                                                                {
                                                                    await this.CreateTreatmentFromPopUp("Treatment", null, null);
                                                                }
                                                                else if (isRelatedTblPresent && selectedSymbologyFeature != "Move To" && selectedSymbologyFeature != "Attachment" && selectedSymbologyFeature != "Delete")
                                                                {
                                                                    // The follow-on record receives the chosen symbology
                                                                    // text and the storm drain's GlobalID and geometry.
                                                                    // The action choices never reach it, and
                                                                    // isRelatedTblPresent can only be true after a
                                                                    // symbology edit.
                                                                    await this.CreateTreatmentFromPopUp(selectedSymbologyFeature, treatRelationGlobalId, selectedStormdrainGeometry);
                                                                }

                                                                // Flags today's work review to refresh. Returning
                                                                // here skips the cleanup at the end of the method.
                                                                FieldSeekerMAUI.Helpers.Common.IsToRefreshReviewTodaysWork = true;
                                                                return;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // With the map selection menu off, the storm drain
                                                        // form opens directly with the dictionary built
                                                        // above.
                                                        await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.StormDrainLocation));
                                                    }
                                                    break;
                                                }
                                            case "ULVSprayRoute":
                                            case "fieldseekerservice_ulvsprayroute":
                                                {
                                                    // Route layers show their details in the panel on
                                                    // the map instead of opening a page. Name and Zone
                                                    // must be non-null; Zone2 may be null and then shows
                                                    // as empty.
                                                    this.ULVBarrierDetainsVisibility = true;
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    // Route layers use ListMode instead of Information,
                                                    // and add no FeaturesType or attachment entries.
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.ListMode.ToString());
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.LblRouteNameVal = this.ObjAttributeValueDictionary[AppSetting.Field.Name].ToString();
                                                    this.LblZoneVal = this.ObjAttributeValueDictionary[AppSetting.Field.Zone].ToString();
                                                    this.LblZone2Val = this.ObjAttributeValueDictionary[AppSetting.Field.Zone2] == null ? string.Empty : this.ObjAttributeValueDictionary[AppSetting.Field.Zone2].ToString();
                                                    // BtnActivity and Activity both record the route
                                                    // kind, "ULV" here and "Barrier" for barrier spray
                                                    // routes.
                                                    this.BtnActivity = "ULV";
                                                    this.Activity = "ULV";
                                                    break;
                                                }
                                            case "BarrierSprayRoute":
                                            case "fieldseekerservice_barriersprayroute":
                                                {
                                                    this.ULVBarrierDetainsVisibility = true;
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.ListMode.ToString());
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.LblRouteNameVal = this.ObjAttributeValueDictionary[AppSetting.Field.Name].ToString();
                                                    this.LblZoneVal = this.ObjAttributeValueDictionary[AppSetting.Field.Zone].ToString();
                                                    this.LblZone2Val = this.ObjAttributeValueDictionary[AppSetting.Field.Zone2] == null ? string.Empty : this.ObjAttributeValueDictionary[AppSetting.Field.Zone2].ToString();
                                                    // The helper's result is treated as miles: it is
                                                    // converted to feet or metres with the AppConstant
                                                    // factors before being stored.
                                                    var lineMiles = FieldSeekerMAUI.Helpers.Common.GetLineLengthByGeom(feature.Geometry);
                                                    var unit = string.Empty;
                                                    // The spray form takes the length in feet (US) or
                                                    // metres, as for a drawn barrier line.
                                                    if (AppSetting.MeasureMentType.ToLower().Equals("US".ToLower()))
                                                    {
                                                        lineMiles = lineMiles * AppConstant.MILES_TO_FEET;
                                                        unit = "Feet";
                                                    }
                                                    else
                                                    {
                                                        lineMiles = lineMiles * AppConstant.MILES_TO_METER;
                                                        unit = "m";
                                                    }
                                                    // The converted length and its unit are stored under
                                                    // LineLength and the configured Unit field.
                                                    this.ObjAttributeValueDictionary.Add("LineLength", lineMiles);
                                                    this.ObjAttributeValueDictionary.Add(AppSetting.Field.Unit, unit);
                                                    this.BtnActivity = "Barrier";
                                                    this.Activity = "Barrier";
                                                    break;
                                                }
                                            case "BarrierSpray":
                                            case "fieldseekerservice_barrierspray":
                                                {
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    // The busy flag is raised for the treatment lookup
                                                    // below and cleared just before the spray page
                                                    // opens.
                                                    this.IsBusy = true;
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    // Added only when absent. "ReviewToDayWork" is the
                                                    // default source form passed to the spray page.
                                                    if (!this.ObjAttributeValueDictionary.ContainsKey("PrevioueForm"))
                                                    {
                                                        this.ObjAttributeValueDictionary.Add("PrevioueForm", "ReviewToDayWork");
                                                    }
                                                    // The treatment record linked to this barrier spray
                                                    // is read from the Treatment layer of the web map,
                                                    // not from the tapped layer.
                                                    FeatureLayer layerFeature = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.Treatment, FieldSeeker.Models.WebMapModel.Webmap);
                                                    // From here selectedFeatureLayer points at the
                                                    // Treatment layer for the query below. The
                                                    // dictionary entry "SelectedFeatureLayer" still
                                                    // holds the tapped layer.
                                                    selectedFeatureLayer = layerFeature;
                                                    var queryParams = new QueryParameters();
                                                    // Builds the GlobalID match from the record's
                                                    // TreatId. new Guid throws on a null or malformed
                                                    // value, which ends in the outer catch. For example,
                                                    // TreatId 1b4e28ba-2fa1-11d2-883f-0016d3cca427 gives
                                                    // the configured GlobalIdUpper field followed by " =
                                                    // UPPER('{1b4e28ba-2fa1-11d2-883f-0016d3cca427}')".
                                                    queryParams.WhereClause = AppSetting.Field.GlobalIdUpper + " = UPPER('{" + new Guid(this.ObjAttributeValueDictionary[AppSetting.Field.TreatId].ToString()) + "}')";
                                                    // Only attributes are needed from the treatment
                                                    // record, so no geometry is returned.
                                                    queryParams.ReturnGeometry = false;
                                                    FeatureQueryResult queryResult = null;
                                                    if (AppSetting.IsOffline)
                                                    {
                                                        // If the Treatment layer is not found, or its table
                                                        // is not a geodatabase table, the query call throws
                                                        // into the outer catch.
                                                        var geodatabaseFeatureTable = selectedFeatureLayer.FeatureTable as GeodatabaseFeatureTable;
                                                        queryResult = await geodatabaseFeatureTable.QueryFeaturesAsync(queryParams);
                                                    }
                                                    else
                                                    {
                                                        var serviceFeatureTable = selectedFeatureLayer.FeatureTable as ServiceFeatureTable;
                                                        // Online all fields are loaded, so the merge below
                                                        // sees the whole treatment record.
                                                        queryResult = await serviceFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                                                    }

                                                    //there may be a conflict where the another layers' gdlobalid may be equal to this treat id of teat object id, then it will arise as error
                                                    if (queryResult != null && queryResult.ToList().Any())
                                                    {
                                                        // When several treatment records match, they are
                                                        // merged in query order, and the first one to supply
                                                        // a key keeps it.
                                                        foreach (var g in queryResult.ToArray())
                                                        {
                                                            foreach (var itm in g.Attributes)
                                                            {
                                                                // Treatment attributes are merged only under keys
                                                                // the tapped feature does not already have, so the
                                                                // tapped feature's values win. When an object id key
                                                                // collides, the treatment's value is kept under
                                                                // TreatObjID, and only the first such value is kept.
                                                                if (!this.ObjAttributeValueDictionary.ContainsKey(itm.Key))
                                                                {
                                                                    this.ObjAttributeValueDictionary.Add(itm.Key, itm.Value);
                                                                }
                                                                else
                                                                {
                                                                    // For example with the object id field configured as
                                                                    // OBJECTID, the treatment's OBJECTID is stored under
                                                                    // TreatObjID, while the tapped record's OBJECTID
                                                                    // stays as it was.
                                                                    if (itm.Key.Contains(AppSetting.Field.ObjectId) && !this.ObjAttributeValueDictionary.Keys.Contains(AppSetting.Field.TreatObjID))
                                                                    {
                                                                        this.ObjAttributeValueDictionary.Add(AppSetting.Field.TreatObjID, itm.Value);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    this.IsBusy = false;

                                                    // Barrier spray opens the spray page as a barrier
                                                    // location.
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddSprayLocation(this.ObjAttributeValueDictionary, NewLocationType.BarrierLocation), true);
                                                    break;
                                                }
                                            case "TreatmentArea":
                                            case "fieldseekerservice_treatmentarea":
                                                {
                                                    // Treatment areas follow the barrier spray steps
                                                    // with two differences: no FeaturesType entry is
                                                    // added, and the busy flag is cleared at once
                                                    // instead of staying up during the lookup.
                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.IsBusy = false;
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    if (!this.ObjAttributeValueDictionary.ContainsKey("PrevioueForm"))
                                                    {
                                                        this.ObjAttributeValueDictionary.Add("PrevioueForm", "ReviewToDayWork");
                                                    }

                                                    // The linked treatment record is looked up in the
                                                    // Treatment layer exactly as for barrier spray, by
                                                    // the GlobalID built from TreatId.
                                                    FeatureLayer layerFeature1 = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.Treatment, FieldSeeker.Models.WebMapModel.Webmap);
                                                    selectedFeatureLayer = layerFeature1;
                                                    var queryParams = new QueryParameters();
                                                    queryParams.WhereClause = AppSetting.Field.GlobalIdUpper + " = UPPER('{" + new Guid(this.ObjAttributeValueDictionary[AppSetting.Field.TreatId].ToString()) + "}')";
                                                    queryParams.ReturnGeometry = false;
                                                    FeatureQueryResult queryResult = null;
                                                    if (AppSetting.IsOffline)
                                                    {
                                                        var geodatabaseFeatureTable = selectedFeatureLayer.FeatureTable as GeodatabaseFeatureTable;
                                                        queryResult = await geodatabaseFeatureTable.QueryFeaturesAsync(queryParams);
                                                    }
                                                    else
                                                    {
                                                        var serviceFeatureTable = selectedFeatureLayer.FeatureTable as ServiceFeatureTable;
                                                        queryResult = await serviceFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                                                    }

                                                    if (queryResult != null && queryResult.ToList().Any())
                                                    {
                                                        foreach (var g in queryResult.ToArray())
                                                        {
                                                            foreach (var itm in g.Attributes)
                                                            {
                                                                if (!this.ObjAttributeValueDictionary.ContainsKey(itm.Key))
                                                                {
                                                                    this.ObjAttributeValueDictionary.Add(itm.Key, itm.Value);
                                                                }
                                                                else
                                                                {
                                                                    if (itm.Key.Contains(AppSetting.Field.ObjectId) && !this.ObjAttributeValueDictionary.Keys.Contains(AppSetting.Field.TreatObjID))
                                                                    {
                                                                        this.ObjAttributeValueDictionary.Add(AppSetting.Field.TreatObjID, itm.Value);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    this.IsBusy = false;

                                                    // A treatment area opens the same spray page, as a
                                                    // ULV location.
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddSprayLocation(this.ObjAttributeValueDictionary, NewLocationType.ULVLocation), true);
                                                    break;
                                                }
                                            case "RestrictedArea":
                                            case "fieldseekerservice_restrictedarea":
                                                {
                                                    // The title text built above is shown first; the
                                                    // feature then opens read-only in the
                                                    // non-FieldSeeker page.
                                                    await Application.Current.MainPage.DisplayAlert("Info!", "Restricted Area: " + tempString, "OK");

                                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                                    // As in the generic branch, the layer name goes
                                                    // under "Layer" for the non-FieldSeeker page.
                                                    this.ObjAttributeValueDictionary.Add("Layer", layerName);

                                                    this.IsBusy = false;
                                                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewNonFieldseekerLocation(this.ObjAttributeValueDictionary, true));
                                                    this.IsBusy = false;
                                                    break;
                                                }

                                            // Default opens nothing, and the selection made before
                                            // the switch is left on the map.
                                            default:
                                                {

                                                    break;
                                                }
                                        }
                                        // Only the locals are dropped here; the feature and the
                                        // attachment streams stay reachable through the dictionary
                                        // when a case stored them.
                                        popUpfeature = null;
                                        imageMemoryStreamList = null;
                                    }
                                }
                                else
                                {
                                    this.IsBusy = false;
                                    return;
                                }

                            }
                            else if (selectedFeatureLayer.PopupDefinition == null)
                            {
                                // A layer in the FieldSeeker list without a popup definition opens
                                // nothing.
                                await Application.Current.MainPage.DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                                this.IsBusy = false;
                                return;
                            }
                        }
                        else if (layerName != string.Empty)
                        {
                            // Layers outside the FieldSeeker list open in the generic
                            // non-FieldSeeker page, with the same single-element rule and
                            // attachment loading but no title text and no storm drain handling.
                            if (selectedFeatureLayer != null && selectedFeatureLayer.PopupDefinition != null)
                            {
                                var title = selectedFeatureLayer.PopupDefinition.Title;
                                // Only a single identified element opens the page; otherwise
                                // nothing happens.
                                if (layerResult.GeoElements.Count == 1)
                                {
                                    var feature = layerResult.GeoElements[0] as Feature;
                                    // The busy flag stays up while the feature and its attachments
                                    // load and is cleared just before the page opens.
                                    this.IsBusy = true;
                                    var popUpfeature = (ArcGISFeature)feature;
                                    await popUpfeature.LoadAsync();
                                    // The same content types are accepted as in the FieldSeeker
                                    // branch, listed in a different order.
                                    var fileStreamList = popUpfeature.GetAttachmentsAsync();
                                    Dictionary<string, MemoryStream> imageMemoryStreamList = new Dictionary<string, MemoryStream>();

                                    foreach (var attachmentFile in fileStreamList.Result)
                                    {
                                        if (attachmentFile.ContentType.Contains("image/") || attachmentFile.ContentType.Contains("application/PDF") || attachmentFile.ContentType.Contains("application/pdf") || attachmentFile.ContentType.Contains("video/mp4") || attachmentFile.ContentType.Contains("application/octet-stream") || attachmentFile.ContentType.Contains("application/msword") || attachmentFile.ContentType.Contains("application/vnd.ms-excel") || attachmentFile.ContentType.Contains("text/") || attachmentFile.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") || attachmentFile.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                                        {
                                            using var fileStream = await attachmentFile.GetDataAsync();
                                            if (!imageMemoryStreamList.ContainsKey(attachmentFile.Name))
                                            {
                                                imageMemoryStreamList.Add(attachmentFile.Name, await FieldSeekerMAUI.Helpers.Common.CopyToMemoryStream(fileStream));
                                            }
                                        }
                                    }
                                    // Here the feature is selected only after its attachments are
                                    // read, whereas the FieldSeeker branch selects it first.
                                    selectedFeatureLayer.SelectFeature(popUpfeature);
                                    this.ObjAttributeValueDictionary = new Dictionary<string, object>(feature.Attributes);
                                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", feature.Geometry);
                                    this.ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                                    this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", selectedFeatureLayer);
                                    this.ObjAttributeValueDictionary.Add("SelectedArcGISFeature", popUpfeature);
                                    this.ObjAttributeValueDictionary.Add("ImageMemoryStreamList", imageMemoryStreamList);
                                    // "Layer" holds the routing name after trimming and splitting,
                                    // not the untrimmed this.layerName.
                                    this.ObjAttributeValueDictionary.Add("Layer", layerName);
                                    this.IsBusy = false;
                                    bool _isReadLayer = false;

                                    if (selectedFeatureLayer != null)
                                    {
                                        // AllowDelete and AllowEdit come from the layer's popup
                                        // definition; with either one on, the page opens editable.
                                        bool isDeleteAllowed = selectedFeatureLayer.PopupDefinition.AllowDelete;
                                        bool isatEditAllowed = selectedFeatureLayer.PopupDefinition.AllowEdit;

                                        // The page opens read-only only when the popup allows
                                        // neither editing nor deleting.
                                        if (!isDeleteAllowed && !isatEditAllowed)
                                        {
                                            _isReadLayer = true;
                                        }
                                    }
                                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewNonFieldseekerLocation(this.ObjAttributeValueDictionary, _isReadLayer));
                                    feature = null;
                                    popUpfeature = null;
                                    imageMemoryStreamList = null;
                                }
                            }

                            else if (selectedFeatureLayer.PopupDefinition == null)
                            {
                                await Application.Current.MainPage.DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                                this.IsBusy = false;
                                return;
                            }


                        }
                    }
                    // The cleanup runs after every switch case and after the generic branch, but
                    // not after the early returns above. It clears the busy flag, including after
                    // the route layers, whose cases never clear it themselves.
                    selectedFeatureLayer = null;
                    layerName = null;
                    this.IsBusy = false;

                    featureLayerList = null;
                    featureLayerLists = null;
                }
                else
                {
                    // Drawing branch: the tapped point, already projected to the map's spatial
                    // reference, is added only for the polygon drawing types, and only while
                    // PloygonFieldScouting holds a value.
                    if (!string.IsNullOrEmpty(PloygonFieldScouting))
                    {
                        // type is compared with the drawing type names directly. The Move To types
                        // set above, ServiceRequestUpdate and StormDrainUpdate, match none of them
                        // and add no point here.
                        var type = GeometryType;
                        if (type == "Polygon" || type == "PTAPolygon" || type == "SVTreatmentArea")
                        {
                            // DrawPolygon receives the point projected to the web map's spatial
                            // reference, not the raw event location used by the MoveTo check.
                            this.DrawPolygon(mapPoint);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsBusy = false;
            }
        }
    }
}
