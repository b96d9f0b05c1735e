using CommunityToolkit.Maui.Core;
using Esri.ArcGISRuntime.Security;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.AppInformation;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using MauiPopup;
using MauiPopup.Views;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;

namespace FieldSeeker.ViewModels
{
    /// <summary>
    /// Represents the view model for the profile view.
    /// </summary>
    public class ProfileViewModel : BaseViewModel
    {
        #region Public Properties
        /// <summary>
        /// Each command only forwards to a method in the Methods region; they are created in the
        /// constructor.
        /// </summary>
        public ICommand LogOutCommand { get; private set; }

        public ICommand SaveSettingCommand { get; private set; }

        public ICommand SupportDeskCommand { get; private set; }

        public ICommand DataManagementCommand { get; private set; }

        public ICommand ApplicationInfoCommand { get; private set; }

        bool _webmapControlVisibility = true;
        public bool WebmapControlVisibility
        {
            get { return _webmapControlVisibility; }
            set
            {
                // Notifies only on a real change. Most other properties here notify on every set,
                // even when the value is unchanged.
                if (_webmapControlVisibility != value)
                {
                    _webmapControlVisibility = value;
                    OnPropertyChanged("WebmapControlVisibility");
                }
            }
        }




        bool _webMapIdSwitcher;
        public bool WebMapIdSwitcher
        {
            get { return _webMapIdSwitcher; }
            set { _webMapIdSwitcher = value; OnPropertyChanged("WebMapIdSwitcher"); }
        }

        bool _followGPSSwitcher;
        public bool FollowGPSSwitcher
        {
            get { return _followGPSSwitcher; }
            set { _followGPSSwitcher = value; OnPropertyChanged("FollowGPSSwitcher"); }
        }

        bool _restrictedAreaSwitcher;
        public bool RestrictedAreaSwitcher
        {
            get { return _restrictedAreaSwitcher; }
            set { _restrictedAreaSwitcher = value; OnPropertyChanged("RestrictedAreaSwitcher"); }
        }

        string _technicialFirstCharacter;
        public string TechnicialFirstCharacter
        {
            get { return _technicialFirstCharacter; }
            set { _technicialFirstCharacter = value; OnPropertyChanged("TechnicialFirstCharacter"); }
        }

        string _technicialFullName;
        public string TechnicialFullName
        {
            get { return _technicialFullName; }
            set { _technicialFullName = value; OnPropertyChanged("TechnicialFullName"); }
        }

        int _selectedVehicleIndex;
        /// <summary>
        /// Index 0 of the vehicle picker is the "Select Vehicle" placeholder, so picker index n
        /// refers to inventory item n-1.
        /// </summary>
        public int SelectedVehicleIndex
        {
            get { return _selectedVehicleIndex; }
            set { _selectedVehicleIndex = value; OnPropertyChanged("SelectedVehicleIndex"); }
        }

        VehicleInventory _selectedVehicleItem;
        public VehicleInventory SelectedVehicleItem
        {
            get { return _selectedVehicleItem; }
            set
            {
                _selectedVehicleItem = value;
                OnPropertyChanged("SelectedVehicleItem");
            }
        }




        ObservableCollection<string> _webMapItemSource;
        public ObservableCollection<string> WebMapItemSource
        {
            get { return _webMapItemSource; }
            set { _webMapItemSource = value; OnPropertyChanged("WebMapItemSource"); }
        }

        ObservableCollection<string> _vehicleItemSource;
        private ObservableCollection<string> VehicleItemSource
        {
            get { return _vehicleItemSource; }
            set { _vehicleItemSource = value; OnPropertyChanged("VehicleItemSource"); }
        }
        ObservableCollection<string> _groupItemSource;
        private ObservableCollection<string> GroupItemSource
        {
            get { return _groupItemSource; }
            set { _groupItemSource = value; OnPropertyChanged("GroupItemSource"); }
        }


        bool _selectGroupPickerIsEnabled;
        public bool SelectGroupPickerIsEnabled
        {
            get { return _selectGroupPickerIsEnabled; }
            set { _selectGroupPickerIsEnabled = value; OnPropertyChanged("SelectGroupPickerIsEnabled"); }
        }

        bool _selectWebMapPickerIsEnabled;
        public bool SelectWebMapPickerIsEnabled
        {

            get { return _selectWebMapPickerIsEnabled; }
            set { _selectWebMapPickerIsEnabled = value; OnPropertyChanged("SelectWebMapPickerIsEnabled"); }
        }


