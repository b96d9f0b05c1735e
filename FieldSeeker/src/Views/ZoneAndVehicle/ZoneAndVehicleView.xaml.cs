#pragma warning disable CS0105
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using Esri.ArcGISRuntime.Mapping;

using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Storage;
using System;
using Esri.ArcGISRuntime.Data;
using Microsoft.AppCenter.Crashes;
using MauiPopup.Views;
using Microsoft.Maui.Controls;
using FieldSeekerMAUI.Helpers;
using Map = Esri.ArcGISRuntime.Mapping.Map;
#pragma warning restore CS0105
namespace FieldSeeker.Views.ZoneAndVehicle;

// The XAML build writes this attribute for ZoneAndVehicleView.xaml itself.
#if OTHER_CODEBASE_FORM
[global::Microsoft.Maui.Controls.Xaml.XamlFilePath("Views/ZoneAndVehicle/ZoneAndVehicleView.xaml")]
#endif
public partial class ZoneAndVehicleView : ContentPage
{
    private string Logintoken;

    private ZoneAndVehicleViewModel zoneAndVehicleViewModel { get; set; }
 
    public ZoneAndVehicleView()
	{
		InitializeComponent();
        BindingContext = zoneAndVehicleViewModel = new ZoneAndVehicleViewModel(zonePicker,vehiclePicker);
        FieldSeekerMAUI.Helpers.Common.DisableNavigationBar(this, true);
        FieldSeekerMAUI.Helpers.Common.DisableBackOption(this, false);
    }
    private async void ZonePicker_SelectionChanged(object sender, object e)
    {
        try
        {
            zoneAndVehicleViewModel.IsBusy = true;
            // The event argument, not the sender, carries the CollectionView.
            var s = e as CollectionView;
            // Get the selected item's value
            string selectedZone = s?.SelectedItem?.ToString();
            // The placeholder text is not a real zone.
            if (!string.IsNullOrEmpty(selectedZone) && selectedZone != "Select Zone")
            {
                zonePicker.SelectedIndex = zonePicker.Items.IndexOf(selectedZone);
                AppSetting.Zone = selectedZone;
                 if (AppSetting.IsOffline)
                {
                   // Online, the zone is only recorded; a stored map is loaded only offline.
                   await HandleOfflineMapSelectionAsync(selectedZone);
                }
                       
            }
        }
        catch (Exception ex)
        {
           

        }
        finally
        {
            // Runs even when loading fails, so the loader never stays on screen.
            zoneAndVehicleViewModel.IsBusy = false;
        }
    }
    private async Task HandleOfflineMapSelectionAsync(string selectedZone)
    {

        try
        {

            var loadedPackage = await Common.LoadOffline(selectedZone);
            // Set the offline map
            Map? mainMap = loadedPackage.Maps.FirstOrDefault();
            if (mainMap is null)
            {
                // A package with no map records nothing and leaves the vehicle picker as it was.
                return;
            }

            // The map must be loaded before its layers and tables are read.
            await mainMap.LoadAsync();

            WebMapModel.OfflineWebmap = mainMap;
            string mapname = selectedZone;

            WebMapModel.OfflineZone = mapname;

            AppSetting.OfflineMapArea = mapname;

            AppSetting.OfflinrCollectionBinding.ZoneName = selectedZone; ;

            // Stored as a preference so the choice outlives the session.
            Preferences.Set("defaultMap", selectedZone);
            
            // Must be set before the layer list is built below, which reads this splitter.
            AppSetting.LayerNameSplitter = Common.GetLayerNameSpliterCharacter(mainMap);
            AppSetting.TableNameSplitter = await Common.GetTableNameSpliterCharacter(mainMap);
            bool isdata = await Common.GetOfflineProductInventoryTablesData(mainMap);
            if (isdata)
            {
                zoneAndVehicleViewModel.BindProductInventoryTablesData();
            }

            //checking the offline ProductInventory table exist or not in the map
            await Common.GetOfflineWebMapTable(AppSetting.Layers.ProductInventory, WebMapModel.OfflineWebmap);

            vehiclePicker.IsEnabled = true;
            // This is not awaited, so the busy flag can clear before the layer list is filled.
            GetOfflineFeaturesLayerInfoList(mainMap);

            return;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            zonePicker.SelectedIndex = 0;
        }

    }

    private void VehiclePicker_SelectionChanged(object sender, object e)
    {
        zoneAndVehicleViewModel.IsBusy = true ;

        var s = e as CollectionView;
        // Get the selected item's value
        if (s.SelectedItem is not null)
        {
            vehiclePicker.SelectedIndex = vehiclePicker.Items.IndexOf(s.SelectedItem.ToString());
            AppSetting.SelectedVehicle = s.SelectedItem.ToString();
        }

        zoneAndVehicleViewModel.IsBusy = false;
    }


    public async void GetOfflineFeaturesLayerInfoList(Map WebMap)
    {
        try
        {
            if (WebMap is not null)
            {
                LayersInformation ObjLayesrInformation = null;
                List<Layer> OperationalLayers = WebMap.OperationalLayers.ToList();
                if (OperationalLayers is not null && OperationalLayers.Count > 0)
                {
                    // Operational layers are stored bottom-up; reversing lists them top layer
                    // first.
                    OperationalLayers.Reverse();
                    List<LayersInformation> ObjObjLayesrInformationList = new List<LayersInformation>();
                    foreach (Layer featureLayerlinq in OperationalLayers)
                    {
                        await featureLayerlinq.LoadAsync();
                        var layerfeature = featureLayerlinq.Item;

                        ObjLayesrInformation = new LayersInformation();


                        // 'N' means layer names have no splitter and are used whole; otherwise the
                        // part after the first splitter is kept, so splitter '_' turns "A_Trees"
                        // into "Trees"; a name without the splitter is used whole.
                        ObjLayesrInformation.LayerName = AppSetting.LayerNameSplitter == 'N' || !featureLayerlinq.Name.Contains(AppSetting.LayerNameSplitter) ? featureLayerlinq.Name.ToString().Trim() : featureLayerlinq.Name.ToString().Split(AppSetting.LayerNameSplitter)[1];
                        //record is already exist in the object list or not
                        var exist = ObjObjLayesrInformationList.Where(x => x.LayerName == ObjLayesrInformation.LayerName).ToList();
                        if (exist is not null && exist.Count == 0)
                            ObjObjLayesrInformationList.Add(ObjLayesrInformation);

                    }
                    //assigning the FeaturesLayer list to static object  
                    LayersInformation.LayesrInformationList = ObjObjLayesrInformationList;
                }


            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            
        }
    }
}
