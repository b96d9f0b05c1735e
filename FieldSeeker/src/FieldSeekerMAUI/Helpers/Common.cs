using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI.Controls;
using FieldSeeker.Controls;
using FieldSeeker.ViewModels;
using ICSharpCode.SharpZipLib.Zip;
using FieldSeeker.Models;
using FieldSeeker.Helpers;
using System.Linq;
using System.Net.Http.Json;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;

#if ANDROID
using Android.OS;
using Android.App;
using Android.Net;
using Android.Net.Wifi;
using FieldSeekerMAUI.Platforms.Android;
#endif

using Newtonsoft.Json;
using MauiPopup;
using Microsoft.Maui.ApplicationModel;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Platform;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        public static int SelectedLayerMTabItemIndex { get; set; }
        public static int SelectedSearchMTabItemIndex { get; set; }
        public static Basemap BaseMapItem { get; set; }
        public static string EnterpriseArcGISOnlineUrl { get; set; }
        public static string EnterpriseAppClientId { get; set; }
        public static string EnterpriseAppClientSecret { get; set; }
        public static string EnterpriseOAuthRedirectUrl { get; set; }
        public static string EnterpriseAccessTokenUrl { get; set; }
        public static double CurrentXLat { get; set; }
        public static double CurrentYLon { get; set; }
        public static MobileMapPackage OfflineMapPackage { get; set; }
        public static bool IsToRefreshReviewTodaysWork { get; set; }
        public static bool IsRecordDeleted { get; set; }
        public static async Task<bool> GetLayerExistenceByName(string LayerName, Map? ObjMap = null)
        {
            try
            {
                ObjMap = LoadWebmap();
                if (ObjMap == null)
                {
                    ObjMap = WebMapModel.Webmap;
                }
                if (ObjMap != null)
                {
                    List<Layer> ObjLayerList = AppSetting.LayerNameSplitter == 'N' ? ObjMap.OperationalLayers.ToList().Where(x => x.Name.Trim().ToString().ToLower() == LayerName.ToLower()).ToList() :
                                               ObjMap.OperationalLayers.ToList().Where(x => x.Name.Contains(AppSetting.LayerNameSplitter) && x.Name.Split(AppSetting.LayerNameSplitter)[1].Trim().ToLower() == LayerName.ToLower()).ToList();

                    if (ObjLayerList == null || ObjLayerList.Count == 0)
                    {
                        if (LayersInformation.LoadedTableList != null && LayersInformation.LoadedTableList.Count > 0)
                        {
                            List<ServiceFeatureTable> logLoadedTableList = AppSetting.LayerNameSplitter == 'N' ? LayersInformation.LoadedTableList.Where(x => x.TableName.Trim().ToString().ToLower() == LayerName.ToLower()).ToList()
                                                                                                                : LayersInformation.LoadedTableList.Where(x => x.TableName.Split(AppSetting.LayerNameSplitter)[1].Trim().ToLower() == LayerName.ToLower()).ToList();
                            if (logLoadedTableList != null && logLoadedTableList.Count > 0)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            ObjLayerList = ObjMap.OperationalLayers.ToList();
                        }
                    }
                    else
                    {
                        return true;
                    }

                    foreach (var layer in ObjLayerList)
                    {


                        await layer.LoadAsync();
                        ServiceFeatureTable Table = null;
                        GeodatabaseFeatureTable OfflineTable = null;
                        if (AppSetting.IsOffline)
                        {
                            OfflineTable = ((GeodatabaseFeatureTable)((FeatureLayer)layer).FeatureTable);
                            if (AppSetting.LayerNameSplitter == 'N' ? OfflineTable.TableName.ToLower() == LayerName.ToLower() :
                                                  OfflineTable.TableName.Split(AppSetting.LayerNameSplitter)[1].Trim().ToLower() == LayerName.ToLower())
                            {
                                return true;
                            }
                        }
                        else
                        {
                            Table = ((ServiceFeatureTable)((FeatureLayer)layer).FeatureTable);
                            if (AppSetting.LayerNameSplitter == 'N' ? Table.TableName.ToLower() == LayerName.ToLower() :
                                                Table.TableName.Split(AppSetting.LayerNameSplitter)[1].Trim().ToLower() == LayerName.ToLower())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return false;
        }
        public static async Task<bool> InsertStormdrainTreatment(string GlobalId, bool isSingleStormDrain = true, int count = 1)
        {
            bool IsTreatementInsert = false;
            try
            {


                FieldSeeker.Models.ActivityStromDrainInformation StormDrainData = FieldSeeker.Models.ActivityStromDrainInformation.ActivityStromDrainInformationList[0];

                //get attributes
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                if (FieldSeeker.Models.ActivityStromDrainInformation.Attributes != null && FieldSeeker.Models.ActivityStromDrainInformation.Attributes.Count > 0)
                {
                    attributes = FieldSeeker.Models.ActivityStromDrainInformation.Attributes;
                }

                if (!attributes.Keys.Contains(AppSetting.Field.PRODUCT))
                    attributes.Add(AppSetting.Field.PRODUCT, StormDrainData.Product);
                else
                {
                    attributes.Remove(AppSetting.Field.PRODUCT);
                    attributes.Add(AppSetting.Field.PRODUCT, StormDrainData.Product);
                }

                if (!attributes.Keys.Contains(AppSetting.Field.QTY))
                    attributes.Add(AppSetting.Field.QTY, Convert.ToDouble(StormDrainData.Quantity));
                else
                {
                    attributes.Remove(AppSetting.Field.QTY);
                    attributes.Add(AppSetting.Field.QTY, Convert.ToDouble(StormDrainData.Quantity));
                }

                if (!attributes.Keys.Contains(AppSetting.Field.AREAUNIT))
                    attributes.Add(AppSetting.Field.AREAUNIT, StormDrainData.AreaUnit);
                else
                {
                    attributes.Remove(AppSetting.Field.AREAUNIT);
                    attributes.Add(AppSetting.Field.AREAUNIT, StormDrainData.AreaUnit);
                }

                if (!attributes.Keys.Contains(AppSetting.Field.QTYUNIT))
                    attributes.Add(AppSetting.Field.QTYUNIT, StormDrainData.QtyUnit);
                else
                {
                    attributes.Remove(AppSetting.Field.QTYUNIT);
                    attributes.Add(AppSetting.Field.QTYUNIT, StormDrainData.QtyUnit);
                }
                if (!attributes.Keys.Contains(AppSetting.Field.TreatAreaInUpperCase))
                    attributes.Add(AppSetting.Field.TreatAreaInUpperCase, StormDrainData.FeetTreated);
                else
                {
                    attributes.Remove(AppSetting.Field.TreatAreaInUpperCase);
                    attributes.Add(AppSetting.Field.TreatAreaInUpperCase, StormDrainData.FeetTreated);
                }

                if (AppSetting.AreaUnit == "acre")
                {
                    if (!attributes.Keys.Contains(AppSetting.Field.TreatAcresInUpperCase))
                        attributes.Add(AppSetting.Field.TreatAcresInUpperCase, StormDrainData.FeetTreated);
                    else
                    {
                        attributes.Remove(AppSetting.Field.TreatAcresInUpperCase);
                        attributes.Add(AppSetting.Field.TreatAcresInUpperCase, StormDrainData.FeetTreated);
                    }
                }
                else
                {
                    double treatedAcres = Math.Round((StormDrainData.FeetTreated * 2.2957e-005), 6);

                    List<MeasurementConversions> conversions = await MeasurementConversions.GetAllConversions();
                    if (conversions != null && conversions.Count != 0)
                    {
                        if (StormDrainData.AreaFrom != null)
                        {
                            MeasurementConversions measurementConversion = conversions.First(x => x.To.ToLower().Contains("acre") && x.From == StormDrainData.AreaFrom);

                            treatedAcres = Math.Round(StormDrainData.FeetTreated * Convert.ToDouble(measurementConversion.MultiPlier), 6);
                        }
                    }
                    if (!attributes.Keys.Contains(AppSetting.Field.TreatAcresInUpperCase))
                        attributes.Add(AppSetting.Field.TreatAcresInUpperCase, treatedAcres);
                    else
                    {
                        attributes.Remove(AppSetting.Field.TreatAcresInUpperCase);
                        attributes.Add(AppSetting.Field.TreatAcresInUpperCase, treatedAcres);
                    }
                }


                if (!attributes.Keys.Contains(AppSetting.Field.StartDateTimeKey))
                    attributes.Add(AppSetting.Field.StartDateTimeKey, DateTime.UtcNow);
                else
                    attributes[AppSetting.Field.StartDateTimeKey] = DateTime.UtcNow;

                if (!attributes.Keys.Contains(AppSetting.Field.ENDDATETIME))
                    attributes.Add(AppSetting.Field.ENDDATETIME, DateTime.UtcNow);
                else
                    attributes[AppSetting.Field.ENDDATETIME] = DateTime.UtcNow;


                if (!attributes.Keys.Contains(AppSetting.Field.SDID))
                    attributes.Add(AppSetting.Field.SDID, new Guid(GlobalId));
                else
                {
                    attributes.Remove(AppSetting.Field.SDID);
                    attributes.Add(AppSetting.Field.SDID, new Guid(GlobalId));
                }

                if (!attributes.Keys.Contains(AppSetting.Field.FieldTech))
                    attributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);


                if (!attributes.Keys.Contains(AppSetting.Field.Zone))
                {
                    string CurrentZone = GetCurrentZoneSpatial(StormDrainData.FeatureGeometry);
                    if (CurrentZone.Length > 25)
                    {
                        CurrentZone = CurrentZone.Substring(0, 25);
                    }
                    attributes.Add(AppSetting.Field.Zone, CurrentZone);
                }
                if (!attributes.Keys.Contains(AppSetting.Field.Zone2))
                    attributes.Add(AppSetting.Field.Zone2, GetCurrentZone2Spatial(StormDrainData.FeatureGeometry));

                if (!attributes.Keys.Contains(AppSetting.Field.INVLOC))
                    attributes.Add(AppSetting.Field.INVLOC, AppSetting.VehicleName);


                if (AppSetting.IsOffline)
                {
                    var treatmentFeatureGeometry = isSingleStormDrain ? StormDrainData.FeatureGeometry : StormDrainData.FeatureGeometry.Extent.GetCenter();

                    if (!await InsertFeatureData(attributes, treatmentFeatureGeometry, AppSetting.Layers.Treatment))
                    {
                        IsTreatementInsert = false;
                    }
                    else
                    {
                        if (StormDrainData.StromDrainType == "TreatmentGroup")
                        {
                            bool isAvailablePesticide = true;
                            var tempGlobalId = AppSetting.GlobalID;
                            if (StormDrainData.Symbology != "Dry")
                            {
                                isAvailablePesticide = await UpdateProductInventoryDetails(AppSetting.GlobalID, count);
                            }

                            if (isAvailablePesticide)
                                IsTreatementInsert = await InsertStormDrainTtreatmentArea(tempGlobalId);
                        }
                        else
                        {
                            if (StormDrainData.Symbology != "Dry")
                            {
                                await UpdateProductInventoryDetails(AppSetting.GlobalID, count);
                            }

                            IsTreatementInsert = true;
                        }
                    }
                }
                else
                {
                    var ServiceFeatureTable = await GetServiceFeatureTableByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
                    await ServiceFeatureTable.LoadAsync();

                    var treatmentFeatureGeometry = isSingleStormDrain ? StormDrainData.FeatureGeometry : StormDrainData.FeatureGeometry.Extent.GetCenter();

                    // Create a new feature and add the attribute and point values.
                    Esri.ArcGISRuntime.Data.ArcGISFeature Feature = (Esri.ArcGISRuntime.Data.ArcGISFeature)ServiceFeatureTable.CreateFeature(attributes, treatmentFeatureGeometry);

                    await ServiceFeatureTable.AddFeatureAsync(Feature);
                    // Update the source layer's data to send the edits to the service.
                    var results = await ServiceFeatureTable.ApplyEditsAsync();
                    foreach (var result in results)
                    {
                        if (result.CompletedWithErrors)
                        {
                            IsTreatementInsert = false;
                        }
                        else
                        {
                            if (StormDrainData.StromDrainType == "TreatmentGroup")
                            {
                                IsTreatementInsert = await InsertStormDrainTtreatmentArea(result.GlobalId);
                                if (IsTreatementInsert && StormDrainData.Symbology != "Dry")
                                {
                                    await UpdateProductInventoryDetails(result.GlobalId, count);
                                }
                            }
                            else
                            {
                                if (StormDrainData.Symbology != "Dry")
                                {
                                    await UpdateProductInventoryDetails(result.GlobalId, count);
                                }
                                IsTreatementInsert = true;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
                DisplayExceptionMessage(ex.Message);
                IsTreatementInsert = false;
            }
            return IsTreatementInsert;
        }


        public static string getBetween(string strSource, string strStart, string strEnd)
        {
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start = strSource.IndexOf(strStart, 0) + strStart.Length;
                int End = strSource.IndexOf(strEnd, Start);
                DateTime parsedDate;
                if (DateTime.TryParse(strSource.Substring(Start, End - Start).Trim(), out parsedDate))
                {
                    DateTime utc = parsedDate;
                    return utc.ToLocalTime().ToString();
                }
            }

            return "";
        }


        public static void EnableDataFormControls1(StackLayout ObjStackLayout, bool IsEnable = true)
        {
            try
            {
                if (ObjStackLayout != null)
                {
                    foreach (var Ktrl in ObjStackLayout.Children)
                    {
                        if (Ktrl.GetType().Name == "CustomEntryField")
                        {
                            CustomEntryField KTRL = (CustomEntryField)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = Ktrl.IsEnabled;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "CustomEditor")
                        {
                            CustomEditor KTRL = (CustomEditor)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = Ktrl.IsEnabled;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "CustomPicker")
                        {
                            CustomPicker KTRL = (CustomPicker)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = Ktrl.IsEnabled;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "CustomDatePick")
                        {
                            CustomDatePick KTRL = (CustomDatePick)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = Ktrl.IsEnabled;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "CustomTimePick")
                        {
                            CustomTimePick KTRL = (CustomTimePick)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = Ktrl.IsEnabled;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "StackLayout")
                        {
                            var ChildStackLayout = Ktrl as StackLayout;
                            if (ChildStackLayout?.ClassId?.Split('-')[0] == "NEXTACTIONDATESCHEDULED")
                            {
                                ChildStackLayout.IsEnabled = IsEnable;
                            }
                            if (ChildStackLayout != null)
                            {
                                ChildStackLayout.IsEnabled = IsEnable;
                                EnableDataFormControls1(ChildStackLayout, IsEnable);
                            }

                        }
                        else if (Ktrl.GetType().Name == "Button")
                        {
                            Button KTRL = (Button)Ktrl;
                            if (KTRL.ClassId == "CountBtn")
                            {
                                KTRL.IsEnabled = true;
                            }
                            else
                            {
                                KTRL.IsEnabled = Ktrl.IsEnabled;
                            }
                        }
                        else if (Ktrl.GetType().Name == "Image")
                        {
                            Image KTRL = (Image)Ktrl;
                            if (KTRL.ClassId == "CaptureImg")
                            {
                                KTRL.IsEnabled = Ktrl.IsEnabled;
                            }
                            else
                            {
                                KTRL.IsEnabled = Ktrl.IsEnabled;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        public static void EnableSiteVisitDataFormControls1(StackLayout ObjStackLayout, bool IsEnable = true)
        {
            try
            {
                if (ObjStackLayout != null)
                {
                    foreach (var Ktrl in ObjStackLayout.Children)
                    {
                        if (Ktrl.GetType().Name == "CustomEntryField")
                        {
                            CustomEntryField KTRL = (CustomEntryField)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = Ktrl.IsEnabled;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "CustomEditor")
                        {
                            CustomEditor KTRL = (CustomEditor)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = Ktrl.IsEnabled;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "CustomPicker")
                        {
                            CustomPicker KTRL = (CustomPicker)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = Ktrl.IsEnabled;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "CustomDateTimePicker")
                        {
                            CustomDateTimePicker KTRL = (CustomDateTimePicker)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = IsEnable;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "CustomDatePick")
                        {
                            CustomDatePick KTRL = (CustomDatePick)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = Ktrl.IsEnabled;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "CustomTimePick")
                        {
                            CustomTimePick KTRL = (CustomTimePick)Ktrl;
                            if (KTRL.ClassId != null)
                            {
                                if (KTRL.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                                {
                                    KTRL.isEnabled = Ktrl.IsEnabled;
                                }
                                else
                                {
                                    KTRL.isEnabled = false;
                                }
                            }
                        }
                        else if (Ktrl.GetType().Name == "StackLayout")
                        {
                            var ChildStackLayout = Ktrl as StackLayout;
                            if (ChildStackLayout?.ClassId?.Split('-')[0] == "NEXTACTIONDATESCHEDULED")
                            {
                                ChildStackLayout.IsEnabled = IsEnable;
                            }
                            if (ChildStackLayout != null)
                            {
                                ChildStackLayout.IsEnabled = IsEnable;
                                EnableSiteVisitDataFormControls1(ChildStackLayout, IsEnable);
                            }

                        }
                        else if (Ktrl.GetType().Name == "Button")
                        {
                            Button KTRL = (Button)Ktrl;
                            if (KTRL.ClassId == "CountBtn")
                            {
                                KTRL.IsEnabled = true;
                            }
                            else
                            {
                                KTRL.IsEnabled = Ktrl.IsEnabled;
                            }
                        }
                        else if (Ktrl.GetType().Name == "Image")
                        {
                            Image KTRL = (Image)Ktrl;
                            if (KTRL.ClassId == "CaptureImg")
                            {
                                KTRL.IsEnabled = Ktrl.IsEnabled;
                            }
                            else
                            {
                                KTRL.IsEnabled = Ktrl.IsEnabled;
                            }
                        }
                        else if (Ktrl.GetType().Name == "MultiOption")
                        {
                            var ListRecord = (MultiOption)Ktrl;
                            if (ListRecord.ClassId.Split('-')[2].ToLower() == "True".ToLower())
                            {
                                ListRecord.IsEnabled = true;
                                ListRecord.IsMultioptionListEnabled = true;
                            }
                            else
                            {
                                ListRecord.IsEnabled = false;
                                ListRecord.IsMultioptionListEnabled = false;
                            }
                        }
                        else if (Ktrl.GetType().Name == "BoolValueControl")
                        {
                            var ListRecord = (BoolValueControl)Ktrl;
                            if (ListRecord.ClassId.Split('-')[3].ToLower() == "True".ToLower())
                            {
                                ListRecord.DisableControl = false;
                            }
                            else
                            {
                                ListRecord.DisableControl = true;
                            }

                            AddOrUpdateControl(ListRecord);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

    }
}