        #endregion

        #region Constructor
        /// <summary>
        /// These controls are held directly because their items, selections and colours are set in
        /// code, not through bindings.
        /// </summary>
        private CustomPicker vehiclePicker;
        private CustomPicker groupPicker;
        private CustomPicker WebMapPicker;
        private CustomEntryField TxtStromDrainMapArea;

        /// <summary>
        /// Order matters. The technician name and saved settings are applied first, and
        /// BindWebMapId is attached only after that. When the group list is already cached, the
        /// initial group is selected before the handler exists, and BindWebMapList loads its web
        /// maps instead. When the list must be fetched first, the selection happens after the
        /// handler is attached, so BindWebMapId runs as well.
        /// </summary>
        public ProfileViewModel(CustomPicker VehiclePicker, CustomPicker grpPicker, CustomPicker webMapPicker, CustomEntryField txtStromDrainMapArea)
        {
            vehiclePicker = VehiclePicker;
            groupPicker = grpPicker;
            WebMapPicker = webMapPicker;
            TxtStromDrainMapArea = txtStromDrainMapArea;
            GetCharacterAndNameofTechnician();
            ApplySetting();
            groupPicker.SelectionChanged += BindWebMapId;
            LogOutCommand = new Command(() =>
            {
                UserLogOut();
            });
            ApplicationInfoCommand = new Command(() =>
            {
                ApplicationInfonavigation();
            });
            SupportDeskCommand = new Command(() =>
            {
                NavigateSupportDesk();

            });

            SaveSettingCommand = new Command(() =>
            {
                SaveNavigation();
            });
        }

