/*
 * Opens an information form for a map feature the user picked, and writes treatment or dry-status
 * updates back to storm drain features. GetSearchGeometryAsync finds the entries of
 * AppSetting.FeatureGeometry that intersect a search geometry and lets the user choose one when
 * several match. SearchActivityResult picks the entry closest to a tapped point. Both then read
 * AppSetting.SearchInfo at that same index, so the two collections must be filled in the same
 * order; they copy the feature's attachments into memory streams and push a form page built from
 * its attributes. UpdateStormDrain checks product quantities, loads the storm drains by object id,
 * sets their status and date attributes, records treatments through
 * Common.InsertStormdrainTreatment, and then saves the edits to the feature service or the offline
 * geodatabase.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Constants;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.AddLocation;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using MauiPopup;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Plugin.Firebase.CloudMessaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace FieldSeeker.ViewModels
{
    public partial class WebmapViewModel : BaseViewModel
    {
        /// <summary>
        /// Being async void, callers cannot await this method or see its failures; every exception
        /// in the body is caught and sent to Crashes, and the user gets no message.
        /// </summary>
        private async void GetSearchGeometryAsync(Geometry geoFirst, string layerName, string featureGeom)
        {
            try
            {
                System.Collections.Generic.List<string> test = new System.Collections.Generic.List<string>() { "CHekc", "check" };

                test.ToString();
                Dictionary<string, object> selectedDictionary;
                bool isGpsFieldFound = false;

                int searchResultCount = 0;
                System.Collections.Generic.List<int> searchResultCountList = new System.Collections.Generic.List<int>();

                // Collects the position of every stored geometry that intersects geoFirst, with
                // searchResultCount as the running index. For example, four geometries where only
                // the second and fourth intersect give the list [1, 3]. If nothing intersects, the
                // method ends without opening a page.
                foreach (var item in AppSetting.FeatureGeometry)
                {
                    if (GeometryEngine.Intersects(item, geoFirst))
                    {
                        isGpsFieldFound = true;
                        searchResultCountList.Add(searchResultCount);
                    }
                    searchResultCount++;
                }

                if (isGpsFieldFound)
                {
                    // With several hits, the options are named after the first SearchInfo entry's
                    // FeaturesType: the bare name, then name_1, name_2 and so on. For example,
                    // three hits of type "Trap" give "Trap", "Trap_1" and "Trap_2". The position
                    // of each option matches its position in searchResultCountList.
                    if (searchResultCountList.Count > 1)
                    {
                        var tempInfo = AppSetting.SearchInfo[0];
                        var firstTable = tempInfo.SelectedArcGISFeature.FeatureTable;
                        string layerName2 = tempInfo.FeaturesType;
                        int count = 0;
                        var allOptions = new System.Collections.Generic.List<string>();
                        while (count != searchResultCountList.Count)
                        {
                            var textlayername = "";
                            if (count == 0)
                            {
                                textlayername = layerName2;
                            }
                            else
                            {
                                textlayername = layerName2 + "_" + count.ToString();
                            }
                            allOptions.Add(textlayername);

                            count++;
                        }

                        // "Ok" is the cancel button of the sheet. Choosing it, or dismissing the
                        // sheet so that the result is null or empty, returns without opening a
                        // form.
                        string selectedaction = await CurrentPage.Instance
                                    .DisplayActionSheet("Select", "Ok", null, allOptions.ToArray());

                        if (selectedaction == "Ok" || string.IsNullOrEmpty(selectedaction))
                        {
                            return;
                        }

                        // '/' is the character just before '0', so this test accepts a final digit
                        // from '0' to '9'. A digit is taken as the option's position and mapped to
                        // a SearchInfo index. For example, "Trap_2" gives 2 and then
                        // searchResultCountList[2]. The unsuffixed first option falls to the else
                        // branch and uses the first hit.
                        var variable = selectedaction[selectedaction.Length - 1];

                        if (variable > '/' && variable <= '9')
                        {
                            int.TryParse(variable.ToString(), out searchResultCount);
                            searchResultCount = searchResultCountList[searchResultCount];
                        }
                        else
                        {
                            searchResultCount = searchResultCountList[0];
                        }
                    }
                    else
                    {
                        searchResultCount = searchResultCountList[0];
                    }

                    // searchResultCount now holds a SearchInfo index. It reads the right entry
                    // only while SearchInfo stays aligned with FeatureGeometry.
                    var data = AppSetting.SearchInfo[searchResultCount];

                    #region "Second API Method"
                    await Task.Delay(500);

                    // The selected feature's table is stored in shared AppSetting state before it
                    // is checked. When that table is null, the shared value stays null and no page
                    // opens.
                    AppSetting.searchFeatureTable = null;
                    AppSetting.searchFeatureTable = data.SelectedFeature.FeatureTable;

                    if (data.SelectedFeature.FeatureTable == null)
                    {
                        return;
                    }

                    var servicefeature = data.SelectedArcGISFeature;

                    // Result blocks until the attachment list has loaded. The list is then walked
                    // on the calling thread.
                    var attachmentResultAsync = servicefeature.GetAttachmentsAsync();

                    Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();

                    foreach (var info in attachmentResultAsync.Result)
                    {
                        // Only attachments whose content type contains one of these substrings are
                        // loaded. Contains is case-sensitive, which is why both "application/pdf"
                        // and "application/PDF" are listed.
                        if (info.ContentType.Contains("image/") || info.ContentType.Contains("application/octet-stream")
                          || info.ContentType.Contains("application/msword")
                          || info.ContentType.Contains("application/pdf") || info.ContentType.Contains("application/PDF")
                          || info.ContentType.Contains("application/vnd.ms-excel") || info.ContentType.Contains("text/") || info.ContentType.Contains("video/mp4")
                          || info.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
                          || info.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                        {
                            // The using block disposes of the attachment's source stream once it
                            // has been copied. Only the copy is kept.
                            using (var s = await info.GetDataAsync())
                            {
                                // Attachment names are the dictionary keys. When two attachments
                                // share a name, only the first one is kept.
                                if (!ObjImageStreamDictionaryLis.ContainsKey(info.Name))
                                {
                                    // The data is copied into a new MemoryStream that stays
                                    // open for the form.
                                    ObjImageStreamDictionaryLis.Add(info.Name, await Common.CopyToMemoryStream(s));
                                }
                            }
                        }
                    }

                    var table = servicefeature.FeatureTable;

                    // Copies the feature's attributes into a new dictionary, then adds the extra
                    // keys the form reads. Add throws if an attribute already has one of these
                    // names; the catch below then reports the error and no page opens.
                    selectedDictionary = new Dictionary<string, object>(servicefeature.Attributes);
                    selectedDictionary.Add("FeatureGeometry", servicefeature.Geometry);
                    selectedDictionary.Add("SelectedFeatureLayer", data.SelectedFeatureLayer);
                    selectedDictionary.Add("ImageMemoryStreamList", ObjImageStreamDictionaryLis);
                    selectedDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString());
                    // The form opens in Information mode as a polygon location and receives the
                    // attributes, geometry, layer and attachment streams in one dictionary.
                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(selectedDictionary, NewLocationType.PolygonLocation));
                    #endregion

                }
            }
            catch (Exception ex)
            {
                // Any failure in the selection, the attachment loading or the navigation is
                // reported to App Center, and the method ends quietly.
                Crashes.TrackError(ex);
            }

        }

        /// <summary>
        /// Picks the stored geometry nearest to the tapped point and opens the form for its
        /// SearchInfo entry. Only the distance loop catches exceptions here; failures later in the
        /// method leave this async void method.
        /// </summary>
        private async void SearchActivityResult(MapPoint geom, string layer, string featureGeom)
        {
            Dictionary<string, object> selectedDictionary;
            System.Collections.Generic.List<double> distanceList = new System.Collections.Generic.List<double>();
            foreach (var item in AppSetting.FeatureGeometry)
            {
                try
                {
                    // A geometry that NearestCoordinate cannot handle is logged to the console and
                    // adds no distance to the list.
                    ProximityResult proximityResult = GeometryEngine.NearestCoordinate(item, geom);
                    distanceList.Add(proximityResult.Distance);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.ToString());
                }
            }
            double minVal = 1;
            bool isFound = false;
            int count2 = 0;
            if (featureGeom == "Point")
            {
                minVal = 5;
            }
            else if (featureGeom == "Line")
            {
                minVal = 5;
            }
            else
            {
                minVal = 5;
            }
            System.Collections.Generic.List<int> featureCountList = new System.Collections.Generic.List<int>();
            // Starting from int.MaxValue means any finite distance replaces it. The strict < keeps
            // the first of equal distances. For example, distances [12.5, 3.0, 3.0] give
            // nearestIndex 1.
            minVal = int.MaxValue;
            int nearestIndex = -1;
            foreach (var item in distanceList)
            {
                if (item < minVal)
                {
                    minVal = item;
                    nearestIndex = count2;
                    isFound = true;
                }
                count2++;
            }

            // isFound stays false only when distanceList is empty, and then nothing opens.
            if (isFound)
            {
                if (featureCountList.Count > 1)
                {
                    var tempInfo = AppSetting.SearchInfo[0];
                    var table = tempInfo.SelectedArcGISFeature.FeatureTable;
                    string layerName = tempInfo.FeaturesType;
                    int count = 0;
                    var allOptions = new System.Collections.Generic.List<string>();
                    while (count != featureCountList.Count)
                    {
                        var textlayername = "";
                        if (count == 0)
                        {
                            textlayername = layer;
                        }
                        else
                        {
                            textlayername = layer + "_" + count.ToString();
                        }
                        allOptions.Add(textlayername);

                        count++;
                    }
                }
                else
                {
                    count2 = nearestIndex + 1;
                }

                var textlayer = AppSetting.SearchLayerName;
                // count2 was set to nearestIndex + 1, so this reads the nearest entry. For example,
                // nearest at index 2 gives count2 = 3 and SearchInfo[2].
                var data = AppSetting.SearchInfo[count2 - 1];

                #region "Second API Method"
                await Task.Delay(500);

                // As in GetSearchGeometryAsync, the shared search table is replaced by this
                // feature's table. A null table ends the method before any page opens.
                AppSetting.searchFeatureTable = null;
                AppSetting.searchFeatureTable = data.SelectedFeature.FeatureTable;

                if (data.SelectedFeature.FeatureTable == null)
                {
                    return;
                }

                var servicefeature = data.SelectedArcGISFeature;

                var attachmentResultAsync = servicefeature.GetAttachmentsAsync();

                Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();

                // Uses the same content-type filter and the same first-name-wins rule as
                // GetSearchGeometryAsync.
                foreach (var info in attachmentResultAsync.Result)
                {
                    if (info.ContentType.Contains("image/") || info.ContentType.Contains("application/octet-stream")
                      || info.ContentType.Contains("application/msword")
                      || info.ContentType.Contains("application/pdf") || info.ContentType.Contains("application/PDF")
                      || info.ContentType.Contains("application/vnd.ms-excel") || info.ContentType.Contains("text/") || info.ContentType.Contains("video/mp4")
                      || info.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
                      || info.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                    {
                        using (var s = await info.GetDataAsync())
                        {
                            if (!ObjImageStreamDictionaryLis.ContainsKey(info.Name))
                            {
                                ObjImageStreamDictionaryLis.Add(info.Name, await Common.CopyToMemoryStream(s));
                            }
                        }
                    }
                }

                // Builds the same keys as the polygon form, plus "Layer" set to the caller's layer
                // argument.
                selectedDictionary = new Dictionary<string, object>(servicefeature.Attributes);
                selectedDictionary.Add("FeatureGeometry", servicefeature.Geometry);
                selectedDictionary.Add("SelectedFeatureLayer", data.SelectedFeatureLayer);
                selectedDictionary.Add("ImageMemoryStreamList", ObjImageStreamDictionaryLis);
                selectedDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString());
                selectedDictionary.Add("Layer", layer);
                // The flag becomes true only when the layer's popup definition allows neither edit
                // nor delete. It stays false when SelectedFeatureL is null.
                var nonfieldseaker = false;
                if (data.SelectedFeatureL != null)
                {
                    var deleteIsEnabled = data.SelectedFeatureL.PopupDefinition.AllowDelete;
                    var isEditIsEnabled = data.SelectedFeatureL.PopupDefinition.AllowEdit;
                    if (!deleteIsEnabled && !isEditIsEnabled)
                    {
                        nonfieldseaker = true;
                    }
                }
                // Opens the non-FieldSeeker location page, passing that flag along with the
                // attribute dictionary.
                await Application.Current.MainPage.Navigation.PushAsync(new AddNewNonFieldseekerLocation(selectedDictionary, nonfieldseaker));
                #endregion
            }
        }

        /// <summary>
        /// Returns false when a quantity check fails, a treatment insert fails, an online edit
        /// reports errors, or an exception is caught. An empty ObjectId means the ids come from the
        /// passed object's CommaSeperatedObjectId.
        /// </summary>
        public async Task<bool> UpdateStormDrain(ActivityStromDrainInformation objActivityStromDrainInformation, bool isSingleStormDrain = true, string ObjectId = "", bool isCreatedGPS = false)
        {
            bool success = true;
            if (Compositetype)
            {
                if (!string.IsNullOrEmpty(FieldQuantity))
                {
                    if (AvailableFirstProductQuantity < Convert.ToDouble(FieldQuantity))
                    {
                        await Application.Current.MainPage.DisplayAlert("Info!", "Sufficient quantity is not available." + "Avialable quantity is: " + AvailableFirstProductQuantity.ToString(), "OK");
                        return false;
                    }
                }
                if (!string.IsNullOrEmpty(FieldQuantitySecondProduct))
                {
                    if (AvailableSecondProductQuantity < Convert.ToDouble(FieldQuantitySecondProduct))
                    {
                        await Application.Current.MainPage.DisplayAlert("Info!", "Sufficient quantity is not available." + "Avialable quantity is: " + AvailableSecondProductQuantity.ToString(), "OK");
                        return false;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(FieldQuantity))
                {
                    if (Quantity < Convert.ToDouble(FieldQuantity))
                    {
                        await Application.Current.MainPage.DisplayAlert("Info!", "Sufficient quantity is not available." + "Avialable quantity is: " + Quantity.ToString(), "OK");
                        return false;
                    }
                }
            }
            // The loader text changes only for treatments, but the busy indicator is turned on for
            // every update.
            if (objActivityStromDrainInformation.Symbology == "Treatment")
            {
                LoaderLabelText = "Treatment is being added.";
            }
            IsBusy = true;
            System.Threading.Thread.Sleep(100);
            string GlobalId = string.Empty;
            System.Collections.Generic.List<ArcGISFeature> stormDrainList = new System.Collections.Generic.List<ArcGISFeature>();
            try
            {
                // A trailing comma is appended to the id list. The empty last token it creates is
                // dropped by the long.TryParse filter in the where clause. For example, "12, 15"
                // becomes "12, 15," and then the clause "<ObjectId field> IN(12,15)".
                if (ObjectId == "")
                {
                    ObjectId = objActivityStromDrainInformation.CommaSeperatedObjectId;
                }
                ObjectId += ",";

                ActivityStromDrainInformation StormDrainData;
                // StormDrainData supplies ProductDuration for the next treatment date. It is the
                // first entry of the shared list when that list exists, and otherwise the passed
                // object.
                if (ActivityStromDrainInformation.ActivityStromDrainInformationList != null)
                {
                    StormDrainData = ActivityStromDrainInformation.ActivityStromDrainInformationList[0];
                }
                else
                {
                    StormDrainData = objActivityStromDrainInformation;
                }


                var LayerName = AppSetting.Layers.StormDrain;
                ServiceFeatureTable ObjServiceFeatureTable = null;
                QueryParameters queryParams = new QueryParameters()
                {
                    WhereClause = AppSetting.Field.ObjectId + " IN(" + string.Join(",", ObjectId.Split(',').Select(id => id.Trim()).Where(id => long.TryParse(id, out _))) + ")",
                    ReturnGeometry = false
                };
                System.Collections.Generic.List<Feature> features = new System.Collections.Generic.List<Feature>();

                // The layer is fetched in both modes, but only the online path uses it, for
                // selection and for saving.
                FeatureLayer _featureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.StormDrain, WebMapModel.Webmap);

                // Offline, features come from the local geodatabase query. Online,
                // SelectionMode.New replaces any earlier selection on the layer with these drains
                // before the selected features are read back.
                if (AppSetting.IsOffline == true)
                {
                    features = await Common.GetFeatureData(queryParams, LayerName);
                }
                else
                {
                    // query select geometry
                    await _featureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                    FeatureQueryResult queryResult = await _featureLayer.GetSelectedFeaturesAsync();

                    // select features from offline
                    features = queryResult.ToList<Feature>();
                }
                // When selectAllStromDrainFromMap is set, count numbers the features 0, 1, 2 and
                // so on; otherwise it stays 0. It is passed to InsertStormdrainTreatment. After
                // the loop it holds the last index, or -1 when no feature matched.
                var count = -1;
                foreach (Feature f in features)
                {
                    var FeaturesInfo = (ArcGISFeature)f;
                    if (AppSetting.selectAllStromDrainFromMap)
                    {
                        count++;
                    }
                    else
                    {
                        count = 0;
                    }

                    // Loads the full attribute set before GlobalId is read. After the loop,
                    // GlobalId holds the last feature's value.
                    await FeaturesInfo.LoadAsync();
                    GlobalId = FeaturesInfo.Attributes[AppSetting.Field.GlobalId].ToString();

                    // The form flag is cleared on the first feature. Only that feature goes
                    // through this branch, and the rest of the batch falls to the isCreatedGPS
                    // test.
                    if (Common.IsTreatedFromStormDrainForm)
                    {
                        Common.IsTreatedFromStormDrainForm = false;
                        if (objActivityStromDrainInformation.Symbology == "Treatment")
                        {
                            // The next treatment falls ProductDuration days from now, stored in
                            // UTC. For example, a duration of 30 on the first of a month gives the
                            // 31st. The status, symbology and last-action fields all become
                            // "Treated".
                            var nextDate = DateTime.Now.AddDays(StormDrainData.ProductDuration).ToUniversalTime();
                            var createDate = DateTime.Now.ToUniversalTime();
                            FeaturesInfo.Attributes[AppSetting.Field.NextTreatmentDate] = nextDate;
                            FeaturesInfo.Attributes[AppSetting.Field.LastTreatDate] = createDate;
                            FeaturesInfo.Attributes[AppSetting.Field.LastStatus] = "Treated";
                            FeaturesInfo.Attributes[AppSetting.Field.SymbologyCamel] = "Treated";
                            FeaturesInfo.Attributes[AppSetting.Field.LastAction] = "Treated";
                        }
                    }
                    else if (!isCreatedGPS)
                    {
                        if (objActivityStromDrainInformation.Symbology == "Treatment")
                        {
                            var nextDate = DateTime.Now.AddDays(StormDrainData.ProductDuration).ToUniversalTime();
                            var createDate = DateTime.Now.ToUniversalTime();
                            FeaturesInfo.Attributes[AppSetting.Field.NextTreatmentDate] = nextDate;
                            FeaturesInfo.Attributes[AppSetting.Field.LastTreatDate] = createDate;
                            FeaturesInfo.Attributes[AppSetting.Field.LastStatus] = "Treated";
                            FeaturesInfo.Attributes[AppSetting.Field.SymbologyCamel] = "Treated";
                            FeaturesInfo.Attributes[AppSetting.Field.LastAction] = "Treated";
                        }
                        else if (objActivityStromDrainInformation.Symbology == "Dry")
                        {
                            // The Dry interval comes from a custom "Dry" entry in SDCustomretreat
                            // when present, and otherwise from SDTreatInterval. A "skip" entry
                            // also falls back to SDTreatInterval. int.Parse throws on any other
                            // non-numeric text, and the outer catch then returns false.
                            string treatInterval;
                            if (AppSetting.SDCustomretreat.ContainsKey(objActivityStromDrainInformation.Symbology))
                            {
                                treatInterval = AppSetting.SDCustomretreat[objActivityStromDrainInformation.Symbology];
                            }
                            else
                            {
                                treatInterval = AppSetting.SDTreatInterval.ToString();
                            }
                            if (treatInterval == "skip")
                            {
                                treatInterval = AppSetting.SDTreatInterval.ToString();
                            }
                            var nextDate = DateTime.Now.AddDays(int.Parse(treatInterval));
                            FeaturesInfo.Attributes[AppSetting.Field.NextTreatmentDate] = nextDate;
                            FeaturesInfo.Attributes[AppSetting.Field.LastStatus] = "Dry";
                            FeaturesInfo.Attributes[AppSetting.Field.SymbologyCamel] = "Dry";
                            FeaturesInfo.Attributes[AppSetting.Field.LastAction] = "Dry";

                            // if offline db
                            if (AppSetting.IsOffline)
                            {
                                // LastTreatDate is copied from the creation-date field named by
                                // the table's edit-fields info. The table is cast to the
                                // geodatabase type offline and to the service type online; without
                                // edit-fields info the date is left unchanged.
                                if (((GeodatabaseFeatureTable)FeaturesInfo.FeatureTable).LayerInfo.EditFieldsInfo != null)
                                {
                                    FeaturesInfo.Attributes[AppSetting.Field.LastTreatDate] = FeaturesInfo.Attributes[((GeodatabaseFeatureTable)FeaturesInfo.FeatureTable).LayerInfo.EditFieldsInfo.CreationDateField];
                                }
                            }
                            else
                            {
                                if (((ServiceFeatureTable)FeaturesInfo.FeatureTable).LayerInfo.EditFieldsInfo != null)
                                {
                                    FeaturesInfo.Attributes[AppSetting.Field.LastTreatDate] = FeaturesInfo.Attributes[((ServiceFeatureTable)FeaturesInfo.FeatureTable).LayerInfo.EditFieldsInfo.CreationDateField];
                                }
                            }
                        }
                    }
                    stormDrainList.Add(FeaturesInfo);
                    // For a single non-dry drain, the feature's geometry is stored on the first
                    // shared list entry, but only if that entry has no geometry yet.
                    if (isSingleStormDrain)
                    {
                        if (objActivityStromDrainInformation.Symbology.ToLower() != "dry" && ActivityStromDrainInformation.ActivityStromDrainInformationList != null && ActivityStromDrainInformation.ActivityStromDrainInformationList[0].FeatureGeometry == null)
                        {
                            ActivityStromDrainInformation.ActivityStromDrainInformationList[0].FeatureGeometry = FeaturesInfo.Geometry;
                        }
                    }

                    // new feature that will insert into inspection and treatment tables 
                    if (objActivityStromDrainInformation.Symbology.ToLower() == "treatment")
                    {
                        if (BottomMenuType == FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.RecordActivityStromDrain.ToString())
                        {
                            // On record activity action, we must call the insertion here within same loop, otherwise
                            // in Offline mode, the earm number will always update with the last ObjectId from the batch set.
                            // We will still call insertiontreat again after the loop to cover the other flows
                            success &= await Common.InsertStormdrainTreatment(GlobalId, true, count);
                        }
                    }
                } // ./ for loop

                // perform save operation
                if (objActivityStromDrainInformation.Symbology.ToLower() == "treatment")
                {
                    // Every other menu inserts the treatment once, after the loop, with the last
                    // GlobalId and the final count. This assignment overwrites success.
                    if (BottomMenuType != FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.RecordActivityStromDrain.ToString())
                    {
                        success = await Common.InsertStormdrainTreatment(GlobalId, isSingleStormDrain, count);
                    }
                }

                if (success)
                {
                    LoaderLabelText = "Storm drain is being updated.";
                    IsBusy = true;
                    // Thread.Sleep blocks the calling thread for 100 ms after the busy state is
                    // set.
                    System.Threading.Thread.Sleep(100);
                    // if online mode
                    if (AppSetting.IsOffline == false)
                    {
                        // UpdateFeaturesAsync stages the changes in the service table, and
                        // ApplyEditsAsync sends them to the service. The first edit result with
                        // errors sets success to false and stops the loop.
                        ObjServiceFeatureTable = (ServiceFeatureTable)_featureLayer.FeatureTable;
                        await ObjServiceFeatureTable.UpdateFeaturesAsync(stormDrainList);

                        var result = await ObjServiceFeatureTable.ApplyEditsAsync();

                        foreach (var editResult in result)
                        {
                            // if edit failed. stop update and throw the exception
                            if (editResult.CompletedWithErrors)
                            {
                                success = false;
                                break;
                            }
                            else
                            {
                                GlobalId = editResult.GlobalId;

                                // The dry test reads the first drain in the list, so one check
                                // decides whether every successful edit result triggers an
                                // automatic inspection.
                                if (stormDrainList[0].Attributes.ContainsKey(AppSetting.Field.SymbologyCamel) && stormDrainList[0].Attributes[AppSetting.Field.SymbologyCamel].ToString().ToLower() == "dry")
                                {
                                    await StormDrainAutoInspection(GlobalId, true, objActivityStromDrainInformation.Symbology);
                                }
                                success = true;
                            }
                        }
                    }
                    else // offline mode,
                    {
                        var tbl = await Common.GetGeoDatabaseTableName(LayerName, AppSetting.OfflineMapArea);
                        // Offline, each queried feature is matched by GlobalId to its entry in
                        // stormDrainList and saved to its own geodatabase table. A dry batch also
                        // starts an automatic inspection that receives the feature's geometry.
                        foreach (Feature f in features)
                        {
                            var FeaturesInfo = (ArcGISFeature)f;
                            try
                            {
                                GeodatabaseFeatureTable tbl2 = (GeodatabaseFeatureTable)FeaturesInfo.FeatureTable;

                                foreach (var sditem in stormDrainList)
                                {
                                    try
                                    {
                                        if (Equals(sditem.Attributes[AppSetting.Field.GlobalId], FeaturesInfo.Attributes[AppSetting.Field.GlobalId]))
                                        {
                                            await tbl2.UpdateFeatureAsync(sditem);
                                            if (stormDrainList[0].Attributes.ContainsKey(AppSetting.Field.SymbologyCamel) && stormDrainList[0].Attributes[AppSetting.Field.SymbologyCamel].ToString().ToLower() == "dry")
                                            {
                                                GlobalId = sditem.Attributes[AppSetting.Field.GlobalId].ToString();
                                                var geometery = FeaturesInfo.Geometry;
                                                await StormDrainAutoInspection(GlobalId, true, objActivityStromDrainInformation.Symbology, geometery);
                                            }
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed offline save is reported and the loop moves to
                                        // the next drain. success is not changed, so the method
                                        // can still return true.
                                        Crashes.TrackError(ex);
                                        var objectid = sditem.Attributes[AppSetting.Field.ObjectId].ToString();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {

                                Crashes.TrackError(ex);
                            }
                        } // ./ foreach
                    } // ./ if offline mode
                }
            }
            catch (Exception ex)
            {
                // Any other failure is reported to App Center, shown to the user as a message, and
                // returned as false.
                Crashes.TrackError(ex);
                success = false;
                Common.DisplayExceptionMessage(ex.Message);
            }
            return success;
        }
    }
}
