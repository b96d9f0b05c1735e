/*
 * Reacts to a finished map search by switching the map into a result view. It proceeds only while
 * the shared `FieldSeekerMAUI.App.HandlerCount` is zero, and sets it to 1 before any await. It
 * then shows a bar frame nested in the main screen grid and saves every layer's visibility. It
 * hides all layers except the selected feature's layer and two zone layers, and fills service
 * feature tables in manual cache mode with either one object or the full result list. Finally it
 * zooms to the result geometry and draws graphic highlights whenever the layers are not showing
 * their own symbols. `StormDrainParams` is a plain holder for storm drain information, an object
 * id and two flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using CommunityToolkit.Mvvm.Input;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.Tasks;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Models;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Views;
using FieldSeekerMAUI.Models;

using Geometry = Esri.ArcGISRuntime.Geometry.Geometry;

// Color
using Color = Microsoft.Maui.Graphics.Color;

// Popup
using MauiPopup.Views;
using MauiPopup;
using Newtonsoft.Json;
using System.Data;
using Esri.ArcGISRuntime.Portal;
using Grid = Microsoft.Maui.Controls.Grid;

namespace FieldSeeker.ViewModels;

public partial class WebmapViewModel : BaseViewModel
{
    /// <summary>
    /// `async void` means callers cannot await this or see its exceptions, so every failure,
    /// including a null lookup or a failed service call, ends in the catch block's alert. The
    /// argument supplies the selected feature, the result feature lists, the geometry and the flags
    /// that choose each branch.
    /// </summary>
    public async void Search_ResultCompletedFeature(SearchResultInformation e)
    {
        try
        {
            {
                // Because the app split into two part, found out is it initiated or not. If initiated just return.
                if (FieldSeekerMAUI.App.HandlerCount != 0)
                {
                    return;
                }
                // Set before the first await, so a second call arriving while this one runs
                // returns at the check above. Nothing in this method sets the counter back to
                // zero.
                FieldSeekerMAUI.App.HandlerCount = 1;
                AppSetting.ApplyFilterEnable = true;
                // Show the stack layout
                StackLayout CurrentStackLayout = null;
                // Takes the first child whose type is named "Grid", then that grid's first child
                // as a Grid, and scans it for StackLayouts with ClassId "Substack". Because
                // `continue` does not leave the loop, the last match wins. If no Grid child
                // exists, FirstOrDefault gives null and the access throws into the catch.
                foreach (View View in ((Grid)((Grid)MainScreenGrid.Children.FirstOrDefault(x => x.GetType().Name == "Grid")).Children[0]).Children)
                {
                    if (View is StackLayout)
                    {
                        StackLayout MyStackLayout = (StackLayout)View;
                        if (MyStackLayout.ClassId == "Substack")
                        {
                            CurrentStackLayout = MyStackLayout;
                            continue;
                        }
                    }
                }
                
                FieldSeekerMAUI.App.HandlerCount = 1;
                // Find if there is localbar
                Frame LocalBarFrame = CurrentStackLayout?.Children.FirstOrDefault(x => x.GetType().Name == "Frame") as Frame;
                // Show the bar
                if (LocalBarFrame != null)
                {
                    // If no Substack or no Frame was found, the `?.` chain above leaves the frame
                    // null and this step is skipped.
                    LocalBarFrame.IsVisible = true;
                }

                // Get the layer name of the selected feature
                // This base on the search settings
                var layerName = string.Empty;
                // The layer name is filled only online with original symbols. Otherwise it stays
                // empty, so the loop below keeps only the two zone layers visible.
                if (!AppSetting.IsOffline)
                {
                    if (AppSetting.SearchOriginalSymbol)
                    {
                        layerName = ((Feature)e.SelectedArcGISFeature)?.FeatureTable?.Layer?.Name;
                    }
                }

                // Show all present on map and unvisible the others
                if (e.IsShowingResult == true)
                {
                    // Store the current visibility of every layer
                    AppSetting.tempOperationalLayerState = MainMap.OperationalLayers.Select(layer => new KeyValuePair<string, bool>(layer.Name, layer.IsVisible)).ToList();

                    // A layer stays visible only if its name equals the selected layer's name or
                    // either zone layer name. The state saved just above is the record of what was
                    // visible before.
                    foreach (var layer in MainMap.OperationalLayers)
                    {
                        var currentBoolean = (layer.Name == layerName ||
                         layer.Name == AppSetting.Layers.Zones ||
                        layer.Name == AppSetting.Layers.Zones2
                        );
                        layer.IsVisible = (currentBoolean == true ? true : false);
                    }

                    if (!AppSetting.IsOffline)
                    {
                        if (AppSetting.SearchOriginalSymbol)
                        {
                            _featureTable = e.SelectedArcGISFeature.FeatureTable as ServiceFeatureTable;
                            // In ManualCache mode the table holds only features explicitly
                            // populated or loaded, so the layer draws just the search results
                            // fetched below.
                            _featureTable.FeatureRequestMode = FeatureRequestMode.ManualCache;
                            if (e.NotShowIndividualFig == false && _featureTable != null)
                            {
                                var layerMap = MainMap.OperationalLayers
                               .OfType<FeatureLayer>()
                               .FirstOrDefault(l => l.FeatureTable == _featureTable);
                                if (layerMap != null)
                                {
                                    // For an OBJECTID of 42 the clause reads "<object id field> =
                                    // 42", selecting exactly one row.
                                    QueryParameters query = new QueryParameters
                                    {
                                        WhereClause = $"{AppSetting.Field.ObjectId} = {e.OBJECTID}",
                                    };
                                    // Clears the table's cache and fetches all fields for the
                                    // matching row. The same clause then becomes the layer's
                                    // definition expression, so the layer draws only that object.
                                    await _featureTable.PopulateFromServiceAsync(query, true, new[] { "*" });

                                    layerMap.DefinitionExpression = query.WhereClause;
                                }
                            }
                            // Since the graphics is sortable into 3 types, PointLocation, LineLocation and PolygonLocation
                            else
                            {
                                // The point, line and polygon location layers are kept in separate
                                // tables, so results from any of them are split by geometry type
                                // before loading.
                                if (layerName == AppSetting.Layers.PointLocation ||
                                    layerName == AppSetting.Layers.LineLocation ||
                                    layerName == AppSetting.Layers.PolygonLocation)
                                {
                                    // Looked up by name in the web map each time, so the reference
                                    // comparisons below work only if these are the same table
                                    // instances the result features belong to.
                                    pointFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.PointLocation, WebMapModel.Webmap);
                                    lineFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.LineLocation, WebMapModel.Webmap);
                                    polyFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.PolygonLocation, WebMapModel.Webmap);

                                    // Create lists for each type
                                    List<Feature> pointFeatures = new List<Feature>();
                                    List<Feature> lineFeatures = new List<Feature>();
                                    List<Feature> polyFeatures = new List<Feature>();

                                    foreach (var feature1 in e.SearchResultFeatureList)
                                    {
                                        var featureTableResult = feature1.FeatureTable as ServiceFeatureTable;
                                        // Matching is by table reference. A feature from neither
                                        // the point table nor the line table goes to the polygon
                                        // list, even if it came from another table.
                                        if (featureTableResult == pointFeatureTable)
                                        {
                                            pointFeatures.Add(feature1);
                                        }
                                        else if (featureTableResult == lineFeatureTable)
                                        {
                                            lineFeatures.Add(feature1);
                                        }
                                        else
                                        {
                                            polyFeatures.Add(feature1);
                                        }
                                    }

                                    // Load features for each type if there are any
                                    if (pointFeatures.Any())
                                    {
                                        pointFeatureTable.FeatureRequestMode = FeatureRequestMode.ManualCache;
                                        // The layer is found by its literal name, not through the
                                        // AppSetting layer names. If no layer has that name,
                                        // FirstOrDefault returns null and setting IsVisible
                                        // throws.
                                        MainMap.OperationalLayers.FirstOrDefault(x => x.Name == "PointLocation").IsVisible = true;
                                        // Loads exactly these result features into the table's
                                        // cache, so the layer shows only them.
                                        await pointFeatureTable.LoadOrRefreshFeaturesAsync(pointFeatures);
                                    }

                                    if (lineFeatures.Any())
                                    {
                                        lineFeatureTable.FeatureRequestMode = FeatureRequestMode.ManualCache;
                                        MainMap.OperationalLayers.FirstOrDefault(x => x.Name == "LineLocation").IsVisible = true;
                                        await lineFeatureTable.LoadOrRefreshFeaturesAsync(lineFeatures);
                                    }

                                    if (polyFeatures.Any())
                                    {
                                        polyFeatureTable.FeatureRequestMode = FeatureRequestMode.ManualCache;
                                        MainMap.OperationalLayers.FirstOrDefault(x => x.Name == "PolygonLocation").IsVisible = true;
                                        await polyFeatureTable.LoadOrRefreshFeaturesAsync(polyFeatures);
                                    }
                                }
                                else
                                {
                                    // Any other layer is made visible again after the hiding loop
                                    // and filled with the whole result list through the selected
                                    // feature's table.
                                    var l = MainMap.OperationalLayers.FirstOrDefault(x => x.Name == layerName);
                                    if (l != null)
                                    {
                                        l.IsVisible = true;
                                    }
                                    await _featureTable.LoadOrRefreshFeaturesAsync(e.SearchResultFeatureList);
                                }
                            }
                        }
                    }

                    // Zoom to results
                    ShowSelectFeature(e.FeatureGeometry);
                    // Cleared after zooming, so a later call with the same argument skips the
                    // layer and table work above.
                    e.IsShowingResult = false;
                    
                    // Highlight with graphics when the layers do not show the original symbols
                    if (AppSetting.IsOffline || !AppSetting.SearchOriginalSymbol)
                    {
                        if (e.NotShowIndividualFig == false)
                        {
                            // One result is highlighted by its geometry. When individual figures
                            // are suppressed, the whole result list is drawn instead.
                            HighlightFeatures(e.FeatureGeometry, e);
                        }
                        else
                        {
                            ShowAllFigures(e.SearchResultInformationList);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The title names the search-result map step, so the alert shows where the exception
            // surfaced along with its message.
            await Application.Current.MainPage.DisplayAlert(" SearchResultMapAsync: ", ex.Message, "Ok");
        }
    }
}

/// <summary>
/// Plain settable values with no logic; nothing here links the two flags or checks the object id.
/// </summary>
public class StormDrainParams
{
    public ActivityStromDrainInformation ObjStormDrainInformation
    {
        get;set;
    }

    public bool FirstFlag
    {
        get;set;
    }
    public string ObjectId
    {
        get; set;
    }
    public bool SecondFlag
    {
        get; set;
    }
}