        /// <summary>
        /// The `BindWebMapId` method is used to bind the web maps of the selected group to the webmap picker.
        /// It takes in the sender and event arguments as parameters.
        /// </summary>
        /// <param name="sender">The sender object triggering the event.</param>
        /// <param name="e">The event arguments.</param>
        private async void BindWebMapId(object sender, object e)
        {

            try
            {
                // Clear the web map picker items.
                WebMapPicker.Items.Clear();

                // The placeholder always sits at index 0, so web map k from the list lands at
                // picker index k+1.
                WebMapPicker.Items.Add("Select Webmap");
                IsBusy = true;
                // Get the selected group from the group picker.
                string group = groupPicker.Items[groupPicker.SelectedIndex];
                // Find the group in the app setting list.
                List<BindKeyValueData> selectedGrp = AppSetting.GroupList.Where(x => x.Value == group).ToList();
                // The picker shows titles only, so the group key is found by title, and with
                // duplicate titles the first match wins. A negative SelectedIndex makes the lookup
                // above throw, and the catch only clears IsBusy.
                if (selectedGrp.Count > 0)
                {
                    // Bind web map id list based on the selected group.
                    AppSetting.WebMapList = await Common.BindWebMapIdList(selectedGrp[0].Key);
                    // This replaces the shared AppSetting.WebMapList. saveWebMapData later matches
                    // the chosen title against this list, so the list must belong to the group now
                    // shown.
                    if (AppSetting.WebMapList.Count > 0)
                    {
                        foreach (BindKeyValueData item in AppSetting.WebMapList)
                        {
                            // Add web map items to the web map picker.
                            WebMapPicker.Items.Add(item.Value);
                        }
                    }
                    // Select web map in the web map picker if the previous selected web map name is not empty
                    if (!string.IsNullOrEmpty(AppPreFillData.BaseMapName))
                    {
                        // IndexOf returns -1 when the remembered web map is not in this group's
                        // list, which leaves nothing selected.
                        WebMapPicker.SelectedIndex = WebMapPicker.Items.ToList().IndexOf(AppPreFillData.BaseMapName);
                        WebMapPicker.Placeholder = ""; // Reset placeholder to empty.
                        WebMapPicker.SelectedItem = null; // Reset selected item.
                        WebMapPicker.Text = ""; // Reset text.
                    }
                    else
                    {
                        // Otherwise, reset selected index to -1 (no selection).
                        WebMapPicker.SelectedIndex = -1;
                    }
                }
                else
                {
                    // Clear the web map items and reset the web map picker.
                    WebMapPicker.Items.Clear();
                    WebMapItemSource.Clear();
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Reset the busy flag.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Retrieves the character and full name of the technician from the application settings.
        /// </summary>
        /// <remarks>
        /// Sets the technician's full name and first character of the full name based on the application settings.
        /// </remarks>
        private void GetCharacterAndNameofTechnician()
        {
            // Assign the field technician's full name from application settings to TechnicialFullName
            TechnicialFullName = AppSetting.FieldTech;
            // FieldTech must be non-empty, because Substring(0, 1) throws on an empty string or
            // null. For "Tech A" the badge shows "T".
            TechnicialFirstCharacter = AppSetting.FieldTech.Substring(0, 1);
        }

        /// <summary>
        /// Applies the user's settings for vehicle and webmap selection.
        /// </summary>
        /// <returns>None</returns>
        private void ApplySetting()
        {
            try
            {
                // Index 0 is a placeholder, so a vehicle's picker index is its inventory index
                // plus one, and BtnSaveSetting_Clicked subtracts one to get back. This mapping
                // holds only while inventory names are unique, since repeated names are skipped
                // below.
                VehicleItemSource = new ObservableCollection<string>();
                VehicleItemSource.Add("Select Vehicle");
                // This sets the index from the saved VehicleID before the items are bound. The
                // lines after the loop overwrite it.
                SelectVehicle(AppSetting.VehicleID);
                // An area of zero or less leaves the entry field as it is.
                if (AppSetting.StromDarainArea > 0)
                {
                    TxtStromDrainMapArea.Text = AppSetting.StromDarainArea.ToString();
                }
                foreach (VehicleInventory item in VehicleInventory.VehicleInventoryList)
                {
                    if (!VehicleItemSource.Contains(item.NAME))
                    {
                        VehicleItemSource.Add(item.NAME);
                    }
                }
                vehiclePicker.Items = VehicleItemSource;

                // The saved VehicleName decides whether a vehicle is restored, but the lookup uses
                // VehicleLabelName. Save writes both together. IndexOf gives -1 if that label is
                // no longer in the inventory.
                if (!string.IsNullOrEmpty(AppSetting.VehicleName))
                {
                    SelectedVehicleItem = VehicleInventory.VehicleInventoryList.Where(x => x.NAME == AppSetting.VehicleLabelName).FirstOrDefault();
                    SelectedVehicleIndex = vehiclePicker.Items.IndexOf(AppSetting.VehicleLabelName.ToString());
                }
                else { SelectedVehicleIndex = 0; }
            }
            catch (Exception Ex)
            {
                IsBusy = false;
            }

            // This sits outside the try, so web map setup still runs when vehicle setup fails.
            if (!AppSetting.IsOffline)
            {
                BindWebMapData();
            }
            else
            {
                // Offline, no group or web map is fetched, and the web map controls are hidden.
                WebmapControlVisibility = false;
                IsBusy = false;
            }

        }


        /// <summary>
        /// Binds the web map data by fetching the group ID and binding it to the web map group list.
        /// </summary>
        private async void BindWebMapData()
        {
            // This is async void, so callers cannot await it, and every failure is absorbed here.
            // The group list is fetched once and then reused from AppSetting.
            try
            {
                // Fetch the group ID from the web map API.
                if (AppSetting.GroupList == null || AppSetting.GroupList.Count == 0)
                {
                    AppSetting.GroupList = await Common.BindWebMapGroupId();
                }

                // Bind the group ID to the web map group list.
                BindWebMapGroupList();
            }
            catch (Exception ex)
            {
                // Reset the busy flag and do nothing.
                IsBusy = false;
            }
        }


        /// <summary>
        /// Binds the web map group list to the group picker.
        /// </summary>
        private async void BindWebMapGroupList()
        {
            try
            {
                // With a cached group list, this method runs synchronously up to the web map fetch
                // inside BindWebMapList.
                IsBusy = true;
                // Retrieve the app setting group list.
                if (AppSetting.GroupList == null || AppSetting.GroupList.Count == 0)
                {
                    AppSetting.GroupList = await Common.BindWebMapGroupId();
                }
                List<BindKeyValueData> groupList = AppSetting.GroupList;
                // Create a new instance of the `GroupItemSource`.
                GroupItemSource = new ObservableCollection<string>();
                // Add default item to the group item source.
                GroupItemSource.Add("Select Group");
                // Set default text color for web map picker
                WebMapPicker.LabelFontColor = Color.FromArgb("#AEAEAE");
                WebMapPicker.FontColor = Color.FromArgb("#000000");


                // With no groups, the picker items stay unassigned and no web maps are loaded.
                if (groupList.Count > 0)
                {
                    foreach (BindKeyValueData item in groupList)
                    {
                        // Add group title to the group item source.
                        GroupItemSource.Add(item.Value);
                    }
                    // Assign the group item source to the group picker.
                    groupPicker.Items = GroupItemSource;
                    if (!string.IsNullOrEmpty(AppPreFillData.GroupName))
                    {
                        // IndexOf returns -1 if the remembered group no longer exists.
                        // BindWebMapList then reads Items[-1], which throws, and its catch leaves
                        // only the "Select Webmap" entry.
                        groupPicker.SelectedIndex = groupPicker.Items.ToList().IndexOf(AppPreFillData.GroupName);
                    }
                    else
                    {
                        // Otherwise, reset selected index to -1 (no selection).
                        groupPicker.SelectedIndex = -1;
                    }

                    BindWebMapList();
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Set the IsBusy flag to false.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Binds the web map list based on the selected group.
        /// </summary>
        private async void BindWebMapList()
        {
            // This follows the same steps as BindWebMapId for the initial load, but does not reset
            // the placeholder, selected item or text.
            try
            {
                // Clear the web map picker items.
                WebMapPicker.Items.Clear();

                WebMapPicker.Items.Add("Select Webmap");

                IsBusy = true;
                string group = groupPicker.Items[groupPicker.SelectedIndex];
                List<BindKeyValueData> selectedGrp = AppSetting.GroupList.Where(x => x.Value == group).ToList();
                if (selectedGrp.Count > 0)
                {
                    // This also replaces the shared AppSetting.WebMapList that saveWebMapData
                    // matches against.
                    AppSetting.WebMapList = await Common.BindWebMapIdList(selectedGrp[0].Key);
                    if (AppSetting.WebMapList.Count > 0)
                    {
                        foreach (BindKeyValueData item in AppSetting.WebMapList)
                        {
                            WebMapPicker.Items.Add(item.Value);
                        }
                    }
                    // Select web map in the web map picker if the previous selected web map name is not empty
                    if (!string.IsNullOrEmpty(AppPreFillData.BaseMapName))
                    {
                        WebMapPicker.SelectedIndex = WebMapPicker.Items.ToList().IndexOf(AppPreFillData.BaseMapName);
                    }
                    else
                    {
                        // Otherwise, reset selected index to -1 (no selection).
                        WebMapPicker.SelectedIndex = -1;
                    }

                }
                else
                {
                    WebMapPicker.Items.Clear();
                    WebMapItemSource.Clear();
                }
                IsBusy = false;

            }
            catch (Exception ex)
            {
                IsBusy = false;
            }
        }


        #endregion

        #region Methods
        public void ApplicationInfonavigation()
        {
            Application.Current.MainPage.Navigation.PushAsync(new AppVersionInformation());
        }
        public void SaveNavigation()
        {
            BtnSaveSetting_Clicked();
        }
        public void NavigateSupportDesk()
        {
            Application.Current.MainPage.Navigation.PushAsync(new SupportDeskPage());
        }

        /// <summary>
        /// Logs out the user from the application.
        /// </summary>
        public async void UserLogOut()
        {
            // Logout is refused while auto sync runs. Any failure after that point lands in the
            // empty catch, so a partly finished logout shows no message.
            try
            {
                // Check if the map is currently syncing
                if (AppSetting.AutoSyncStatus)
                {
                    // Show alert that map is syncing
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Map is AutoSyncing, Please wait."));
                    return;
                }

                // Check if offline mode is active
                if (AppSetting.IsOffline)
                {
                    // Handle offline logout
                    if (await PopupAction.DisplayPopup<bool>(new DisplayActionSheetPopup(Icon.Info, "Information", "Are you sure you wish to logout?")))
                    {
                        // Clear web maps
                        WebMapModel.Webmap = null;
                        // Offline logout removes no credential and deletes no saved files. It
                        // clears only the in-memory map and technician state and the device token.
                        WebMapModel.WebMapView = null;
                        Technician.TechnicianList.Clear();

                        // Reset loading flag
                        FieldSeekerMAUI.App.AllLayerLoading = false;

                        // Reset navigation stack and navigate to login page
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                        await Application.Current.MainPage.Navigation.PopAsync();
                        await Application.Current.MainPage.Navigation.PushAsync(new FieldSeekerMAUI.Views.LoginView.LoginPageView());

                        // Delete saved device token
                        Common.DeleteDeviceToken();
                    }
                }
                else
                {
                    // Handle online logout
                    // Server side logout for all Web mapData
                    Credential cred = AuthenticationManager.Current.FindCredential(new Uri(Common.ArcGISOnlineUrl), AuthenticationType.Token);
                    // A missing token credential for the ArcGIS Online URL counts as already
                    // logged out, and nothing is cleared.
                    if (cred != null)
                    {
                        // Ask for confirmation
                        if (await PopupAction.DisplayPopup<bool>(new DisplayActionSheetPopup(Icon.Info, "Information", "Are you sure you wish to logout?")))
                        {
                            // Sign out from the cred
                            AuthenticationManager.Current.RemoveCredential(cred);

                            // This flag is set only on the online path.
                            AppSetting.IsComingFromLogout = true;
                            // Clear web maps
                            WebMapModel.Webmap = null;
                            WebMapModel.WebMapView = null;

                            // Delete saved files
                            FileHelper.DeleteFile("VehichleAndZone.txt");
                            FileHelper.DeleteFile("AskCred.txt");

                            FieldSeekerMAUI.App.AllLayerLoading = false;

                            Technician.TechnicianList.Clear();

                            // Reset navigation stack and navigate to login page
                            await Application.Current.MainPage.Navigation.PopToRootAsync();
                            await Application.Current.MainPage.Navigation.PopAsync();
                            await Application.Current.MainPage.Navigation.PushAsync(new FieldSeekerMAUI.Views.LoginView.LoginPageView());

                            // Delete saved device token
                            Common.DeleteDeviceToken();
                        }
                    }
                    else
                    {
                        // Show a popup indicating already logged out
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "You are already logged out!"));
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Selects a vehicle based on the specified index.
        /// </summary>
        /// <param name="index">The index of the vehicle to select.</param>
        /// <returns>None</returns>
        private void SelectVehicle(int index)
        {
            try
            {
                SelectedVehicleIndex = index;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds the setting string for the selected group and web map.
        /// </summary>
        /// <returns>String</returns>
        private async Task<string> saveWebMapData()
        {
            // Initialize the setting string.
            string SettingString = string.Empty;
            // Returns an empty string in three cases: no group or web map is chosen (after a
            // popup), the title has no match in AppSetting.WebMapList (no popup), or an exception
            // occurs. The caller writes nothing in those cases.
            try
            {
                // Check if the group and web map are selected.
                if (groupPicker.SelectedIndex != -1)
                {
                    // Get the selected group and web map titles.
                    string groupTitle = groupPicker.Items.ToArray()[groupPicker.SelectedIndex].ToString();
                    // Titles are compared case-insensitively. selectedGrp[0] assumes a match
                    // exists; an empty result throws and ends in the catch.
                    List<BindKeyValueData> selectedGrp = AppSetting.GroupList.Where(x => x.Value.ToLower() == groupTitle.ToLower()).ToList();

                    // These values are stored even when no web map is chosen.
                    AppPreFillData.GroupId = selectedGrp[0].Key;
                    AppPreFillData.GroupName = selectedGrp[0].Value;

                    if (WebMapPicker.SelectedIndex != -1)
                    {
                        // Get the selected web map titles.
                        string webMapTitle = WebMapPicker.Items.ToArray()[WebMapPicker.SelectedIndex].ToString();
                        List<BindKeyValueData> selectedWebMap = AppSetting.WebMapList.Where(x => x.Value.ToLower() == webMapTitle.ToLower()).ToList();
                        if (selectedWebMap.Count > 0)
                        {
                            // Create the setting string with the selected web map data.
                            SettingString = "GroupId:" + selectedGrp[0].Key + ",GroupName:" + selectedGrp[0].Value + ",WebMapId:" + selectedWebMap[0].Key + ",WebMapName:" + selectedWebMap[0].Value + ",Date:" + DateTime.Now.ToString();
                        }
                    }
                    else
                    {
                        // Display an alert popup to select a web map before proceeding.
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Select webmap before go"));
                    }
                }
                else
                {
                    // Display an alert popup to select a group before proceeding.
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Select group before go"));
                }
                return SettingString;
            }
            catch (Exception ex)
            {
                return SettingString;
            }
        }
        /// <summary>
        /// Handles the click event for saving the app settings.
        /// </summary>
        private async void BtnSaveSetting_Clicked()
        {

            // AppSetting fields are written one at a time, so a failure partway through keeps the
            // earlier ones. The catch only clears IsBusy.
            try
            {
                // With the placeholder (or no entry) selected there is no vehicle to store, so
                // nothing is written and the user is asked to pick one.
                if (vehiclePicker.SelectedIndex < 1)
                {
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Select vehicle."));
                    return;
                }
                // Set the busy flag to true.
                IsBusy = true;
                // Set the setting initiated flag to true.
                AppPreFillData.IsSetting = true;
                // Update the vehicle and zone based on the picker selections.
                AppSetting.VehicleID = vehiclePicker.SelectedIndex;
                AppSetting.FollowGPSSwtToggled = FollowGPSSwitcher;
                AppSetting.RestrictedToggeled = RestrictedAreaSwitcher;
                // Picker index n maps to inventory item n-1.
                AppSetting.VehicleName = VehicleInventory.VehicleInventoryList[vehiclePicker.SelectedIndex - 1].VALUE;
                AppSetting.VehicleLabelName = VehicleInventory.VehicleInventoryList[vehiclePicker.SelectedIndex - 1].NAME;
                if (!string.IsNullOrEmpty(TxtStromDrainMapArea.Text))
                {
                    AppSetting.StromDarainArea = Convert.ToDouble(TxtStromDrainMapArea.Text);
                }

                // This path does not rewrite VehichleAndZone.txt. Only the other branch saves
                // vehicle and zone to file.
                if (WebMapIdSwitcher)
                {
                    // Save the selected web map data if the web map ID switcher is enabled.
                    string setString = await saveWebMapData();
                    // An empty string means a validation popup was shown or no title matched, and
                    // the user stays on this page.
                    if (!string.IsNullOrEmpty(setString))
                    {
                        // Delete the previous web map ID file if it exists.
                        if (FileHelper.IsFileExist("WebMapId.txt"))
                        {
                            // The old file is removed before the new content is written.
                            FileHelper.DeleteFile("WebMapId.txt");
                        }
                        // Save the new web map ID to a file.
                        await FileHelper.WriteFileAsync("WebMapId.txt", setString);


                        // Logout the user for WebMap changes.
                        bool isUserLogout = await PopupAction.DisplayPopup<bool>(new DisplayActionSheetPopup(Icon.Info, "Logout Now", "For WebMap changes you need to Logout!"));

                        // Wait for 1 second to allow for a smoother transition
                        await Task.Delay(1000);

                        // UserLogOut is not awaited, and while auto sync runs it returns without
                        // logging out. WebMapId.txt has already been written either way.
                        if (isUserLogout) { UserLogOut(); }
                        else
                        {
                            await Application.Current.MainPage.Navigation.PopAsync();
                        }
                    }
                    IsBusy = false;
                }
                else
                {
                    // Save the selected vehicle and zone settings.
                    await SaveSelectedVehichleSettingsAsync();

                    // Display an alert popup indicating that the settings were saved successfully and navigate back.
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Settings saved successfully"));
                    await Application.Current.MainPage.Navigation.PopAsync();

                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Saves the selected vehicle settings asynchronously.
        /// </summary>
        private static async Task SaveSelectedVehichleSettingsAsync()
        {
            // Offline, nothing is written and the choices live only in AppSetting. Online example:
            // "Selected Tech:T1|Selected Zone:Z2|Selected StormDrainAreaKey:2.5|Selected
            // Vehichle:Truck 4", where the decimal separator follows the current culture.
            if (!AppSetting.IsOffline)
            {
                // Create the settings string with the selected tech, zone, storm drain area and vehicle.
                string SettingString = "Selected Tech:" + AppSetting.FieldTech + "|" + "Selected Zone:" + AppSetting.SelectedZoneName + "|" + "Selected StormDrainAreaKey:" + AppSetting.StromDarainArea.ToString() + "|" + "Selected Vehichle:" + AppSetting.VehicleLabelName;
                // Save the settings to a file asynchronously.
                await FileHelper.WriteFileAsync("VehichleAndZone.txt", SettingString);
            }
        }

        #endregion
    }
}
