/*
 * Downloads the checked areas of the current web map into per-area "<name>_Area" folders and lists
 * the areas already on the device. The zone-picker constructor builds a checkbox grid from the
 * preplanned areas. OnDownloadOffline reads that grid, downloads each checked area with an ArcGIS
 * offline map task and records it in MapArea.txt as comma-separated "zone:folder" entries. Sync
 * jobs started afterwards report through the shared fields Messsage, IsExecute and JobCount, which
 * dispatcher timers poll to show the result. GetDownloadedList builds the manage list, from
 * MapArea.txt on iOS and from folder contents on other platforms.
 */
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Portal;
using Esri.ArcGISRuntime.Tasks;
using Esri.ArcGISRuntime.Tasks.Offline;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.Dashboard;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using MauiPopup;
using MauiPopup.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Graphics;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.ViewModels
{
    public class DownloadOfflineMapViewModel : BaseViewModel
    {
        #region Variable Declaration

        public ICommand DownloadOfflineMapCommand { get; private set; }
        /// <summary>
        /// Created in GetDownloadedList from the first map of a loaded package, and read by
        /// CheckForScheduledUpdates straight afterwards.
        /// </summary>
        private OfflineMapSyncTask _offlineMapSyncTask;
        private List<MapArea> LatestSyncMapList { get; set; }
        /// <summary>
        /// Holds the running preplanned download so OnBackButtonClicked can cancel it; only the
        /// preplanned path in OnDownloadOffline assigns it, the enterprise path keeps its job in a
        /// local variable.
        /// </summary>
        private DownloadPreplannedOfflineMapJob job { get; set; }
        public ICommand BackButtonCommand { get; private set; }
        public ICommand BackButtonClickedCommand { get; }
        public ICommand BackCommandFromManageOffline { get; private set; }
        /// <summary>
        /// Filled by BindOfflineAreaList with every preplanned area, including ones whose load
        /// failed, and searched by portal item title in OnDownloadOffline to find an area's extent
        /// and download parameters.
        /// </summary>
        private List<PreplannedMapArea> PreplannedMapAreaList = new List<PreplannedMapArea>();
        /// <summary>
        /// The manage-list row currently being built; CheckForScheduledUpdates and the sync job's
        /// status handler write to whichever row it points at when they run.
        /// </summary>
        public OfflineInformation ObjOfflineInformation;
        /// <summary>
        /// Zone name being replaced when ScreenFromUpdate is set; BindOfflineAreaList pre-checks
        /// the matching checkbox and OnDownloadOffline deletes "&lt;UpdateMapZone&gt;_Area" before
        /// downloading again.
        /// </summary>
        public string UpdateMapZone = string.Empty;
        private string DirectoryPath = string.Empty;
        private string Devicetype = string.Empty;
        /// <summary>
        /// "&lt;area&gt;_Area" folder of the area most recently handled by OnDownloadOffline; the
        /// back button deletes it when a download is cancelled, and it becomes
        /// AppPreFillData.offLineArea on success.
        /// </summary>
        private string FolderName = string.Empty;
        /// <summary>
        /// Comma-separated "zone:folder" entries, e.g. "North:North_Area,South:South_Area", in the
        /// same format as MapArea.txt, into which OnDownloadOffline writes it back after a
        /// successful run.
        /// </summary>
        private string MapArea = string.Empty;
        /// <summary>
        /// False while OnDownloadOffline is working on a checked area, so the back button asks for
        /// confirmation before leaving; set back to true after each area finishes or is found
        /// already present.
        /// </summary>
        private bool IsMapDownloadedSuccessfully = true;
        /// <summary>
        /// Result text of the latest sync job; together with IsExecute and JobCount it is the only
        /// channel from the job's status handler to the polling timers.
        /// </summary>
        public string Messsage = string.Empty;
        private string ProgressLabel = string.Empty;
        /// <summary>
        /// Names of the checked areas in the current run, in grid order; drives the post-download
        /// sync loop, and its first entry becomes the default map.
        /// </summary>
        private List<string> SelectedMapAreas = new List<string>();
        private bool IsExecute;
        private int ListCount;
        /// <summary>
        /// Raised by one each time a sync job succeeds, fails or throws while starting, and lowered
        /// by the timers after they show a message, so each finished job is reported once.
        /// </summary>
        private int JobCount;
        private bool check;
        /// <summary>
        /// The MapArea string split on commas, one "zone:folder" entry per element.
        /// </summary>
        string[] FileArray;
        private OfflineMapTask takeMapOfflineTask;
        #endregion

        #region System Ui  Declaration

        /// <summary>
        /// Areas whose portal item loaded, sorted by name; each becomes one checkbox row, and
        /// OnDownloadOffline reads their LastUpdate for LastSyncOfflineDate.txt.
        /// </summary>
        private List<MapArea> MapAreasList;
        private StackLayout OuterStackLayout;
        private StackLayout ZoneStackLayout;
        /// <summary>
        /// One row per area, each row a horizontal StackLayout holding a CheckBox then a Label,
        /// both carrying the area name in ClassId; OnDownloadOffline walks these rows to find the
        /// checked areas.
        /// </summary>
        private Grid GridData;
        private CollectionView downloadedMapCollection;
        /// <summary>
        /// Set when the picker replaces an existing area: the grid then locks every checkbox with
        /// only UpdateMapZone checked, and OnDownloadOffline deletes the old copy first.
        /// </summary>
        public bool ScreenFromUpdate;
        #endregion

        #region Ui Binding Declaration

        private string _loaderLabelText;
        public string LoaderLabelText
        {
            get { return _loaderLabelText; }
            set
            {
                _loaderLabelText = value;
                OnPropertyChanged(nameof(LoaderLabelText));
            }
        }

        private string _titleLableContent;
        public string TitleLableContent
        {
            get { return _titleLableContent; }
            set
            {
                _titleLableContent = value;
                OnPropertyChanged(nameof(TitleLableContent));
            }
        }
        /// <summary>
        /// This and the following setters raise PropertyChanged only when the value differs, so
        /// assigning the same value again sends no notification to bindings.
        /// </summary>
        private bool _isDeleteShareGridVisible;
        public bool IsDeleteShareGridVisible
        {
            get { return _isDeleteShareGridVisible; }
            set
            {
                if (_isDeleteShareGridVisible != value)
                {
                    _isDeleteShareGridVisible = value;
                    OnPropertyChanged(nameof(IsDeleteShareGridVisible));
                }
            }
        }

        private bool _isDownloadDataVisible;
        public bool IsDownloadDataVisible
        {
            get { return _isDownloadDataVisible; }
            set
            {
                if (_isDownloadDataVisible != value)
                {
                    _isDownloadDataVisible = value;
                    OnPropertyChanged(nameof(IsDownloadDataVisible));
                }
            }
        }
        private bool _isIconVisible;
        public bool IsIconVisible
        {
            get { return _isIconVisible; }
            set
            {
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged(nameof(IsIconVisible));
                }
            }
        }
        private bool _IsActionButtonVisible;
        public bool IsActionButtonVisible
        {
            get { return _IsActionButtonVisible; }
            set
            {
                if (_IsActionButtonVisible != value)
                {
                    _IsActionButtonVisible = value;
                    OnPropertyChanged(nameof(IsActionButtonVisible));
                }
            }
        }
        #endregion


        public DownloadOfflineMapViewModel(string offlineString, StackLayout zoneStackLayout)
        {

            #region Common View

            // The icon is shown only on iOS and Android; on other platforms it keeps its default
            // hidden state.
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {
                IsIconVisible = true;
            }

            IsActionButtonVisible = false;

            #endregion
            ZoneStackLayout = zoneStackLayout;
            // LoadZones and GetMapAreaData are async void, so each runs until its first await and
            // then finishes later; the constructor returns before the grid and the MapArea list
            // are filled.
            LoadZones();
            GetMapAreaData();
            // The command wraps OnDownloadOffline with its optional area name left null; the
            // checked boxes, not the parameter, decide what is downloaded.
            DownloadOfflineMapCommand = new Command(async () => await OnDownloadOffline());
            BackButtonClickedCommand = new Command(OnBackButtonClicked);
        }

        /// <summary>
        /// On Back Button   Event
        /// </summary>
        public async void OnBackButtonClicked()
        {
            // With no download running the page is popped at once. During a download the user must
            // confirm: if no preplanned job is stored the partial folder is deleted and the page
            // popped; if the job is under 100 percent it is cancelled first so it stops writing
            // before the folder is removed. A job at 100 percent matches neither branch and the
            // page stays. Declining returns and keeps the download going; any exception is only
            // written to the console.
            try
            {
                check = true;
                if (!IsMapDownloadedSuccessfully)
                {

                    if (await Application.Current.MainPage.DisplayAlert("Alert!", "Do you really want to exit? This will stop downloading", "Yes", "No"))
                    {
                        if (job == null)
                        {
                            FileHelper.DeleteFolder(FolderName);
                            await Application.Current.MainPage.Navigation.PopAsync();
                        }
                        else if (job.Progress < 100)
                        {
                            await job.CancelAsync();
                            FileHelper.DeleteFolder(FolderName);
                            await Application.Current.MainPage.Navigation.PopAsync();
                        }
                    }
                    else
                    {
                        check = false;
                        return;
                    }
                }
                else
                {
                    check = true;
                    await Application.Current.MainPage.Navigation.PopAsync();
                }

            }
            catch (Exception e)
            {
                Console.WriteLine("Exception " + e);
            }

        }
        /// <summary>
        /// Builds the model for the manage-offline screen: it only stores the collection view that
        /// GetDownloadedList fills, and loads no zones and assigns no commands.
        /// </summary>
        public DownloadOfflineMapViewModel(string offlineString, CollectionView ManageOfflineCollection)
        {

            #region Common View

            IsIconVisible = false;
            IsActionButtonVisible = false;
            #endregion
            downloadedMapCollection = ManageOfflineCollection;
        }

        /// <summary>
        /// On Download Offline
        /// </summary>
        /// <param name="areaname"></param>
        /// <returns></returns>
        private async Task OnDownloadOffline(string areaname = null)
        {
            // In update mode the old copy is removed before anything is downloaded. The open
            // mobile map package and the cached offline web map are released first, because the
            // folder holding them is deleted next. The default-map preference, the zone's
            // last-sync preference and its MapArea.txt entry go with it. Choosing Cancel returns
            // at once, so nothing is deleted or downloaded.
            try
            {
                if (ScreenFromUpdate)
                {
                    if (await Application.Current.MainPage.DisplayAlert("Info!", "Are you sure you want to delete this offline map and download new update?", "Delete", "Cancel"))
                    {
                        string maps = UpdateMapZone + "_Area";
                        WebMapModel.OfflineWebmap = null;
                        if (Common.OfflineMapPackage != null)
                        {
                            Common.OfflineMapPackage.Close();

                        }
                        Common.OfflineMapPackage = null;

                        if (FileHelper.IsFolderExist(maps))
                        {
                            var folder = FileHelperConstant.appDataDirectory;
                            string folderPath = string.Empty;
                            folderPath = maps;
                            string appDataDirectory1 = Path.Combine(FileSystem.AppDataDirectory, folderPath);

                            if (DeviceInfo.Platform == DevicePlatform.WinUI)
                            {
                                // On Windows the folder is deleted with Directory.Delete
                                // recursively; other platforms go through FileHelper.DeleteFolder
                                // with the relative name.
                                Directory.Delete(appDataDirectory1, recursive: true);
                            }
                            else
                            {
                                FileHelper.DeleteFolder(folderPath);
                            }
                            AppSetting.OfflinrCollectionBinding.ZoneName = null;
                            Preferences.Remove("defaultMap");
                            Preferences.Remove(UpdateMapZone);
                            var newmap = string.Empty;
                            // Rebuilds MapArea.txt without the replaced zone: for
                            // "North:North_Area,South:South_Area" and UpdateMapZone "North",
                            // newmap ends as "South:South_Area".
                            var text = await FileHelper.ReadFileAsync("MapArea.txt");
                            if (text.ToString().Length > 0)
                            {
                                var mapList = text.ToString().Split(',');
                                foreach (var txt in mapList)
                                {
                                    // Only the entry whose zone part is this zone is removed.
                                    if (txt.Split(':')[0] != UpdateMapZone)
                                    {
                                        newmap = string.IsNullOrEmpty(newmap) ? txt : newmap + "," + txt;

                                    }

                                }
                            }
                            await FileHelper.WriteFileAsync("MapArea.txt", newmap);
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                string UnsuccessfulArea = string.Empty;
                string deletingAreas = string.Empty;
                MapArea = string.Empty;
                // Per-run state is reset here; UnsuccessfulArea and deletingAreas collect
                // comma-separated names of failed areas and their folders for the report after the
                // loop.
                SelectedMapAreas.Clear();
                bool IsAreaChecked = false;
                IList<IView> childCol = GridData.Children;
                GetMapAreaData();

                // Only StackLayout rows are inspected, and every non-Label child is cast to
                // CheckBox, so the rows must keep holding just a CheckBox and a Label.
                foreach (IView child in childCol)
                {
                    if (child.GetType().Name == "StackLayout")
                    {
                        foreach (var innerChild in ((StackLayout)child).Children.Where(x => x.GetType().Name != "Label"))
                        {
                            if (((CheckBox)innerChild).IsChecked == true)
                            {
                                IsMapDownloadedSuccessfully = false;
                                IsAreaChecked = true;
                                var ClassID = ((CheckBox)innerChild).ClassId;
                                // The area name becomes part of a folder path, so a name
                                // containing '/' or a doubled single quote stops the whole run
                                // with a popup.
                                if (ClassID.Contains('/') || ClassID.Contains("''"))
                                {
                                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Folder name should not contain '/' symbol."));
                                    return;
                                }

                                LoaderLabelText = ClassID + " Map Area Downloading.... ";
                                IsBusy = true;

                                var maps = FileHelperConstant.appDataDirectory;

                                // Every area's data lives under "<name>_Area" in the app data
                                // directory, e.g. area "North" is written to "North_Area".
                                FolderName = ClassID + "_Area";
                                string MapAreaNames = ClassID;
                                var selectedMapEnvelope = MapAreasList.Where(x => x.AreaName == MapAreaNames).ToList();
                                for (int i = 0; i < selectedMapEnvelope.Count; i++)
                                {
                                    SelectedMapAreas.Add(selectedMapEnvelope[i].AreaName);
                                    Console.WriteLine("SelectedMapAreas >>>>> " + SelectedMapAreas?.ToString());
                                }

                                bool IsGeodatabaseDownloaded = false;
                                bool IsTpkDownloaded = false;
                                bool IsPackageDownloaded = false;
                                bool IsMmapDownloaded = false;
                                // A folder counts as complete only when it holds a geodatabase, a
                                // package.info, a .tpk or .vtpk file, and a .mmap. The else-if
                                // order means each path sets at most one flag, so a path
                                // containing "geodatabase" can't also count as the .mmap file. On
                                // iOS the check instead looks for the area's zone in the
                                // "zone:folder" entries held in MapArea and treats a match as all
                                // four parts present.
                                if (DeviceInfo.Platform != DevicePlatform.iOS && FileHelper.IsFolderExist(FolderName))
                                {
                                    var filess = System.IO.Directory.GetFiles(Path.Combine(maps.ToString(), FolderName), "*", System.IO.SearchOption.AllDirectories).ToList();
                                    foreach (var item in filess)
                                    {
                                        if (item.Contains("geodatabase"))
                                        {
                                            IsGeodatabaseDownloaded = true;
                                        }
                                        else if (item.Contains("package.info"))
                                        {
                                            IsPackageDownloaded = true;
                                        }
                                        else if (item.Contains(".tpk") || item.Contains(".vtpk"))
                                        {
                                            IsTpkDownloaded = true;
                                        }

                                        else if (item.Contains(".mmap"))
                                        {
                                            IsMmapDownloaded = true;
                                        }
                                    }
                                }
                                else if (DeviceInfo.Platform == DevicePlatform.iOS && FileHelper.IsFolderExist(FolderName))
                                {
                                    foreach (var item in MapArea.ToString().Split(','))
                                    {
                                        if (item.Split(':')[0] == ClassID)
                                        {
                                            IsGeodatabaseDownloaded = true;
                                            IsPackageDownloaded = true;
                                            IsTpkDownloaded = true;
                                            IsMmapDownloaded = true;
                                        }
                                    }
                                }
                                // A complete copy ends the whole method, not just this area, so
                                // areas checked after it aren't downloaded in this run.
                                if (IsGeodatabaseDownloaded && IsTpkDownloaded && IsMmapDownloaded && IsPackageDownloaded)
                                {
                                    IsBusy = false;
                                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, ClassID + " Already Exists."));
                                    IsMapDownloadedSuccessfully = true;
                                    return;
                                }
                                else
                                {
                                    string MapAreaName = ClassID;
                                    var tabdownloadMapArea = MapAreasList.Where(x => x.AreaName == MapAreaName).ToList();
                                    // The download extent is the area of interest of the
                                    // preplanned area whose portal item title equals the checkbox
                                    // name; FirstOrDefault yields null when no title matches, and
                                    // the resulting exception reaches the outer catch.
                                    Envelope AreaOfInterest = PreplannedMapAreaList.Where(x => x.PortalItem.Title == MapAreaName).FirstOrDefault().AreaOfInterest.Extent;
                                    // Enterprise users get an on-demand offline map generated from
                                    // their own portal instead of a preplanned package. The
                                    // portal's license is fetched, stored locally and applied
                                    // before the task is created, and the map starts at the area's
                                    // extent.
                                    if (AppSetting.EnterPriseLogin)
                                    {
                                        var portal = await ArcGISPortal.CreateAsync(new Uri(LoggedUser.ServiceUri));
                                        LicenseInfo licenseInfo = await portal.GetLicenseInfoAsync();
                                        await Common.StoreLicenseLocallyAsync(licenseInfo.ToJson());
                                        ArcGISRuntimeEnvironment.SetLicense(licenseInfo);
                                        OfflineMapTask task = await OfflineMapTask.CreateAsync(new Map(await PortalItem.CreateAsync(portal, AppPreFillData.BaseMapId)) { InitialViewpoint = new Viewpoint(AreaOfInterest) });
                                        GenerateOfflineMapParameters generateParams = await task.CreateDefaultGenerateOfflineMapParametersAsync(AreaOfInterest);
                                        // A DownloadScale of 0 means unset and falls back to 5000,
                                        // so detail is generated down to 1:5000; any other value
                                        // is used as given.
                                        generateParams.MaxScale = AppSetting.DownloadScale == 0 ? 5000 : AppSetting.DownloadScale;
                                        // Attachments only go up to the service, they are returned
                                        // only for editable layers, those layers come with their
                                        // data and not just schema, and the basemap is packaged
                                        // with them.
                                        generateParams.AttachmentSyncDirection = AttachmentSyncDirection.Upload;
                                        generateParams.ReturnLayerAttachmentOption = ReturnLayerAttachmentOption.EditableLayers;
                                        generateParams.ReturnSchemaOnlyForEditableLayers = false;
                                        generateParams.IncludeBasemap = true;
                                        generateParams.ItemInfo.Title = generateParams.ItemInfo.Title + " (Central)";
                                        var job = task.GenerateOfflineMap(generateParams, Path.Combine(maps, FolderName));
                                        // ProgressChanged can be raised off the UI thread, so the
                                        // label is updated through the main thread; at 0 percent
                                        // only the area text shows, at 42 it reads "42 %".
                                        job.ProgressChanged += (s, d) =>
                                        {
                                            MainThread.BeginInvokeOnMainThread(() =>
                                            {

                                                ProgressLabel = job.Progress > 0 ? job.Progress.ToString() + " %" : string.Empty;
                                                LoaderLabelText = ClassID + " Map Area Downloading....  " + ProgressLabel;
                                            });
                                        };
                                        GenerateOfflineMapResult results = await job.GetResultAsync();

                                        // A failed result always queues the folder for deletion.
                                        // The area is named to the user when more than one layer
                                        // failed, or when the single error isn't the
                                        // unsupported-layer message; an area whose only failure is
                                        // an unsupported layer is deleted silently and reported as
                                        // "Map Area".
                                        if (results.HasErrors)
                                        {
                                            if (string.IsNullOrEmpty(deletingAreas))
                                            {
                                                deletingAreas = FolderName;
                                            }
                                            else
                                            {
                                                deletingAreas = deletingAreas + "," + FolderName;
                                            }
                                            if (results.LayerErrors.Count > 1)
                                            {
                                                if (string.IsNullOrEmpty(UnsuccessfulArea))
                                                {
                                                    UnsuccessfulArea = ClassID;
                                                }
                                                else
                                                {
                                                    UnsuccessfulArea = UnsuccessfulArea + "," + ClassID;
                                                }
                                            }
                                            else if (results.LayerErrors.Count == 1)
                                            {
                                                var grp = results.LayerErrors.FirstOrDefault();
                                                if (!grp.Value.Message.Contains("Unsupported layer type: Layer type is not supported for taking offline"))
                                                {
                                                    if (string.IsNullOrEmpty(UnsuccessfulArea))
                                                    {
                                                        UnsuccessfulArea = ClassID;
                                                    }
                                                    else
                                                    {
                                                        UnsuccessfulArea = UnsuccessfulArea + "," + ClassID;
                                                    }
                                                }
                                            }
                                            // break leaves only the loop over this row's controls;
                                            // the outer loop goes on to the next row, so other
                                            // checked areas are still downloaded.
                                            break;
                                        }
                                        else if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.WinUI)
                                        {
                                            if (string.IsNullOrEmpty(MapArea))
                                            {
                                                MapArea = ClassID + ":" + FolderName;
                                            }
                                            else
                                            {
                                                MapArea = MapArea + "," + ClassID + ":" + FolderName;
                                            }
                                        }
                                        IsMapDownloadedSuccessfully = true;

                                    }
                                    else
                                    {
                                        var mapAreaInt = PreplannedMapAreaList.Where(x => x.PortalItem.Title == MapAreaName).FirstOrDefault();
                                        // Standard users download the published preplanned package
                                        // for this area from ArcGIS Online, logging in if needed;
                                        // the license is applied the same way as on the enterprise
                                        // path.
                                        var portal = await ArcGISPortal.CreateAsync(new Uri("http://arcgis.com/sharing/rest"), true);
                                        LicenseInfo licenseInfo = await portal.GetLicenseInfoAsync();
                                        await Common.StoreLicenseLocallyAsync(licenseInfo.ToJson());
                                        ArcGISRuntimeEnvironment.SetLicense(licenseInfo);
                                        OfflineMapTask task = await OfflineMapTask.CreateAsync(new Map(await PortalItem.CreateAsync(portal, AppPreFillData.BaseMapId)) { InitialViewpoint = new Viewpoint(AreaOfInterest) });
                                        DownloadPreplannedOfflineMapParameters downloadParameters = await task.CreateDefaultDownloadPreplannedOfflineMapParametersAsync(mapAreaInt);
                                        // SyncWithFeatureServices keeps the downloaded
                                        // geodatabases linked to their feature services, which
                                        // SyncronizeEditsAsync relies on later.
                                        downloadParameters.UpdateMode = PreplannedUpdateMode.SyncWithFeatureServices;
                                        string dataDirectoryPath = Path.Combine(maps, FolderName);
                                        // The preplanned download is written into a freshly
                                        // created folder. Any old folder, such as a partial one
                                        // left by an earlier download, is removed recursively.
                                        if (System.IO.Directory.Exists(dataDirectoryPath))
                                        {
                                            if (DeviceInfo.Platform == DevicePlatform.WinUI)
                                            {
                                                Directory.Delete(dataDirectoryPath, recursive: true);
                                            }
                                            else
                                            {
                                                System.IO.Directory.Delete(dataDirectoryPath, true);
                                            }

                                        }
                                        System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(dataDirectoryPath);
                                        // Stored in the field rather than a local so
                                        // OnBackButtonClicked can cancel this job and read its
                                        // progress.
                                        this.job = task.DownloadPreplannedOfflineMap(downloadParameters, di.ToString());
                                        this.job.ProgressChanged += (s, d) =>
                                        {
                                            MainThread.BeginInvokeOnMainThread(() =>
                                            {

                                                ProgressLabel = this.job.Progress > 0 ? this.job.Progress.ToString() + " %" : string.Empty;
                                                LoaderLabelText = ClassID + " Map Area Downloading.... \n " + ProgressLabel;
                                            });
                                        };
                                        var results = await this.job.GetResultAsync();
                                        if (results.HasErrors)
                                        {
                                            if (string.IsNullOrEmpty(deletingAreas))
                                            {
                                                deletingAreas = FolderName;
                                            }
                                            else
                                            {
                                                deletingAreas = deletingAreas + "," + FolderName;
                                            }
                                            if (results.LayerErrors.Count > 1)
                                            {
                                                if (string.IsNullOrEmpty(UnsuccessfulArea))
                                                {
                                                    UnsuccessfulArea = ClassID;
                                                }
                                                else
                                                {
                                                    UnsuccessfulArea = UnsuccessfulArea + "," + ClassID;
                                                }
                                            }
                                            else if (results.LayerErrors.Count == 1)
                                            {
                                                var grp = results.LayerErrors.FirstOrDefault();
                                                if (!grp.Value.Message.Contains("Unsupported layer type: Layer type is not supported for taking offline"))
                                                {
                                                    if (string.IsNullOrEmpty(UnsuccessfulArea))
                                                    {
                                                        UnsuccessfulArea = ClassID;
                                                    }
                                                    else
                                                    {
                                                        UnsuccessfulArea = UnsuccessfulArea + "," + ClassID;
                                                    }
                                                }
                                            }
                                            break;

                                        }
                                        else if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.WinUI)
                                        {
                                            if (string.IsNullOrEmpty(MapArea))
                                            {
                                                MapArea = ClassID + ":" + FolderName;
                                            }
                                            else
                                            {
                                                MapArea = MapArea + "," + ClassID + ":" + FolderName;
                                            }

                                            // The area's portal modified time is stored as Unix
                                            // seconds under its zone, appended as "zone:seconds"
                                            // to LastSyncOfflineDate.txt. The implicit cast to
                                            // DateTimeOffset uses the local offset of the
                                            // LocalDateTime value, so the seconds are UTC-based.
                                            var lib = MapAreasList.Where(x => x.AreaName == ClassID).ToList().FirstOrDefault().LastUpdate;
                                            long unixTimestamp = ((DateTimeOffset)lib).ToUnixTimeSeconds();
                                            var text = await FileHelper.ReadFileAsync("LastSyncOfflineDate.txt");
                                            if (string.IsNullOrEmpty(text))
                                            {
                                                await FileHelper.WriteFileAsync("LastSyncOfflineDate.txt", ClassID + ":" + unixTimestamp.ToString());
                                            }
                                            else
                                            {
                                                text = text + "," + ClassID + ":" + unixTimestamp.ToString();
                                                await FileHelper.WriteFileAsync("LastSyncOfflineDate.txt", text);
                                            }

                                        }
                                        IsMapDownloadedSuccessfully = true;
                                    }
                                }
                            }
                        }
                    }
                }
                IsBusy = false;

                // No checked box at all means nothing happened in the loop, so only a prompt is
                // shown and the page stays.
                if (!IsAreaChecked)
                {
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Please select a Zone."));
                    return;
                }
                // After a failure the user is told which areas failed. Their folders' entries are
                // removed from MapArea.txt by comparing the folder part of each "zone:folder"
                // entry with deletingAreas, then the folders and their preference keys are
                // deleted, and the app returns to the dashboard.
                if (!string.IsNullOrEmpty(deletingAreas))
                {
                    if (string.IsNullOrEmpty(UnsuccessfulArea))
                    {
                        UnsuccessfulArea = "Map Area";
                    }
                    await Application.Current.MainPage.DisplayAlert("Info", UnsuccessfulArea + " not Downloaded Successfully", "OK");
                    if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.WinUI)
                    {
                        var maps = string.Empty;
                        var text = await FileHelper.ReadFileAsync("MapArea.txt");
                        if (text.ToString().Length > 0)
                        {
                            var mapList = text.ToString().Split(',');
                            foreach (var txt in mapList)
                            {
                                if (!deletingAreas.Split(',').Contains(txt.Split(':').Last()))
                                {
                                    maps = string.IsNullOrEmpty(maps) ? txt : maps + "," + txt;

                                }

                            }
                        }
                        await FileHelper.WriteFileAsync("MapArea.txt", maps);
                    }
                    foreach (var deletingArea in deletingAreas.Split(','))
                    {
                        if (FileHelper.IsFolderExist(deletingArea))
                        {
                            var folder = FileHelperConstant.appDataDirectory;
                            string folderPath = string.Empty;
                            folderPath = deletingArea;
                            string appDataDirectory1 = Path.Combine(FileSystem.AppDataDirectory, folderPath);
                            FileHelper.DeleteFolder(folderPath);
                            Preferences.Remove(deletingArea);


                        }
                    }
                    NavigateToDashboard();
                }
                else
                {
                    // On success the last handled folder becomes the active offline area and the
                    // first selected area the default map, before the sync question is asked.
                    AppPreFillData.offLineArea = FolderName;
                    if (ScreenFromUpdate)
                    {
                        await Application.Current.MainPage.DisplayAlert("Info", "Map Area Update Successfully", "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Info", "Map Area Downloaded Successfully", "OK");
                    }
                    SetOfflineDefaultMap();
                    await Task.Delay(1500);
                    var syncAnswer = await PopupAction.DisplayPopup<bool>(new DisplayActionSheetPopup(Icon.Info, "Sync Map", "Do you want to sync the Map?"));
                    if (!string.IsNullOrEmpty(MapArea))
                    {
                        // MapArea replaces the file's contents only when it has entries, so an
                        // empty list never wipes MapArea.txt.
                        await FileHelper.WriteFileAsync("MapArea.txt", MapArea);
                    }

                    if (syncAnswer)
                    {

                        IsBusy = true;
                        LoaderLabelText = string.Empty;
                        LoaderLabelText = "Syncing is in progress";
                        FolderName.Remove(FolderName.Length - 5);

                        // Each selected area is synced in both directions. SyncronizeEditsAsync
                        // returns once its jobs have started, so completion is detected by polling
                        // the shared fields every two seconds; the first poll that sees a finished
                        // job shows its message, goes to the dashboard and stops the timer.
                        for (int i = 0; i < SelectedMapAreas.Count; i++)
                        {
                            await SyncronizeEditsAsync("Bidirectional", SelectedMapAreas[i]);
                        }
                        IDispatcherTimer timer4Registration = Application.Current.Dispatcher.CreateTimer();
                        timer4Registration.Interval = TimeSpan.FromSeconds(2);

                        timer4Registration.Tick += (sender, e) =>
                        {
                            if (JobCount > ListCount && !string.IsNullOrEmpty(Messsage) && IsExecute)
                            {
                                IsBusy = false;
                                PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, Messsage));
                                JobCount--;
                                NavigateToDashboard();
                                timer4Registration.Stop();
                            }
                        };

                        timer4Registration.Start();

                    }
                    else
                    {
                        NavigateToDashboard();
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the run hides the loader, is reported to App Center and shown
                // to the user; files written before it stay on disk.
                IsBusy = false;
                Crashes.TrackError(e);
                Common.DisplayExceptionMessage(e.Message);
            }
        }
        /// <summary>
        /// Pushes a fresh dashboard, then removes every other page so it becomes the only page in
        /// the stack. ToList takes a snapshot because pages are removed from the live stack during
        /// the loop.
        /// </summary>
        private async void NavigateToDashboard()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new DashboardView(false));
            foreach (Page page in Application.Current.MainPage.Navigation.NavigationStack.ToList())
            {
                if (page != Application.Current.MainPage.Navigation.NavigationStack.Last())
                {
                    Application.Current.MainPage.Navigation.RemovePage(page);
                }
            }
        }

        /// <summary>
        /// Get download Map Area data
        /// </summary>
        private async void GetMapAreaData()
        {
            // A missing MapArea.txt is created empty together with LastSyncOfflineDate.txt, so
            // later reads find both files. An existing non-empty file is loaded into MapArea and
            // split into FileArray; an empty file leaves both unchanged. Errors are only reported
            // to App Center.
            try
            {
                if (!FileHelper.IsFileExist("MapArea.txt"))
                {
                    await FileHelper.WriteFileAsync("MapArea.txt", string.Empty);
                    await FileHelper.WriteFileAsync("LastSyncOfflineDate.txt", string.Empty);
                }
                else
                {
                    var text = await FileHelper.ReadFileAsync("MapArea.txt");


                    if (text.ToString().Length > 0)
                    {
                        MapArea = text.ToString();
                        FileArray = MapArea.ToString().Split(',');
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

        }
        /// <summary>
        /// Get download Map Area data
        /// </summary>
        private async void UpdateDeleteMapAreaData()
        {
            // Does the same as GetMapAreaData: create both files when MapArea.txt is missing,
            // otherwise load its entries into MapArea and FileArray.
            try
            {
                if (!FileHelper.IsFileExist("MapArea.txt"))
                {
                    await FileHelper.WriteFileAsync("MapArea.txt", string.Empty);
                    await FileHelper.WriteFileAsync("LastSyncOfflineDate.txt", string.Empty);
                }
                else
                {
                    var text = await FileHelper.ReadFileAsync("MapArea.txt");

                    if (text.ToString().Length > 0)
                    {
                        MapArea = text.ToString();
                        FileArray = MapArea.ToString().Split(',');
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

        }

        /// <summary>
        /// Load offline Map Zone
        /// </summary>
        private async void LoadZones()
        {
            try
            {
                // The zone grid is built first, then folders queued in DeleteMapArea.txt are
                // removed; a failure in either is only reported to App Center.
                IsBusy = true;
                await BindOfflineAreaList();
                await DeleteMapAreas();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// DeleteMapArea.txt holds comma-separated folder names. A folder that fails to delete is
        /// skipped silently, and the file is removed afterwards, so the list is processed once
        /// whatever the outcome.
        /// </summary>
        private async Task DeleteMapAreas()
        {
            var text = await FileHelper.ReadFileAsync("DeleteMapArea.txt");
            if (!string.IsNullOrEmpty(text))
            {
                foreach (var folder in text.Split(","))
                {
                    try
                    {
                        FileHelper.DeleteFolder(folder);
                    }
                    catch (Exception)
                    {
                    }
                }
                FileHelper.DeleteFile("DeleteMapArea.txt");
            }
        }

        /// <summary>
        /// Binding Offline Extent
        /// </summary>
        public async Task BindOfflineAreaList()
        {
            // Asks the current web map for its preplanned areas and loads each one's portal item;
            // an area whose load throws is left out of the grid but stays in
            // PreplannedMapAreaList. The sorted areas become one checkbox row each, and the grid
            // is added to the zone layout passed to the constructor.
            TapGestureRecognizer OnTapGestureRecognizerTapped = new TapGestureRecognizer();
            var WebmapUri = WebMapModel.Webmap;
            try
            {
                takeMapOfflineTask = await OfflineMapTask.CreateAsync(WebmapUri);
                IReadOnlyList<PreplannedMapArea> uritems = await takeMapOfflineTask.GetPreplannedMapAreasAsync();
                MapArea ObjMapArea;
                List<MapArea> ObjMapAreaList = new List<MapArea>();
                foreach (PreplannedMapArea mapArea in uritems)
                {
                    PreplannedMapAreaList.Add(mapArea);
                    ObjMapArea = new MapArea();
                    try
                    {
                        await mapArea.LoadAsync();
                        var item = mapArea.PortalItem;
                        ObjMapArea.AreaName = item.Title;
                        ObjMapArea.LastUpdate = mapArea.PortalItem.Modified.LocalDateTime;
                        ObjMapAreaList.Add(ObjMapArea);
                    }
                    catch (Exception)
                    {
                    }
                }

                MapAreasList = ObjMapAreaList.OrderBy(x => x.AreaName).ToList();
                OuterStackLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = (Thickness)5,
                    AutomationId = "OuterStkLayout"
                };
                GridData = new Grid
                {
                    RowSpacing = 10,
                    AutomationId = "ProductGrid"
                };
                var row = 0;
                foreach (var item in MapAreasList)
                {
                    // Each area adds a 40-unit row, and its StackLayout is placed in column 0 of
                    // that row, so areas appear one per line in name order.
                    GridData.RowDefinitions.Add(new RowDefinition { Height = (GridLength)40 });
                    GridData.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    var innerStackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        ClassId = item.AreaName,
                        AutomationId = "InnerStkLayout"
                    };

                    var cbxChoose = new CheckBox
                    {
                        IsChecked = false,
                        ClassId = item.AreaName,
                        AutomationId = "Zone" + item.AreaName
                    };

                    // In update mode no box can be changed and only the zone being replaced is
                    // checked, so OnDownloadOffline downloads just that zone.
                    if (ScreenFromUpdate)
                    {
                        cbxChoose.IsEnabled = false;
                        if (cbxChoose.ClassId == UpdateMapZone)
                        {
                            cbxChoose.IsChecked = true;
                        }
                    }
                    var lblName = new Label
                    {
                        Text = item.AreaName,
                        HorizontalOptions = LayoutOptions.Start,
                        ClassId = item.AreaName,
                        AutomationId = "Zone" + item.AreaName
                    };
                    cbxChoose.CheckedChanged += CheckBox_CheckedChanged;
                    innerStackLayout.Children.Add(cbxChoose);
                    innerStackLayout.Children.Add(lblName);

                    GridData.Add(innerStackLayout, 0, row);
                    row++;
                }
                ZoneStackLayout.Children.Add(GridData);
                IsBusy = false;
                // The tap handler toggles the checkbox whose ClassId matches the tapped Grid's
                // ClassId, walking the same row structure as OnDownloadOffline.
                OnTapGestureRecognizerTapped.Tapped += (sender, events) =>
                {
                    var item = (sender as Grid).ClassId;
                    foreach (var child in GridData.Children)
                    {
                        if (child.GetType().Name == "StackLayout")
                        {
                            foreach (var innerChild in ((StackLayout)child).Children.Where(x => x.GetType().Name != "Label"))
                            {
                                if (item == ((CheckBox)innerChild).ClassId)
                                {
                                    ((CheckBox)innerChild).IsChecked = !((CheckBox)innerChild).IsChecked;
                                }
                            }
                        }
                    }

                };
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sync Offline Map
        /// </summary>
        /// <param name="labelText"></param>
        /// <param name="zoneName"></param>
        /// <returns></returns>
        public async Task syncOfflineMap(string labelText, string zoneName)
        {
            // Starts sync jobs for one zone, then polls every second. Whenever a job has reported
            // and JobCount exceeds ListCount the result is shown in an alert and JobCount drops by
            // one, so each finished job produces one alert.
            IsBusy = true;
            await SyncronizeEditsAsync(labelText, zoneName);
            IDispatcherTimer timer4Registration = Application.Current.Dispatcher.CreateTimer();
            timer4Registration.Interval = TimeSpan.FromSeconds(1);

            timer4Registration.Tick += (s, e) =>
            {
                if (JobCount > ListCount && !string.IsNullOrEmpty(Messsage) && IsExecute)
                {
                    IsBusy = false;
                    Application.Current.MainPage.DisplayAlert("Info!", Messsage, "OK");
                    JobCount--;
                }
            };
            timer4Registration.Start();
        }

        /// <summary>
        /// Synchronize Edit Async 
        /// </summary>
        /// <param name="labelText"></param>
        /// <param name="zoneName"></param>
        /// <returns></returns>
        public async Task SyncronizeEditsAsync(string labelText, string zoneName)
        {
            // Syncs the ServiceRequest geodatabase in "<zone>_Area", plus the WetlandsLine one
            // when it exists; the two paths are joined with '|' and split again to loop over them.
            // labelText chooses the direction: "Downward Sync" downloads, "Upward Sync" uploads,
            // any other text, such as "Bidirectional", syncs both ways. Jobs are only started
            // here; results arrive through StatusChanged.
            try
            {
                var folder = FileHelperConstant.appDataDirectory;
                string geodatabasePath = string.Empty;
                string folderPath = System.IO.Path.Combine(folder.ToString(), zoneName + "_Area");
                geodatabasePath = await Common.GetCorrectDatabasePathFromLocal(AppSetting.Layers.ServiceRequest, folderPath);
                var wetlanddgeodatabasePath = await Common.GetCorrectDatabasePathFromLocal("WetlandsLine", folderPath);
                string geodatabasePaths = string.Empty;
                if (!string.IsNullOrEmpty(wetlanddgeodatabasePath))
                {
                    geodatabasePaths = geodatabasePath + "|" + wetlanddgeodatabasePath;
                }
                else
                {
                    geodatabasePaths = geodatabasePath;
                }
                var paths = geodatabasePaths.ToString().Split('|');
                foreach (var dgeodatabasePath in paths)
                {
                    Geodatabase gdb = await Geodatabase.OpenAsync(dgeodatabasePath);
                    IReadOnlyList<GeodatabaseFeatureTable> tables = gdb.GeodatabaseFeatureTables;
                    // Specify the synchronization parameters.
                    SyncDirection syncDirection = SyncDirection.Bidirectional;
                    if (labelText == "Downward Sync")
                    {
                        syncDirection = SyncDirection.Download;
                    }
                    else if (labelText == "Upward Sync")
                    {
                        syncDirection = SyncDirection.Upload;
                    }
                    // RollbackOnFailure is false, so layers that synced keep their changes even if
                    // another layer in the same job fails.
                    SyncGeodatabaseParameters taskParameters = new SyncGeodatabaseParameters
                    {
                        RollbackOnFailure = false,
                        GeodatabaseSyncDirection = syncDirection,
                    };


                    // Every feature table is loaded so its ServiceLayerId is available, and each
                    // gets its own layer option in the job.
                    foreach (GeodatabaseFeatureTable table in tables)
                    {
                        await table.LoadAsync();

                        SyncLayerOption tskLayer = new SyncLayerOption(table.ServiceLayerId);
                        taskParameters.LayerOptions.Add(tskLayer);
                    }

                    // Create a geodatabase synchronization task to sync the feature tables in the geodatabase.
                    GeodatabaseSyncTask geodatabaseSyncTask = await GeodatabaseSyncTask.CreateAsync(new Uri(gdb.Source.ToString()));

                    SyncGeodatabaseJob job = geodatabaseSyncTask.SyncGeodatabase(taskParameters, gdb);

                    // Handle the status changed event for the job.
                    job.StatusChanged += (sender, e) =>
                    {
                        try
                        {
                            var jobstatus = job.Status;
                            if (jobstatus == JobStatus.Succeeded)
                            {
                                // The listed area's flag follows its local copy: a sync that sent the edits cleared them.
                                ObjOfflineInformation?.IsSynced = !gdb.HasLocalEdits();
                                IsExecute = true;
                                Messsage = "Sync task completed";
                                JobCount++;
                                Common.RecordLastSyncDateTime(zoneName);
                            }
                            // A failed job leaves its error text in Messsage and still raises
                            // JobCount, so the polling timers report failures as well as
                            // successes.
                            if (jobstatus == JobStatus.Failed)
                            {
                                var msg = job.Error.Message.ToString();
                                IsExecute = true;
                                Messsage = "Sync geodatabase job failed\nError message: " + msg;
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
                // Errors while opening or starting a sync are reported through the same fields as
                // a failed job, so a waiting timer still shows a message instead of polling
                // forever.
                IsBusy = false;
                Crashes.TrackError(ex);
                IsExecute = true;
                Messsage = "Sync geodatabase job failed\nError message: " + ex.Message;
                JobCount++;
            }

        }

        /// <summary>
        /// Get downloaded list
        /// </summary>
        /// <param name="ManageOfflineCollection"></param>
        /// <param name="defaultZone"></param>
        public async void GetDownloadedList(CollectionView ManageOfflineCollection, string defaultZone = null)
        {
            // Rebuilds the manage list from scratch. On iOS each "zone:folder" entry in
            // MapArea.txt whose folder exists becomes a row. On other platforms each non-empty
            // "_Area" folder found under the app data directory (FolderName is empty on the manage
            // screen, and Path.Combine then returns that directory) becomes a row only when it
            // holds all four package parts. The row matching defaultZone is marked as the default
            // map.
            try
            {
                IsBusy = true;
                LatestSyncMapList = new List<MapArea>();
                LatestSyncMapList = await Common.GetLastUpdateDatetimeofWebmap();
                List<OfflineInformation> ObjOfflineInformationList = new List<OfflineInformation>();
                ManageOfflineCollection.ItemsSource = null;
                var folder = FileHelperConstant.appDataDirectory;

                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    if (!FileHelper.IsFileExist("MapArea.txt"))
                    {
                        await FileHelper.WriteFileAsync("MapArea.txt", "");
                        await FileHelper.WriteFileAsync("LastSyncOfflineDate.txt", "");
                    }
                    else
                    {
                        var text = await FileHelper.ReadFileAsync("MapArea.txt");
                        if (text.ToString().Length > 0)
                        {
                            var FileArray = text.ToString().Split(',');
                            foreach (var map in FileArray)
                            {
                                ObjOfflineInformation = new OfflineInformation();
                                ObjOfflineInformation.ZoneName = map.Split(':')[0];
                                string tabmapAreaName = map.Split(':').LastOrDefault();
                                string FolderPath = Path.Combine(folder.ToString(), map.Split(':')[1]);
                                if (FileHelper.IsFolderExist(FolderPath))
                                {
                                    // The constant is 1/1048576, turning bytes into mebibytes:
                                    // 5,242,880 bytes gives 5.0, shown as "5 MB"; Convert.ToInt32
                                    // rounds to the nearest whole number.
                                    var size = Convert.ToInt32(DirSize(new DirectoryInfo(FolderPath)) * 0.000000953674316);
                                    var memSize = size.ToString() + " MB";
                                    ObjOfflineInformation.MemorySize = memSize;
                                    // An area counts as synced only when its ServiceRequest
                                    // geodatabase has no local commits.
                                    ObjOfflineInformation.IsSynced = (await Common.HasLocalCommits(AppSetting.Layers.ServiceRequest, ObjOfflineInformation.ZoneName)) ? false : true;
                                    ObjOfflineInformation.StoredModifiedDate = await Common.GetstoredSyncDate(tabmapAreaName);
                                    // The folder part is cut at its first '_' to find the web map
                                    // area, e.g. "North_Area" looks up "North"; a refresh is
                                    // offered when the stored date differs from the latest one,
                                    // and with no matching area IsRefreshAvailable keeps its
                                    // default.
                                    var latestupdate = LatestSyncMapList.Where(x => x.AreaName == tabmapAreaName.Split('_')[0]).FirstOrDefault()?.LastUpdate;
                                    if (latestupdate.HasValue)
                                    {
                                        var value = latestupdate.Value;
                                        if (ObjOfflineInformation.StoredModifiedDate == latestupdate)
                                        {
                                            ObjOfflineInformation.IsRefreshAvailable = false;
                                        }
                                        else
                                        {
                                            ObjOfflineInformation.IsRefreshAvailable = true;
                                        }
                                    }

                                    if (Preferences.ContainsKey(ObjOfflineInformation.ZoneName))
                                    {
                                        // The last sync time is read from the preference keyed by
                                        // zone name; zones never synced show a line of underscores
                                        // on iOS and "N/A" elsewhere.
                                        ObjOfflineInformation.LastSyncedDate = DateTime.Parse(Preferences.Get(ObjOfflineInformation.ZoneName, DateTime.MinValue).ToString()).ToLocalTime().ToString();
                                    }
                                    else
                                    {
                                        ObjOfflineInformation.LastSyncedDate = "_______";
                                    }
                                    ObjOfflineInformationList.Add(ObjOfflineInformation);
                                }
                            }
                        }
                    }
                }
                else
                {
                    var dirs = System.IO.Directory.GetDirectories(Path.Combine(folder.ToString(), FolderName), "*", System.IO.SearchOption.AllDirectories).ToList();
                    foreach (var item in dirs)
                    {
                        if (item.EndsWith("_Area"))
                        {
                            if (Directory.GetFileSystemEntries(item).Length > 0)
                            {
                                bool IsDatabaseDownloaded = false;
                                bool IsTpkDownloaded = false;
                                bool IsMmapDownloaded = false;
                                bool IsPackageDownloaded = false;

                                // The zone name is the path after the app data directory with the
                                // "_Area" suffix cut off, e.g. "<appdata>/North_Area" gives
                                // "North_Area" and then "North".
                                string MapArea = item.Substring(folder.ToString().Length + 1);
                                MapArea = MapArea.Substring(0, MapArea.Length - 5);
                                var fi = System.IO.Directory.GetFiles(Path.Combine(folder.ToString(), MapArea.TrimStart().TrimEnd() + "_Area"), "*", System.IO.SearchOption.AllDirectories).ToList();

                                foreach (var file in fi)
                                {
                                    if (file.Contains("geodatabase"))
                                    {
                                        IsDatabaseDownloaded = true;
                                    }
                                    else if (file.Contains("package.info"))
                                    {
                                        IsPackageDownloaded = true;
                                    }
                                    else if (file.Contains(".tpk") || file.Contains(".vtpk"))
                                    {
                                        IsTpkDownloaded = true;
                                    }
                                    else if (file.Contains(".mmap"))
                                    {
                                        IsMmapDownloaded = true;
                                    }
                                }
                                if (IsDatabaseDownloaded)
                                {
                                    if (IsTpkDownloaded)
                                    {
                                        if (IsMmapDownloaded)
                                        {
                                            if (IsPackageDownloaded)
                                            {
                                                ObjOfflineInformation = new OfflineInformation();
                                                ObjOfflineInformation.ZoneName = MapArea.TrimStart().TrimEnd();
                                                // The package is opened only to create a sync task
                                                // for its first map and check for scheduled updates;
                                                // it is closed again before the size is measured.
                                                MobileMapPackage offlineMap = await Common.LoadOffline(MapArea);
                                                _offlineMapSyncTask = await OfflineMapSyncTask.CreateAsync(offlineMap.Maps.First());
                                                await CheckForScheduledUpdates();
                                                offlineMap.Close();
                                                var size = Convert.ToInt32(DirSize(new DirectoryInfo(item)) * 0.000000953674316);
                                                var memSize = size.ToString() + " MB";
                                                ObjOfflineInformation.MemorySize = memSize;
                                                ObjOfflineInformation.IsSynced = (await Common.HasLocalCommits(AppSetting.Layers.ServiceRequest, MapArea)) ? false : true;
                                                ObjOfflineInformation.StoredModifiedDate = await Common.GetstoredSyncDate(MapArea);
                                                var latestupdate = LatestSyncMapList.Where(x => x.AreaName == MapArea).ToList().FirstOrDefault()?.LastUpdate;
                                                if (latestupdate.HasValue)
                                                {
                                                    var value = latestupdate.Value;
                                                    if (ObjOfflineInformation.StoredModifiedDate == latestupdate)
                                                    {
                                                        ObjOfflineInformation.IsRefreshAvailable = false;
                                                    }
                                                    else
                                                    {
                                                        ObjOfflineInformation.IsRefreshAvailable = true;
                                                    }
                                                }

                                                if (Preferences.ContainsKey(MapArea))
                                                {
                                                    ObjOfflineInformation.LastSyncedDate = DateTime.Parse(Preferences.Get(MapArea, DateTime.MinValue).ToString()).ToLocalTime().ToString();
                                                }
                                                else
                                                {
                                                    ObjOfflineInformation.LastSyncedDate = "N/A";
                                                }
                                                ObjOfflineInformationList.Add(ObjOfflineInformation);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                if (ObjOfflineInformationList.Count > 0)
                {
                    ManageOfflineCollection.ItemsSource = ObjOfflineInformationList;
                }
                // With a single row, that row is marked as the default map and stored in
                // AppSetting.OfflinrCollectionBinding when its zone equals defaultZone; with
                // several rows only the matching one is marked and the binding isn't changed.
                if (ObjOfflineInformationList.Count == 1)
                {
                    foreach (var item in ManageOfflineCollection.ItemsSource)
                    {
                        if (ObjOfflineInformation.ZoneName == defaultZone)
                        {
                            ((OfflineInformation)item).DefaultImage = "defaultmap.png";
                            ((OfflineInformation)item).TextValue = "Default Map";
                            AppSetting.OfflinrCollectionBinding = (OfflineInformation)item;
                        }
                    }
                }
                if (ManageOfflineCollection.ItemsSource != null && ObjOfflineInformationList.Count > 1)
                {
                    foreach (var item in ManageOfflineCollection.ItemsSource)
                    {
                        if (((OfflineInformation)item).ZoneName == defaultZone)
                        {
                            ((OfflineInformation)item).DefaultImage = "defaultmap.png";
                            ((OfflineInformation)item).TextValue = "Default Map";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Common.DisplayExceptionMessage(ex.Message);

            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sets NewUpdates on the row being built, so it must run after _offlineMapSyncTask and
        /// ObjOfflineInformation are both assigned. Any error leaves NewUpdates as it was.
        /// </summary>
        private async Task CheckForScheduledUpdates()
        {
            try
            {
                if ((await _offlineMapSyncTask.CheckForUpdatesAsync()).DownloadAvailability ==
                    OfflineUpdateAvailability.Available)
                {
                    ObjOfflineInformation.NewUpdates = true;
                }
                else
                {
                    ObjOfflineInformation.NewUpdates = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Folder Size
        /// </summary>
        /// <param name="Dir"></param>
        /// <returns></returns>
        public static long DirSize(DirectoryInfo Dir)
        {
            // Adds up the lengths of all files in the folder and, recursively, in every subfolder,
            // e.g. 3 MB of files plus a subfolder holding 2 MB returns 5,242,880 bytes.
            long DirBytesize = 0;
            //Load all files of the folder and aggregate all file size
            foreach (FileInfo file in Dir.GetFiles())
            {
                DirBytesize += file.Length;
            }
            //Load all sub folders and do the recursive call
            foreach (DirectoryInfo subDir in Dir.GetDirectories())
            {
                DirBytesize += DirSize(subDir);
            }
            return DirBytesize;
        }

        /// <summary>
        /// Checkbox Checked Changed Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Selection isn't tracked here; OnDownloadOffline reads each checkbox's IsChecked when
            // the download command runs.
            try
            {
                var item = (sender as CheckBox).ClassId;

                var child = GridData.Children;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Set Offline Default Map
        /// </summary>
        private void SetOfflineDefaultMap()
        {
            // SelectedMapAreas[0] throws when no selected area matched MapAreasList; the only
            // caller sits inside OnDownloadOffline's try, whose catch reports it.
            Preferences.Set("defaultMap", SelectedMapAreas[0]);
        }

        /// <summary>
        /// Delete Update Map
        /// </summary>
        /// <returns></returns>
        public async Task DeleteUpdateMap(string zone)
        {
            // zone is a folder name such as "North_Area": the open package is released first, and
            // the last five characters are cut to get "North" for the unsynced-commit check. When
            // edits exist the user can cancel, leaving everything in place. Otherwise the entry
            // whose folder part equals zone is dropped from MapArea.txt, e.g.
            // "North:North_Area,South:South_Area" becomes "South:South_Area".
            try
            {
                WebMapModel.OfflineWebmap = null;
                if (Common.OfflineMapPackage != null)
                {
                    Common.OfflineMapPackage.Close();

                }
                Common.OfflineMapPackage = null;
                // The user must confirm before this area's unsynced edits are discarded.
                if (await Common.HasLocalCommits(AppSetting.Layers.ServiceRequest, zone.Remove(zone.Length - 5)))
                {
                    var Proceed = await Application.Current.MainPage.DisplayAlert("Info!", "To keep your edits, kindly sync the Map before deleting the Offline Map.", "Continue", "Cancel");
                    if(!Proceed)
                    {
                        return;
                    }
                }

                if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    var maps = string.Empty;
                    var text = await FileHelper.ReadFileAsync("MapArea.txt");
                    if (text.ToString().Length > 0)
                    {
                        var mapList = text.ToString().Split(',');
                        foreach (var txt in mapList)
                        {
                            // Only the entry whose folder part is this area's folder is dropped.
                            if (txt.Split(':').Last() != zone)
                            {
                                maps = string.IsNullOrEmpty(maps) ? txt : maps + "," + txt;

                            }

                        }
                    }
                    await FileHelper.WriteFileAsync("MapArea.txt", maps);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Common.DisplayExceptionMessage(ex.Message);
            }
        }
    }
}
