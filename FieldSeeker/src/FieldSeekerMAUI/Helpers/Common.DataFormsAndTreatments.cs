using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.ViewModels;
using FieldSeeker.Models;
using FieldSeeker.Controls;
using FieldSeeker.Views;
using FieldSeeker.Helpers;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using Microsoft.Maui.Devices.Sensors;
using AppCenterCS = Microsoft.AppCenter.Crashes.Crashes;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
#if __ANDROID__
using FieldSeekerMAUI.Platforms.Android;
using FieldSeekerMAUI.Platforms.Android.DependencyServices;
using Android.Content;
using DrawerLayout = AndroidX.DrawerLayout.Widget.DrawerLayout;
#elif __IOS__
using Foundation;
using UIKit;
#endif


namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        public static void EnableDataFormControls(StackLayout ObjStackLayout, bool IsEnable = true)
        {
            try
            {
                if (ObjStackLayout != null)
                {
                    foreach (var item in ObjStackLayout.Children)
                    {
                        string currentControl = item.GetType().Name;
                        //Client Side DataFormControl
                        if (currentControl is "CustomEntryField")
                        {
                            var entryFieldControl = item as CustomEntryField;

                            //enable control if allow edits and not required
                            if (entryFieldControl.ClassId is not null)
                            {
                                if (entryFieldControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    entryFieldControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    entryFieldControl.isEnabled = false;
                                }
                            }
                        }
                        else if (currentControl is "CustomEditor")
                        {
                            var editorControl = item as CustomEditor;

                            //enable control if allow edits and not required
                            if (editorControl.ClassId is not null)
                            {
                                if (editorControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    editorControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    editorControl.isEnabled = false;
                                }
                            }
                        }
                        else if (currentControl is "CustomPicker")
                        {
                            var customPickerControl = item as CustomPicker;

                            //enable control if allow edits and not required
                            if (customPickerControl.ClassId is not null)
                            {
                                if (customPickerControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    customPickerControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    customPickerControl.isEnabled = false;
                                }
                            }
                        }
                        else if (currentControl is "CustomDatePick")
                        {
                            var customDatePickControl = item as CustomDatePick;

                            //enable control if allow edits and not required
                            if (customDatePickControl.ClassId is not null)
                            {
                                if (customDatePickControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    customDatePickControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    customDatePickControl.isEnabled = false;
                                }
                            }
                        }
                        else if (currentControl is "CustomTimePick")
                        {
                            var customTimePickControl = item as CustomTimePick;

                            //enable control if allow edits and not required
                            if (customTimePickControl.ClassId is not null)
                            {
                                if (customTimePickControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    customTimePickControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    customTimePickControl.isEnabled = false;
                                }
                            }
                        }
                        //Side level Controls
                        else if (currentControl is "StackLayout")
                        {
                            var stackLayoutControl = item as StackLayout;
                            if (stackLayoutControl is not null)
                            {
                                stackLayoutControl.IsEnabled = IsEnable;
                                // Recursive call to reset all data form control.
                                EnableDataFormControls(stackLayoutControl, IsEnable);
                            }
                        }
                        //Common Control
                        else if (currentControl is "CustomDateTimePicker")
                        {
                            var customDateTimePickerControl = item as CustomDateTimePicker;

                            //enable control if allow edits and not required
                            if (customDateTimePickerControl.ClassId is not null)
                            {
                                if (customDateTimePickerControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    customDateTimePickerControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    customDateTimePickerControl.isEnabled = false;
                                }

                            }
                        }
                        else if (currentControl is "Button")
                        {
                            var buttonControl = item as Button;
                            if (buttonControl.ClassId == "CountBtn")
                            {
                                buttonControl.IsEnabled = true;
                            }
                            else
                            {
                                buttonControl.IsEnabled = IsEnable;
                            }
                        }
                        else if (currentControl is "Image")
                        {
                            var buttonControl = item as Image;
                            buttonControl.IsEnabled = IsEnable;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterCS.TrackError(ex);
            }
        }
        public static void EnableSiteVisitDataFormControls(StackLayout ObjStackLayout, bool IsEnable = true)
        {
            try
            {
                if (ObjStackLayout != null)
                {
                    foreach (var item in ObjStackLayout.Children)
                    {
                        //Site Visit Data Form Control
                        string currentControl = item.GetType().Name;
                        //Client Side DataFormControl
                        if (currentControl is "CustomEntryField")
                        {
                            var entryFieldControl = item as CustomEntryField;

                            //enable control if allow edits and not required
                            if (entryFieldControl.ClassId is not null)
                            {
                                if (entryFieldControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    entryFieldControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    entryFieldControl.isEnabled = false;
                                }
                            }
                        }
                        else if (currentControl is "CustomEditor")
                        {
                            var editorControl = item as CustomEditor;

                            //enable control if allow edits and not required
                            if (editorControl.ClassId is not null)
                            {
                                if (editorControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    editorControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    editorControl.isEnabled = false;
                                }
                            }
                        }
                        else if (currentControl is "CustomPicker")
                        {
                            var customPickerControl = item as CustomPicker;

                            //enable control if allow edits and not required
                            if (customPickerControl.ClassId is not null)
                            {
                                if (customPickerControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    customPickerControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    customPickerControl.isEnabled = false;
                                }
                            }
                        }
                        //Common Control
                        else if (currentControl is "CustomDateTimePicker")
                        {
                            var customDateTimePickerControl = item as CustomDateTimePicker;

                            //enable control if allow edits and not required
                            if (customDateTimePickerControl.ClassId is not null)
                            {
                                if (customDateTimePickerControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    customDateTimePickerControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    customDateTimePickerControl.isEnabled = false;
                                }

                            }
                        }
                        //Site Visit Data Form Control
                        else if (currentControl is "CustomDatePick")
                        {
                            var customDatePickControl = item as CustomDatePick;

                            //enable control if allow edits and not required
                            if (customDatePickControl.ClassId is not null)
                            {
                                if (customDatePickControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    customDatePickControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    customDatePickControl.isEnabled = false;
                                }
                            }
                        }
                        //Site Visit Data Form Control
                        else if (currentControl is "CustomTimePick")
                        {
                            var customTimePickControl = item as CustomTimePick;

                            //enable control if allow edits and not required
                            if (customTimePickControl.ClassId is not null)
                            {
                                if (customTimePickControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                                {
                                    customTimePickControl.isEnabled = IsEnable;
                                }
                                else
                                {
                                    customTimePickControl.isEnabled = false;
                                }
                            }
                        }
                        //Site Visit Data Form Control
                        else if (currentControl is "StackLayout")
                        {
                            var stackLayoutControl = item as StackLayout;
                            if (stackLayoutControl is not null)
                            {
                                stackLayoutControl.IsEnabled = IsEnable;
                                // Recursive call to reset all data form control.
                                EnableSiteVisitDataFormControls(stackLayoutControl, IsEnable);
                            }
                        }
                        else if (currentControl is "Button")
                        {
                            var buttonControl = item as Button;
                            if (buttonControl.ClassId == "CountBtn")
                            {
                                buttonControl.IsEnabled = true;
                            }
                            else
                            {
                                buttonControl.IsEnabled = IsEnable;
                            }
                        }
                        else if (currentControl is "Image")
                        {
                            var buttonControl = item as Image;
                            buttonControl.IsEnabled = IsEnable;
                        }
                        else if (currentControl is "MultiOption")
                        {
                            var multioptionControl = item as MultiOption;
                            //enable control if allow edits and not required
                            if (multioptionControl.ClassId.Split("-")[2].ToLower() == "True".ToLower())
                            {
                                multioptionControl.IsEnabled = IsEnable;
                                multioptionControl.IsMultioptionListEnabled = IsEnable;
                            }
                            else
                            {
                                multioptionControl.IsEnabled = false;
                                multioptionControl.IsMultioptionListEnabled = false;
                            }
                        }
                        else if (currentControl is "BoolValueControl")
                        {
                            var boolvalueControl = item as BoolValueControl;

                            //enable control if allow edits and not required
                            if (boolvalueControl.ClassId.Split("-")[3].ToLower() == "True".ToLower())
                            {
                                boolvalueControl.DisableControl = false;
                            }
                            else
                            {
                                boolvalueControl.DisableControl = true;
                            }
                            AddOrUpdateControl(boolvalueControl);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterCS.TrackError(ex);
            }
        }
        public static async Task<bool> UpdateProductInventoryDetails(string globalID, int count = 0)
        {
            bool success = false;
            try
            {
                foreach (ActivityStromDrainInformation item in ActivityStromDrainInformation.ActivityStromDrainInformationList)
                {

                    //Set available Qty for temp For calculate starting balanace and Ending balance
                    var tempAvailableQty = item.AvailableQty - (count * (double)Convert.ToDecimal(item.Quantity));
                    QueryParameters queryParams = new QueryParameters();
                    queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + item.ProductOBJECTID.ToString();
                    queryParams.ReturnGeometry = false;

                    List<Feature> ProductInventoryFeatures = new List<Feature>();
                    //Attributes for the transaction insert
                    Dictionary<string, object> attributes = new Dictionary<string, object>();
                    if (AppSetting.IsOffline)
                    {
                        var geoDatabase = await GetGeoDatabaseTableName(AppSetting.Layers.ProductInventory, AppSetting.OfflineMapArea);
                        //Updates the product Qty
                        var data = await geoDatabase.QueryFeaturesAsync(queryParams);
                        ProductInventoryFeatures = data.ToList();
                        foreach (var ProductInventoryFeature in ProductInventoryFeatures)
                        {
                            //Update the Product Qty
                            var FeaturesInfo = (ArcGISFeature)ProductInventoryFeature;
                            await FeaturesInfo.LoadAsync();
                            if (!string.IsNullOrEmpty(item.Quantity))
                            {
                                //Get the tempStartingBalance and tempEndingBalance for this selected Quantity value use for trasaction tables 
                                tempStartingBalance = (double)Convert.ToDecimal(tempAvailableQty);
                                tempEndingBalance = (double)(Convert.ToDecimal(tempAvailableQty) - Convert.ToDecimal(item.Quantity));
                                WebmapViewModel.Quantity = (double)(Convert.ToDecimal(tempAvailableQty) - Convert.ToDecimal(item.Quantity));
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = (double)(Convert.ToDecimal(tempAvailableQty) - Convert.ToDecimal(item.Quantity));
                            }
                            try
                            {
                                await geoDatabase.UpdateFeatureAsync(FeaturesInfo);
                                //Add Attributes for Trasaction Insert
                                attributes.Add(AppSetting.Field.STARTINGBALANCE, tempStartingBalance);
                                attributes.Add(AppSetting.Field.ENDINGBALANCE, tempEndingBalance);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.ToString());
                                return false;
                            }

                            success = true;
                        }
                    }
                    else
                    {
                        var ProductInventoryFeatureTable = await GetWebMapTable(AppSetting.Layers.ProductInventory);
                        var ProductInventoryFeatureTables = await GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions);
                        //Updates the product Qty
                        var data = await ProductInventoryFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                        ProductInventoryFeatures = data.ToList();
                        foreach (var ProductInventoryFeature in ProductInventoryFeatures)
                        {
                            //Update the Product Qty
                            var FeaturesInfo = (ArcGISFeature)ProductInventoryFeature;
                            await FeaturesInfo.LoadAsync();
                            if (!string.IsNullOrEmpty(item.Quantity))
                            {
                                //Get the tempStartingBalance and tempEndingBalance for this selected Quantity value use for trasaction tables 
                                tempStartingBalance = (double)Convert.ToDecimal(tempAvailableQty);
                                tempEndingBalance = (double)(Convert.ToDecimal(tempAvailableQty) - Convert.ToDecimal(item.Quantity));
                                WebmapViewModel.Quantity = (double)(Convert.ToDecimal(tempAvailableQty) - Convert.ToDecimal(item.Quantity));
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = (double)(Convert.ToDecimal(tempAvailableQty) - Convert.ToDecimal(item.Quantity));

                            }
                            await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                        }

                        IReadOnlyList<EditResult> editResults = await ProductInventoryFeatureTable.ApplyEditsAsync();
                        foreach (EditResult editResult in editResults)
                        {

                            if (editResult.CompletedWithErrors)
                            {
                                return false;

                            }
                            else
                            {

                                if (ProductInventoryFeatureTables.Fields.Where(x => x.Name == "STARTINGBALANCE").Count() > 0)
                                {
                                    //Add Attributes for Trasaction Insert
                                    attributes.Add(AppSetting.Field.STARTINGBALANCE, tempStartingBalance);
                                }
                                if (ProductInventoryFeatureTables.Fields.Where(x => x.Name == "ENDINGBALANCE").Count() > 0)
                                {
                                    attributes.Add(AppSetting.Field.ENDINGBALANCE, tempEndingBalance);
                                }
                                success = true;

                            }
                        }
                    }

                    //Insert record into product inventory transaction table.
                    var ProductInventoryFeaturesLast = ProductInventoryFeatures!.FirstOrDefault();
                    attributes.Add(AppSetting.Field.TreatId, globalID);
                    attributes.Add(AppSetting.Field.PRODUCT, ProductInventoryFeaturesLast?.Attributes[AppSetting.Field.PRODUCT]!);
                    attributes.Add(AppSetting.Field.QTY, item.Quantity);
                    attributes.Add(AppSetting.Field.QTYUNIT, ProductInventoryFeaturesLast?.Attributes[AppSetting.Field.QTYUNIT]!);

                    success = await InsertTransaction(attributes, globalID);
                    //Set Total Applied Products Qty
                    AppSetting.TotalUsedProduct = AppSetting.TotalUsedProduct + (Convert.ToDouble(item.Quantity) * WebmapViewModel.countStormDrains);
                }

            }
            catch (Exception ex)
            {
                AppCenterCS.TrackError(ex);
                return success;
            }
            return success;
        }
        public static async Task<bool> InsertStormDrainTtreatmentArea(string globalId)
        {
            bool IsInsert = false;
            try
            {
                var data = ActivityStromDrainInformation.ActivityStromDrainInformationList[0];
                var trapId = globalId;
                var Geom = data.FeatureGeometry;
                Dictionary<string, object> Attributes = new Dictionary<string, object>();
                Attributes.Add(AppSetting.Field.TreatId, new Guid(trapId));
                var today = DateTime.UtcNow;
                Attributes.Add(AppSetting.Field.TREATDATE, today);
                Attributes.Add(AppSetting.Field.TYPE, "StormDrain");
                //According to network is Offline or not
                if (AppSetting.IsOffline)//If offline Insert the licdata to geodatabase
                {
                    var geoDatabase = await GetGeoDatabaseTableName(AppSetting.Layers.TreatmentArea, AppSetting.OfflineMapArea);
                    var Insertstatus = await InsertFeatureData(Attributes, Geom, geoDatabase.TableName);
                    if (Insertstatus)
                    {
                        IsInsert = true;
                    }
                    else
                    {
                        IsInsert = false;
                    }
                }
                else
                {
                    //Inset data on map server only if Online 
                    var GetfeatureTable = await GetServiceFeatureTableByName(AppSetting.Layers.TreatmentArea, WebMapModel.Webmap);
                    var feature = (ArcGISFeature)GetfeatureTable.CreateFeature(Attributes, Geom);
                    await GetfeatureTable.AddFeatureAsync(feature);
                    //To Show edits in map server
                    IReadOnlyList<EditResult> editResults = await GetfeatureTable.ApplyEditsAsync();
                    foreach (EditResult editResult in editResults)
                    {
                        if (editResult.CompletedWithErrors)
                        {
                            return IsInsert;
                        }
                        else
                        {
                            IsInsert = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterCS.TrackError(ex);
                IsInsert = false;
                DisplayExceptionMessage(ex.Message);
                return IsInsert;
            }
            return IsInsert;
        }
        public static string GetLayerNameFromFeatureLayer(FeatureLayer ObjFeatureLayer, Esri.ArcGISRuntime.Mapping.Map ObjMap)
        {
            ObjMap = LoadWebmap();
            string returnTableName = string.Empty;
            if (ObjFeatureLayer != null)
            {
                try
                {
                    if (ObjFeatureLayer != null)
                    {
                        ObjFeatureLayer.LoadAsync();
                        returnTableName = ObjFeatureLayer.FeatureTable.TableName.ToString();
                    }
                }
                catch (Exception ex)
                {
                    AppCenterCS.TrackError(ex);
                    return returnTableName;
                }
            }
            return returnTableName;
        }
        public static async Task ShowDirection(Geometry FeaturesGeometry)
        {
            try
            {
                var FeaturesCenters = FeaturesGeometry.Extent.GetCenter();
                FeaturesGeometry = GeometryEngine.Project(FeaturesCenters, SpatialReferences.Wgs84);
                if (FeaturesGeometry != null)
                {
                    var FeaturesExtents = FeaturesGeometry.Extent.GetCenter();
                    var DestinationAddress = FeaturesExtents.Y.ToString() + "," + FeaturesExtents.X.ToString();
                    var DestinationGeocodeLoc = new Microsoft.Maui.Devices.Sensors.Location(FeaturesExtents.Y, FeaturesExtents.X);


                    var CurrentLocation = (MapPoint)GeometryEngine.Project(new MapPoint(CurrentXLat, CurrentYLon, WebMapModel.Webmap.SpatialReference), SpatialReferences.Wgs84);
                    string locationString = CurrentLocation.Y.ToString() + "," + CurrentLocation.X.ToString();
                    await MapNavigation(locationString, DestinationGeocodeLoc, DestinationAddress);
                }
            }
            catch (Exception ex)
            {
                AppCenterCS.TrackError(ex);
            }
        }
        public static async Task MapNavigation(string SourceLocation, Microsoft.Maui.Devices.Sensors.Location DestinationLocation, string name, string Directionsmode = null)
        {
            var options = new MapLaunchOptions
            {
                Name = name,
                NavigationMode = Microsoft.Maui.ApplicationModel.NavigationMode.Driving
            };

            try
            {
                await MapExtensions.TryOpenAsync(Microsoft.Maui.ApplicationModel.Map.Default, DestinationLocation, options);
            }
            catch (Exception ex) { AppCenterCS.TrackError(ex); }
        }
        public static double unitConversion(string value, string productUnitType)
        {
            double skipped = 0;
            switch (productUnitType.ToLower())
            {
                case "ml":
                    skipped = (Convert.ToDouble(value) * 1000);
                    break;
                case "liter":
                    skipped = Convert.ToDouble(value) / 1000;
                    break;
                case "fl oz":
                    skipped = Convert.ToDouble(value) * 128;
                    break;

                case "gal":
                    skipped = Convert.ToDouble(value) / 128;
                    break;
                default:
                    break;
            }
            return skipped;
        }
        /// <summary>
        /// This Method use for Get Trac Log Distance 
        /// </summary>
        /// <param name="geometry"> Geometry</param>
        /// <returns>track log distance</returns>
        public static double GetTrackLogDistance(Geometry geometry)
        {
            double dist = 0.0;
            try
            {
                dist = GeometryEngine.LengthGeodetic(geometry) * 100;
            }
            catch (Exception ex)
            {
                AppCenterCS.TrackError(ex);
            }
            return dist;
        }
        /// <summary>
        /// This Method use for Set Edit Qty in Control according to Unit Type Of Prodcut
        /// </summary>
        /// <param name="productUnitType">Product Unit Type</param>
        /// <returns>1-Means Edit Control Not Editable</returns>
        public static int CheckProductUnitType(string productUnitType)
        {
            switch (productUnitType.ToLower())
            {
                case "briquet":
                    return 1;
                case "each":
                    return 1;
                case "packet":
                    return 1;
                case "pouch":
                    return 1;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Check and refresh the device token
        /// </summary>
        public static void GetDeviceToken()
        {
            FirebaseToken deviceToken = new FirebaseToken();
            deviceToken.CheckAndRefreshTokenAsync();
        }
        /// <summary>
        /// Deregister the device token
        /// </summary>
        public static void DeleteDeviceToken()
        {
            FirebaseToken deviceToken = new FirebaseToken();
            deviceToken.DeregisterDeviceAsync();
        }
        /// <summary>
        /// This method use for save site visit Treatment Area
        /// </summary>
        /// <param name="attributes">Attributes including the feature geometry</param>
        /// <param name="LayerName">Layer name</param>
        /// <returns>True if the treatment area was saved</returns>
        public static async Task<bool> SaveSVTreatmentArea(Dictionary<string, object> attributes, string LayerName = null)
        {
            bool success = false;
            try
            {
                var Geom = attributes["FeatureGeometry"] as Geometry;
                //Remove Geometry extra attribute from Dictonary  
                attributes.Remove("FeatureGeometry");
                if (attributes.ContainsKey(AppSetting.Field.TYPE))
                {
                    attributes[AppSetting.Field.TYPE] = "TreatmentPolygon";
                }
                else
                {
                    attributes.Add(AppSetting.Field.TYPE, "TreatmentPolygon");
                }
                //According to network is Offline or not
                if (AppSetting.IsOffline)
                {
                    success = await InsertFeatureData(attributes, Geom, LayerName);
                }
                else
                {
                    //Inset data on map server only if Online 
                    var GetfeatureTable = await GetServiceFeatureTableByName(LayerName, WebMapModel.Webmap);
                    var feature = (ArcGISFeature)GetfeatureTable.CreateFeature(attributes, Geom);
                    await GetfeatureTable.AddFeatureAsync(feature);
                    //To Show edits in map server
                    IReadOnlyList<EditResult> editResults = await GetfeatureTable.ApplyEditsAsync();
                    foreach (EditResult editResult in editResults)
                    {
                        if (editResult.CompletedWithErrors)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterCS.TrackError(ex);
                return success;
            }
            return success;
        }
    }
}
