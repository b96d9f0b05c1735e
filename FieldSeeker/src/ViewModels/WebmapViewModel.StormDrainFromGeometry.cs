/*
 * Finds the storm drains that intersect the Buffers geometry and records a treatment or a dry mark
 * on them, or adds a new drain at the device's position when none is found. A first call with i
 * equal to 0 queries the drains, either offline or from the service table, and keeps those whose
 * symbology reads "needs treatment". It updates one drain directly, lets the user pick one or all
 * of several, or creates a feature and updates it through UpdateStormDrain. That call saves its
 * arguments in storedParams and sets warningMessage, selectOneFrommap and message. A later call
 * with a nonzero i reads those fields to repeat the same update, or stops early, so it relies on
 * the first call having run. Session counters in Models.AppSetting are raised after each success.
 */
using CommunityToolkit.Mvvm.Input;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Maui;
using Esri.ArcGISRuntime.Tasks.NetworkAnalysis;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Editing;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using MauiPopup;
using Application = Microsoft.Maui.Controls.Application;
using DrawingColor = System.Drawing.Color;
using Exception = System.Exception;

namespace FieldSeeker.ViewModels;

public partial class WebmapViewModel : BaseViewModel
{
    /// <summary>
    /// Static, so the value is shared by every instance; the first pass sets it to the number of
    /// matching drains and the follow-up call sets it back to 1.
    /// </summary>
    public static int countStormDrains = 1;
    public static double Quantity;
    public static double AvailableFirstProductQuantity;
    public static double AvailableSecondProductQuantity;
    public static MapView WebMapView = null;
    private static StackLayout ULVandBarrierDetails = null;
    public static Microsoft.Maui.Controls.Grid MainScreenGrid = null;
    private static string InitialMapArea = string.Empty;
    public static GraphicsOverlay Graphicoverlay = null;
    /// <summary>
    /// Static list that gains the device's point each time a drain has to be created; the insert
    /// and CreateFeature calls below read its element 0.
    /// </summary>
    private static List<MapPoint> PointArrayList = new();
    public static string PloygonFieldScouting = string.Empty;
    private static PolygonBuilder PolygonBuilderObject = null;
    private static PolylineBuilder PolylineBuilderObject = null;

