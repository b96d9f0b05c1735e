/*
 * Deletes a mosquito inspection together with the records linked to it, and adds photos from the
 * gallery or the camera to the page's image collections. DeleteInformation asks for confirmation,
 * marks the view model busy, and then works from children to parents. It removes treatments with
 * their inventory transactions, samples with their container-relate and detail rows,
 * habitat-relate rows, container-relate rows and finally the inspection itself. Every step picks
 * local geodatabase tables when AppSetting.IsOffline is set and service tables otherwise. The two
 * photo methods read the chosen image into a MemoryStream, file it under a generated name in the
 * shared image dictionaries, and copy those dictionaries into ObjAttributesValueDictionary.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.Runtime.Versioning;
using FieldSeeker.Models;

namespace FieldSeeker.Views.RecordActvity;
public partial class SiteVisitMosquitoInspection : ContentPage
{
    /// <summary>
    /// Does nothing while the view model is busy. Child rows are removed before the rows they point
    /// to, and every online step stops the method on the first failed edit. Because of that, the
    /// inspection is deleted only if all earlier online steps succeeded. Rows already removed by
    /// earlier steps stay removed when a later step fails. Being async void, it handles its own
    /// exceptions in the catch at the end.
    /// </summary>
    public async void DeleteInformation()
    {
        if (!recordActivityViewModel.IsBusy)
        {
            // Clears the message left by a previous run, so an abort shows only this run's text.
            AlertMessage = "";
            try
            {
                // DisplayAlert returns true only for the "Delete" button; "Cancel" leaves every
                // table untouched and the page open.
                if (await DisplayAlert("Info!", "Are you sure you want to delete feature?", "Delete", "Cancel"))
                {
                    // Every exit path below clears this flag again: each early return, the catch
                    // block and the normal end.
                    recordActivityViewModel.IsBusy = true;
                    #region deleteInspection
                    // Used only for the final online inspection query; result is shared by the
                    // habitat, container and inspection queries.
                    QueryParameters query = new();
                    FeatureQueryResult result = null;
                    ServiceFeatureTable treatmentTable = null;
                    GeodatabaseFeatureTable treatmentGeoTable = null;
                    GeodatabaseFeatureTable transactionGeoTable = null;
                    ServiceFeatureTable transactionTable = null;
                    // Only one pair of tables is loaded, and the other pair stays null, so every
                    // later branch must test the same IsOffline flag.
                    if (AppSetting.IsOffline)
                    {
                        treatmentGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.Treatment, AppSetting.OfflineMapArea);
                        transactionGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventoryTransactions, AppSetting.OfflineMapArea);
                    }
                    else
                    {
                        treatmentTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
                        transactionTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions, null);
                    }
                    #region deleteTreatment
                    // Query Value in TreatmentTable
                    QueryParameters treatSamQP = new QueryParameters();
                    // Parsing through Guid normalises the stored GlobalId and throws
                    // FormatException, handled by the catch, if it is not a GUID. For a GlobalId
                    // of a1b2c3d4-0000-0000-0000-000000000001 this yields INSP_ID-field =
                    // UPPER('{a1b2c3d4-0000-0000-0000-000000000001}'). The same QueryParameters
                    // object is reused for the sample query before its clause is rewritten.
                    treatSamQP.WhereClause = AppSetting.Field.INSP_ID + " = UPPER('{" + new Guid(ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString()!) + "}')";
                    FeatureQueryResult FetchFeatureQueryResult = null;
                    IReadOnlyList<EditResult> TreatmentEditResult = null;
                    if (AppSetting.IsOffline)
                    {
                        // Offline queries pass no QueryFeatureFields argument; online queries load
                        // all fields.
                        FetchFeatureQueryResult = await treatmentGeoTable.QueryFeaturesAsync(treatSamQP);
                    }
                    else
                    {
                        FetchFeatureQueryResult = await treatmentTable.QueryFeaturesAsync(treatSamQP, QueryFeatureFields.LoadAll);
                    }
                    // Materialised once so the same list can be looped over and then passed whole
                    // to DeleteFeaturesAsync.
                    List<Feature> treatSamFeatures = FetchFeatureQueryResult.ToList();
                    if (treatSamFeatures.Any())
                    {
                        foreach (Feature treatmentItem in treatSamFeatures)
                        {
                            //query form transaction table for the same treatment id
                            QueryParameters transactionQp = new QueryParameters();
                            // Transactions are matched by their TreatId field against this
                            // treatment's GlobalId, in the same braced, upper-cased form.
                            transactionQp.WhereClause = AppSetting.Field.TreatId + " = UPPER('{" + new Guid(treatmentItem.Attributes[AppSetting.Field.GlobalId].ToString()!) + "}')";
                            FeatureQueryResult TransactionQueryResult;
                            if (AppSetting.IsOffline)
                            {
                                TransactionQueryResult = await transactionGeoTable.QueryFeaturesAsync(transactionQp);
                                // Offline deletes change only the local geodatabase; no
                                // ApplyEditsAsync is called on this path.
                                await transactionGeoTable.DeleteFeaturesAsync(TransactionQueryResult);
                            }
                            else
                            {
                                TransactionQueryResult = await transactionTable.QueryFeaturesAsync(transactionQp, QueryFeatureFields.LoadAll);
                                await transactionTable.DeleteFeaturesAsync(TransactionQueryResult);
                                // Online edits are pushed once per treatment. An error ends the
                                // whole method, and transactions of treatments handled earlier in
                                // the loop are already deleted.
                                IReadOnlyList<EditResult> TransactionEditResult = await transactionTable.ApplyEditsAsync();
                                foreach (var item in TransactionEditResult)
                                {
                                    if (item.CompletedWithErrors)
                                    {
                                        AlertMessage = ("Feature not deleted successfully.").ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        recordActivityViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
                            // A copy of the treatment's attributes is handed to
                            // Common.AddInventoryProduct. A false result aborts before any
                            // treatment row is deleted.
                            var attr = new Dictionary<string, object>(treatmentItem.Attributes);
                            var result1 = await Common.AddInventoryProduct(attr, null);
                            if (!result1)
                            {
                                AlertMessage = ("Feature not deleted successfully.").ToString();
                                await DisplayAlert("Info!", AlertMessage, "OK");
                                recordActivityViewModel.IsBusy = false;
                                return;
                            }
                        }
                        //delete features from service table : Treatment
                        if (AppSetting.IsOffline)
                        {
                            // Treatments are removed only after all their transactions were
                            // handled in the loop above.
                            await treatmentGeoTable.DeleteFeaturesAsync(treatSamFeatures);
                        }
                        else
                        {
                            await treatmentTable.DeleteFeaturesAsync(treatSamFeatures);
                            // TreatmentEditResult is reused below for the sample, habitat and
                            // container tables.
                            TreatmentEditResult = await treatmentTable.ApplyEditsAsync();
                            foreach (var item in TreatmentEditResult)
                            {
                                if (item.CompletedWithErrors)
                                {
                                    AlertMessage = ("Feature not deleted successfully.").ToString();
                                    await DisplayAlert("Info!", AlertMessage, "OK");
                                    recordActivityViewModel.IsBusy = false;
                                    return;
                                }
                            }
                        }
                    }
                    #endregion
                    #region deleteSample

                    // Query Value in SampleTable
                    ServiceFeatureTable sampleTable = null;
                    GeodatabaseFeatureTable sampleGeoTable = null;
                    if (AppSetting.IsOffline)
                    {
                        sampleGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.InspectionSample, AppSetting.OfflineMapArea);
                        // treatSamQP still holds the INSP_ID clause, so samples are matched by the
                        // same inspection id as treatments.
                        FetchFeatureQueryResult = await sampleGeoTable.QueryFeaturesAsync(treatSamQP);
                    }
                    else
                    {
                        sampleTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.InspectionSample, WebMapModel.Webmap);
                        FetchFeatureQueryResult = await sampleTable.QueryFeaturesAsync(treatSamQP, QueryFeatureFields.LoadAll);
                    }
                    // treatSamFeatures now holds samples instead of treatments.
                    treatSamFeatures = FetchFeatureQueryResult.ToList();
                    ServiceFeatureTable sampleDetailsTable;
                    if (treatSamFeatures.Any())
                    {
                        // Declared outside this block because the online branch at the end reuses
                        // the variable for the mosquito inspection table.
                        sampleDetailsTable = null;
                        GeodatabaseFeatureTable sampleDetailsGeoTable = null;
                        ServiceFeatureTable containerRelateTable = null;
                        GeodatabaseFeatureTable containerRelateGeoTable = null;
                        // Both query objects are created once and only their WhereClause is
                        // replaced for each sample.
                        QueryParameters sampleDetailsQP = new QueryParameters();
                        QueryParameters sampleContainerQP = new QueryParameters();
                        if (AppSetting.IsOffline)
                        {
                            sampleDetailsGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.InspectionSampleDetail, AppSetting.OfflineMapArea);
                            containerRelateGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ContainerRelate, AppSetting.OfflineMapArea);
                        }
                        else
                        {
                            sampleDetailsTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.InspectionSampleDetail, WebMapModel.Webmap);
                            containerRelateTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ContainerRelate, WebMapModel.Webmap);
                        }
                        foreach (Feature sampleItem in treatSamFeatures)
                        {
                            //Query Value in SampleDetailsTable
                            sampleDetailsQP.WhereClause = AppSetting.Field.InsSample_ID + " = UPPER('{" + new Guid(sampleItem.Attributes[AppSetting.Field.GlobalId].ToString()!) + "}')";
                            // Container-relate rows are linked to the sample through INSPSAMPLEID,
                            // while detail rows use InsSample_ID. Both compare against the
                            // sample's GlobalId.
                            sampleContainerQP.WhereClause = AppSetting.Field.INSPSAMPLEID + " = UPPER('{" + new Guid(sampleItem.Attributes[AppSetting.Field.GlobalId].ToString()!) + "}')";
                            FeatureQueryResult SampleDetailsFetchFeatureQueryResult;
                            FeatureQueryResult ContainerRelateFetchFeatureQueryResult;
                            if (AppSetting.IsOffline)
                            {
                                ContainerRelateFetchFeatureQueryResult = await containerRelateGeoTable.QueryFeaturesAsync(sampleContainerQP);
                            }
                            else
                            {
                                ContainerRelateFetchFeatureQueryResult = await containerRelateTable.QueryFeaturesAsync(sampleContainerQP, QueryFeatureFields.LoadAll);
                            }
                            List<Feature> sampleContainerFeatures = ContainerRelateFetchFeatureQueryResult.ToList();
                            if (AppSetting.IsOffline)
                            {
                                // Unlike the parent tables, these lists are deleted without an
                                // Any() check, so an empty result is passed straight to
                                // DeleteFeaturesAsync.
                                await containerRelateGeoTable.DeleteFeaturesAsync(sampleContainerFeatures);
                            }
                            else
                            {
                                await containerRelateTable.DeleteFeaturesAsync(sampleContainerFeatures);
                                // Applied per sample. A failure here leaves this sample's detail
                                // rows and the sample itself in place.
                                IReadOnlyList<EditResult> containerEditResults = await containerRelateTable.ApplyEditsAsync();
                                foreach (EditResult editResult in containerEditResults)
                                {
                                    if (editResult.CompletedWithErrors)
                                    {
                                        AlertMessage = ("Feature not deleted successfully.").ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        recordActivityViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
                            if (AppSetting.IsOffline)
                            {
                                SampleDetailsFetchFeatureQueryResult = await sampleDetailsGeoTable.QueryFeaturesAsync(sampleDetailsQP);
                            }
                            else
                            {
                                SampleDetailsFetchFeatureQueryResult = await sampleDetailsTable.QueryFeaturesAsync(sampleDetailsQP, QueryFeatureFields.LoadAll);
                            }
                            List<Feature> sampleDetailsFeatures = SampleDetailsFetchFeatureQueryResult.ToList();
                            // Detail rows go after the container rows of the same sample, so the
                            // sample is stripped of both before it is deleted.
                            if (AppSetting.IsOffline)
                            {
                                await sampleDetailsGeoTable.DeleteFeaturesAsync(sampleDetailsFeatures);
                            }
                            else
                            {
                                await sampleDetailsTable.DeleteFeaturesAsync(sampleDetailsFeatures);
                                IReadOnlyList<EditResult> sampleDetailsEditResults = await sampleDetailsTable.ApplyEditsAsync();
                                foreach (EditResult editResult in sampleDetailsEditResults)
                                {
                                    if (editResult.CompletedWithErrors)
                                    {
                                        AlertMessage = ("Feature not deleted successfully.").ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        recordActivityViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
                        }
                        // Samples are deleted only after every sample's children were processed.
                        if (AppSetting.IsOffline)
                        {
                            //delete features from service table : sample
                            await sampleGeoTable.DeleteFeaturesAsync(treatSamFeatures);
                        }
                        else
                        {
                            await sampleTable.DeleteFeaturesAsync(treatSamFeatures);
                            TreatmentEditResult = await sampleTable.ApplyEditsAsync();
                            foreach (var item in TreatmentEditResult)
                            {
                                if (item.CompletedWithErrors)
                                {
                                    AlertMessage = ("Feature not deleted successfully.").ToString();
                                    await DisplayAlert("Info!", AlertMessage, "OK");
                                    recordActivityViewModel.IsBusy = false;
                                    return;
                                }
                            }
                        }
                    }
                    #endregion
                    #region deleteHabitatRelate
                    // For this table treatSamQP is rewritten to match Foreign_ID against the
                    // inspection GlobalId.
                    ServiceFeatureTable habitatTable = null;
                    GeodatabaseFeatureTable habitatGeoTable = null;
                    //query for habitat relate table
                    treatSamQP.WhereClause = AppSetting.Field.Foreign_ID + " = UPPER('{" + new Guid(ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString()!) + "}')";
                    if (AppSetting.IsOffline)
                    {
                        habitatGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.HabitatRelate, AppSetting.OfflineMapArea);
                        // result is overwritten here and again for the container table; only the
                        // current table's rows are read from it.
                        result = await habitatGeoTable.QueryFeaturesAsync(treatSamQP);
                    }
                    else
                    {
                        habitatTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.HabitatRelate, WebMapModel.Webmap);
                        result = await habitatTable.QueryFeaturesAsync(treatSamQP, QueryFeatureFields.LoadAll);
                    }
                    // Nothing is deleted or applied when no habitat rows reference the inspection.
                    treatSamFeatures = result.ToList();
                    if (treatSamFeatures.Any())
                    {
                        //delete features from service table : Habitat Relate
                        if (AppSetting.IsOffline)
                        {
                            await habitatGeoTable.DeleteFeaturesAsync(treatSamFeatures);
                        }
                        else
                        {
                            await habitatTable.DeleteFeaturesAsync(treatSamFeatures);
                            TreatmentEditResult = await habitatTable.ApplyEditsAsync();
                            foreach (var item in TreatmentEditResult)
                            {
                                if (item.CompletedWithErrors)
                                {
                                    AlertMessage = ("Feature not deleted successfully.").ToString();
                                    await DisplayAlert("Info!", AlertMessage, "OK");
                                    recordActivityViewModel.IsBusy = false;
                                    return;
                                }
                            }
                        }
                    }
                    #endregion
                    #region deleteContainerRelate
                    // These rows are found through MosquitoInspID, the inspection's own link. Rows
                    // reached earlier through a sample's INSPSAMPLEID were already removed.
                    ServiceFeatureTable containerTable = null;
                    GeodatabaseFeatureTable containerGeoTable = null;
                    //query for container relate table
                    treatSamQP.WhereClause = AppSetting.Field.MosquitoInspID + " = UPPER('{" + new Guid(ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString()!) + "}')";
                    if (AppSetting.IsOffline)
                    {
                        containerGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ContainerRelate, AppSetting.OfflineMapArea);
                        result = await containerGeoTable.QueryFeaturesAsync(treatSamQP);
                    }
                    else
                    {
                        containerTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ContainerRelate, WebMapModel.Webmap);
                        result = await containerTable.QueryFeaturesAsync(treatSamQP, QueryFeatureFields.LoadAll);
                    }
                    treatSamFeatures = result.ToList();
                    // Skipped when nothing matches, so no ApplyEditsAsync call is made for an
                    // unused table.
                    if (treatSamFeatures.Any())
                    {
                        //delete features from service table : Container Relate
                        if (AppSetting.IsOffline)
                        {
                            await containerGeoTable.DeleteFeaturesAsync(treatSamFeatures);
                        }
                        else
                        {
                            await containerTable.DeleteFeaturesAsync(treatSamFeatures);
                            TreatmentEditResult = await containerTable.ApplyEditsAsync();
                            foreach (var item in TreatmentEditResult)
                            {
                                if (item.CompletedWithErrors)
                                {
                                    AlertMessage = ("Feature not deleted successfully.").ToString();
                                    await DisplayAlert("Info!", AlertMessage, "OK");
                                    recordActivityViewModel.IsBusy = false;
                                    return;
                                }
                            }
                        }
                    }
                    #endregion
                    // The offline path deletes the inspection by ObjectId through
                    // Common.DeleteFeature and shows exactly one alert for either outcome.
                    if (AppSetting.IsOffline)
                    {
                        if (!await Common.DeleteFeature(Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]), AppSetting.Layers.MosquitoInspection))
                        {
                            AlertMessage = ("Feature not deleted successfully.").ToString();
                        }
                        else
                        {
                            AlertMessage = ("Feature deleted successfully.").ToString();
                            // The deleted flag and the cleared TreatmentData and SampleData lists
                            // are set only on success, so a failed delete keeps the page's data.
                            Common.IsRecordDeleted = true;
                            TreatmentData.Clear();
                            SampleData.Clear();
                        }
                        await DisplayAlert("Info!", AlertMessage, "OK");
                    }
                    else
                    {
                        
                        #region deleteMosquitoInspection
                        //delete features from service table : Mosquito inspection
                        sampleDetailsTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
                        // sampleDetailsTable now refers to the mosquito inspection table, not
                        // sample details.
                        query = new();
                        // Matches by integer ObjectId. For an ObjectId of 42 the clause is
                        // ObjectId-field = 42, so at most the one inspection row is queried.
                        query.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]);
                        result = await sampleDetailsTable.QueryFeaturesAsync(query, QueryFeatureFields.LoadAll);
                        await sampleDetailsTable.DeleteFeaturesAsync(result);
                        IReadOnlyList<EditResult> editResult = await sampleDetailsTable.ApplyEditsAsync();
                        // One alert is shown per edit result. With one matching row that is a
                        // single message. If no row matched, no alert appears, yet the page is
                        // still closed below.
                        foreach (var item in editResult)
                        {
                            if (item.CompletedWithErrors)
                            {
                                AlertMessage = ("Feature not deleted successfully.").ToString();
                            }
                            else
                            {
                                AlertMessage = ("Feature deleted successfully.").ToString();
                                Common.IsRecordDeleted = true;
                                TreatmentData.Clear();
                                SampleData.Clear();
                            }
                            await DisplayAlert("Info!", AlertMessage, "OK");
                        }
                        #endregion
                    }
                    #endregion
                    // This runs whatever the final outcome was. The busy flag is cleared, the
                    // edit-form flag is reset and the page is popped even after a failure message.
                    recordActivityViewModel.IsBusy = false;
                    AppSetting.editForm = false;

                    // Navigation happens last, after the user has closed the result alert.
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // The error is reported to App Center and the busy flag is cleared. The page stays
                // open, and deletions already made are not undone.
                Crashes.TrackError(ex);
                recordActivityViewModel.IsBusy = false;
                Common.DisplayExceptionMessage(ex.Message);
            }
        }
    }

    #region Take pictures
    /// <summary>
    /// Errors are only reported to App Center; the user sees no message, and a failure part-way may
    /// leave the dictionaries partly updated.
    /// </summary>
    private async void TakePictureFromGallery()
    {
        try
        {
            string filePath = string.Empty;
            await Task.Delay(100);

            FileResult photo = await MediaPicker.PickPhotoAsync();
            // A cancelled picker returns null, and nothing is added.
            if (photo == null)
                return;
            var stream = await photo.OpenReadAsync();
            MemoryStream ms = new MemoryStream();
            // The stream itself is stored in the dictionary, left at its end after the copy.
            // ToArray returns the whole buffer regardless of that position.
            stream.CopyTo(ms);
            byte[] imgbyte = ms.ToArray();
            // Only a path in the cache directory built from the picked file's name is recorded;
            // the image bytes stay in ms.
            filePath = Path.Combine(FileSystem.CacheDirectory, photo.FileName);
            // The key is built from the PointLocation layer name, the current date-time text and
            // ".png". It is shared by the stream and path dictionaries and the layout entry.
            string result = AppSetting.Layers.PointLocation + Common.GetCurrentDateTime() + ".png";
            ObjImageStreamDictionaryLis.Add(result, ms);
            // The sorted dictionary replaces the field before SetImageCount and
            // AddImageToImageLayout run, so both see the new image in sorted order.
            ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            SetImageCount();
            AddImageToImageLayout(result, imgbyte);
            // Uses the same generated key, linking the recorded path to the stored stream.
            ObjImageFilePath.Add(result, filePath);
            // The attribute dictionary keeps both collections under the fixed keys
            // "ImageMemoryStreamList" and "ImagePath".
            ObjAttributesValueDictionary["ImageMemoryStreamList"] = ObjImageStreamDictionaryLis;
            ObjAttributesValueDictionary["ImagePath"] = ObjImageFilePath;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    #endregion

    #region Tap To Create PTA
    /// <summary>
    /// PTA
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void CreatePTA(object sender, EventArgs e)
    {
        // Exceptions from AddPTALOcation are not caught here; this async void handler only
        // forwards the click.
        await AddPTALOcation();
    }

    /// <summary>
    /// Tap-gesture counterpart of CreatePTA. Both route to AddPTALOcation, so PTA behaviour is
    /// changed in one place.
    /// </summary>
    private async void AddPTA_Tapped(object sender, TappedEventArgs e)
    {
        await AddPTALOcation();
    }
    #endregion Create PTA
    #region Take pictures by camera
    /// <summary>
    /// Same flow as TakePictureFromGallery but with the camera. On platforms other than iOS and
    /// Android the method does nothing and gives no message.
    /// </summary>
    private async void TakePictureByCamera()
    {
        try
        {
            string filePath = string.Empty;
            await Task.Delay(100);
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Returns null when the user leaves the camera without taking a photo, and the
                // method then ends with no change.
                FileResult photo = await MediaPicker.CapturePhotoAsync();
                if (photo == null)
                    return;
                var stream = await photo.OpenReadAsync();
                MemoryStream ms = new MemoryStream();
                stream.CopyTo(ms);
                byte[] imgbyte = ms.ToArray();
                filePath = Path.Combine(FileSystem.CacheDirectory, photo.FileName);
                // Named exactly like gallery images, so photos from both sources are sorted and
                // counted together in the same dictionaries.
                string result = AppSetting.Layers.PointLocation + Common.GetCurrentDateTime() + ".png";
                ObjImageStreamDictionaryLis.Add(result, ms);
                ObjImageStreamDictionaryLis = Common.SortImageDictionary(ObjImageStreamDictionaryLis);
                SetImageCount();
                AddImageToImageLayout(result, imgbyte);
                ObjImageFilePath.Add(result, filePath);
                ObjAttributesValueDictionary["ImageMemoryStreamList"] = ObjImageStreamDictionaryLis;
                ObjAttributesValueDictionary["ImagePath"] = ObjImageFilePath;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    #endregion
}
