/*
 * Records field scouting dips at the device's GPS position and drives the map's field scouting
 * panels through a shared WebmapViewModel. Each colour tap plays a sound, then builds a
 * FieldScoutingIdentity with a coloured marker and local and UTC timestamps, and appends it to the
 * static FieldScoutingIdentity.FieldScoutingList. That static list is the shared state: delete
 * removes its last entry, the close handlers clear it, and finishing reads it. Finishing either
 * opens a dips summary for nearby polygons or, if the user confirms, saves each dip and removes it
 * from the list. The PTA, polygon, cancel, apply and close handlers only switch frame visibility
 * flags on the view model and call its drawing or saving methods.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using static FieldSeekerMAUI.Constants.AppConstant;
using static FieldSeekerMAUI.Helpers.Common;

namespace FieldSeeker.Views.FieldScouting;

/// <summary>
/// Field scouting content view
/// </summary>
public partial class FieldScouting : ContentView
{
    #region Object
    /// <summary>
    /// Holds the most recently built dip; each call to PreparingFScoutingPointList replaces it
    /// before adding it to the shared list.
    /// </summary>
    public FieldScoutingIdentity ObjFieldScouting;
    #endregion

    //Declaration
    WebmapViewModel webMapViewModel { get; set; }
    List<FieldScoutingIdentity> FieldScoutingIdentityCollection = new List<FieldScoutingIdentity>();
    List<PolygonsByGPSInfo> NearBySoutingGPSPolygonsLists = new List<PolygonsByGPSInfo>();
    /// <summary>
    /// Set in OnFinishFromFieldScouting just before the save loop and cleared by any dip that fails
    /// to save, so after the loop it is true only if every dip was saved.
    /// </summary>
    private bool IsAllSave = false;
    /// <summary>
    /// Copied from AppSetting once in the constructor, so a later change to
    /// AppSetting.ScoutingInterval does not reach an instance that already exists.
    /// </summary>
    public double ScoutingInterval;
    public event EventHandler<FieldScoutingIdentity> OnFieldScoutingActivity;
    public FieldScouting(WebmapViewModel _webMapViewModel)
    {
        // The view model and AppSetting flags are set after InitializeComponent, so the XAML
        // controls exist before any of the later calls run.
        InitializeComponent();
        webMapViewModel = _webMapViewModel;
        AppSetting.IsFieldScoutingContinue = true;
        AppSetting.FollowGPSSwtToggled = true;
        // Default layout is the controls frame alone at full height; the branches below may
        // override it.
        webMapViewModel.ControlFrameVisibility = true;
        webMapViewModel.PTAFrameVisibility = false;
        webMapViewModel.SubmitFrameVisibility = false;
        VerticalOptions = LayoutOptions.FillAndExpand;

        // The checks run in this order, so when IsTreatmentDraw is also set, its frame choice is
        // applied last and is the one that stays.
        if (AppSetting.IsApplyPolygonFormmClick)
        {
            webMapViewModel.ControlFrameVisibility = false;
            webMapViewModel.PTAFrameVisibility = false;
            webMapViewModel.SubmitFrameVisibility = true;
            VerticalOptions = LayoutOptions.EndAndExpand;
            webMapViewModel.SaveByFieldScounting();
        }
        if (AppPreFillData.IsSVTreatment)
        {
            webMapViewModel.IsTreatment = true;
            // The flag is reset before AddTreatmentDrawFromSiteVisit runs, so the site visit
            // treatment draw starts only once per request and not again the next time this view is
            // built.
            AppPreFillData.IsSVTreatment = false;
            webMapViewModel.AddTreatmentDrawFromSiteVisit();
        }
        if (AppSetting.IsTreatmentDraw)
        {
            webMapViewModel.ControlFrameVisibility = false;
            webMapViewModel.PTAFrameVisibility = false;
            webMapViewModel.SubmitFrameVisibility = true;
            VerticalOptions = LayoutOptions.EndAndExpand;
        }
        ScoutingInterval = AppSetting.ScoutingInterval;
    }
    /// <summary>
    /// Larvae tapped(Red)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Larvae_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // Red dip: the code passes larvaeIdentifier 2 and the "Red" symbol.
            FieldSeekerMAUI.Helpers.Common.PlaySoundAndVibration("glasspingLarvaeFound.mp3", mediaElement); //13-06-2024
            var larvaeIdentifier = 2;
            // PreparingFScoutingPointList is async void and is not awaited, so this try block only
            // catches errors thrown before its first await; later errors are caught inside that
            // method.
            PreparingFScoutingPointList(larvaeIdentifier, "Red"); //26-06-24

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Delete Red, Yello, Blue dip points
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void Delete_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // Works as an undo: only the most recently added dip is removed, whatever its colour.
            FieldSeekerMAUI.Helpers.Common.PlaySoundAndVibration("Delete.mp3", mediaElement); //13-06-2024          
            if (FieldScoutingIdentity.FieldScoutingList != null && FieldScoutingIdentity.FieldScoutingList.Count > 0)
            {
                // Example: with three dips in the list, lastIndex is 2 and the third dip added is
                // removed.
                var lastIndex = FieldScoutingIdentity.FieldScoutingList.Count - 1;
                FieldScoutingIdentity.FieldScoutingList.RemoveAt(lastIndex);
            }
            else
            {
                // Both an empty list and a null list lead to this alert, because the null check
                // comes first in the condition.
                await Application.Current.MainPage.DisplayAlert("Info!", "No Dips found to delete", "OK");
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Wet-No Larvae tapped(Blue)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void WetNoLarvae_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            FieldSeekerMAUI.Helpers.Common.PlaySoundAndVibration("BlopWaterNoLarvae.mp3", mediaElement); //13-06-2024
            // Blue dip: the code passes larvaeIdentifier 1 and the "Blue" symbol.
            var larvaeIdentifier = 1;
            PreparingFScoutingPointList(larvaeIdentifier, "Blue"); //26-06-24
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Dry site tapped(Yellow)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Dry_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            FieldSeekerMAUI.Helpers.Common.PlaySoundAndVibration("SplatMiscDrycontainer.mp3", mediaElement); //13-06-2024
            // Yellow dip: the code passes larvaeIdentifier 3 and the "Yellow" symbol.
            var larvaeIdentifier = 3;
            PreparingFScoutingPointList(larvaeIdentifier, "Yellow"); //26-06-24
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Map tapped(Green)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void Map_Tapped(object sender, TappedEventArgs e)
    {
    }
    /// <summary>
    /// Finish tapped(navigate back to scounting map)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void Finish_Tapped(object sender, TappedEventArgs e)
    {
        // The frame stays disabled while the finish flow awaits, so repeated taps cannot start it
        // twice; OnFinishFromFieldScouting catches its own exceptions, so the frame is always
        // re-enabled.
        ControlsFrame.IsEnabled = false; // 13-06-2024
        await OnFinishFromFieldScouting(); // 13-06-2024        
        ControlsFrame.IsEnabled = true; // 13-06-2024
    }
    /// <summary>
    /// Public and async void, so callers cannot await it or see whether a dip was added; every
    /// failure is reported and handled inside the catch.
    /// </summary>
    public async void PreparingFScoutingPointList(int larvaeIdentifier, string color)
    {
        try
        {
            // Must finish before the coordinates are read, because the zero check below uses the
            // values that GetCurrentLocation leaves in CurrentXLat and CurrentYLon.
            await GetCurrentLocation();
            // If either coordinate is exactly 0, nothing is added and the user gets no message, so
            // a tap without a location fix is silently dropped.
            if (CurrentXLat != 0 && CurrentYLon != 0)
            {
                ObjFieldScouting = new FieldScoutingIdentity();
                // CurrentXLat is passed as the x argument and CurrentYLon as the y argument, in
                // the webmap's spatial reference.
                var mapLocation = new MapPoint(CurrentXLat, CurrentYLon, WebMapModel.Webmap.SpatialReference);
                SimpleMarkerSymbol pointsSymbol = null;
                // Only the five listed strings produce a symbol, all 50-point circles with a 3.5
                // outline; any other string leaves pointsSymbol null. The handlers in this class
                // pass only Red, Blue and Yellow.
                switch (color)
                {
                    case "Red":
                        pointsSymbol = new SimpleMarkerSymbol()
                        {
                            Color = Color.Red,
                            Size = 50,
                            Style = SimpleMarkerSymbolStyle.Circle,
                            Outline = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, Color.Black, 3.5),
                        };
                        break;
                    case "Yellow":
                        pointsSymbol = new SimpleMarkerSymbol()
                        {
                            Color = Color.Yellow,
                            Size = 50,
                            Style = SimpleMarkerSymbolStyle.Circle,
                            Outline = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, Color.Black, 3.5),
                        };
                        break;
                    case "Blue":
                        pointsSymbol = new SimpleMarkerSymbol()
                        {
                            Color = Color.Blue,
                            Size = 50,
                            Style = SimpleMarkerSymbolStyle.Circle,
                            Outline = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, Color.Black, 3.5),
                        };
                        break;
                    case "Green":
                        pointsSymbol = new SimpleMarkerSymbol()
                        {
                            Color = Color.Green,
                            Size = 50,
                            Style = SimpleMarkerSymbolStyle.Circle,
                            Outline = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, Color.Black, 3.5),
                        };
                        break;
                    // Black is the only case with a red outline; every other colour has a black
                    // outline.
                    case "Black":
                        pointsSymbol = new SimpleMarkerSymbol()
                        {
                            Color = Color.Black,
                            Size = 50,
                            Style = SimpleMarkerSymbolStyle.Circle,
                            Outline = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, Color.Red, 3.5),
                        };
                        break;
                }
                var CurrentGraphic = new Graphic(mapLocation, pointsSymbol);

                // The graphic, symbol, identifier and point are all kept on the dip, so later
                // saving can read Point and larvaeIdentifier and map display can use GRAPHIC.
                ObjFieldScouting.GRAPHIC = CurrentGraphic;
                ObjFieldScouting.MarkerSymology = pointsSymbol;
                ObjFieldScouting.larvaeIdentifier = larvaeIdentifier;
                ObjFieldScouting.Flag = true;
                ObjFieldScouting.Point = mapLocation;

                var datetimelocal = System.DateTime.Now;
                var datetimeglobal = System.DateTime.UtcNow;
                // Builds midnight of the current day and then adds the time of day, which gives
                // back the same clock time with DateTimeKind Unspecified.
                DateTime localDate = new DateTime(datetimelocal.Year, datetimelocal.Month, datetimelocal.Day);
                localDate = localDate.Add(datetimelocal.TimeOfDay);
                // The string round trip through ToString and Convert.ToDateTime uses the current
                // culture. Where the general format shows whole seconds, fractions are lost: for
                // example, 14:05:07.123 becomes 14:05:07.000.
                string datelocal = localDate.ToString();
                // The same steps run on UtcNow, so TimeStampGlobal holds UTC clock time but is
                // marked Unspecified, not Utc.
                DateTime globalDate = new DateTime(datetimeglobal.Year, datetimeglobal.Month, datetimeglobal.Day);
                globalDate = globalDate.Add(datetimeglobal.TimeOfDay);
                string dateglobal = globalDate.ToString();
                ObjFieldScouting.TimeStampLocal = Convert.ToDateTime(datelocal);
                ObjFieldScouting.TimeStampGlobal = Convert.ToDateTime(dateglobal);
                
                // When the shared list is null, the dip is built but discarded, and no message is
                // shown.
                if (FieldScoutingIdentity.FieldScoutingList != null)
                {
                    FieldScoutingIdentity.FieldScoutingList.Add(ObjFieldScouting);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }

    /// <summary>
    /// Controls tapped
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Controls_Tapped(object sender, TappedEventArgs e)
    {
        webMapViewModel.ControlFrameVisibility = true;
        webMapViewModel.PTAFrameVisibility = false;
        webMapViewModel.SubmitFrameVisibility = false;
        VerticalOptions = LayoutOptions.FillAndExpand;
        // Clears the scouting type and every graphics overlay before SaveByFieldScounting runs, so
        // the save step starts from an empty overlay state.
        AppSetting.FieldScoutingType = string.Empty;
        WebmapViewModel.ClearAllGraphicsOverlay();
        webMapViewModel.SaveByFieldScounting();
    }
    /// <summary>
    /// PTA tapped
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PTA_Tapped(object sender, TappedEventArgs e)
    {
        // The view model reads this marker string to know that the PTA placement began from field
        // scouting; it is set before AddPTALOcation is called.
        WebmapViewModel.PloygonFieldScouting = "FieldScouting";
        webMapViewModel.AddPTALOcation();
        webMapViewModel.ControlFrameVisibility = false;
        webMapViewModel.PTAFrameVisibility = false;
        webMapViewModel.SubmitFrameVisibility = true;
        VerticalOptions = LayoutOptions.EndAndExpand;
    }
    /// <summary>
    /// Polygon tapped
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Polygon_Tapped(object sender, TappedEventArgs e)
    {
        WebmapViewModel.PloygonFieldScouting = "FieldScouting";

        // The geometry type is set to the Polygon name before SaveByFieldScounting, which reads
        // WebmapViewModel.GeometryType.
        WebmapViewModel.GeometryType = GeomType.Polygon.ToString();
        webMapViewModel.SaveByFieldScounting();
        webMapViewModel.ControlFrameVisibility = false;
        webMapViewModel.PTAFrameVisibility = false;
        webMapViewModel.SubmitFrameVisibility = true;
        VerticalOptions = LayoutOptions.EndAndExpand;
        webMapViewModel.EditFormFrameVisibility = true;
        webMapViewModel.MeasurementValueFrameVisibility = false;
        // The top margin of 80 moves the profile and refresh stack down while the edit form and
        // floater frames are shown.
        webMapViewModel.ProfileRefreshStackMargin = new Microsoft.Maui.Thickness(0, 80, 20, 0);
        webMapViewModel.ProfileFrameVisibility = false;
        webMapViewModel.DynamicFloaterFrameVisibility = true;
        webMapViewModel.ToolsFrameVisibility = false;
        webMapViewModel.LayerManagerFrameVisibility = false;
        webMapViewModel.GPSFrameVisibility = false;
        webMapViewModel.CompassFrameVisibility = false;
    }
    /// <summary>
    /// Navigate to scounting map
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void FinishScouting_Tapped(object sender, TappedEventArgs e)
    {
        //Navigate back to Map
        if (FieldScoutingIdentity.FieldScoutingList != null && FieldScoutingIdentity.FieldScoutingList.Count > 0)
        {
            // This view is hidden before the view model's finish flow is awaited, so it is already
            // gone while that flow runs.
            this.IsVisible = false; //13-06-24
            await webMapViewModel.OnFinishFromMapViewer(); // 13-06-2024
        }
        else
        {
            await Application.Current.MainPage.DisplayAlert("Info!", "No Dip points found", "OK");
        }


    }
    /// <summary>
    /// Navigate to scouting map(nearby location)
    /// </summary>
    public async Task OnFinishFromFieldScouting()
    {
        try
        {
            // Starts empty. If nearby polygons were already loaded, it is not filled here, and the
            // flow below takes the "No location nearby" branch.
            var NearByGPSPolygonsLists = new List<PolygonsByGPSInfo>();
            if (!FieldScoutingIdentity.IsNearByPolygonsLoaded)
            {
                NearByGPSPolygonsLists = await GetPolygonsListByGeometry();
                // Waits one second after the polygon lookup before checking the dips list.
                await Task.Delay(1000); //13-06-2024
            }

            if (FieldScoutingIdentity.FieldScoutingList != null && FieldScoutingIdentity.FieldScoutingList.Count > 0)
            {

                // When at least one polygon is near, the dips are matched into a final list,
                // stored in the static FinalNearByFieldScoutingDipsList and shown on a summary
                // page, and this panel is hidden.
                if ((NearByGPSPolygonsLists != null && NearByGPSPolygonsLists.Count > 0))
                {
                    FieldScoutingIdentity.FinalNearByFieldScoutingDipsList = await FinalScoutingPointsList();
                    await Navigation.PushAsync(new ScoutingDipsSummary(FieldScoutingIdentity.FinalNearByFieldScoutingDipsList));
                    webMapViewModel.ControlFrameVisibility = false;
                    webMapViewModel.PTAFrameVisibility = false;
                    webMapViewModel.SubmitFrameVisibility = false;
                    VerticalOptions = LayoutOptions.EndAndExpand;
                    this.IsVisible = false;
                }
                else
                {
                    bool answer = await Application.Current.MainPage.DisplayAlert("Info!", "No location nearby, do you want to Finish and return to the main map (your field scouting data will be saved but site visit(s) will not be recorded)?", "Yes", "No");
                    if (answer == true)
                    {
                        //scounting Represent point details saved in web map start
                        List<FieldScoutingIdentity> DipSummaryCounts = new List<FieldScoutingIdentity>();
                        foreach (var l in FieldScoutingIdentity.FieldScoutingList)
                        {
                            DipSummaryCounts.Add(l);
                        }
                        IsAllSave = true;
                        foreach (var l in DipSummaryCounts)
                        {
                            // Dips are saved one by one, in the order they were added, with their
                            // timestamps, point and identifier.
                            var IsSaved = await FieldSeekerMAUI.Helpers.Common.SaveFieldScoutingDips(l.TimeStampLocal, l.TimeStampGlobal, l.Point, l.larvaeIdentifier);
                            if (IsSaved)
                            {
                                // Saved dips are removed at once, so any dip that failed stays in
                                // the shared list and a later finish can try it again.
                                FieldScoutingIdentity.FieldScoutingList.Remove(l);
                            }
                            else
                            {
                                IsAllSave = false;
                            }
                        }

                        // When IsAllSave is true, every dip was already removed in the loop, so
                        // this Clear only empties the list when the loop has done so already.
                        if (IsAllSave)
                        {
                            FieldScoutingIdentity.FieldScoutingList.Clear();
                        }
                        //scounting Represent point details saved in web map end
                        if (IsAllSave)
                        {
                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                        }
                        // The page is popped whether or not every save succeeded; answering No
                        // skips saving and navigation and leaves the dips in place.
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Info!", "No Dip points found", "OK");
            }
            // Reached on every path that throws no exception, including when the user answers No
            // or there are no dips; an exception skips this reset.
            AppSetting.IsFieldScoutingContinue = false;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Cancel button clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        // CancelClicked runs first, then the PTA frame is shown again, and the map's tools frame
        // is the only map control left visible.
        webMapViewModel.CancelClicked();
        webMapViewModel.ControlFrameVisibility = false;
        webMapViewModel.PTAFrameVisibility = true;
        webMapViewModel.SubmitFrameVisibility = false;
        VerticalOptions = LayoutOptions.FillAndExpand;
        //Controls
        webMapViewModel.MeasurementValueFrameVisibility = false;
        webMapViewModel.EditFormFrameVisibility = false;
        webMapViewModel.ProfileRefreshStackMargin = new Microsoft.Maui.Thickness(0, 80, 20, 0);
        webMapViewModel.ProfileFrameVisibility = false;
        webMapViewModel.DynamicFloaterFrameVisibility = false;
        webMapViewModel.ToolsFrameVisibility = true;
        webMapViewModel.LayerManagerFrameVisibility = false;
        webMapViewModel.GPSFrameVisibility = false;
        webMapViewModel.CompassFrameVisibility = false;
        webMapViewModel.RefreshFrameVisibility = false;
    }
    /// <summary>
    /// Apply button clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void ApplyButton_Clicked(object sender, EventArgs e)
    {
        // The flags below are read only after ApplyClicked has finished, so they show the state at
        // that point.
        await webMapViewModel.ApplyClicked();
        if (AppSetting.IsApplyPolygonFormmClick)
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            // After a polygon form apply, the panel goes back to full height and the field
            // scouting save step runs again.
            webMapViewModel.SaveByFieldScounting();
        }
        // The map control frames are hidden only when the view model reports that its attributes
        // were filled.
        if (webMapViewModel.FilledAttributes)
        {
            //Controls
            webMapViewModel.MeasurementValueFrameVisibility = false;
            webMapViewModel.EditFormFrameVisibility = false;
            // A top margin of 20 returns the profile and refresh stack to its position without the
            // edit form.
            webMapViewModel.ProfileRefreshStackMargin = new Microsoft.Maui.Thickness(0, 20, 20, 0);
            webMapViewModel.ProfileFrameVisibility = false;
            webMapViewModel.DynamicFloaterFrameVisibility = false;
            webMapViewModel.ToolsFrameVisibility = false;
            webMapViewModel.LayerManagerFrameVisibility = false;
            webMapViewModel.GPSFrameVisibility = false;
            webMapViewModel.CompassFrameVisibility = false;
            webMapViewModel.RefreshFrameVisibility = false;
        }
    }
    /// <summary>
    /// PTA close
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PTAClose_Tapped(object sender, TappedEventArgs e)
    {
        webMapViewModel.PTAFrameVisibility = false;
        AppSetting.IsfieldSoutingVisible = false;
        this.IsVisible = false;
        // Closing drops every unsaved dip from the shared static list and removes all overlay
        // graphics, so the next scouting session starts empty.
        FieldScoutingIdentity.FieldScoutingList.Clear();
        WebmapViewModel.ClearAllGraphicsOverlay();
        //Controls
        webMapViewModel.MeasurementValueFrameVisibility = false;
        // Restores the normal map controls that the scouting panels hid: profile, tools, layer
        // manager, GPS, compass and refresh.
        webMapViewModel.EditFormFrameVisibility = true;
        webMapViewModel.ProfileRefreshStackMargin = new Microsoft.Maui.Thickness(0, 20, 20, 0);
        webMapViewModel.ProfileFrameVisibility = true;
        webMapViewModel.DynamicFloaterFrameVisibility = false;
        webMapViewModel.ToolsFrameVisibility = true;
        webMapViewModel.LayerManagerFrameVisibility = true;
        webMapViewModel.GPSFrameVisibility = true;
        webMapViewModel.CompassFrameVisibility = true;
        webMapViewModel.RefreshFrameVisibility = true;
    }
    /// <summary>
    /// ControlsClose tapped
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ControlsClose_Tapped(object sender, TappedEventArgs e)
    {
        // Same teardown as PTAClose_Tapped, except that the controls frame is hidden instead of
        // the PTA frame; any unsaved dips are discarded.
        webMapViewModel.ControlFrameVisibility = false;
        AppSetting.IsfieldSoutingVisible = false;
        this.IsVisible = false;
        FieldScoutingIdentity.FieldScoutingList.Clear();
        WebmapViewModel.ClearAllGraphicsOverlay();
        //Controls
        webMapViewModel.MeasurementValueFrameVisibility = false;
        webMapViewModel.EditFormFrameVisibility = true;
        webMapViewModel.ProfileRefreshStackMargin = new Microsoft.Maui.Thickness(0, 20, 20, 0);
        webMapViewModel.ProfileFrameVisibility = true;
        webMapViewModel.DynamicFloaterFrameVisibility = false;
        webMapViewModel.ToolsFrameVisibility = true;
        webMapViewModel.LayerManagerFrameVisibility = true;
        webMapViewModel.GPSFrameVisibility = true;
        webMapViewModel.CompassFrameVisibility = true;
        webMapViewModel.RefreshFrameVisibility = true;
    }
}
