/*
 * Handles the user actions on the home map page and keeps the page's controls, the shared view
 * model and app-wide state in step. Most taps and toggles set visibility flags, swap icons,
 * navigate to other pages or hand the work to webmapViewModel and the Common helpers. Device
 * positions flow through OnLocationChanged, which stores them in the web map's spatial reference
 * in Common.CurrentXLat and Common.CurrentYLon. InsertLocationTracking later turns those values
 * into a location tracking feature. Weakreferences subscribes the page to WRCreateFeature messages
 * and OnDisappearing drops that subscription, so each registration has to be undone before the
 * next one can take effect.
 */
using CommunityToolkit.Mvvm.Messaging;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Models.WeakReferences;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.ActivityHistory;
using FieldSeeker.Views.LayerManage;
using FieldSeeker.Views.Profile;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using MauiPopup;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace FieldSeeker.Views.Webmap;


/// <summary>
///     Represents HOME/MAP VIEW.
/// </summary>
public partial class WebmapView : ContentPage
{
    /// <summary>
    /// Replaces the signed-in field tech's location tracking features with a single point at the
    /// stored position. It queries every feature whose fieldtech matches AppSetting.FieldTech,
    /// deletes them, then adds the new point. Being async void, callers cannot await it, and every
    /// exception ends in the catch below.
    /// </summary>
    private async void InsertLocationTracking()
    {
        try
        {
            await Common.GetCurrentLocation();

            // An exact 0 in either coordinate counts as no position yet, so nothing is written.
            // For example, X 0 with Y 4500000 skips the whole update, and so does an empty
            // LoggedUser.UserName.
            if (Common.CurrentXLat != 0 &&
                Common.CurrentYLon != 0 &&
                !string.IsNullOrEmpty(LoggedUser.UserName))
            {
                // X comes from CurrentXLat and Y from CurrentYLon, in the web map's spatial
                // reference. OnLocationChanged projects positions into that same reference before
                // storing them, so the stored numbers fit this point.
                var point = new MapPoint(Common.CurrentXLat, Common.CurrentYLon,
                    WebMapModel.Webmap.SpatialReference);

                var attributes = new Dictionary<string, object>();
                // The new feature carries only the field tech attribute, which is the same value
                // the where clause below uses to find this tech's older features.
                attributes.Add(AppSetting.Field.FieldTech,
                    AppSetting.FieldTech);

                string layerName = string.Empty;

                // Only the online branch uses layerName; the offline branch passes the same layer
                // constant directly.
                layerName = AppSetting.Layers.LocationTracking;

                var geom = (Geometry)point;
                var queryParams = new QueryParameters();
                // Offline, the delete and add act on the table found for the offline map area and
                // no ApplyEditsAsync is called. Online, the edits are pushed to the service in two
                // rounds.
                if (AppSetting.IsOffline)
                {
                    var existingTable =
                        await Common.GetGeoDatabaseTableName(AppSetting.Layers.LocationTracking,
                            AppSetting.OfflineMapArea);
                    // Single quotes in the tech value are doubled so it stays one SQL string
                    // literal, e.g. ab'c becomes ab''c. A null FieldTech yields fieldtech = ''.
                    queryParams.WhereClause =
                        $"fieldtech = '{AppSetting.FieldTech?.Replace("'", "''")}'";
                    var existingFeatures = await existingTable.QueryFeaturesAsync(queryParams);

                    // Old points for this tech are removed before the add, so afterwards only the
                    // newest point written here matches the where clause.
                    await existingTable.DeleteFeaturesAsync(existingFeatures);
                    var originalCount = existingTable.NumberOfFeatures;
                    //  Create the new Location tracking feature.

                    ArcGISFeature feature2 =
                        (ArcGISFeature)existingTable.CreateFeature(attributes, geom);

                    //  Add the  new Location tracking update.

                    await existingTable.AddFeatureAsync(feature2);
                    var countA = existingTable.NumberOfFeatures;
                }
                else
                {
                    var featuresTable =
                         await Common.GetServiceFeatureTableByName(layerName, WebMapModel.Webmap);

                    // The service table is loaded before it is queried and before CreateFeature
                    // uses its schema.
                    await featuresTable.LoadAsync();

                    queryParams.WhereClause =
                         $"fieldtech = '{AppSetting.FieldTech?.Replace("'", "''")}'";

                    // LoadAll fetches every field of the matched features instead of the minimal
                    // set.
                    var r = await featuresTable.QueryFeaturesAsync(queryParams,
                                QueryFeatureFields.LoadAll);

                    await featuresTable.DeleteFeaturesAsync(r);

                    // The deletes are sent to the service first. If any edit result reports
                    // errors, the method returns and no new point is created.
                    foreach (var edit in await featuresTable.ApplyEditsAsync())
                    {
                        if (edit.CompletedWithErrors) { return; }
                    }

                    //  Create the new Location tracking update.

                    ArcGISFeature feature2 = (ArcGISFeature)featuresTable.CreateFeature(attributes, geom);

                    //  Add the  new Location tracking update.

                    await featuresTable.AddFeatureAsync(feature2);

                    //  Apply edits.
                    foreach (var edit in await featuresTable.ApplyEditsAsync())
                    {
                        var res = edit.CompletedWithErrors;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are reported to App Center crash reporting and swallowed; nothing reaches
            // the caller.
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Add Weak References to the message.
    /// </summary>
    public void Weakreferences()
    {
        try
        {
            // Registers this page for WRCreateFeature messages, and the handler forwards each
            // message's Value string to OnMessageReceived. WeakReferenceMessenger throws if this
            // recipient is already registered for the type; that exception lands in the catch, so
            // a second call before OnDisappearing keeps the first registration.
            WeakReferenceMessenger.Default.Register<WRCreateFeature>
                (this, (r, m) =>
                {
                    this.OnMessageReceived(m.Value);
                });
        }
        catch (Exception ex)
        {
            Console.Write(ex);
        }
    }

    /// <summary>
    /// Using this to do stuff when you leave the page.
    /// </summary>
    protected override void OnDisappearing()
    {
        try
        {
            base.OnDisappearing();
            // Only on Android, and only when auto-pan is Recenter, does leaving the page switch
            // auto-pan off and disable the location display. On other platforms or pan modes the
            // display keeps its state.
            if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                if (WebMapView != null)
                {
                    if (WebMapView.LocationDisplay.AutoPanMode == LocationDisplayAutoPanMode.Recenter)
                    {
                        WebMapView.LocationDisplay.AutoPanMode = LocationDisplayAutoPanMode.Off;
                        if (WebMapView.LocationDisplay.IsEnabled)
                        {
                            WebMapView.LocationDisplay.IsEnabled = false;
                        }
                    }
                }

            // The subscription is dropped on every platform, so messages sent while the page is
            // hidden are not handled until Weakreferences registers again.
            WeakReferenceMessenger.Default.Unregister<WRCreateFeature>(this);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    /// <summary>
    /// Chooses which loader to show from the one-shot App.ShowProcessingUI flag.
    /// </summary>
    private void UpdateUI()
    {
        try
        {
            // When the flag is set, the general loader is hidden and RecordActivityLoader is
            // shown. Otherwise only RecordActivityLoader is hidden, and the general loader keeps
            // whatever visibility it had.
            if (App.ShowProcessingUI)
            {
                this.loader.IsVisible = false;
                this.RecordActivityLoader.IsVisible = true;
            }
            else
            {
                this.RecordActivityLoader.IsVisible = false;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
        finally
        {
            // The flag is cleared in finally, so it affects a single call even if touching a
            // control throws.
            App.ShowProcessingUI = false;
        }
    }

    void OnMessageReceived(string value)
    {
        // The message value is handed to the view model as the chosen location type before the
        // menu decision below.
        this.webmapViewModel.AddLocationType(value);

        // The three treatment types get no submit menu. Any other value adds the submit bottom
        // menu to the main grid.
        if (value != "Proposed Treatment Area" && value != "ULV Spray Treatment" &&
                            value != "Barrier Spray Treatment")
        {
            Common.AddSubmitBottomMenu(this.mainScreenGrid, 1, this.webmapViewModel);
        }
    }

    /// <summary>
    /// Layer Manager Tapped.
    /// Open Base Layer Manage Page.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void LayerManager_Tapped(object sender, TappedEventArgs e)
    {
        // The string "WebMapView" is passed to the base layer page's constructor, and the push is
        // not awaited.
        this.Navigation.PushAsync(new BaseLayerPage("WebMapView"));
    }

    /// <summary>
    /// Dashboard to measure.
    /// </summary>
    /// <param name="measurementTypeValue">Measurement Type Value.</param>
    private void DashboardToMeasure(string measurementTypeValue)
    {
        try
        {
            // Requests tool index 4 from the view model, the same index Tools_Tapped passes when
            // the fifth entry of AppConstant.Tools is picked.
            this.webmapViewModel.GetToolType(4);
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Add Bottom Menu bar.
    /// </summary>
    private void AddBottomBar()
    {
        // Builds the bottom menu with "Home" and this page's view model, whereas the toggle
        // handler below passes null.
        Common.AddBottomMenu(this.mainScreenGrid, "Home", 1, this.webmapViewModel);
    }

    /// <summary>
    /// Online and Offline Toggle Switch Toggled.
    /// Select Online and Offline PopUp Select to show.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private async void OnlineToggleSwitch_ToggledAsync(object sender, ToggledEventArgs e)
    {
        try
        {
            // When ignoreNextToggle is set, this event is ignored and the flag is cleared. The handler sets
            // it right after flipping the switch back on itself, so the event raised by that flip
            // does not start an online or offline switch.
            if (this.ignoreNextToggle == false)
            {
                var switch1 = sender as Switch;

                // IsToggled false means the user moved the switch to offline; true means online.
                if (switch1.IsToggled == false)
                {
                    // Going offline needs a default map area. With defaultZone empty, the switch
                    // is set back on and an alert explains why.
                    if (defaultZone == string.Empty)
                    {
                        switch1.IsToggled = true;
                        ignoreNextToggle = true;

                        await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Info!", "You didn't select any default Map.", "OK");
                        return;
                    }

                    // Going offline is also refused while auto-sync runs, using the same
                    // set-back-and-flag pattern.
                    if (AppSetting.AutoSyncStatus)
                    {
                        switch1.IsToggled = true;
                        ignoreNextToggle = true;

                        await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Info!", "Map is AutoSyncing, Please wait.", "Ok");
                        return;
                    }

                    // The thumb is white in both states; only the label text and its colour show
                    // the mode.
                    switch1.ThumbColor = (Color)App.ResourceDictionary["Colors"]["PrimaryWhite"];

                    this.OnlineToggleText.Text = "Offline";

                    this.OnlineToggleText.TextColor = (Color)App.ResourceDictionary["Colors"]["SecondaryGrey"];

                    // Starts the offline switch for the default zone, and the handler does not
                    // await it.
                    webmapViewModel.GoOfflineMapClicked(defaultZone);
                }
                else
                {
                    switch1.ThumbColor = (Color)App.ResourceDictionary["Colors"]["PrimaryWhite"];

                    this.OnlineToggleText.Text = "Online";
                    this.OnlineToggleText.TextColor = (Color)App.ResourceDictionary["Colors"]["TertiaryBrightGreen"];
                    // The online switch needs no zone and is not awaited either.
                    webmapViewModel.GoOnlineMapClicked();
                }
            }
            else
            {
                // This branch handles the event raised by setting the switch back, and it only
                // clears the flag.
                this.ignoreNextToggle = false;
            }
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }

        // Rebuilds the bottom menu with a null view model after a completed switch, an ignored
        // event or a caught exception. The two early returns inside the try skip it.
        Common.AddBottomMenu(this.mainScreenGrid, "Home", 1, null);
    }

    /// <summary>
    /// Bookmark Icon Tapped.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void BookmarkIcon_Tapped(object sender, TappedEventArgs e)
    {
    }

    /// <summary>
    /// Profile Icon Tapped.
    /// Open Profile View.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private async void ProfileIcon_Tapped(object sender, TappedEventArgs e)
    {
        await Navigation.PushAsync(new ProfileView());
    }

    /// <summary>
    /// Refresh Tapped.
    /// Refresh map view
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void Refresh_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // Busy is shown and the GPS frame and off icon are reset before the page is replaced.
            this.webmapViewModel.IsBusy = true;
            this.webmapViewModel.GPSFrameVisibility = true;
            this.gpsToggle.Source = "gps_off.png";
            // A new WebmapView is inserted below this page in the navigation stack and this page
            // is popped, so the fresh instance takes its place.
            this.Navigation.InsertPageBefore(new WebmapView(null, false, false, false, false, false), this);
            // PopAsync is not awaited, so the lines after it run while the pop is still in
            // progress.
            this.Navigation.PopAsync();
            this.webmapViewModel.IsBusy = false;

            // The habitat and container lists live in AppSetting, outside this page, so they are
            // cleared here or the rebuilt page would see them.
            if (AppSetting.HabitatList.Count > 0)
            {
                AppSetting.HabitatList.Clear();
            }

            if (AppSetting.ContainerList.Count > 0)
            {
                AppSetting.ContainerList.Clear();
            }
        }
        catch (System.Exception er)
        {
            this.webmapViewModel.IsBusy = false;
            Crashes.TrackError(er);
        }
        finally
        {
            // finally clears IsBusy on every path.
            this.webmapViewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// Compass Tapped.
    /// Compass north orientation.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void Compass_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // Rotation 0 turns the map north-up and the scale is set to the fixed 82756. Neither
            // call is awaited.
            this.WebMapView.SetViewpointRotationAsync(0);
            this.WebMapView.SetViewpointScaleAsync(82756);

            // The navigate icon's file name acts as its state. Either default image is replaced by
            // the tapped image, and any other file is left alone. A source that is not a file
            // image throws on the cast and lands in the catch.
            if (((FileImageSource)this.navigateToggle.Source).File == "navigate.png" ||
                ((FileImageSource)this.navigateToggle.Source).File == "navigate_dark.png")
            {
                this.navigateToggle.Source = ImageSource.FromFile("navigate_tap_img.png");
            }
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Gps toggle button tapped.
    /// Enable and disbaled the Gps locator toggle button
    /// Move map to device location.
    /// </summary>
    /// <param name="sender">Senter Status.</param>
    /// <param name="e">Event Status.</param>
    private void Gps_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // The GPS icon's file name is the toggle state. An off image in either theme means
            // this tap turns following on, an on image turns it off, and any other file does
            // nothing.
            if (((FileImageSource)this.gpsToggle.Source).File == "gps_off.png" ||
                ((FileImageSource)this.gpsToggle.Source).File == "gps_off_dark.png")
            {
                // AppSetting.FollowGPSSwtToggled records the choice outside this page.
                AppSetting.FollowGPSSwtToggled = true;

                if (this.WebMapView != null)
                {
                    // Recenter keeps the map centred on the device while the location display is
                    // enabled.
                    this.WebMapView.LocationDisplay.AutoPanMode = LocationDisplayAutoPanMode.Recenter;

                    if (this.WebMapView.LocationDisplay.IsEnabled != true)
                    {
                        this.WebMapView.LocationDisplay.IsEnabled = true;
                    }

                    // Removing the handler before adding it keeps exactly one OnLocationChanged
                    // subscription however often the icon is tapped.
                    this.WebMapView.LocationDisplay.LocationChanged -= this.OnLocationChanged;
                    this.WebMapView.LocationDisplay.LocationChanged += this.OnLocationChanged;

                    // The icon is set per theme, which changes the file name the next tap reads.
                    this.gpsToggle.SetAppTheme<FileImageSource>(Image.SourceProperty,
                        "gps.png", "gps_dark.png");
                }
            }
            else if (((FileImageSource)this.gpsToggle.Source).File == "gps.png" ||
                ((FileImageSource)this.gpsToggle.Source).File == "gps_dark.png")
            {
                AppSetting.FollowGPSSwtToggled = false;

                // If WebMapView is null, only the flag changes and the icon stays, so the next tap
                // takes this same branch again.
                if (this.WebMapView != null)
                {
                    if (this.WebMapView.LocationDisplay.IsEnabled)
                    {
                        this.WebMapView.LocationDisplay.IsEnabled = false;
                    }

                    // The handler stays subscribed when following is turned off; the
                    // remove-then-add only prevents a duplicate.
                    this.WebMapView.LocationDisplay.LocationChanged -= this.OnLocationChanged;
                    this.WebMapView.LocationDisplay.LocationChanged += this.OnLocationChanged;

                    this.gpsToggle.SetAppTheme<FileImageSource>(Image.SourceProperty,
                     "gps_off.png", "gps_off_dark.png");
                }
            }
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// On Gps Location change event.
    /// Update current location with GPS.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void OnLocationChanged(object sender, Esri.ArcGISRuntime.Location.Location e)
    {
        // The work is queued on the main thread because it changes controls and the map view.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                // When both coordinates differ from the stored ones, the GPS icon switches to
                // gps.png. It does not switch if auto-pan is Recenter, if AppSetting.GpsToggleOff
                // is null, or if that control already shows gps.png.
                if (e.Position.X != Common.CurrentXLat && e.Position.Y != Common.CurrentYLon)
                {
                    if (AppSetting.GpsToggleOff != null &&
                        !this.WebMapView.LocationDisplay.AutoPanMode.Equals(LocationDisplayAutoPanMode.Recenter) &&
                        ((FileImageSource)AppSetting.GpsToggleOff.Source).File != "gps.png")
                    {
                        this.gpsToggle.Source = ImageSource.FromFile("gps.png");
                    }
                }

                // With no position, auto-pan is turned off and the display is enabled. The stored
                // coordinates then fall back to the display's last known location, if it has one.
                if (e.Position == null)
                {
                    this.WebMapView.LocationDisplay.AutoPanMode = LocationDisplayAutoPanMode.Off;
                    if (this.WebMapView.LocationDisplay.IsEnabled != true)
                    {
                        this.WebMapView.LocationDisplay.IsEnabled = true;
                    }

                    if (this.WebMapView.LocationDisplay.Location?.Position != null)
                    {
                        Common.CurrentXLat = this.WebMapView.LocationDisplay.Location.Position.X;
                        Common.CurrentYLon = this.WebMapView.LocationDisplay.Location.Position.Y;
                    }
                }
                else if (e.Position.SpatialReference == WebMapModel.Webmap?.SpatialReference)
                {
                    Common.CurrentXLat = e.Position.X;
                    Common.CurrentYLon = e.Position.Y;
                }
                else
                {
                    // Otherwise the position is projected into the web map's reference first. For
                    // example, a WGS 84 fix at longitude -80, latitude 26 becomes roughly X
                    // -8,905,559 and Y 2,999,000 metres for a Web Mercator map.
                    MapPoint mapPoint = (MapPoint)GeometryEngine.Project(e.Position, WebMapModel.Webmap?.SpatialReference);
                    if (mapPoint != null)
                    {
                        Common.CurrentXLat = mapPoint.X;
                    }

                    Common.CurrentYLon = mapPoint.Y;
                }
            }
            catch (Exception ex)
            {
                // Errors in the queued work are tracked here, since the outer handler has already
                // returned.
                Crashes.TrackError(ex);
            }
        });
    }

    /// <summary>
    /// Filter Tapped.
    /// Cancel the filter.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void Filter_Tapped(object sender, TappedEventArgs e)
    {
        // Discards the current search in the view model.
        this.webmapViewModel.DisCardSearch();

        this.webmapViewModel.IsBusy = true;

        this.webmapViewModel.IsBusy = false;
    }

    /// <summary>
    /// Tool Tapped.
    /// Cancel tool.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private async void Tools_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // Shows a selection sheet listing AppConstant.Tools and returns the chosen label as a
            // string.
            string answer = await PopupAction.DisplayPopup(new DisplaySelectionSheetPopup("Tools", AppConstant.Tools.ToList()));
            // A null answer or "Cancel" means no tool was chosen.
            if (answer != null && answer != "Cancel")
            {
                // The tool index is the label's position in AppConstant.Tools, e.g. the third
                // entry gives 2. A label not in the list gives -1, which is passed on unchanged.
                int choice = AppConstant.Tools.ToList().IndexOf(answer);
                this.ToolType(choice);
            }
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Tool Type.
    /// To get selected tool type.
    /// </summary>
    /// <param name="choiceIndex">Tool index.</param>
    private void ToolType(int choiceIndex)
    {
        try
        {
            // The view model interprets the index; exceptions from it are tracked and swallowed.
            this.webmapViewModel.GetToolType(choiceIndex);
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// This Event triggered when the end user clicked undo.
    /// </summary>
    /// <param name="sender">Event Sender.</param>
    /// <param name="e">Event Status.</param>
    private void Undo_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // Undo is handled entirely by WebmapViewModel.UndoGeometry; exceptions are tracked and
            // swallowed.
            WebmapViewModel.UndoGeometry();
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// This Event Triggerd when the end user clicked Delete.
    /// </summary>
    /// <param name="sender">Event Sender.</param>
    /// <param name="e">Event Status.</param>
    private void Delete_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // Delete hands off to ClearAllGraphicsOverlay; exceptions are tracked and swallowed.
            WebmapViewModel.ClearAllGraphicsOverlay();
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Dynamic Floater Expanded Changed.
    /// </summary>
    /// <param name="sender">Sender Info.</param>
    /// <param name="e">Event Status.</param>
    private void dynamicFloater_ExpandedChanged(object sender, CommunityToolkit.Maui.Core.ExpandedChangedEventArgs e)
    {
        // When expanded, the floater shows the cross icon and the Delete and Undo frames. When
        // collapsed, it shows the plus icon and hides both. The icon stays 30 by 30 in either
        // state.
        if (this.dynamicFloater.IsExpanded == true)
        {
            this.expanderImage.SetAppTheme(Image.SourceProperty, "expander_cross.png", "expander_cross_dark.png");
            this.expanderImage.HeightRequest = 30;
            this.expanderImage.WidthRequest = 30;
            this.webmapViewModel.DeleteFrameVisibility = true;
            this.webmapViewModel.UndoFrameVisibility = true;
        }
        else
        {
            this.expanderImage.SetAppTheme(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");
            this.expanderImage.HeightRequest = 30;
            this.expanderImage.WidthRequest = 30;
            this.webmapViewModel.DeleteFrameVisibility = false;
            this.webmapViewModel.UndoFrameVisibility = false;
        }
    }

    /// <summary>
    /// Invoke Commond aftre clicked Save Edits.
    /// </summary>
    /// <param name="sender">Sender Info.</param>
    /// <param name="e">Event Status.</param>
    private void EditFormTapped_Tapped(object sender, TappedEventArgs e)
    {
        // Saving is left to the view model's SaveFeatures.
        this.webmapViewModel.SaveFeatures();
    }

    /// <summary>
    /// Invoke ULV Spray Activity History Page.
    /// </summary>
    /// <param name="sender">Sender Info.</param>
    /// <param name="e">Event Status.</param>
    private async void ULVBarrierHistory(object sender, EventArgs e)
    {
        // Activity "ULV" builds ULV route info. Any other value takes the barrier path.
        if (this.webmapViewModel.Activity == "ULV")
        {
            ULVSprayRouteInformation modelRouteInfo = new ULVSprayRouteInformation();
            modelRouteInfo.FeaturesType = AppSetting.Layers.ULVSprayRoute;
            // Each value is copied only when its key exists and is not null. GlobalId is turned
            // into a string and parsed as a Guid, so it must be in a format Guid accepts.
            if (this.webmapViewModel.ObjAttributeValueDictionary.ContainsKey(AppSetting.Field.GlobalId) &&
                this.webmapViewModel.ObjAttributeValueDictionary[AppSetting.Field.GlobalId] != null)
            {
                Guid globalID = new Guid(this.webmapViewModel.ObjAttributeValueDictionary[AppSetting.Field.GlobalId].ToString());
                modelRouteInfo.GlobalID = globalID;
            }

            if (this.webmapViewModel.ObjAttributeValueDictionary.ContainsKey(AppSetting.Field.Name) &&
                   this.webmapViewModel.ObjAttributeValueDictionary[AppSetting.Field.Name] != null)
            {
                modelRouteInfo.NAME = this.webmapViewModel.ObjAttributeValueDictionary[AppSetting.Field.Name].ToString();
            }

            // The feature is read with as, so a stored value of another type leaves
            // SelectedArcGISFeature null.
            if (this.webmapViewModel.ObjAttributeValueDictionary.ContainsKey("SelectedArcGISFeature") && this.webmapViewModel.ObjAttributeValueDictionary["SelectedArcGISFeature"] != null)
            {
                modelRouteInfo.SelectedArcGISFeature = this.webmapViewModel.ObjAttributeValueDictionary["SelectedArcGISFeature"] as ArcGISFeature;
            }

            // The history page opens for the assembled route info and is awaited.
            await this.Navigation.PushAsync(new ActivityHistoryList(modelRouteInfo, false));
        }
        else
        {
            BarrierSprayRouteInformation modelRouteInfo = new BarrierSprayRouteInformation();
            modelRouteInfo.FeaturesType = AppSetting.Layers.ULVSprayRoute;
            if (this.webmapViewModel.ObjAttributeValueDictionary.ContainsKey(AppSetting.Field.GlobalId) &&
                this.webmapViewModel.ObjAttributeValueDictionary[AppSetting.Field.GlobalId] != null)
            {
                Guid globalID = new Guid(this.webmapViewModel.ObjAttributeValueDictionary[AppSetting.Field.GlobalId].ToString());
                modelRouteInfo.GlobalID = globalID;
            }

            // The barrier route takes its name from the ROUTENAMEKey field, not Name.
            if (this.webmapViewModel.ObjAttributeValueDictionary.ContainsKey(AppSetting.Field.ROUTENAMEKey) &&
                   this.webmapViewModel.ObjAttributeValueDictionary[AppSetting.Field.ROUTENAMEKey] != null)
            {
                modelRouteInfo.ROUTENAME = this.webmapViewModel.ObjAttributeValueDictionary[AppSetting.Field.ROUTENAMEKey].ToString();
            }

            if (this.webmapViewModel.ObjAttributeValueDictionary.ContainsKey("SelectedArcGISFeature") && this.webmapViewModel.ObjAttributeValueDictionary["SelectedArcGISFeature"] != null)
            {
                modelRouteInfo.SelectedArcGISFeature = this.webmapViewModel.ObjAttributeValueDictionary["SelectedArcGISFeature"] as ArcGISFeature;
            }

            await this.Navigation.PushAsync(new ActivityHistoryList(modelRouteInfo, false));
        }
    }

    /// <summary>
    /// Invoke ULV Spray Activity Page.
    /// </summary>
    /// <param name="sender">Sender Info.</param>
    /// <param name="e">Event Status.</param>
    private void ULVBarrierActivity(object sender, EventArgs e)
    {
        // Both branches hide the details panel, then open AddSprayLocation with the same attribute
        // dictionary. They differ only in location type, and neither push is awaited.
        if (this.webmapViewModel.Activity == "ULV")
        {
            this.webmapViewModel.ULVBarrierDetainsVisibility = false;
            this.Navigation.PushAsync(new FieldSeeker.Views.AddLocation.AddSprayLocation(this.webmapViewModel.ObjAttributeValueDictionary, Enums.NewLocationType.ULVLocation));
        }
        else
        {
            this.webmapViewModel.ULVBarrierDetainsVisibility = false;
            this.Navigation.PushAsync(new FieldSeeker.Views.AddLocation.AddSprayLocation(this.webmapViewModel.ObjAttributeValueDictionary, Enums.NewLocationType.BarrierLocation));
        }
    }

    /// <summary>
    /// Invoke ULV Spray  Page.
    /// </summary>
    /// <param name="sender">Sender Info.</param>
    /// <param name="e">Event Status.</param>
    private void ULVBarrierPopUpClose(object sender, EventArgs e)
    {
        // Closing only hides the details panel; the attribute dictionary is left as it is.
        this.webmapViewModel.ULVBarrierDetainsVisibility = false;
    }

    /// <summary>
    /// button clicked to Add or modify Storm Drain.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void AddNew_Tapped(object sender, TappedEventArgs e)
    {
        // The tapped Frame's ClassId tells the view model which item the tap is for.
        var frame = sender as Frame;

        this.webmapViewModel.AddNewClicked(frame.ClassId);
    }

    /// <summary>
    /// button clicked to Show Storm Drain Detail Popup.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void Summary_Tapped(object sender, TappedEventArgs e)
    {
        // Shows the storm drain summary panel filled from four AppSetting counters, read at the
        // moment of the tap.
        this.StormDrainDetails.IsVisible = true;
        this.LblQuantity.Text = "Total Product Quantity Used : " + AppSetting.TotalUsedProduct.ToString();
        this.LblVisited.Text = "Total Storm Drains Visited : " + AppSetting.TotalVisitStromdrain.ToString();
        this.LblDry.Text = "Total Number Marked as Dry : " + AppSetting.TotalMarkedStromDrain.ToString();
        this.LblTreated.Text = "Total Number Marked as Treated : " + AppSetting.TotlaStromDrainTreated.ToString();
    }

    /// <summary>
    /// button clicked to Show Storm Drain Detail Popup.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void Dry_Tapped(object sender, TappedEventArgs e)
    {
        var frame = sender as Frame;

        // As with AddNew_Tapped, the Frame's ClassId is passed to the view model.
        this.webmapViewModel.DryClicked(frame.ClassId);
    }

    /// <summary>
    /// Hoding floating Arrow Mark For Stom Drain.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Status.</param>
    private void StormDrainFloater_ExpandedChanged(object sender, CommunityToolkit.Maui.Core.ExpandedChangedEventArgs e)
    {
        // When expanded, Add New, Dry and Summary are shown and Cancel is hidden, but
        // IsStromDrainTreatFromMapSelected swaps Dry for Cancel. When collapsed, all four are
        // hidden.
        if (this.StormdynamicFloater.IsExpanded == true)
        {
            this.expanderI.SetAppTheme(Image.SourceProperty, "expander_cross.png", "expander_cross_dark.png");
            this.expanderI.HeightRequest = 30;
            this.expanderI.WidthRequest = 30;

            this.webmapViewModel.AddNewVisibility = true;
            this.webmapViewModel.DryVisibility = true;
            this.webmapViewModel.SummaryVisibility = true;
            this.webmapViewModel.CancelVisibility = false;
            if (this.webmapViewModel.IsStromDrainTreatFromMapSelected)
            {
                this.webmapViewModel.DryVisibility = false;
                this.webmapViewModel.CancelVisibility = true;
            }
        }
        else
        {
            this.expanderI.SetAppTheme(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");
            this.expanderI.HeightRequest = 30;
            this.expanderI.WidthRequest = 30;

            this.webmapViewModel.AddNewVisibility = false;
            this.webmapViewModel.DryVisibility = false;
            this.webmapViewModel.SummaryVisibility = false;
            this.webmapViewModel.CancelVisibility = false;
        }
    }

    /// <summary>
    /// Close the storm drain detail popup.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void OnOKStormClicked(object sender, EventArgs e)
    {
        // Hides the summary panel; the counters are left unchanged.
        this.StormDrainDetails.IsVisible = false;
    }

    /// <summary>
    /// This event helps implement the cancel functionality on Storm Delete.
    /// </summary>
    /// <param name="sender">Sender Status.</param>
    /// <param name="e">Event Status.</param>
    private void Cancel_Tapped(object sender, TappedEventArgs e)
    {
        // Cancel is handed to the view model's StopClicked.
        this.webmapViewModel.StopClicked();
    }
}
