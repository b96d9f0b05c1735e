/*
 * Runs the login screen. The constructor restores the offline status, the enterprise OAuth fields
 * and the remember-me choice from local text files and preferences. The two login commands request
 * permissions and then share OnOAuthUserLogin_Clicked. That method clears queued map folders, may
 * ask for Online or Offline mode, and then either applies a stored license and opens the zone
 * view, or signs in through EnsureLoggedInAsync. EnsureLoggedInAsync configures the client,
 * registers the portal with the ArcGIS AuthenticationManager through UpdateAuthenticationManager,
 * and reuses or requests an OAuth token. The static IsEnterpriseLogin flag and the selectedMode
 * field carry state between the commands, the credential lookup and the retry on an invalid token.
 */
using System.Windows.Input;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Portal;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Tasks.NetworkAnalysis;
using FieldSeeker;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Views.LoginView;
using MauiPopup;
using Microsoft.Maui.Controls.Shapes;

namespace FieldSeekerMAUI.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Set to false by the constructor; no other code in this class reads it.
        /// </summary>
        private bool isFirstTimeAppearing = true;
        private string _version = "FieldSeeker Version : 1.0";
        private string _buildNumber = "Build 50";
        /// <summary>
        /// Starts with a placeholder that the constructor blanks; OnOAuthUserLogin_Clicked later
        /// sets a loading message once a credential is obtained.
        /// </summary>
        private string _loadertext = "Processing...";
        private string _buildDate = "27 June 2025";
        /// <summary>
        /// The four Txt fields hold the enterprise OAuth settings. ReadMapConfigurationFile fills
        /// them, and EnsureLoggedInAsync requires all four to be non-empty before an enterprise
        /// login.
        /// </summary>
        private string _txtRedirectedUrl = string.Empty;
        private string _txtAppID = string.Empty;
        private string _txtSecret = string.Empty;
        private string _txtPortalURL = string.Empty;
        /// <summary>
        /// Holds a mode chosen before an invalid-token retry, so the retried login skips the
        /// Online/Offline popup. OnOAuthUserLogin_Clicked empties it when it finishes.
        /// </summary>
        private string selectedMode = string.Empty;
        public LoginPageViewModel()
        {
            Loadertext = string.Empty;
            // Each command wraps an async void method, so Execute returns at the first await.
            // Exceptions raised after that point do not reach the command caller.
            LoginCommand = new Command(() => OnLogin());
            EnterpriseLoginCommand = new Command(() => OnEnterpriseLogin());
            SettingCommand = new Command(() => SettingTapped());
            SetupLocalAppCulture.SettingLocalCulture();
            // Neither file read is awaited, so the constructor returns before
            // AppSetting.IsOffline, LoggedUser.UserName and the Txt properties are filled; the
            // bound properties update later through their setters.
            ReadOfflineFile();
            ReadMapConfigurationFile();
            // Defaults to false when the preference is missing. EnsureLoggedInAsync uses this
            // value to decide whether the saved "Token" preference is kept or removed.
            IsRememberMe = Preferences.Get("RememberMe", false);
            if (isFirstTimeAppearing)
            {
                isFirstTimeAppearing = false;
            }

            // On a new instance loggedIn starts false, so this block runs in the constructor,
            // clearing IsBusy and setting loggedIn to true.
            if (!loggedIn)
            {
                IsBusy = false;
                loggedIn = true;
            }
        }

        /// <summary>
        /// Every setter in this class assigns the value and raises OnPropertyChanged, even when the
        /// value is unchanged.
        /// </summary>
        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                OnPropertyChanged(nameof(Version));
            }
        }
        public string BuildNumber
        {
            get { return _buildNumber; }
            set
            {
                _buildNumber = value;
                OnPropertyChanged(nameof(BuildNumber));
            }
        }
        public bool IsVisibleEnterpriseLogin
        {
            get { return _isVisibleEnterpriseLogin; }
            set
            {
                _isVisibleEnterpriseLogin = value;
                OnPropertyChanged(nameof(IsVisibleEnterpriseLogin));
            }
        }

        private bool _isVisibleEnterpriseLogin = false;

        /// <summary>
        /// The constructor empties this, so the loader shows no text until the online path sets its
        /// wait message.
        /// </summary>
        public string Loadertext
        {
            get { return _loadertext; }
            set
            {
                _loadertext = value;
                OnPropertyChanged(nameof(Loadertext));
            }
        }
        public string BuildDate
        {
            get { return _buildDate; }
            set
            {
                _buildDate = value;
                OnPropertyChanged(nameof(BuildDate));
            }
        }
        public string TxtRedirectedUrl
        {
            get { return _txtRedirectedUrl; }
            set
            {
                _txtRedirectedUrl = value;
                OnPropertyChanged(nameof(TxtRedirectedUrl));
            }
        }
        public string TxtAppID
        {
            get { return _txtAppID; }
            set
            {
                _txtAppID = value;
                OnPropertyChanged(nameof(TxtAppID));
            }
        }
        /// <summary>
        /// Passed on as Common.EnterpriseAppClientSecret by SaveEnterpriseSettings, and checked for
        /// emptiness before an enterprise login.
        /// </summary>
        public string TxtSecret
        {
            get { return _txtSecret; }
            set
            {
                _txtSecret = value;
                OnPropertyChanged(nameof(TxtSecret));
            }
        }
        public string TxtPortalURL
        {
            get { return _txtPortalURL; }
            set
            {
                _txtPortalURL = value;
                OnPropertyChanged(nameof(TxtPortalURL));
            }
        }

        private bool _IsRememberMe;
        /// <summary>
        /// The setter only updates the bound value; nothing in this class writes it back to the
        /// "RememberMe" preference.
        /// </summary>
        public bool IsRememberMe
        {
            get { return _IsRememberMe; }
            set
            {
                _IsRememberMe = value;
                OnPropertyChanged(nameof(IsRememberMe));
            }
        }

        public ICommand LoginCommand { get; private set; }
        public ICommand EnterpriseLoginCommand { get; private set; }
        public ICommand SettingCommand { get; private set; }
        private bool loggedIn;
        private LoginPageViewModel _loginPageViewModel {  get; set; }
        /// <summary>
        /// Static, so its value is shared by every instance of this view model. OnLogin clears it,
        /// OnEnterpriseLogin sets it, and EnsureLoggedInAsync reads it. It is cleared again after a
        /// sign-in with a portal URL present, or when the login is canceled.
        /// </summary>
        private static bool IsEnterpriseLogin { get; set; } = false;
        /// <summary>
        /// Reads fields by position, not by key. The file is split on commas, and each part keeps
        /// its text after the last '|'. For example "a|r,b|id,c|s,d|p" gives redirect "r", app ID
        /// "id", secret "s" and portal "p". With fewer than four parts the indexing throws, and the
        /// catch reports the error.
        /// </summary>
        private async void ReadMapConfigurationFile()
        {
            try
            {
                var FileExist = FileHelper.IsFileExist("MapConfiguration.txt");
                if (FileExist)
                {
                    var MapConfigurationData = await FileHelper.ReadFileAsync("MapConfiguration.txt");
                    if (!string.IsNullOrEmpty(MapConfigurationData))
                    {
                        string[] fields = MapConfigurationData.Split(',');
                        TxtRedirectedUrl = fields[0].Split('|').LastOrDefault();
                        TxtAppID = fields[1].Split('|').LastOrDefault();
                        TxtSecret = fields[2].Split('|').LastOrDefault();
                        TxtPortalURL = fields[3].Split('|').LastOrDefault();
                        // Copies the values just read into the Common enterprise settings, so they
                        // take effect without opening the settings page.
                        SaveEnterpriseSettings(TxtAppID, TxtSecret, TxtRedirectedUrl, TxtPortalURL);
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        public void SaveEnterpriseSettings(string appId, string clientSecret , string oAuthURL, string arcGISUrl, string accessTokenUrl = "")
        {
            // The token URL is always rebuilt from arcGISUrl, whatever accessTokenUrl was passed
            // in. For example an arcGISUrl of "P" gives "P/oauth2/token".
            accessTokenUrl = arcGISUrl + "/oauth2/token";
            // An empty redirect falls back to the portal approval page, so "P" gives
            // "P/oauth2/approval".
            if (string.IsNullOrEmpty(oAuthURL))
            {
                oAuthURL = arcGISUrl + "/oauth2/approval";
            }
            Common.EnterpriseAppClientId = appId;
            Common.EnterpriseAppClientSecret = clientSecret;
            Common.EnterpriseOAuthRedirectUrl = oAuthURL;
            Common.EnterpriseArcGISOnlineUrl = arcGISUrl;
            Common.EnterpriseAccessTokenUrl = accessTokenUrl;
        }
        /// <summary>
        /// Removes the stored map configuration, web map, setting and zone files when they exist.
        /// Afterwards ApplyDefaultSetingForWebMap writes default IDs again, and
        /// ReadMapConfigurationFile finds nothing to load. All four deletions share one try, so a
        /// failure skips the deletions after it.
        /// </summary>
        public void DeleteExistingPrefillData()
        {
            try
            {
                var mapconfigurationFile = FileHelper.IsFileExist("MapConfiguration.txt");
                if (mapconfigurationFile)
                {
                    FileHelper.DeleteFile("MapConfiguration.txt");
                }
                var webMapFileCheck = FileHelper.IsFileExist("WebMapId.txt");
                if (webMapFileCheck)
                {
                    FileHelper.DeleteFile("WebMapId.txt");
                }
                var settingCheck = FileHelper.IsFileExist("Setting.txt");
                if (settingCheck)
                {
                    FileHelper.DeleteFile("Setting.txt");
                }
                var selectedZoneByUser = FileHelper.IsFileExist("VehichleAndZone.txt");
                if (selectedZoneByUser)
                {
                    FileHelper.DeleteFile("VehichleAndZone.txt");
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// The file holds "bool,username", as written by the offline branch and after an online
        /// sign-in. For example "true,u1" sets IsOffline to true and UserName to "u1". A first
        /// field that is not a boolean makes Convert.ToBoolean throw, and the error is reported.
        /// </summary>
        private async void ReadOfflineFile()
        {
            try
            {
                var fileExist = FileHelper.IsFileExist("OfflineStatus.txt");
                if (fileExist)
                {
                    var ofFlineData = await FileHelper.ReadFileAsync("OfflineStatus.txt");
                    if (!string.IsNullOrEmpty(ofFlineData))
                    {
                        var fields = ofFlineData.Split(",");
                        AppSetting.IsOffline = Convert.ToBoolean(fields[0]);
                        // Without a comma, Split returns a single element, so the user name is
                        // only read when a second field exists.
                        if (ofFlineData.Contains(','))
                        {
                            LoggedUser.UserName = fields[1];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex); 
            }
        }
        /// <summary>
        /// Parses comma-separated "key:value" pairs into a dictionary. Only the text between the
        /// first and second ':' is kept as the value, so "k:a:b" gives "a". A duplicate key, a part
        /// without ':' or a missing WebMapId or GroupId key throws. The error is reported and
        /// rethrown to the caller.
        /// </summary>
        public async Task ApplyDefaultSetingForWebMap()
        {
            try
            {
                var checkWebmapIdexistorNot = FileHelper.IsFileExist("WebMapId.txt");
                if (checkWebmapIdexistorNot)
                {
                    var readWebamapId = await FileHelper.ReadFileAsync("WebMapId.txt");
                    // An empty file leaves AppPreFillData unchanged and writes no defaults,
                    // because the default branch runs only when the file is absent.
                    if (readWebamapId.ToString().Length > 0)
                    {
                        string[] subItems = readWebamapId.ToString().Split(',');
                        Dictionary<string, string> dataDictionary = new Dictionary<string, string>();
                        foreach (string item in subItems)
                        {
                            string key = item.Split(':')[0];
                            string value = item.Split(':')[1];
                            dataDictionary.Add(key, value);
                        }
                        AppPreFillData.BaseMapId = Convert.ToString(dataDictionary["WebMapId"]);
                        AppPreFillData.GroupId = Convert.ToString(dataDictionary["GroupId"]);
                    }
                }
                else
                {
                    // With no file, the default pair is written first. The in-memory IDs are set
                    // only if WriteFileAsync reports success, so the file and AppPreFillData stay
                    // in step.
                    string folderFields = $"WebMapId:{"7993873456e44db8805fcf9f0a48e1dc"},GroupId:{"a24ef88e842f4380b4e452c45f676a62"}";
                    if (await FileHelper.WriteFileAsync("WebMapId.txt", folderFields))
                    {
                        AppPreFillData.BaseMapId = "7993873456e44db8805fcf9f0a48e1dc";
                        AppPreFillData.GroupId = "a24ef88e842f4380b4e452c45f676a62";
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                throw;
            }

        }

        private async void SettingTapped()
        {
            // Passes this instance to the settings view, which the enterprise-login check also
            // opens when fields are missing.
            await Application.Current.MainPage.Navigation.PushAsync(
                new EnterpriseFileDetailsView(this));
        }

        private async void OnLogin()
        {
            await GetPermission();
            // Only the static flag is cleared here; AppSetting.EnterPriseLogin is left as it was.
            IsEnterpriseLogin = false;
            OnOAuthUserLogin_Clicked();
        }

        private async void OnEnterpriseLogin()
        {
            // Sets both the static flag read by EnsureLoggedInAsync and the application-wide
            // AppSetting flag before the shared login flow runs.
            App.AllLayerLoading = false;
            await GetPermission();
            IsEnterpriseLogin = AppSetting.EnterPriseLogin = true;
            OnOAuthUserLogin_Clicked();
        }

        /// <summary>
        /// This method will show all the Permissions
        /// </summary>
        /// <returns></returns>
        private async Task GetPermission()
        {
            // Awaited by both login commands before the OAuth flow starts.
            await PermissionHelper.GetAllPermission();
        }


        private async void OnOAuthUserLogin_Clicked()
        {
            IsBusy = true;
            string selectMode = string.Empty;
            // Carries over any mode saved before an invalid-token retry, so the offline-area popup
            // is not shown a second time.
            if (selectedMode != "" || selectedMode != string.Empty)
                selectMode = selectedMode;
            try
            {
                #region Delete storage folders listed in DelMaps.txt
                try
                {
                    string deleteFolders= await FileHelper.ReadFileAsync("DelMaps.txt");
                    if (!string.IsNullOrEmpty(deleteFolders))
                    {
                        deleteFolders = deleteFolders.Remove(deleteFolders.Length - 1, 1);
                        string [] array1 = deleteFolders.Split(",");
                        foreach (string item in array1)
                        {
                            FileHelper.DeleteFolder(item);
                        }
                        FileHelper.DeleteFile("DelMaps.txt");
                    }
                }
                catch (Exception ex) { }
               
                #endregion

                // The Online/Offline choice is offered only when offline areas exist. Otherwise
                // AppSetting.IsOffline keeps the value that ReadOfflineFile restored.
                var offlineAreaList = await Common.GetOfflineAreaList();
                if (offlineAreaList != null && offlineAreaList.Count > 0)
                {
                    string[] array = new[] { "Online", "Offline" };
                    if (selectMode == string.Empty || selectMode == "")
                    {
                        // Returns the chosen label. "Cancel" or an empty result stops the login
                        // and clears the busy flag.
                        selectMode = await PopupAction.DisplayPopup(new FieldSeeker.Controls.DisplaySelectionSheetPopup("Select Mode", array.ToList()));
                        if (selectMode == "Cancel" || string.IsNullOrEmpty(selectMode))
                        {
                            IsBusy = false;
                            return;
                        }
                    }
                    if (selectMode.Equals("Online"))
                    {
                        AppSetting.IsOffline = false;
                    }
                    else
                    {
                        // Offline mode is refused, with a message, when the downloaded area does
                        // not pass the table compatibility check.
                        bool IsContain = Common.CheckOfflineTableCompatibilities();
                        if (IsContain == false)
                        {
                            await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Missing configuration details, please recreate the offline area in FieldSeeker Office and download it again"));
                            IsBusy = false;
                            return;
                        }
                        // Drops any credential stored for the portal URL. It then records
                        // "true,username" so the next start restores offline mode through
                        // ReadOfflineFile.
                        var cred = AuthenticationManager.Current.FindCredential(new Uri(Common.ArcGISOnlineUrl), AuthenticationType.Any);
                        if (cred != null)
                        {
                            AuthenticationManager.Current.RemoveCredential(cred);
                        }
                        await FileHelper.WriteFileAsync("OfflineStatus.txt", "true" + "," + LoggedUser.UserName);
                        AppSetting.IsOffline = true;
                    }
                }
                if (AppSetting.IsOffline)
                {
                    // Uses the license JSON saved by StoreLicenseLocallyAsync on an earlier online
                    // login, so offline start needs at least one prior online sign-in.
                    string getLicence = await Common.GetLicenseFromLocalStorageAsync();
                    var objLicence = LicenseInfo.FromJson(getLicence);
                    ArcGISRuntimeEnvironment.SetLicense(objLicence);
                    await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.ZoneAndVehicle.ZoneAndVehicleView());
                }
                else
                {
                    try
                    {
                        // EnsureLoggedInAsync returns null when enterprise fields are incomplete.
                        // In that case busy and loggedIn are reset and the flow stops.
                        var isAuthenticated = await EnsureLoggedInAsync();
                        if (isAuthenticated == null)
                        {
                            IsBusy = false;
                            loggedIn = false;
                            return;
                        }
                        Loadertext = "Please hold on while we are loading data";
                        loggedIn = true;
                        if (DeviceInfo.Platform == DevicePlatform.WinUI)
                        {
                            IsBusy = true;
                        }
                        // Fetches the license from the signed-in portal and stores it locally for
                        // later offline starts. A failure in SetLicense is ignored so the sign-in
                        // continues.
                        var portal = await ArcGISPortal.CreateAsync(new Uri(Common.ArcGISOnlineUrl));
                        LicenseInfo getLicense = await portal.GetLicenseInfoAsync();
                        await Common.StoreLicenseLocallyAsync(getLicense.ToJson());                        
                        try
                        {
                            ArcGISRuntimeEnvironment.SetLicense(getLicense);
                        }
                        catch (Exception ex)
                        {
                        }
                        
                        if (isAuthenticated is not null)
                        {
                            // A filled portal URL resets the enterprise flag after sign-in, so the
                            // next EnsureLoggedInAsync call treats the login as standard unless
                            // the enterprise command sets the flag again.
                            if (!string.IsNullOrWhiteSpace(TxtPortalURL))
                            {
                                IsEnterpriseLogin = false;
                            }
                            IsBusy = true;
                            AuthenticationManager.Current.AddCredential(isAuthenticated);
                            OAuthTokenCredential oauthCredential = (OAuthTokenCredential)isAuthenticated;
                            // Navigation happens only when the portal reports a non-empty user
                            // name. Otherwise the method falls through and clears IsBusy.
                            if (portal.User.UserName != null && portal.User.UserName.Length > 0)
                            {
                                //Storing logged in user details to some global property
                                var portalUser = portal.User;
                                if (portalUser != null)
                                {
                                    var loggedUserDetails = new LoggedUser();
                                    LoggedUser.PortalUser = portalUser;
                                    LoggedUser.FullName = portalUser.FullName;
                                    LoggedUser.UserName = portalUser.UserName;
                                    LoggedUser.ServiceUri = Common.ArcGISOnlineUrl;
                                    AppSetting.OrganizationID = portalUser.OrganizationId;
                                    AppPreFillData.LoggedUserDetails = loggedUserDetails;
                                    // Records "false,username" so the next start stays online and
                                    // knows the last user.
                                    await FileHelper.WriteFileAsync("OfflineStatus.txt", "false" + "," + LoggedUser.UserName);
                                }
                                bool checkRight = false;
                                // Unlike ApplyDefaultSetingForWebMap, every key here is optional.
                                // A missing or empty WebMapId.txt sends the user to group and web
                                // map selection instead.
                                var checkWebmapIdexistorNot = FileHelper.IsFileExist("WebMapId.txt");

                                if (checkWebmapIdexistorNot)
                                {
                                    var readWebamapId = await FileHelper.ReadFileAsync("WebMapId.txt");
                                    if (readWebamapId.ToString().Length > 0)
                                    {
                                        string[] subItems = readWebamapId.ToString().Split(',');
                                        Dictionary<string, string> dataDictionary = new Dictionary<string, string>();
                                        foreach (string item in subItems)
                                        {
                                            string key = item.Split(':')[0];
                                            string value = item.Split(':')[1];
                                            dataDictionary.Add(key, value);
                                        }
                                        if (dataDictionary.ContainsKey("WebMapId"))
                                        {
                                            AppPreFillData.BaseMapId = Convert.ToString(dataDictionary["WebMapId"]);
                                        }
                                        if (dataDictionary.ContainsKey("GroupId"))
                                        {
                                            AppPreFillData.GroupId = Convert.ToString(dataDictionary["GroupId"]);
                                        }
                                        if (dataDictionary.ContainsKey("WebMapName"))
                                        {
                                            AppPreFillData.BaseMapName = Convert.ToString(dataDictionary["WebMapName"]);
                                        }
                                        if (dataDictionary.ContainsKey("GroupName"))
                                        {
                                            AppPreFillData.GroupName = Convert.ToString(dataDictionary["GroupName"]);
                                        }

                                        // If the group lookup reports false, the user is sent to
                                        // choose a group and web map, and the rest of the flow is
                                        // skipped.
                                        if (await Common.GetUserGroupInformation(AppPreFillData.GroupId) == false)
                                        {
                                            // LOGINSUCCESS is set before each navigation that
                                            // follows a successful sign-in.
                                            Preferences.Set("LOGINSUCCESS", true);
                                            await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.GroupAndWebmap.GroupAndWebmapPage());
                                            IsBusy = false;
                                            return;
                                        }
                                        // True means the web map's features opened, so the zone
                                        // view follows. False shows an alert, and choosing
                                        // Continue opens the group and web map page.
                                        checkRight = await Common.OpenFeaturesFromArcGISOnlinePortalAsync();
                                        Preferences.Set("LOGINSUCCESS", true);
                                        IsBusy = false;
                                        if (checkRight == true)
                                        {
                                            await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.ZoneAndVehicle.ZoneAndVehicleView());
                                        }
                                        else
                                        {
                                            if (await Application.Current.MainPage.DisplayAlert("Info!", "Something wrong in " + AppPreFillData.BaseMapName + ". Please use another Webmap", "Continue", "Cancel"))
                                            {
                                                await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.GroupAndWebmap.GroupAndWebmapPage());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Preferences.Set("LOGINSUCCESS", true);
                                        await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.GroupAndWebmap.GroupAndWebmapPage());
                                    }
                                }
                                else
                                {
                                    Preferences.Set("LOGINSUCCESS", true);
                                    await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.GroupAndWebmap.GroupAndWebmapPage());
                                }
                            }
                        }
                        else
                        {
                            IsBusy = false;
                        }
                        IsBusy = false;
                    }
                    catch (OperationCanceledException ex)
                    {
                        // A canceled sign-in resets the enterprise flag and is reported. The
                        // finally block clears IsBusy on every exit from this inner try.
                        IsEnterpriseLogin = false;
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        IsBusy = false;
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is matched on its message text. The portal credential and the saved
                // token are removed, the chosen mode is kept in selectedMode, and the flow
                // restarts. The restart is async void, so this call returns before the retry
                // finishes.
                if (ex.Message.Contains("Invalid token"))
                {
                    var cred = AuthenticationManager.Current.FindCredential(new Uri(Common.ArcGISOnlineUrl), AuthenticationType.Any);
                    if (cred != null)
                    {
                        AuthenticationManager.Current.RemoveCredential(cred);
                    }
                    Preferences.Remove("Token");
                    selectedMode = selectMode;
                    OnOAuthUserLogin_Clicked();
                    return;
                }
                else
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
                IsBusy = false;
            }
            // Reached on every exit except the early returns, so a saved mode applies to one retry
            // only.
            selectedMode = string.Empty;
        }
        /// <summary>
        /// If ApplyDefaultSetingForWebMap rethrows, CheckOAuthConfiguration is skipped and the
        /// error is reported here.
        /// </summary>
        private async void InitializeSetting()
        {
            try
            {
                await ApplyDefaultSetingForWebMap();
                await CheckOAuthConfiguration();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Reads MapConfiguration.txt by key, unlike ReadMapConfigurationFile. Each comma-separated
        /// part is split on '|', so "RedirectedURL|r,AppClientID|id" sets both Common and the Txt
        /// properties to "r" and "id". A missing key, or a part without '|', throws and is
        /// reported.
        /// </summary>
        public async Task CheckOAuthConfiguration()
        {
            try
            {
                var FileExist = FileHelper.IsFileExist("MapConfiguration.txt");
                if (FileExist)
                {
                    var MapConfigurationData = await FileHelper.ReadFileAsync("MapConfiguration.txt");
                    if (MapConfigurationData.ToString().Length > 0)
                    {
                        string[] subItems = MapConfigurationData.ToString().Split(',');
                        Dictionary<string, string> dataDictionary = new Dictionary<string, string>();
                        foreach (string item in subItems)
                        {
                            string key = item.Split('|')[0];
                            string value = item.Split('|')[1];
                            dataDictionary.Add(key, value);
                        }
                        Common.OAuthRedirectUrl = TxtRedirectedUrl = Convert.ToString(dataDictionary["RedirectedURL"]);
                        Common.AppClientId = TxtAppID = Convert.ToString(dataDictionary["AppClientID"]);
                    }
                }
                // Server registration is skipped when the app returns from logout.
                if (!AppSetting.IsComingFromLogout)
                {
                    UpdateAuthenticationManager();
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Ensures that we have logged in to the portal before getting the item.
        /// </summary>
        /// <returns>Task returns credential</returns>
        private async Task<Esri.ArcGISRuntime.Security.Credential> EnsureLoggedInAsync()
        {
            // An enterprise login needs all four settings. If any is empty, the method waits one
            // second, shows a message, opens the settings view and returns null, which the caller
            // treats as a stopped login.
            if (IsEnterpriseLogin)
            {
                if(string.IsNullOrEmpty(TxtPortalURL) ||
                    string.IsNullOrEmpty(TxtAppID) ||
                    string.IsNullOrEmpty(TxtRedirectedUrl) ||
                    string.IsNullOrEmpty(TxtSecret))
                {
                    await Task.Delay(1000);
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Kindly fill all the mandatory details in the bottom setting popup to continue with Enterprise Login"));
                    await Application.Current.MainPage.Navigation.PushAsync(
                    new EnterpriseFileDetailsView(this));
                    return null;
                }
            }
            // Configures the client for the entered portal on enterprise logins, or the default
            // configuration otherwise. In both cases the server and handlers are registered again
            // with the updated client ID.
            if (!string.IsNullOrWhiteSpace(TxtPortalURL) && IsEnterpriseLogin == true)
            {
                Common.SetClientConfiguration(TxtPortalURL, IsEnterpriseLogin);
                UpdateAuthenticationManager();
            }
            else
            {
                Common.SetClientConfiguration();
                UpdateAuthenticationManager();
            }
            Esri.ArcGISRuntime.Security.Credential credential = null;
            // Requests an OAuth authorization-code token for the current portal URL.
            var info = new CredentialRequestInfo()
            {
                GenerateTokenOptions = new GenerateTokenOptions { TokenAuthenticationType = TokenAuthenticationType.OAuthAuthorizationCode },
                ServiceUri = new Uri(Common.ArcGISOnlineUrl)
            };

            try
            {
                //If Remember me checkbox is selected then verify
                //the token saved with preference which is saved while Logining
                string Token = "";
                // Without remember-me, the saved token is deleted first, so every login goes
                // through a fresh credential request.
                if (!IsRememberMe)
                {
                    Preferences.Remove("Token");
                }
                if (Preferences.ContainsKey("Token"))
                {
                    Token = Preferences.Get("Token", "");
                }

                if (string.IsNullOrEmpty(Token))
                {
                    // The result is cast to OAuthTokenCredential, so any other credential type
                    // would throw here. The token is always copied to "RequiredFirebaseToken" and
                    // kept under "Token" only when remember-me is on.
                    credential = await AuthenticationManager.Current.GetCredentialAsync(info, false);
                    OAuthTokenCredential oauth = (OAuthTokenCredential)credential;
                    if (IsRememberMe)
                    {
                        Preferences.Set("Token", oauth.Token);
                    }
                    Preferences.Set("RequiredFirebaseToken", oauth.Token);
                }
                else
                {
                    Preferences.Set("RequiredFirebaseToken", Token);
                    // Adds the saved token as a credential and then looks it up. A request is made
                    // only if no credential is found for the portal URL.
                    ApplyTemporaryToken(Common.ArcGISOnlineUrl, Token); 
                    credential = AuthenticationManager.Current.FindCredential(new Uri(Common.ArcGISOnlineUrl), AuthenticationType.Any);
                    if (credential == null)
                    {
                        credential = await AuthenticationManager.Current.GetCredentialAsync(info, false);
                        OAuthTokenCredential oauth = (OAuthTokenCredential)credential;
                        Preferences.Set("Token", oauth.Token);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows so the caller's outer catch can detect "Invalid token" and retry with
                // the saved token cleared.
                throw;
            }
            return credential;
        }
        public static void ApplyTemporaryToken(String url, String token)
        {
            // Wraps a bare token string in a credential for the given URL, so a later
            // FindCredential for that URL can return it.
            var tempCredential = new OAuthTokenCredential(new Uri(url), token);
            AuthenticationManager.Current.AddCredential(tempCredential);
        }
        public void UpdateAuthenticationManager()
        {
            ServerInfo serverInfo = null;
            // WinUI and Android register a different redirect URI from the other platforms; the
            // client ID always comes from Common.AppClientId.
            if (DeviceInfo.Platform == DevicePlatform.WinUI || DeviceInfo.Platform == DevicePlatform.Android)
            {
                serverInfo = new ServerInfo(new Uri(Common.ArcGISOnlineUrl))
                {
                    TokenAuthenticationType = TokenAuthenticationType.OAuthAuthorizationCode,
                    OAuthClientInfo = new OAuthClientInfo(Common.AppClientId, new Uri("fieldseeker-app://auth"), null)
                };
            }
            else
            {
                serverInfo = new ServerInfo(new Uri(Common.ArcGISOnlineUrl))
                {
                    TokenAuthenticationType = TokenAuthenticationType.OAuthAuthorizationCode,
                    OAuthClientInfo = new OAuthClientInfo(Common.AppClientId, new Uri("feildseeker-app://auth"), null)
                };
            }
            AuthenticationManager.Current.RegisterServer(serverInfo);
            // Handlers are installed only when none is set, so repeated calls keep the existing
            // ones. CreateCredentialAsync clears ChallengeHandler after a failed login, which lets
            // the next call install it again.
            if (AuthenticationManager.Current.ChallengeHandler == null)
            {
                AuthenticationManager.Current.ChallengeHandler = new ChallengeHandler(CreateCredentialAsync);
            }
            if (AuthenticationManager.Current.OAuthAuthorizeHandler == null)
            {
                AuthenticationManager.Current.OAuthAuthorizeHandler = new OAuthAuthorize();
            }
            if (DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Guards CreateCredentialAsync against overlapping challenges; while one login runs, any
        /// other challenge gets null.
        /// </summary>
        private bool _isLoginAttemptInProgress;
        /// <summary>
        /// Used to create a credential for authentication.
        /// This method will be called by ArcGIS Runtime when a resource request
        /// requires authentication of the user.
        /// </summary>
        public async Task<Credential> CreateCredentialAsync(CredentialRequestInfo info)
        {
            // A null request, an overlapping attempt or a cancellation before or after the OAuth
            // step returns null instead of a credential.
            if (info == null) return null;

            if (_isLoginAttemptInProgress)
            {
                return null; // Already in progress
            }

            Credential credential = null;
            try
            {
                _isLoginAttemptInProgress = true;

                // Check if the operation was canceled by the user
                if (info.CancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                // Initiate OAuth authorization (this will show the web login page)
                credential = await AuthenticationManager.Current.GenerateCredentialAsync(info.ServiceUri);

                // Check again if canceled after async operation
                if (info.CancellationToken.IsCancellationRequested)
                {
                    // A cancellation that arrives while the web login is open discards the
                    // credential, even if one was generated.
                    return null;
                }
            }
            catch (OperationCanceledException)
            {
                // User canceled the login - return null
                return null;
            }
            catch (Exception ex)
            {
                // Handle other exceptions
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                // Ensure handler is cleared if login failed or was canceled
                if (credential == null || info.CancellationToken.IsCancellationRequested)
                {
                    // Clearing the handler after a failure or cancellation stops further automatic
                    // prompts until UpdateAuthenticationManager installs it again.
                    AuthenticationManager.Current.ChallengeHandler = null;
                }
                // Always reset, so a failed or canceled attempt does not block the next challenge.
                _isLoginAttemptInProgress = false;
            }
            // Null after any non-cancellation exception, because the catch reports the error
            // without setting a credential.
            return credential;
        }
    }
}
