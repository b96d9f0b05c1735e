/*
 * Runs the zone and vehicle selection screen over two CustomPicker controls handed in by the view,
 * each seeded with a placeholder at index 0. The constructor starts BindData without awaiting it.
 * BindData settles the working technician, copies that technician's permissions into AppSetting,
 * recovers the last zone and vehicle from a saved file or the technician record, then fills and
 * preselects the pickers. GoToMapCommand runs OnSubmit, which checks both picks, narrows the
 * MapArea and VehicleInventory selections, checks the truck against the technician and opens
 * DashboardView. These steps share state through the static AppSetting, MapArea, VehicleInventory
 * and AppPreFillData.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Views.Dashboard;
using FieldSeekerMAUI.ViewModels;
using MauiPopup;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using FieldSeeker.Models;
using FieldSeeker.Helpers;
using FieldSeekerMAUI.Helpers;

namespace FieldSeeker.ViewModels
{
    internal class ZoneAndVehicleViewModel : BaseViewModel
    {

        #region [ XMal properties]

        public ICommand GoToMapCommand { private set; get; }

        private CustomPicker zonePicker;

        private CustomPicker vehiclePicker;

        /// <summary>
        /// Zone and truck names to preselect. AssignedZone starts empty and AssignedTruck null, and
        /// BindData fills them first from the saved file, then from the technician record.
        /// </summary>
        private string AssignedZone = string.Empty;
        private string AssignedTruck;
        private Technician selectedTechnician;
        /// <summary>
        /// Built on the first OnSubmit to put back the unfiltered MapArea.MapAreaList, because each
        /// submit replaces that list with only the chosen zone's entries. Without restoring, a
        /// second submit could only match the zone chosen the first time.
        /// </summary>
        private Action restoreMapAreaList;

        private ObservableCollection<string> _zoneItemSource;
        /// <summary>
        /// The same collection is assigned to zonePicker.Items in BindMapAreaList, so its first
        /// entry stays the placeholder.
        /// </summary>
        private ObservableCollection<string> ZoneItemSource
        {
            get => _zoneItemSource;
            set
            {
                _zoneItemSource = value;
                OnPropertyChanged("ZoneItemSource");
            }
        }
        private ObservableCollection<string> _vehicleItemSource;
        private ObservableCollection<string> VehicleItemSource
        {
            get => _vehicleItemSource;
            set
            {
                _vehicleItemSource = value;
                OnPropertyChanged("VehicleItemSource");
            }
        }


        #endregion

        public ZoneAndVehicleViewModel(CustomPicker ZonePicker, CustomPicker VehiclePicker)
        {
            ZoneItemSource = [];
            VehicleItemSource = [];
            // Index 0 in each picker is this placeholder, and OnSubmit treats index 0 as nothing
            // chosen.
            ZoneItemSource.Add("Select Zone");
            VehicleItemSource.Add("Select Vehicle");
            zonePicker = ZonePicker;
            vehiclePicker = VehiclePicker;
            // BindData is async void, so the constructor returns, and the command becomes usable,
            // before the pickers are filled.
            BindData();
            GoToMapCommand = new Command(async () => await OnSubmit());
        }

        /// <summary>
        /// Method to redirect to map view
        /// </summary>
        private async Task OnSubmit()
        {
            try
            {
                var alertMessage = string.Empty;

                // Only the message is chosen here. Whether to proceed is decided separately below,
                // by requiring both indices to be above 0.
                if (zonePicker.SelectedIndex == 0 && vehiclePicker.SelectedIndex == 0)
                {
                    alertMessage = "Select zone and vehicle.";
                }
                else if (zonePicker.SelectedIndex == 0)
                {
                    alertMessage = "Select zone.";

                }
                else if (vehiclePicker.SelectedIndex == 0)
                {
                    alertMessage = "Select vehicle.";
                }

                if (zonePicker.SelectedIndex > 0 && vehiclePicker.SelectedIndex > 0)
                {
                    IsBusy = true;
                    // Captures the list as it stands at the first submit. Later submits restore
                    // that capture before filtering again.
                    if (restoreMapAreaList == null)
                    {
                        var fullMapAreaList = MapArea.MapAreaList;
                        restoreMapAreaList = () => MapArea.MapAreaList = fullMapAreaList;
                    }
                    restoreMapAreaList();
                    if (MapArea.MapAreaList.Count > 0)
                    {
                        // Keeps the map areas whose AreaName equals the zone text at the selected
                        // index. The result, possibly several entries, becomes both the prefill
                        // selection and the live MapArea list.
                        var SelectedMapAreaName = MapArea.MapAreaList.Where(x => x.AreaName == zonePicker.Items.ToArray()[zonePicker.SelectedIndex].ToString()).ToList();
                        AppPreFillData.MapAreaSelectedList = SelectedMapAreaName;
                        MapArea.MapAreaList = SelectedMapAreaName;
                    }
                    if (VehicleInventory.VehicleInventoryList.Count > 0)
                    {
                        var SelectedVehicleValue = VehicleInventory.VehicleInventoryList.Where(x => x.NAME == vehiclePicker.Items.ToArray()[vehiclePicker.SelectedIndex].ToString()).ToList();
                        AppPreFillData.VehicleInventorySelectedList = SelectedVehicleValue;
                        VehicleInventory.VehicleSelectedInventoryList = SelectedVehicleValue;
                        // VALUE of the first inventory entry with the chosen NAME becomes
                        // VehicleName, the value passed to CheckVehicleByUser. NAME is kept as the
                        // display label that is saved to file.
                        AppSetting.VehicleName = VehicleInventory.VehicleSelectedInventoryList[0].VALUE;
                        AppSetting.VehicleLabelName = VehicleInventory.VehicleSelectedInventoryList[0].NAME;
                        // These store picker positions, not record keys, so they only make sense
                        // against the same item order.
                        AppSetting.SelectedZoneID = zonePicker.SelectedIndex;
                        AppSetting.VehicleID = vehiclePicker.SelectedIndex;
                        AppSetting.SelectedZoneName = zonePicker.Items[zonePicker.SelectedIndex];
                        // A true result means the chosen vehicle passes the check for this
                        // technician, and the dashboard opens straight away. A false result leads
                        // to the assigned-truck comparison below.
                        var TruckValidationByUser = await Common.CheckVehicleByUser(AppSetting.FieldTech, AppSetting.VehicleName);
                        if (TruckValidationByUser)
                        {
                            await SaveSelectedVehichleSettingsAsync();
                            await Application.Current.MainPage.Navigation.PushAsync(new DashboardView(false));
                        }
                        else if (!TruckValidationByUser)
                        {
                            // Compares against the truck recorded for the technician. Contains is
                            // a substring test on the quoted selection, e.g. selected T12 against
                            // assigned T7 shows the warning.
                            var selTruckName = await Common.GetVehicleByFieldTechName(AppSetting.FieldTech);
                            var SelectionTruck = "\"" + vehiclePicker.SelectedItem + "\"";
                            if (!string.IsNullOrEmpty(selTruckName) && !SelectionTruck.Contains(selTruckName))
                            {
                                selTruckName = "\"" + selTruckName + "\"";
                                var msg = string.Format("You selected truck {0}, but FieldSeeker shows truck {1} is assigned to you. Press Continue if you intentionally selected truck {2}. Press Cancel if you need to select a different vehicle.",
                                    SelectionTruck,
                                    selTruckName,
                                    SelectionTruck);
                                // A true result proceeds as if the truck were confirmed. False
                                // leaves the user on this page with nothing saved.
                                var result = await PopupAction.DisplayPopup<bool>(
                                    new DisplayActionSheetPopup(Icon.Info, "Warning!", msg));
                                if (result)
                                {
                                    await SaveSelectedVehichleSettingsAsync();
                                    await Application.Current.MainPage.Navigation.PushAsync(new DashboardView(false));

                                }
                            }
                            else
                            {
                                await SaveSelectedVehichleSettingsAsync();
                                // Unlike the other two paths, this replaces MainPage with a new
                                // NavigationPage instead of pushing. The selection screen is
                                // therefore not left on the stack to go back to.
                                Application.Current.MainPage = new NavigationPage(new DashboardView(false));

                            }

                        }


                    }
                }
                else
                {
                    await PopupAction.DisplayPopup(
                            new DisplayAlertPopup(Icon.Info, alertMessage));

                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Any failure, including a lookup that finds no vehicle entry, is recorded to App
                // Center and only clears the busy flag. No message is shown.
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Method to save app preferences file
        /// </summary>
        private static async Task SaveSelectedVehichleSettingsAsync()
        {
            // Offline sessions do not write the file, and BindData only reads it when online.
            if (!AppSetting.IsOffline)
            {
                // Written as Key:Value pairs joined by '|', the exact layout BindData parses back.
                // A value containing ':' would be cut short on reading, and one containing '|'
                // would split into an extra pair.
                string str = "Selected Tech:" + Models.AppSetting.FieldTech + "|Selected Zone:" + Models.AppSetting.SelectedZoneName + "|Selected Vehichle:" + Models.AppSetting.VehicleLabelName;
                await FileHelper.WriteFileAsync("VehichleAndZone.txt", str);
            }
        }
        private async void BindData()
        {
            try
            {
                IsBusy = true;
                if (AppSetting.IsOffline)
                {
                    // The field-case check runs against the technician layer name from the current
                    // Layers object. Only then are Field and Layers swapped for the field-case
                    // variants used afterwards.
                    AppSetting.IsFieldCase = await Common.GetFieldcaseSensitivityOfGeodatabase(AppSetting.Layers.Technician);
                    if (AppSetting.IsFieldCase)
                    {
                        AppSetting.Field = new AppConfigurationFieldCase();
                        AppSetting.Layers = new AppLayerNamesFieldCase();
                    }
                    var technicianData = await Common.GetTechnicianList();
                    var techArray = technicianData.Select(x => x.NAME).ToArray();
                    IsBusy = false;
                    string selectTechnician;
                    // Reshows the technician list until a name comes back; a null result reopens
                    // it.
                    do
                    {
                        selectTechnician = await PopupAction.DisplayPopup(
                                      new DisplaySelectionSheetPopup("Select Technician", techArray.ToList()));
                    } while (selectTechnician == null);
                    IsBusy = true;
                    Models.AppSetting.FieldTech = selectTechnician;
                    // The chosen name comes from this same list, so the lookup finds the record
                    // whose permissions and role are copied into shared settings.
                    var UserData = technicianData.Where(x => x.NAME == selectTechnician)
                        .FirstOrDefault();
                    AppSetting.TechAllowDelete = UserData.AllowDelete;
                    AppSetting.TechSdDelete = UserData.SdDelete;
                    AppSetting.TechAllowEdit = UserData.AllowEdit;
                    LoggedUser.Role = UserData.ROLE;
                }
                else
                {
                    // Online, the technician is looked up by the logged-in user name, and the
                    // first record returned is taken as that user's.
                    var technicianData = await Common.GetTechnicianList(Helpers.LoggedUser.UserName);
                    if (technicianData != null && technicianData.Count > 0)
                    {
                        var UserData = technicianData.FirstOrDefault();
                        AppSetting.TechAllowDelete = UserData.AllowDelete;
                        AppSetting.TechSdDelete = UserData.SdDelete;
                        AppSetting.TechAllowEdit = UserData.AllowEdit;
                        AppSetting.FieldTech = UserData.NAME;
                        Helpers.LoggedUser.Role = UserData.ROLE;
                        if (!AppSetting.IsOffline && Helpers.FileHelper.IsFileExist("VehichleAndZone.txt"))
                        {
                            // Rebuilds the saved Key:Value pairs into a dictionary, e.g. "Selected
                            // Tech:A|Selected Zone:Z1|Selected Vehichle:V2" gives three entries.
                            // Add throws on a repeated key, which lands in the catch below.
                            var RecentData = (await Helpers.FileHelper.ReadFileAsync("VehichleAndZone.txt")).ToString().Split('|');
                            var items = new Dictionary<string, string>();
                            foreach (var item in RecentData)
                            {
                                var key = item.Split(':')[0];
                                var value = item.Split(':')[1];
                                items.Add(key, value);
                            }

                            // Saved choices are reused only when they belong to the same
                            // technician, and they never overwrite names already held.
                            if (items.ContainsKey("Selected Tech") && UserData.NAME == Convert.ToString(items["Selected Tech"]))
                            {
                                if (string.IsNullOrEmpty(AssignedZone))
                                {
                                    AssignedZone = Convert.ToString(items["Selected Zone"]);
                                }
                                if (string.IsNullOrEmpty(AssignedTruck))
                                {
                                    AssignedTruck = Convert.ToString(items["Selected Vehichle"]);
                                }
                                if (items.ContainsKey("Selected StormDrainAreaKey"))
                                {
                                    AppSetting.StromDarainArea = Convert.ToDouble(items["Selected StormDrainAreaKey"]);
                                }
                            }
                        }
                        // If either name is still missing, the technician record supplies both
                        // where it has them. For example, a restored zone Z1 with no truck becomes
                        // the record's ZONE and TRUCK when both are set.
                        if (string.IsNullOrEmpty(AssignedZone) || string.IsNullOrEmpty(AssignedTruck))
                        {
                            selectedTechnician = UserData;
                            if (!string.IsNullOrEmpty(selectedTechnician.ZONE))
                            {
                                AssignedZone = selectedTechnician.ZONE;
                            }
                            if (!string.IsNullOrEmpty(selectedTechnician.TRUCK))
                            {
                                AssignedTruck = selectedTechnician.TRUCK;
                            }
                        }
                    }
                    else
                    {
                        // No record exists for the logged-in user, so the full technician list is
                        // offered in a popup with no cancel option. The rest mirrors the restore
                        // logic above, keyed on the chosen name.
                        var technicianDataList = await Common.GetTechnicianList();
                        var techArray = technicianDataList.Select(x => x.NAME).ToArray();
                        IsBusy = false;
                        string selectTechnicianName = string.Empty;

                        do
                        {
                            selectTechnicianName = await PopupAction.DisplayPopup(
                                                    new DisplaySelectionSheetPopupWithoutCancel("Select Technician", techArray.ToList()));
                        } while (selectTechnicianName == null);
                        Models.AppSetting.FieldTech = selectTechnicianName;
                        IsBusy = true;
                        if (!AppSetting.IsOffline && Helpers.FileHelper.IsFileExist("VehichleAndZone.txt"))
                        {
                            var RecentData = (await Helpers.FileHelper.ReadFileAsync("VehichleAndZone.txt")).ToString().Split('|');
                            var items = new Dictionary<string, string>();
                            foreach (var item in RecentData)
                            {
                                var key = item.Split(':')[0];
                                var value = item.Split(':')[1];
                                items.Add(key, value);
                            }

                            if (items.ContainsKey("Selected Tech") && selectTechnicianName == Convert.ToString(items["Selected Tech"]))
                            {
                                if (string.IsNullOrEmpty(AssignedZone))
                                {
                                    AssignedZone = Convert.ToString(items["Selected Zone"]);
                                }
                                if (string.IsNullOrEmpty(AssignedTruck))
                                {
                                    AssignedTruck = Convert.ToString(items["Selected Vehichle"]);
                                }
                                if (items.ContainsKey("Selected StormDrainAreaKey"))
                                {
                                    AppSetting.StromDarainArea = Convert.ToDouble(items["Selected StormDrainAreaKey"]);
                                }
                            }
                        }
                        if (string.IsNullOrEmpty(AssignedZone) || string.IsNullOrEmpty(AssignedTruck))
                        {
                            selectedTechnician = technicianDataList
                                .Where(x => x.NAME == selectTechnicianName)
                                .FirstOrDefault();
                            if (!string.IsNullOrEmpty(selectedTechnician.ZONE))
                            {
                                AssignedZone = selectedTechnician.ZONE;
                            }
                            if (!string.IsNullOrEmpty(selectedTechnician.TRUCK))
                            {
                                AssignedTruck = selectedTechnician.TRUCK;
                            }
                        }

                        var UserData = technicianDataList
                               .Where(x => x.NAME == selectTechnicianName)
                               .FirstOrDefault();
                        AppSetting.TechAllowDelete = UserData.AllowDelete;
                        AppSetting.TechSdDelete = UserData.SdDelete;
                        AppSetting.TechAllowEdit = UserData.AllowEdit;
                        Helpers.LoggedUser.Role = UserData.ROLE;
                    }
                }

                // Runs only after the technician is settled, because the zone and vehicle
                // preselection depends on the AssignedZone and AssignedTruck values set above.
                Common.GetDeviceToken();
                await Common.InitializeAppConfigurationDataAsync();
                // Not awaited. Online it has no await and finishes before the next line, while
                // offline it may continue after GetOfflineAreaList as this method goes on.
                this.BindMapAreaList();
                if (!AppSetting.IsOffline)
                {
                    // Vehicles are only listed online; offline, BindMapAreaList disables the
                    // vehicle picker instead.
                    this.BindProductInventoryTablesData();
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
                await PopupAction.DisplayPopup(
                          new DisplayAlertPopup(Icon.Error, ex.Message));
            }
            finally
            {
                IsBusy = false;
            }

        }
        public void BindProductInventoryTablesData()
        {
            try
            {
                IsBusy = true;
                var data = VehicleInventory.VehicleInventoryList;
                // The picker is cleared and then given VehicleItemSource, which keeps its
                // placeholder and skips names already present, so repeated calls add no
                // duplicates.
                vehiclePicker.Items.Clear();
                foreach (var item in data)
                {
                    if (!VehicleItemSource.Contains(item.NAME))
                    {
                        VehicleItemSource.Add(item.NAME);
                    }
                }
                vehiclePicker.Items = VehicleItemSource;
                if (AssignedTruck != string.Empty && AssignedTruck != null && VehicleInventory.VehicleInventoryList != null && VehicleInventory.VehicleInventoryList.Count > 0)
                {
                    // IndexOf gives -1 when the truck name is not a picker item. The check below
                    // resets to the placeholder when no inventory entry has that name, e.g. a
                    // saved truck T9 missing from inventory selects index 0.
                    vehiclePicker.SelectedIndex = vehiclePicker.Items.ToList().IndexOf(AssignedTruck);
                    vehiclePicker.SelectedItem = AssignedTruck;

                    if (VehicleInventory.VehicleInventoryList.Where(x => x.NAME == AssignedTruck).FirstOrDefault() == null)
                    {
                        vehiclePicker.SelectedIndex = 0;
                    }
                }
                else
                {
                    vehiclePicker.SelectedIndex = 0;
                }


            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }

        private async void BindMapAreaList()
        {

            try
            {
                IsBusy = true;
                if (AppSetting.IsOffline)
                {
                    // Offline, zone names come from the downloaded areas rather than
                    // MapArea.MapAreaList, and the vehicle picker is locked.
                    vehiclePicker.IsEnabled = false;

                    var data = await Common.GetOfflineAreaList();
                    if (data != null)
                    {
                        foreach (var item in data)
                        {
                            if (!ZoneItemSource.Contains(item))
                            {
                                ZoneItemSource.Add(item);
                            }
                        }
                        zonePicker.Items = ZoneItemSource;
                    }
                    else
                    {
                        IsBusy = false;
                        // With no downloaded areas the method stops here, leaving the zone picker
                        // with only its placeholder and no index set by this method.
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, "Downloaded MapArea  not Available"));
                        return;
                    }
                }
                else
                {
                    var MapAreaInventory = MapArea.MapAreaList;
                    foreach (var item in MapAreaInventory)
                    {
                        if (!ZoneItemSource.Contains(item.AreaName))
                        {
                            ZoneItemSource.Add(item.AreaName.ToString());
                        }
                    }
                    zonePicker.Items = ZoneItemSource;
                }
                if (AssignedZone != string.Empty && AssignedZone != null)
                {
                    // IndexOf yields -1 when the saved or assigned zone is not among the names.
                    // OnSubmit does not accept -1 as a selection, since it requires an index above
                    // 0.
                    zonePicker.SelectedIndex = zonePicker.Items.ToList().IndexOf(AssignedZone);
                }
                else
                {
                    zonePicker.SelectedIndex = 0;
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }
    }
}
