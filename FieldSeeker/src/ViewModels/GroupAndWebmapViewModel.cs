/*
 * Drives a two-step selection screen: the user picks a portal group, the web maps for that group
 * are loaded into a second picker, and submitting opens the chosen web map and moves on to
 * ZoneAndVehicleView. Both picker lists start with a placeholder at index 0, so a selected index
 * above zero means a real choice. Display names are mapped back to keys through
 * AppSetting.GroupList and AppSetting.WebMapList. OnSubmit therefore expects SetGroupItems and
 * SetWebMapItemSourceAsync to have filled those lists first.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views;
using FieldSeeker.Views.ZoneAndVehicle;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using MauiPopup;
using Microsoft.Maui.Controls.PlatformConfiguration;

namespace FieldSeeker.ViewModels
{
    public class GroupAndWebmapViewModel : BaseViewModel
    {

        private ObservableCollection<string> _groupItemSource;




        /// <summary>
        /// Runs OnSubmit; because the command does not await the async lambda, errors are handled
        /// inside OnSubmit.
        /// </summary>
        public ICommand SubmitCommand { get; private set; }


        private ObservableCollection<string> GroupItemSource
        {
            set
            {
                _groupItemSource = value;
                OnPropertyChanged(nameof(GroupItemSource));
            }
            get
            {
                return _groupItemSource;
            }
        }

        public ObservableCollection<string> WebMapItemSource
        {
            set
            {
                _webMapItemSource = value;
                OnPropertyChanged(nameof(WebMapItemSource));
            }
            get
            {
                return _webMapItemSource;
            }
        }

        CustomPicker groupPicker;
        CustomPicker webMapPicker;
        private ObservableCollection<string> _webMapItemSource;

        public GroupAndWebmapViewModel(CustomPicker grpPicker, CustomPicker mapPicker)
        {
           
           
            // Index 0 of each list is a placeholder, which is why later checks treat only indices
            // above 0 as a selection.
            GroupItemSource = new ObservableCollection<string>();
            WebMapItemSource = new ObservableCollection<string>();
            GroupItemSource.Add("Select Group");
            WebMapItemSource.Add("Select Webmap");

            SubmitCommand = new Command(async () => await OnSubmit());
            groupPicker = grpPicker;
            webMapPicker = mapPicker;
        }

        private async Task OnSubmit()
        {
            IsBusy = true;
            try {

                if (groupPicker.SelectedIndex > 0)
                {
                    // Group names are compared case-insensitively, and the first match supplies
                    // the ID and name stored in AppPreFillData; if nothing matches, indexing [0]
                    // throws and the catch block only logs it.
                    List<BindKeyValueData> groupData = AppSetting.GroupList.Where(x => x.Value.ToLower() == GroupItemSource[groupPicker.SelectedIndex].ToString().ToLower()).ToList();

                    AppPreFillData.GroupId = groupData[0].Key;
                    AppPreFillData.GroupName = groupData[0].Value;
                    if (webMapPicker.SelectedIndex > 0)
                    {
                        string webMapTitle= WebMapItemSource[webMapPicker.SelectedIndex].ToString();
                        List<BindKeyValueData> webMapData = AppSetting.WebMapList.Where(x => x.Value.ToLower() == webMapTitle.ToLower()).ToList();
                        // When no web map title matches, nothing is opened and the method ends
                        // with IsBusy cleared.
                        if(webMapData.Count > 0)
                        {
                            // The previous web map, the layer and table name splitters and the
                            // base map ID are all reset before the new map is opened, so none of
                            // the earlier values are kept if the open fails.
                            WebMapModel.Webmap = null;
                            AppSetting.LayerNameSplitter = '\0';
                            AppSetting.TableNameSplitter = '\0';
                            AppPreFillData.BaseMapId = string.Empty;
                            var result = await Common.OpenFeaturesFromArcGISOnlinePortalAsync(webMapData[0].Key);
                            // A false result stops here, without storing the base map name,
                            // writing the file or navigating.
                            if (result == false)
                            {
                                IsBusy = false;
                                return;
                            }



                            AppPreFillData.BaseMapName = webMapData[0].Value;
                            if(result == true)
                            {
                                // Produces a line such as
                                // GroupId:g1,GroupName:Field,WebMapId:m1,WebMapName:Routes,Date:
                                // followed by the current local time, which is written to
                                // WebMapId.txt before navigating.
                                string activityDetails = "GroupId:"+ groupData[0].Key + ",GroupName:" + groupData[0].Value+ ",WebMapId:" + webMapData[0].Key + ",WebMapName:" + webMapData[0].Value+",Date:"+DateTime.Now;
                                await FileHelper.WriteFileAsync("WebMapId.txt", activityDetails);
                                IsBusy = false;
                                await Application.Current.MainPage.Navigation.PushAsync(new ZoneAndVehicleView());

                            }
                        }
                        
                    }
                    else
                    {
                        IsBusy = false;
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Select webmap before go"));
                    }

                }
                else
                {
                    IsBusy = false;
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Select group before go"));

                }
            }

            catch (Exception ex)
            {
                // Errors are only logged to App Center; unlike the missing-selection prompts, the
                // user sees no message.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsBusy = false;
            }

            IsBusy = false;
        }
        /// <summary>
        /// Loads the groups into AppSetting.GroupList and appends each name not already in the
        /// list, so repeated calls add no duplicates; it then hands the list to the group picker.
        /// </summary>
        internal async Task SetGroupItems()
        {
            try
            {
                IsBusy = true;
                AppSetting.GroupList = await Common.BindWebMapGroupId();
                if (AppSetting.GroupList.Count > 0)
                {
                    foreach (var row in AppSetting.GroupList)
                    {
                        if (!GroupItemSource.Contains(row.Value))
                        {
                            GroupItemSource.Add(row.Value);
                        }
                    }
                    groupPicker.Items = GroupItemSource;
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                System.Console.WriteLine(" Exception occurred  in " + ex);
                IsBusy = false;

            }
        }

        public async Task SetWebMapItemSourceAsync()
        {

            try
            {
                IsBusy = true;
                // Uses the picked group's name to find its key. If the placeholder is picked, no
                // group matches and the web map list is emptied entirely, placeholder included; a
                // selected index of -1 throws and is only logged.
                var group = GroupItemSource[groupPicker.SelectedIndex];
                var result = AppSetting.GroupList.Where(x => x.Value == group).ToList();

                if (result.Count > 0)
                {
                    // The list is rebuilt from the placeholder each time, so web maps from an
                    // earlier group do not remain.
                    WebMapItemSource.Clear();
                    WebMapItemSource.Add("Select Webmap");
                    AppSetting.WebMapList = await Common.BindWebMapIdList(result[0].Key);

                    if (AppSetting.WebMapList.Count > 0)
                    {
                        foreach (var item in AppSetting.WebMapList)
                        {
                            WebMapItemSource.Add(item.Value);

                        }

                        // When web maps were loaded, the picker is reset to the placeholder so
                        // that no web map from the old group stays selected.
                        webMapPicker.SelectedIndex = 0;
                        webMapPicker.SelectedItem = WebMapItemSource[webMapPicker.SelectedIndex];
                        webMapPicker.Items = WebMapItemSource;
                       

                    }
                }
                else
                {
                    WebMapItemSource.Clear();
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsBusy = false;
            }
        }
    }

}
