/*
 * Runs the map screen's editing, scouting, offline and online, sync and tool-menu workflows. Going
 * offline works as a chain. GoOfflineMapClicked subscribes ShowOfflineMapAsync to
 * OnDownloadOffline. With internet it first syncs edits, and a two-second dispatcher timer waits
 * for the result. LoadOfflineMap then raises the event, and the handler calls ShowFromOffline to
 * open the zone's mobile map package. SyncronizeEditsAsync publishes each job's outcome through
 * shared state (Messsage, IsExecute, and JobCount compared with ListCount), which the timers in
 * GoOfflineMapClicked and GoOnlineMapClicked poll. syncGeneration makes sure only the newest sync
 * publishes a result.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Maui;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Tasks;
using Esri.ArcGISRuntime.Tasks.Offline;

using FieldSeeker.Constants;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.FieldScouting;
using FieldSeeker.Views.ManageOffline;
using FieldSeeker.Views.ProductCalculator;
using FieldSeeker.Views.RecordActvity;
using FieldSeeker.Views.ReviewTodayWork;
using FieldSeeker.Views.TruckInventory;
using FieldSeeker.Views.Webmap;

using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;

using Microsoft.AppCenter.Crashes;

using MauiPopup;

using Application = Microsoft.Maui.Controls.Application;

using FieldSeekerMAUI.Views.LoginView;
using FieldSeekerMAUI.ViewModels;
using Geometry = Esri.ArcGISRuntime.Geometry.Geometry;
using Microsoft.Maui.Controls;

namespace FieldSeeker.ViewModels;

public partial class WebmapViewModel : BaseViewModel
{
    #region Methods
    /// <summary>
    /// Shows the ULV location choices from AppConstant.CreateNewLocationULV and maps the chosen
    /// text to its position in that list. Position 0 lists existing ULV locations and position 1
    /// starts drawing a new ULV polygon. Any answer not in the list gives -1 and matches no case,
    /// so nothing happens.
    /// </summary>
    [Obsolete]
    public async void AddULVSpray()
    {
        try
        {
            string action = await Application.Current.MainPage.DisplayActionSheet("Add Location", "Cancel", null, AppConstant.CreateNewLocationULV);
            if (action == "Cancel")
            {
                return;
            }
            else
            {
                switch (AppConstant.CreateNewLocationULV.ToList().IndexOf(action))
                {
                    case 0:
                        {
                            if (CurrentEnvolope != null)
                            {
                                CurrentEnvolope = null;
                            }
                            // The visible map bounds are projected into the web map's spatial
                            // reference before the existing-location page is pushed, so
                            // CurrentEnvolope is already set when that page opens.
                            CurrentEnvolope = GeometryEngine.Project(WebMapView.GetCurrentViewpoint(ViewpointType.BoundingGeometry).TargetGeometry, WebMapModel.Webmap.SpatialReference);
                            await Application.Current.MainPage.Navigation.PushAsync(new ExistingLocationList(NewLocationType.ULVLocation));
                            break;
                        }
                    case 1:
                        {
                            // Switches the screen into location drawing. It clears existing
                            // graphics, adds the submit bottom menu, hides the profile, tools,
                            // layer, GPS and compass frames, and shows the edit form and the
                            // floating frame.
                            GeometryType = AppConstant.GeomType.ULVPolygon.ToString();
                            ClearAllGraphicsOverlay();
                            Common.AddSubmitBottomMenu(MainScreenGrid, 1, this);
                            BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                            EditFormFrameVisibility = true;
                            MeasurementValueFrameVisibility = false;
                            ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
                            ProfileFrameVisibility = false;
                            DynamicFloaterFrameVisibility = true;
                            ToolsFrameVisibility = false;
                            LayerManagerFrameVisibility = false;
                            GPSFrameVisibility = false;
                            CompassFrameVisibility = false;

                            // The argument 2 is the same value GetMeasurementResult passes for
                            // polygon measurement, matching the ULVPolygon geometry type set
                            // above.
                            DrawButtonClick(2);
                            break;
                        }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Same flow as AddULVSpray, but for barrier locations. It uses
    /// AppConstant.CreateNewLocationBarrier and the BarrierLine geometry type, and
    /// DrawButtonClick(1) is the value GetMeasurementResult uses for lines.
    /// </summary>
    [Obsolete]
    public async void AddBarrierSpray()
    {
        try
        {
            string action = await Application.Current.MainPage.DisplayActionSheet("Add Location", "Cancel", null, AppConstant.CreateNewLocationBarrier);
            if (action == "Cancel")
            {
                return;
            }
            else
            {
                switch (AppConstant.CreateNewLocationBarrier.ToList().IndexOf(action))
                {
                    case 0:
                        {
                            if (CurrentEnvolope != null)
                            {
                                CurrentEnvolope = null;
                            }
                            CurrentEnvolope = GeometryEngine.Project(WebMapView.GetCurrentViewpoint(ViewpointType.BoundingGeometry).TargetGeometry, WebMapModel.Webmap.SpatialReference);
                            await Application.Current.MainPage.Navigation.PushAsync(new ExistingLocationList(NewLocationType.BarrierLocation));
                            break;
                        }
                    case 1:
                        {
                            GeometryType = AppConstant.GeomType.BarrierLine.ToString();
                            ClearAllGraphicsOverlay();
                            Common.AddSubmitBottomMenu(MainScreenGrid, 1, this);
                            BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                            EditFormFrameVisibility = true;
                            MeasurementValueFrameVisibility = false;
                            ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
                            ProfileFrameVisibility = false;
                            DynamicFloaterFrameVisibility = true;
                            ToolsFrameVisibility = false;
                            LayerManagerFrameVisibility = false;
                            GPSFrameVisibility = false;
                            CompassFrameVisibility = false;

                            DrawButtonClick(1);
                            break;
                        }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Ends a field scouting session. It first fetches polygons near the GPS position. If dips were
    /// recorded and polygons are nearby, it builds the final dip list and opens the summary page.
    /// If no polygon is nearby, it offers to save the dips without recording site visits. IsBusy is
    /// cleared on every path, including exceptions.
    /// </summary>
    [Obsolete]
    public async Task OnFinishFromMapViewer()
    {
        try
        {
            bool IsAllSave = false;
            List<PolygonsByGPSInfo> NearByGPSPolygonsLists = new List<PolygonsByGPSInfo>();
            // The busy indicator and the one-second pause happen only when nearby polygons have
            // not been loaded yet; otherwise the same query runs without them.
            if (!FieldScoutingIdentity.IsNearByPolygonsLoaded)
            {
                IsBusy = true;
                NearByGPSPolygonsLists = await Common.GetPolygonsListByGeometry();
                await Task.Delay(1000);
            }
            else
            {
                NearByGPSPolygonsLists = await Common.GetPolygonsListByGeometry();
            }
            if (FieldScoutingIdentity.FieldScoutingList != null && FieldScoutingIdentity.FieldScoutingList.Count > 0)
            {
                if (NearByGPSPolygonsLists != null && NearByGPSPolygonsLists.Count > 0)
                {
                    // Scouting type and map graphics are cleared before the summary page opens, so
                    // returning to the map starts clean.
                    FieldScoutingIdentity.FinalNearByFieldScoutingDipsList = await Common.FinalScoutingPointsList();
                    AppSetting.FieldScoutingType = string.Empty;
                    ClearAllGraphicsOverlay();
                    await Application.Current.MainPage.Navigation.PushAsync(new ScoutingDipsSummary(FieldScoutingIdentity.FinalNearByFieldScoutingDipsList));
                }
                else
                {
                    // True means the user chose Yes; No skips saving, and both answers fall
                    // through to restoring the main-map layout below.
                    var locationPresent = await Application.Current.MainPage.DisplayAlert("Info!", "No location nearby, do you want to Finish and return to the main map (your field scouting data will be saved but site visit(s) will not be recorded)?", "Yes", "No");

                    if (locationPresent)
                    {
                        List<FieldScoutingIdentity> failedDips = new List<FieldScoutingIdentity>();
                        foreach (FieldScoutingIdentity fs in FieldScoutingIdentity.FieldScoutingList)
                        {
                            if (!await Common.SaveFieldScoutingDips(fs.TimeStampLocal, fs.TimeStampGlobal, fs.Point, fs.larvaeIdentifier))
                            {
                                failedDips.Add(fs);
                            }
                        }
                        // The list is known to be non-empty at this point, so a true value means
                        // every dip was saved. For example, with 3 dips of which 1 fails,
                        // failedDips holds 1 entry and the failure alert is shown.
                        IsAllSave = failedDips.Count == 0;
                        // Cleared after the save loop, keeping only the dips that were not saved.
                        FieldScoutingIdentity.FieldScoutingList.Clear();
                        foreach (FieldScoutingIdentity fs in failedDips)
                        {
                            FieldScoutingIdentity.FieldScoutingList.Add(fs);
                        }

                        if (IsAllSave)
                        {
                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                        }
                        AppSetting.FieldScoutingType = string.Empty;
                        ClearAllGraphicsOverlay();


                    }
                    // Restores the main-map layout, with profile, tools, layers, GPS, compass and
                    // refresh visible again. This runs whether the user answered Yes or No.
                    MeasurementValueFrameVisibility = false;
                    EditFormFrameVisibility = true;
                    ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                    ProfileFrameVisibility = true;
                    DynamicFloaterFrameVisibility = false;
                    ToolsFrameVisibility = true;
                    LayerManagerFrameVisibility = true;
                    GPSFrameVisibility = true;
                    CompassFrameVisibility = true;
                    RefreshFrameVisibility = true;
                }
            }
            else
            {
                // Reached only when no dips were recorded; the nearby-polygon query above has
                // still run.
                await Application.Current.MainPage.DisplayAlert("Info!", "No Dip points found", "OK");
            }
            IsBusy = false;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            IsBusy = false;
        }
    }
    /// <summary>
    /// Switches to the offline map for defaultZone. The handler is subscribed before anything else
    /// so that LoadOfflineMap, whether called directly or from the timer, has a listener.
    /// btnOfflineClicked stays true until the timer finishes or the compatibility check fails.
    /// </summary>
    [Obsolete]
    public async void GoOfflineMapClicked(string defaultZone = null)
    {
        OnDownloadOffline += ShowOfflineMapAsync;
        try
        {
            btnOfflineClicked = true;

            string OfflineArea = defaultZone;
            AppSetting.OfflineMapArea = defaultZone;

            // Stops before any zone or sync work when the downloaded tables lack required
            // configuration. The user is told to recreate and re-download the area.
            bool isTablesCompatible = Common.CheckOfflineTableCompatibilities(OfflineArea);
            if (!isTablesCompatible)
            {
                await Application.Current.MainPage.DisplayAlert("Info!", "Missing configuration details, please recreate the offline area in FieldSeeker Office and download it again", "Ok");
                btnOfflineClicked = false;
                return;
            }

            // Both zone setters run, in this order, before any sync reads the zone.
            await Common.SetOfflineZone(OfflineArea);
            await Common.SetOfflineZone2(OfflineArea);

            // With internet, pending edits are synced first and the offline map loads only once
            // the timer sees a sync result. Without internet, the map loads immediately and the
            // current page is popped.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                AppSetting.AutoSyncStatus = true;
                LoaderLabelText = string.Format("Map sync is in progress");
                IsBusy = AppSetting.AutoSyncStatus;

                AppSetting.OfflineSync = false;
                await Common.GetOfflineAreaList();
                // SyncronizeEditsAsync returns once its jobs are started, not when they finish,
                // which is why the timer below polls for the outcome.
                await SyncronizeEditsAsync("Bidirectional", AppSetting.OfflineMapArea);
                var timer4Registration = Application.Current.Dispatcher.CreateTimer();
                timer4Registration.Interval = TimeSpan.FromSeconds(2);

                #region AutoSync
                timer4Registration.Tick += (sender, e) =>
                {
                    // The three conditions are set together by a job callback in
                    // SyncronizeEditsAsync, on success or on failure. Decrementing JobCount
                    // consumes that one result. For example, with ListCount 0 a finished job
                    // raises JobCount to 1, this tick sees 1 > 0, and JobCount drops back to 0.
                    // The offline map therefore loads after a failed sync as well as a successful
                    // one.
                    if (JobCount > ListCount && !string.IsNullOrEmpty(Messsage) && IsExecute)
                    {
                        JobCount--;
                        AppSetting.AutoSyncStatus = false;
                        // The map is loaded only while synCompleted is false; the timer stops and
                        // the busy state clears either way.
                        if (!synCompleted)
                        {
                            OfflineInformation.OfflineMode = true;
                            LoadOfflineMap(OfflineArea);
                            AppSetting.IsOffline = true;
                            AppPreFillData.offLineArea = AppSetting.OfflineMapArea;

                        }
                        btnOfflineClicked = false;
                        IsBusy = false;
                        timer4Registration.Stop();
                    }
                };
                timer4Registration.Start();
                #endregion
            }
            else
            {
                // OfflineMode must be true before LoadOfflineMap raises the event, because
                // ShowOfflineMapAsync ignores the event otherwise.
                OfflineInformation.OfflineMode = true;
                LoadOfflineMap(OfflineArea);
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            // Besides being tracked, the exception text is shown to the user.
            Common.DisplayExceptionMessage(ex.Message);
        }
    }

    /// <summary>
    /// Returns the app to the online map. It writes "false" to OfflineStatus.txt, where
    /// ShowFromOffline writes "true," plus the user name. It then checks for a stored ArcGIS Online
    /// credential. With one, it syncs the last offline area and reinitializes the online map.
    /// Without one, it offers to log in again.
    /// </summary>
    public async void GoOnlineMapClicked()
    {

        //Check for login details
        IsBusy = true;
        await FileHelper.WriteFileAsync("OfflineStatus.txt", "false");

        if (AuthenticationManager.Current.FindCredential(new Uri(Common.ArcGISOnlineUrl)) != null)
        {
            AppSetting.AutoSyncStatus = true;
            await Application.Current.MainPage.DisplayAlert("Info!", "You are online now. Your data is autosyncing.", "OK");
            // Syncs the area held in AppSetting.OfflineMapArea, which GoOfflineMapClicked set when
            // the app went offline.
            await SyncronizeEditsAsync("Bidirectional", AppSetting.OfflineMapArea);
            var timer4Registration = Application.Current.Dispatcher.CreateTimer();
            timer4Registration.Interval = TimeSpan.FromSeconds(2);
            #region AutoSync
            // Polls the same shared sync state as the offline timer. Here the result message,
            // success or failure, is only shown to the user and the auto-sync flag is cleared.
            timer4Registration.Tick += (sender, e) =>
            {
                if (JobCount > ListCount && !string.IsNullOrEmpty(Messsage) && IsExecute)
                {

                    Application.Current.MainPage.DisplayAlert("Info!", Messsage, "OK");
                    JobCount--;
                    AppSetting.AutoSyncStatus = false;
                    timer4Registration.Stop();
                }
            };
            timer4Registration.Start();

            // The online map is reinitialized right away, without waiting for the sync result,
            // using the stored online area list.
            AppSetting.IsOffline = false;

            AppPreFillData.MapAreasList = AppSetting.OnlineMapAreasList;
            MapInitialize();

            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.ONLINE);
            #endregion
        }
        else if (await Application.Current.MainPage.DisplayAlert("Information", "Please log in again", "Accept", "Cancel"))
        {
            AppSetting.IsOffline = false;
            WebMapModel.Webmap = null;
            WebMapModel.WebMapView = null;
            await Application.Current.MainPage.Navigation.PushAsync(new LoginPageView());
            //Delete token from the token table
            Common.DeleteDeviceToken();
        }
        IsBusy = false;

    }

    /// <summary>
    /// Handles OnDownloadOffline. It acts only when OfflineMode was set just before LoadOfflineMap
    /// raised the event, and clears the flag so a repeated event does not reload the map. It
    /// unsubscribes itself, so each GoOfflineMapClicked subscription handles a single event.
    /// </summary>
    void ShowOfflineMapAsync(object sender, OfflineInformation e)
    {
        try
        {
            if (OfflineInformation.OfflineMode)
            {
                AppSetting.IsOffline = true;
                OfflineInformation.OfflineMode = false;
                ShowFromOffline(e.ZoneName);
                WebMapModel.OfflineZone = e.ZoneName;
            }
            OnDownloadOffline -= ShowOfflineMapAsync;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Loads the zone's mobile map package and shows its first map in the map view. It also keeps
    /// that map as WebMapModel.OfflineWebmap, logs an OFFLINE activity and confirms to the user.
    /// isFromOffline and the status file record that the app is now offline.
    /// </summary>
    private async void ShowFromOffline(string Zone)
    {
        try
        {
            isFromOffline = true;

            await FileHelper.WriteFileAsync("OfflineStatus.txt", "true," + LoggedUser.UserName);

            MobileMapPackage newmobilePackage = await Common.LoadOffline(Zone);
            // First() throws when the package contains no maps; the catch below tracks that and
            // nothing after it runs.
            MainMap = newmobilePackage.Maps.First();
            WebMapView.Map = MainMap;
            WebMapModel.OfflineWebmap = MainMap;

            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.OFFLINE);
            await Application.Current.MainPage.DisplayAlert("Information", "Offline Map Loaded", "OK");

            #region Field case or Lower case
            // The technician layer name is read from the current configuration before it may be
            // replaced. If the geodatabase uses field-case names, the field and layer name sets
            // are swapped so later lookups match it.
            AppSetting.IsFieldCase = await Common.GetFieldcaseSensitivityOfGeodatabase(AppSetting.Layers.Technician);
            if (AppSetting.IsFieldCase)
            {
                AppSetting.Field = new FieldSeekerMAUI.Helpers.AppConfigurationFieldCase();
                AppSetting.Layers = new AppLayerNamesFieldCase();
            }
            #endregion

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Marks the offline sync flag and raises OnDownloadOffline with the zone name. It relies on a
    /// subscriber being present, which GoOfflineMapClicked adds before calling it.
    /// </summary>
    [Obsolete]
    private void LoadOfflineMap(string Zone)
    {
        try
        {
            AppSetting.OfflineSync = true;
            OfflineInformation data = new OfflineInformation();
            data.ZoneName = Zone;
            OnDownloadOffline.Invoke(this, data);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Counts sync runs; each job callback captures the value current when its run began. For
    /// example, run 1 captures 1 and run 2 captures 2. A late success from run 1 then sees 1 != 2
    /// and only records the last sync time, without publishing a result.
    /// </summary>
    private int syncGeneration;

    /// <summary>
    /// Bidirectionally syncs the service-request geodatabase and, when present, the WetlandsLine
    /// geodatabase for zoneName, each with its own GeodatabaseSyncTask job. The outcome is never
    /// returned. It is published through Messsage, IsExecute and JobCount for the polling timers.
    /// </summary>
    public async Task SyncronizeEditsAsync(string labelText, string zoneName)
    {
        try
        {
            // Results from jobs of an earlier sync are ignored, and the previous result is
            // cleared so the timers wait for this sync.
            int generation = ++syncGeneration;
            IsExecute = false;
            Messsage = string.Empty;
            // For example, JobCount 3 with ListCount 1 is brought down to 1.
            while (JobCount > ListCount)
            {
                JobCount--;
            }
            string appDataDirectory = FileHelperConstant.appDataDirectory.ToString();
            string geodatabasePath = string.Empty;

            // Local geodatabases for a zone live in a folder named after it; zone "North" gives
            // "<appData>/North_Area".
            string folderPath = Path.Combine(appDataDirectory, zoneName + "_Area");
            geodatabasePath = await Common.GetCorrectDatabasePathFromLocal(AppSetting.Layers.ServiceRequest,folderPath);

            string geodatabasePath2 = await Common.GetCorrectDatabasePathFromLocal("WetlandsLine", folderPath);
            string FinalGeodatabasePath = string.Empty;

            // The paths are joined with '|' and split again below. Two found databases give two
            // entries and two sync jobs, while only the first gives one entry.
            if (!string.IsNullOrEmpty(geodatabasePath2))
            {
                FinalGeodatabasePath = geodatabasePath + "|" + geodatabasePath2;
            }
            else
            {
                FinalGeodatabasePath = geodatabasePath;
            }

            string[] FinalGeodatabasePathList = FinalGeodatabasePath.ToString().Split('|');
            int count = FinalGeodatabasePathList.Count();
            int completed = 0;
            foreach (string gdbPath in FinalGeodatabasePathList)
            {
                var geodatabase = await Geodatabase.OpenAsync(gdbPath);
                var geodatabaseFeatureTables = geodatabase.GeodatabaseFeatureTables;
                var syncDirection = SyncDirection.Bidirectional;
                // RollbackOnFailure false keeps whatever was synced if part of the sync fails,
                // instead of undoing it all.
                SyncGeodatabaseParameters taskParameters = new SyncGeodatabaseParameters { RollbackOnFailure = false, GeodatabaseSyncDirection = syncDirection };
                // Each table is loaded so its ServiceLayerId is available, and one layer option is
                // added per table so every table takes part in the sync.
                foreach (GeodatabaseFeatureTable table in geodatabaseFeatureTables)
                {
                    await table.LoadAsync();
                    SyncLayerOption layerOptions = new SyncLayerOption(table.ServiceLayerId);
                    taskParameters.LayerOptions.Add(layerOptions);

                }

                // The sync task targets the service the geodatabase's Source points at.
                var taskUri = new Uri(geodatabase.Source.ToString());
                GeodatabaseSyncTask gdbSyncTask = await GeodatabaseSyncTask.CreateAsync(taskUri);
                var job = gdbSyncTask.SyncGeodatabase(taskParameters, geodatabase);

                // Progress text is shown only while online and is set on the main thread because
                // it is bound to the UI. With two geodatabases each job publishes its own result,
                // and a polling timer stops after consuming the first one.
                job.StatusChanged += (sender, e) =>
                {
                    if (!AppSetting.IsOffline)
                    {
                        MainThread.BeginInvokeOnMainThread(
                             () =>
                             {
                                 string syncProgressText = "Map Syncing.. (" + completed + "/" + count + ") files";
                                 LoaderLabelText = string.Empty;
                                 LoaderLabelText = string.Format("{0}.......{1}", syncProgressText, job.Progress > 0 ? job.Progress.ToString() + " %" : string.Empty);
                             });
                    }
                    try
                    {
                        var status = job.Status;
                        if (status == JobStatus.Succeeded)
                        {
                            if (generation == syncGeneration)
                            {
                                IsExecute = true;
                                Messsage = "Sync task completed";
                                JobCount++;
                            }
                            // The last sync time for the zone is recorded for every successful
                            // job, including ones from an older run.
                            Common.RecordLastSyncDateTime(zoneName);
                        }
                        else if (status == JobStatus.Failed && generation == syncGeneration)
                        {
                            string errorMessage = job.Error.Message.ToString();
                            IsExecute = true;
                            Messsage = "Sync geodatabase job failed" + "\nError message: " + errorMessage;
                            JobCount++;
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                        IsBusy = false;
                    }

                };

                job.Start();

            }

        }
        catch (Exception ex)
        {
            IsBusy = false;
            Crashes.TrackError(ex);
            IsExecute = true;
            Messsage = "Sync geodatabase job failed" + "\nError message: " + ex.Message;
            JobCount++;
        }
    }

    /// <summary>
    /// Dispatches a tools menu index to its page or action. Index 2 pushes a new WebmapView with
    /// the flags shown, and any index outside 0 to 6 does nothing.
    /// </summary>
    internal void GetToolType(int toolType)
    {
        try
        {
            switch (toolType)
            {
                case 0:
                    GoToTruckInventory();
                    break;
                case 1:
                    GoToRTW();
                    break;
                case 2:
                    Application.Current.MainPage.Navigation.PushAsync(new WebmapView(null, true, false, false, false, false));
                    break;
                case 3:
                    GoToManageOffline();
                    break;
                case 4:
                    GetMeasurement();
                    break;
                case 5:
                    GoToProductCalculator();
                    break;
                case 6:
                    GoToRecordActivity();
                    break;
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Navigation helpers like this one are async void, so each catches and tracks its own
    /// navigation errors.
    /// </summary>
    private async void GoToManageOffline()
    {
        try
        {
            await Application.Current.MainPage.Navigation.PushAsync(new ManageOfflineMapArea());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    private async void GoToTruckInventory()
    {
        try
        {
            await Application.Current.MainPage.Navigation.PushAsync(new OnTruckInventory());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }


    internal async void GoToRTW()
    {
        try
        {
            await Application.Current.MainPage.Navigation.PushAsync(new ReviewTodayWorkPage());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// On platforms other than WinUI, the open popup is closed before the measurement choices are
    /// shown on CurrentPage.Instance. Cancel, or an empty or null answer, ends without changing the
    /// screen.
    /// </summary>
    internal async void GetMeasurement()
    {
        try
        {
            if (DeviceInfo.Platform != DevicePlatform.WinUI)
            {
                await PopupAction.ClosePopup(string.Empty);
            }
            string action = await CurrentPage.Instance.DisplayActionSheet("Measure Option", "Cancel", null, AppConstant.Measurement);
            if (action == "Cancel" || string.IsNullOrEmpty(action))
            {
                return;
            }
            else
            {
                GetMeasurementResult(action);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Switches to the measurement layout. Unlike location drawing, the GPS and compass stay
    /// visible. "Line" draws with 1 and "Polygon" with 2, and any other value changes the layout
    /// but starts no drawing.
    /// </summary>
    internal void GetMeasurementResult(string MeasureType)
    {
        try
        {
            MeasurementValueFrameVisibility = true;
            ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
            ProfileFrameVisibility = false;
            DynamicFloaterFrameVisibility = true;
            ToolsFrameVisibility = false;
            LayerManagerFrameVisibility = false;
            GPSFrameVisibility = true;
            CompassFrameVisibility = true;
            switch (MeasureType)
            {
                case "Line":
                    GeometryType = "Line";
                    BottomMenuType = AppConstant.BottomMenuType.Measurement.ToString();

                    DrawButtonClick(1);

                    break;
                case "Polygon":
                    GeometryType = "Polygon";
                    BottomMenuType = AppConstant.BottomMenuType.Measurement.ToString();

                    DrawButtonClick(2);
                    break;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Opens the product calculator with no starting argument.
    /// </summary>
    internal async void GoToProductCalculator()
    {
        try
        {
            await Application.Current.MainPage.Navigation.PushAsync(new ProductCalculatorPage(null));
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    internal async void GoToRecordActivity()
    {
        try
        {
            await Application.Current.MainPage.Navigation.PushAsync(new RecordActivityList());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    #endregion


    /// <summary>
    /// Starts moving an existing storm drain. It sets the StormDrainUpdate geometry type and the
    /// MoveTo bottom menu, hides the edit form and other frames, adds the submit menu and begins
    /// drawing with 0. Unlike the other handlers, errors are only written to the console.
    /// </summary>
    [Obsolete]
    public void AddNewLocation_OnMoveStormDrain(object sender, EventArgs e)
    {
        try
        {
            GeometryType = AppConstant.GeomType.StormDrainUpdate.ToString();
            BottomMenuType = AppConstant.BottomMenuType.MoveTo.ToString();
            MeasurementValueFrameVisibility = false;
            EditFormFrameVisibility = false;
            ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
            ProfileFrameVisibility = false;
            DynamicFloaterFrameVisibility = true;
            ToolsFrameVisibility = false;
            LayerManagerFrameVisibility = false;
            GPSFrameVisibility = false;
            CompassFrameVisibility = false;
            Common.AddSubmitBottomMenu(MainScreenGrid, 1, this);
            DrawButtonClick(0);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }


}