    /// <summary>
    /// Asynchronously retrieves StormDrain and updates their activity status based on the specified type.
    /// </summary>
    /// <param name="StromDrains">The type of StormDrain activity (e.g., "Treatment" or "Dry").</param>
    /// <param name="i">An optional parameter. When set to 0, the code processes StormDrain and performs StormDrain updates.
    /// When set to an value other than 0, the code handles scenarios involving StormDrain count and status messages.</param>
    public async Task GetStormDrainFromGeomerty(string StromDrains, int i = 0)
    {
        // Any exception is logged through AppCenter, shown through Common.DisplayExceptionMessage,
        // and clears the busy state and the select-all flag, so a failing query or update never
        // leaves the page busy.
        try
        {
            // The value 0 marks the first pass, which queries, creates and updates; any other
            // value runs the follow-up, which repeats the stored update or stops early.
            if (i == 0)
            {
                // These flags and strings are read by the follow-up call, so they are reset here
                // to keep values from an earlier run from stopping or changing it.
                selectOneFrommap = false;
                warningMessage = false;
                message = "";
                IsBusy = true;
                ObjectIDList = string.Empty;
                // The layer is kept only to be stored in
                // objStormDrainInformation.SelectedFeatureLayer when matching drains are found.
                FeatureLayer _featureLayer = await
                    Common.GetFeatureLayerByName(Models.AppSetting.Layers.StormDrain, MainMap);

                QueryParameters queryParams = new QueryParameters();

                var bufferMiles = 0.18939393935722;
                if (Buffers != null)
                {
                    var extent = Buffers.Extent;
                    var envp = new Envelope(extent.XMin - bufferMiles, extent.YMin - bufferMiles, extent.XMax + bufferMiles, extent.YMax + bufferMiles, WebMapView.SpatialReference);
                }

                // The query returns geometry in the map view's spatial reference, so the geometry
                // copied into the activity list lines up with the map.
                queryParams.ReturnGeometry = true;
                queryParams.Geometry = Buffers;
                queryParams.OutSpatialReference = WebMapView.SpatialReference;
                queryParams.SpatialRelationship = SpatialRelationship.Intersects;

                List<Feature> StormDrainFeatures = new List<Feature>();

                // Make case insensitive regardless
                if (Models.AppSetting.IsOffline)
                {
                    // Offline mode reads the same query from local data through
                    // Common.GetFeatureData instead of the service table.
                    StormDrainFeatures = await Common.GetFeatureData(queryParams,
                        Models.AppSetting.Layers.StormDrain);
                    // ToLower on both sides makes "Needs Treatment" and "NEEDS TREATMENT" both
                    // match; a feature whose symbology attribute is null makes ToString throw,
                    // which the catch block reports.
                    StormDrainFeatures = StormDrainFeatures.Where(x => x.Attributes[Models.AppSetting.Field.SymbologyLower].ToString().ToLower() == "needs treatment").ToList();
                }
                else
                {
                    // LoadAll makes every attribute available, which both the symbology filter and
                    // the ObjectId read below need.
                    StormDrainFeatures = (await (await Common.GetServiceFeatureTableByName(Models.AppSetting.Layers.StormDrain, MainMap)).QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll)).ToList();
                    StormDrainFeatures = StormDrainFeatures.Where(x => x.Attributes[Models.AppSetting.Field.SymbologyLower].ToString().ToLower() == "needs treatment").ToList();
                }


                // Matching drains go to the update path; with none, the else branch creates a new
                // drain at the current location.
                if (StormDrainFeatures.Any())
                {
                    objStormDrainInformation = new ActivityStromDrainInformation();

                    // Example: matches with object ids 12, 15 and 20 give a count of 3 and
                    // ObjectIDList "12,15,20,"; Trim removes only whitespace, so the trailing
                    // comma stays in CommaSeperatedObjectId.
                    countStormDrains = 0;
                    foreach (Feature StormDrainFeature in StormDrainFeatures)
                    {
                        ObjectIDList = ObjectIDList + StormDrainFeature.GetAttributeValue(Models.AppSetting.Field.ObjectId) + ",";
                        countStormDrains++;
                    }

                    objStormDrainInformation.SelectedFeatureLayer = _featureLayer;

                    objStormDrainInformation.CommaSeperatedObjectId = ObjectIDList.Trim();
                    if (StromDrains == "Treatment")
                    {
                        // Only Treatment copies the first matching drain's geometry into the first
                        // entry of the static activity list, which must already hold an entry or
                        // the indexer throws.
                        ActivityStromDrainInformation
                            .ActivityStromDrainInformationList[0].FeatureGeometry = StormDrainFeatures.FirstOrDefault().Geometry;

                        objStormDrainInformation.Symbology = StromDrains;
                    }
                    else if (StromDrains == "Dry")
                    {
                        objStormDrainInformation.Symbology = StromDrains;
                    }

                    objStormDrainInformation.StromDrainType = StromDrains;

                    // The count is shown before any update, so the user sees it even if the user
                    // cancels the selection later.
                    await Application.Current.MainPage.DisplayAlert("Info!", countStormDrains + " Storm Drains Found.", "OK");

                    // A single match is updated at once with FirstFlag true and no object id,
                    // without asking the user which drain to use.
                    if (countStormDrains == 1)
                    {
                        IsBusy = true;
                        bool updateStatus = await UpdateStormDrain(objStormDrainInformation,
                            true, "", false);

                        // The exact arguments are saved so the follow-up call can repeat this
                        // UpdateStormDrain call unchanged.
                        storedParams = new StormDrainParams
                        {
                            ObjStormDrainInformation = objStormDrainInformation,
                            FirstFlag = true,
                            ObjectId = "",
                            SecondFlag = false
                        };

                        if (updateStatus)
                        {
                            if (StromDrains == "Treatment")
                            {
                                // Treatment and Dry feed separate counters, while
                                // TotalVisitStromdrain counts every visited drain of either type.
                                Models.AppSetting.TotlaStromDrainTreated++;
                                StormDrainMsg = "Treated";
                            }
                            else if (StromDrains == "Dry")
                            {
                                Models.AppSetting.TotalMarkedStromDrain++;
                                StormDrainMsg = "Dry";
                            }

                            Models.AppSetting.TotalVisitStromdrain++;

                            // In composite mode the success text is kept in message instead of
                            // being shown, and the follow-up call displays it after its own update
                            // succeeds.
                            if (!Compositetype)
                            {
                                await Application.Current.MainPage.DisplayAlert("Info!",
                                    "One Storm Drain updated as " + StormDrainMsg + " successfully.", "OK");
                            }
                            else
                            {
                                message = "One Storm Drain updated as " + StormDrainMsg + " successfully.";
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Info!",
                              "One Storm Drain not updated as " + StormDrainMsg + " successfully.", "OK");
                            // Setting warningMessage makes the follow-up call return early instead
                            // of repeating the failed update.
                            warningMessage = true;
                        }
                    }
                    else
                    {
                        // With several matches the user chooses from the options in
                        // AppConstant.StormDrainSelection; only the "Select All" option leads to
                        // an update in this method.
                        string stormDrainSelection = await PopupAction.DisplayPopup(new DisplaySelectionSheetPopup(
                            "Select Treated type", AppConstant.StormDrainSelection.ToList()));

                        // Cancelling returns before any counter changes, and sets warningMessage
                        // so the follow-up call stops early.
                        if (stormDrainSelection == "Cancel")
                        {
                            IsBusy = false;
                            warningMessage = true;
                            return;
                        }

                        // The treated counter is cleared before a multi-drain choice, so after a
                        // successful select-all it equals the number of drains just treated.
                        Models.AppSetting.TotlaStromDrainTreated = 0;
                        switch (stormDrainSelection)
                        {
                            case "Select One Storm Drain from Map":
                                // Choosing one drain hands the activity list over as first-product
                                // data; selectOneFrommap then makes the follow-up call save the
                                // second-product data and return without updating.
                                Models.AppSetting.firstProductData = ActivityStromDrainInformation.ActivityStromDrainInformationList;
                                selectOneFrommap = true;
                                break;
                            case "Select All Storm Drain from Map":
                                Models.AppSetting.selectAllStromDrainFromMap = true;
                                if (StromDrains == "Treatment")
                                {
                                    // Example: a Quantity of "2.5" for 4 drains needs 10; with an
                                    // AvailableQty of 8 the alert is shown and the method returns
                                    // before any drain is updated.
                                    if ((Convert.ToDouble(ActivityStromDrainInformation.ActivityStromDrainInformationList[0].Quantity) * countStormDrains) > ActivityStromDrainInformation.ActivityStromDrainInformationList[0].AvailableQty)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Available quantity is less then required quantity to do treatment", "OK");
                                        IsBusy = false;
                                        warningMessage = true;
                                        return;
                                    }
                                }
                                break;
                        }

                        if (stormDrainSelection == "Select All Storm Drain from Map")
                        {
                            // FirstFlag is false here, unlike the single-drain update, and the
                            // object id stays empty, so the update relies on the comma-separated
                            // ids stored in objStormDrainInformation.
                            bool isUpdated = await UpdateStormDrain(objStormDrainInformation, false, "", false);

                            storedParams = new StormDrainParams
                            {
                                ObjStormDrainInformation = objStormDrainInformation,
                                FirstFlag = false,
                                ObjectId = "",
                                SecondFlag = false
                            };

                            if (isUpdated)
                            {
                                if (StromDrains == "Treatment")
                                {
                                    // Example: 4 drains treated add 4 to the counter, which was
                                    // set to 0 at the selection step, and 4 to the visit total.
                                    Models.AppSetting.TotlaStromDrainTreated += countStormDrains;
                                    StormDrainMsg = "Treated";
                                }
                                if (StromDrains == "Dry")
                                {
                                    Models.AppSetting.TotalMarkedStromDrain += countStormDrains;
                                    StormDrainMsg = "Dry";
                                }

                                Models.AppSetting.TotalVisitStromdrain += countStormDrains;

                                if (!Compositetype)
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!",
                                        "All Storm Drains updated as " + StormDrainMsg + " successfully.", "OK");
                                }
                                else
                                {
                                    message = "All Storm Drains updated as " + StormDrainMsg + " successfully.";
                                }

                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Info!",
                                  "All Storm Drains not updated as " + StormDrainMsg + " successfully.", "OK");
                                warningMessage = true;
                            }

                            // Outside composite mode the select-all flag is cleared now; in
                            // composite mode it stays set until the follow-up call clears it.
                            if (!Compositetype)
                            {
                                Models.AppSetting.selectAllStromDrainFromMap = false;
                            }
                        }
                    }
                    IsBusy = false;
                }
                else
                {
                    // No matching drain: a new one is built from the device position and given
                    // treated or dry attributes before being saved.
                    objStormDrainInformation = new ActivityStromDrainInformation();
                    bool isUpdate = false;

                    Dictionary<string, object> StormDrainAttributes = new Dictionary<string, object>();

                    // Location display is turned on if it was off; when no position is available
                    // yet, Common.CurrentXLat and CurrentYLon keep the values from an earlier fix.
                    if (!WebMapView.LocationDisplay.IsEnabled)
                    {
                        WebMapView.LocationDisplay.IsEnabled = true;
                    }
                    if (WebMapView.LocationDisplay.IsEnabled && WebMapView.LocationDisplay.Location != null &&
                            WebMapView.LocationDisplay.Location.Position != null)
                    {
                        // ✅ If the current location is already WGS 84 get and assign X & Y co-odinates to fields.

                        if (WebMapView.LocationDisplay.Location.Position.SpatialReference == Models.WebMapModel.Webmap.SpatialReference)
                        {
                            // The position already uses the web map's spatial reference, so its X
                            // and Y are copied without projection.
                            var xlat = WebMapView.LocationDisplay.Location.Position.X;
                            var ylon = WebMapView.LocationDisplay.Location.Position.Y;
                            Common.CurrentXLat = xlat;
                            Common.CurrentYLon = ylon;
                        }
                        else
                        {
                            // + Project to WGS 84 first and then Select & Store the XLat & YLon attributes from map 
                            //Set CurrentX, CurrentY values on projected geometry else it uses previous projected values
                            var wgs84EquivalentMapPoint = (MapPoint)GeometryEngine.Project(WebMapView.LocationDisplay.Location.Position, Models.WebMapModel.Webmap.SpatialReference);
                            Common.CurrentXLat = wgs84EquivalentMapPoint.X;
                            Common.CurrentYLon = wgs84EquivalentMapPoint.Y;
                        }

                    }

                    // The new drain's point uses the stored coordinates in the web map's spatial
                    // reference, the same reference they were projected into above.
                    MapPoint mapPoint = new MapPoint(Common.CurrentXLat, Common.CurrentYLon, WebMapModel.Webmap.SpatialReference);
                    PointArrayList.Add(mapPoint);

                    if (StromDrains == "Treatment")
                    {
                        // Example: a ProductDuration of 30 sets the next treatment 30 days after
                        // local now, while the last treat date is stored in UTC.
                        DateTime nextTreatDate = DateTime.Now.AddDays(ProductDuration);
                        DateTime treatDate = DateTime.UtcNow;
                        objStormDrainInformation.Symbology = "Treatment";
                        StormDrainAttributes.Add(Models.AppSetting.Field.SymbologyCamel, "Treated");
                        StormDrainAttributes.Add(Models.AppSetting.Field.LastStatus, "Treated");
                        StormDrainAttributes.Add(Models.AppSetting.Field.LastAction, "Treated");
                        StormDrainAttributes.Add(Models.AppSetting.Field.NextTreatmentDate, nextTreatDate);
                        StormDrainAttributes.Add(Models.AppSetting.Field.LastTreatDate, treatDate);
                    }
                    else if (StromDrains == "Dry")
                    {
                        // The dry interval is the custom value stored for "Dry" in
                        // SDCustomretreat, or SDTreatInterval when there is none or when the
                        // custom value is "skip".
                        string SDCustomretreat = "";
                        if (Models.AppSetting.SDCustomretreat.ContainsKey(StromDrains))
                        {
                            SDCustomretreat = AppSetting.SDCustomretreat[StromDrains];
                        }
                        else
                        {
                            SDCustomretreat = AppSetting.SDTreatInterval.ToString();
                        }

                        if (SDCustomretreat == "skip")
                        {
                            SDCustomretreat = AppSetting.SDTreatInterval.ToString();
                        }

                        // Example: a custom value of "14" sets the next treatment 14 days from
                        // now; a text that is not a whole number makes Int32.Parse throw, and the
                        // catch block reports it.
                        DateTime nextTreatDate = DateTime.Now.AddDays(Int32.Parse(SDCustomretreat));
                        // The indexer adds the key to the new dictionary; the three Add calls
                        // after it would throw if a key were already present.
                        StormDrainAttributes[Models.AppSetting.Field.NextTreatmentDate] = nextTreatDate;
                        objStormDrainInformation.Symbology = "Dry";
                        StormDrainAttributes.Add(Models.AppSetting.Field.SymbologyCamel, "Dry");
                        StormDrainAttributes.Add(Models.AppSetting.Field.LastStatus, "Dry");
                        StormDrainAttributes.Add(Models.AppSetting.Field.LastAction, "Dry");
                    }

                    if (Models.AppSetting.IsOffline)
                    {
                        // Offline, the feature is inserted through Common.InsertFeatureData and
                        // then updated with the object id held in
                        // Models.AppSetting.SDOfflineObjectID.
                        if (await Common.InsertFeatureData(StormDrainAttributes, PointArrayList[0], Models.AppSetting.Layers.StormDrain))
                        {
                            if (StromDrains == "Treatment" || StromDrains == "Dry")
                            {
                                isUpdate = await UpdateStormDrain(objStormDrainInformation, true, Models.AppSetting.SDOfflineObjectID, true);

                                storedParams = new StormDrainParams
                                {
                                    ObjStormDrainInformation = objStormDrainInformation,
                                    FirstFlag = true,
                                    ObjectId = Models.AppSetting.SDOfflineObjectID,
                                    SecondFlag = true
                                };
                            }
                            // Offline, the counters are raised once the insert succeeds, whatever
                            // UpdateStormDrain returned.
                            if (StromDrains == "Treatment")
                            {
                                Models.AppSetting.TotlaStromDrainTreated++;
                                StormDrainMsg = "Treated";
                            }
                            if (StromDrains == "Dry")
                            {
                                Models.AppSetting.TotalMarkedStromDrain++;
                                StormDrainMsg = "Dry";
                            }

                            Models.AppSetting.TotalVisitStromdrain++;
                            if (!Compositetype)
                            {
                                await Application.Current.MainPage.DisplayAlert("Info!",
                                           "One Storm Drain Created and Marked as " + StormDrainMsg + " Successfully",
                                           "OK");
                                LoaderLabelText = "Loading";
                                IsBusy = false;
                            }
                            else
                            {
                                message = "One Storm Drain Created and Marked as " + StormDrainMsg + " Successfully";
                            }
                        }
                        else
                        {
                            // A failed insert returns at once with warningMessage set, so
                            // DrawStormDrainAreaNearByGps is not called and the follow-up call
                            // stops early.
                            await Application.Current.MainPage.DisplayAlert("Info!",
                                        "Storm Drain not Created Successfully.",
                                        "OK");
                            IsBusy = false;
                            warningMessage = true;
                            return;
                        }
                    }
                    else
                    {
                        ServiceFeatureTable StormfeatureTable = await Common.GetServiceFeatureTableByName(Models.AppSetting.Layers.StormDrain, MainMap);
                        // The new feature is added to the service table and sent with
                        // ApplyEditsAsync; each edit result then gives the object id used for the
                        // update.
                        var table = StormfeatureTable.CreateFeature(StormDrainAttributes, PointArrayList[0]);

                        await StormfeatureTable.AddFeatureAsync(table);
                        var result = await StormfeatureTable.ApplyEditsAsync();
                        foreach (var r in result)
                        {
                            if (StromDrains == "Treatment" || StromDrains == "Dry")
                            {
                                isUpdate = await UpdateStormDrain(objStormDrainInformation, true, r.ObjectId.ToString(), true);

                                storedParams = new StormDrainParams
                                {
                                    ObjStormDrainInformation = objStormDrainInformation,
                                    FirstFlag = true,
                                    ObjectId = r.ObjectId.ToString(),
                                    SecondFlag = true
                                };
                            }
                            // A result with errors shows the alert and returns without raising
                            // counters or drawing; the update for that result has already run by
                            // this point.
                            if (r.CompletedWithErrors)
                            {
                                await Application.Current.MainPage.DisplayAlert("Info!",
                                    "Storm Drain not Created Successfully.",
                                    "OK");
                                IsBusy = false;
                                return;
                            }

                            // Online, the counters are raised only when UpdateStormDrain
                            // succeeded.
                            if (isUpdate)
                            {
                                if (StromDrains == "Treatment")
                                {
                                    Models.AppSetting.TotlaStromDrainTreated++;
                                    StormDrainMsg = "Treated";
                                }
                                if (StromDrains == "Dry")
                                {
                                    Models.AppSetting.TotalMarkedStromDrain++;
                                    StormDrainMsg = "Dry";
                                }

                                Models.AppSetting.TotalVisitStromdrain++;
                                LoaderLabelText = "Loading";
                                if (!Compositetype)
                                {
                                    await Application.Current.MainPage.DisplayAlert("Info!",
                                            "One Storm Drain Created and Marked as " + StormDrainMsg + " Successfully",
                                            "OK");
                                }
                                else
                                {
                                    message = "One Storm Drain Created and Marked as " + StormDrainMsg + " Successfully";
                                }
                            }
                        }
                    }
                }
                // Every first pass that does not return early ends here, clearing the busy state
                // and calling DrawStormDrainAreaNearByGps.
                LoaderLabelText = "Loading";
                IsBusy = false;
                DrawStormDrainAreaNearByGps();
            }
            else
            {
                // A cancelled selection, a failed update, a short quantity or a one-drain map
                // choice ends the follow-up here, after clearing the select-all flag and saving
                // the list as second-product data.
                if (warningMessage || selectOneFrommap)
                {
                    Models.AppSetting.selectAllStromDrainFromMap = false;
                    Models.AppSetting.secondProductData = ActivityStromDrainInformation.ActivityStromDrainInformationList;
                    return;
                }

                // Repeats the update saved by the first pass; if no first pass set storedParams,
                // the null access is reported by the catch block.
                bool updateStatus = await
                    UpdateStormDrain(storedParams.ObjStormDrainInformation, storedParams.FirstFlag, storedParams.ObjectId,
                    storedParams.SecondFlag);

                if (updateStatus)
                {
                    // Shows the text saved in composite mode by the first pass, which is empty if
                    // that pass kept none.
                    await Application.Current.MainPage.DisplayAlert("Info!", message, "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Info!", "Something went wrong.", "OK");
                }
                // The count goes back to its starting value of 1 and the select-all flag is
                // cleared, so the next first pass starts clean.
                countStormDrains = 1;
                Models.AppSetting.selectAllStromDrainFromMap = false;
            }
        }
        catch (Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            IsBusy = false;
            Common.DisplayExceptionMessage(e.Message);
            Models.AppSetting.selectAllStromDrainFromMap = false;
        }
    }

    /// <summary>
    /// Returns true when the layer's FeatureTable equals _featureTable under ==, so it can serve as
    /// a predicate for finding the layer built on that table.
    /// </summary>
    private bool IsLayerOfFeatureTable(FeatureLayer l)
    {
        return l.FeatureTable == _featureTable;
    }
}
