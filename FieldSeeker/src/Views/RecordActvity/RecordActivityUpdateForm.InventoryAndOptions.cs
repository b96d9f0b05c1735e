/*
 * Keeps vehicle product stock in step with an edited treatment record, and serves the form's edit,
 * delete and attachment options. UpdateInventory finds the ProductInventory rows for the product
 * at the current vehicle (AppSetting.VehicleName) and changes their QTY. It stores the before and
 * after stock in the shared fields tempStartingBalance and tempendingbalance, then calls
 * UpdateTransaction. UpdateTransaction copies the quantity, the product and those balances onto
 * the ProductInventoryTransactions rows linked to the treatment GUID. Each step writes to the
 * local geodatabase table when AppSetting.IsOffline is set; otherwise it edits the web map service
 * table and pushes the changes with ApplyEditsAsync. The tap handlers switch the form into edit
 * mode, delete the current feature after a confirmation, or open the attachment chooser.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Text.Json.Serialization;
using FieldSeeker.Helpers;
using Microsoft.Maui.Controls;
using FieldSeeker.ViewModels;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Models;
using FieldSeeker.Interface;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.AppCenter.Crashes;
using MauiPopup;

using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Geometry;
using Microsoft.Maui.Controls.Shapes;
using System.Runtime.ConstrainedExecution;
using System.Net.Http.Headers;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Constants;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityUpdateForm : ContentPage
{
    /// <summary>
    /// Returns the result of UpdateTransaction, which is reached only after the inventory edits. It
    /// returns false when UpdateTransaction is not reached, when the online table cannot be found,
    /// or when an exception is thrown. Callers read attributes by key: QTY is needed, OldQTY is
    /// needed on the same-product path, and the presence of OldProduct selects the changed-product
    /// path.
    /// </summary>
    private async Task<bool> UpdateInventory(Dictionary<string, Object> attributes, string TreatedGUID)
    {
        var webmap = WebMapModel.Webmap;
        bool success = false;
        ServiceFeatureTable ProductInventoryFeatureTable;
        try
        {
            // Resets both balances before any query. If no inventory row matches, the transaction
            // then gets the default 0 and not the balances left over from an earlier call.
            tempStartingBalance = default;
            tempendingbalance = default;
            // Selects the new product's stock row at this vehicle. Single quotes are doubled to
            // escape SQL string literals, so a product named O'Neil becomes 'O''Neil'. A null
            // VehicleName concatenates as an empty string and the clause compares INVLOC with ''.
            QueryParameters queryParams = new()
            {
                WhereClause = AppSetting.Field.PRODUCT + " = '" + attributes[AppSetting.Field.PRODUCT].ToString().Replace("'", "''") + "' AND " + AppSetting.Field.INVLOC + " ='" + AppSetting.VehicleName?.Replace("'", "''") + "'",
                ReturnGeometry = false
            };
            List<Feature> featureLst = new List<Feature>();
            ArcGISFeature FeaturesInfo;
            // The offline path edits the geodatabase table directly, so there is no
            // ApplyEditsAsync step and no per-edit result to check.
            if (AppSetting.IsOffline)
            {
                var table = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventory, AppSetting.OfflineMapArea);
                // OldProduct means the product was changed. The old quantity is first handed back
                // to the old product's stock, then the full new quantity is taken from the new
                // product. For example, old product at 20 with OldQTY 5 becomes 25, and new
                // product at 40 with QTY 3 becomes 37.
                if (attributes.ContainsKey("OldProduct"))
                {
                    QueryParameters OldQryparams = new QueryParameters
                    {
                        WhereClause = AppSetting.Field.PRODUCT + "= '" + attributes["OldProduct"].ToString().Replace("'", "''") + "' AND " + AppSetting.Field.INVLOC + " ='" + AppSetting.VehicleName?.Replace("'", "''") + "'",
                        ReturnGeometry = false
                    };
                    List<Feature> oldproductlst = (await table.QueryFeaturesAsync(OldQryparams)).ToList();
                    foreach (Feature feature in oldproductlst)
                    {
                        FeaturesInfo = (ArcGISFeature)feature;
                        await FeaturesInfo.LoadAsync();

                        if (attributes.ContainsKey("OldQTY"))
                        {
                            if (!string.IsNullOrEmpty(attributes["OldQTY"].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                            {
                                // The values are added as decimals and the sum is cast back to
                                // double for the attribute.
                                double tempQty = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) + Convert.ToDecimal(attributes["OldQTY"]));
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = tempQty;
                            }
                        }
                        // Each row is written back even when its quantity was not changed, for
                        // example when OldQTY is empty.
                        await table.UpdateFeatureAsync(FeaturesInfo);
                    }
                    // Second pass: deduct the new quantity from the new product's row at this
                    // vehicle.
                    List<Feature> featureLst1 = (await table.QueryFeaturesAsync(queryParams)).ToList();
                    foreach (Feature feature in featureLst1)
                    {
                        FeaturesInfo = (ArcGISFeature)feature;
                        await FeaturesInfo.LoadAsync();

                        if (!string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                        {
                            if (attributes.ContainsKey(AppSetting.Field.QTY))
                            {
                                // The starting balance is captured before the deduction and the
                                // ending balance after it. UpdateTransaction reads both fields.
                                // When several rows match, the last row processed sets them.
                                tempStartingBalance = (double)Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                                double tempQty = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) - Convert.ToDecimal(attributes[AppSetting.Field.QTY].ToString()));
                                tempendingbalance = tempQty;
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = tempQty;
                            }
                        }
                        await table.UpdateFeatureAsync(FeaturesInfo);
                    }
                    // Offline, the transaction is updated whether or not any inventory row matched
                    // the queries.
                    success = await UpdateTransaction(attributes, TreatedGUID);
                }
                else
                {
                    // Same product: only the net change, OldQTY minus QTY, is applied. With stock
                    // 30, OldQTY 5 and QTY 8, the stock becomes 30 + 5 - 8 = 27, with starting
                    // balance 30 and ending balance 27.
                    List<Feature> featureLst1 = (await table.QueryFeaturesAsync(queryParams)).ToList();
                    foreach (Feature feature in featureLst1)
                    {
                        FeaturesInfo = (ArcGISFeature)feature;
                        await FeaturesInfo.LoadAsync();
                        if (!string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                        {
                            if (attributes.ContainsKey(AppSetting.Field.QTY))
                            {
                                tempStartingBalance = (double)Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                                double tempQty = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) + Convert.ToDecimal(attributes["OldQTY"]) - Convert.ToDecimal(attributes[AppSetting.Field.QTY].ToString()));
                                tempendingbalance = tempQty;
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = tempQty;
                            }

                        }
                        await table.UpdateFeatureAsync(FeaturesInfo);
                    }
                    success = await UpdateTransaction(attributes, TreatedGUID);
                }
            }
            else
            {
                // Online edits go through the ProductInventory table in the web map. If it cannot
                // be found, nothing is edited and false is returned.
                ProductInventoryFeatureTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventory);
                if (ProductInventoryFeatureTable != null)
                {
                    if (attributes.ContainsKey("OldProduct"))
                    {
                        QueryParameters OldQryparams = new QueryParameters
                        {
                            WhereClause = AppSetting.Field.PRODUCT + " = '" + attributes["OldProduct"].ToString().Replace("'", "''") + "' AND " + AppSetting.Field.INVLOC + " ='" + AppSetting.VehicleName?.Replace("'", "''") + "'",
                            ReturnGeometry = false
                        };
                        // LoadAttributesOnly keeps the query light. The LoadAsync call that
                        // follows loads the feature fully before it is edited.
                        List<Feature> Oldproductlst = (await ProductInventoryFeatureTable.QueryFeaturesAsync(OldQryparams, QueryFeatureFields.LoadAttributesOnly)).ToList();
                        foreach (Feature feature in Oldproductlst)
                        {
                            FeaturesInfo = (ArcGISFeature)feature;
                            await FeaturesInfo.LoadAsync();
                            if (attributes.ContainsKey("OldQTY"))
                            {
                                if (!string.IsNullOrEmpty(attributes["OldQTY"].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                                {
                                    double tempQty = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) + Convert.ToDecimal(attributes["OldQTY"]));
                                    FeaturesInfo.Attributes[AppSetting.Field.QTY] = tempQty;
                                }

                            }
                            await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                        }
                        List<Feature> featureLst1 = (await ProductInventoryFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAttributesOnly)).ToList();
                        foreach (Feature feature in featureLst1)
                        {
                            FeaturesInfo = (ArcGISFeature)feature;
                            await FeaturesInfo.LoadAsync();
                            if (attributes.ContainsKey(AppSetting.Field.QTY))
                            {
                                if (!string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                                {
                                    tempStartingBalance = (double)Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                                    double tempQty = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) - Convert.ToDecimal(attributes[AppSetting.Field.QTY].ToString()));
                                    tempendingbalance = tempQty;
                                    FeaturesInfo.Attributes[AppSetting.Field.QTY] = tempQty;
                                }
                            }
                            await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                        }
                        // One ApplyEditsAsync call sends the old-product and new-product updates
                        // together. The transaction is updated only when at least one result comes
                        // back and none has errors. When no rows matched, Count is 0 and the
                        // method returns false.
                        IReadOnlyList<EditResult> oldproductresult = await ProductInventoryFeatureTable.ApplyEditsAsync();
                        if (oldproductresult.Count > 0 && !oldproductresult.Any(grp => grp.CompletedWithErrors))
                        {
                            success = await UpdateTransaction(attributes, TreatedGUID);
                        }
                    }
                    else
                    {
                        
                        // Same net-change rule as the offline same-product path: stock + OldQTY -
                        // QTY.
                        List<Feature> featureLst1 = (await ProductInventoryFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAttributesOnly)).ToList();
                        foreach (Feature feature in featureLst1)
                        {
                            FeaturesInfo = (ArcGISFeature)feature;
                            await FeaturesInfo.LoadAsync();
                            if (attributes.ContainsKey(AppSetting.Field.QTY))
                            {
                                if (!string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                                {
                                    tempStartingBalance = (double)Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                                    double tempQty = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) + Convert.ToDecimal(attributes["OldQTY"]) - Convert.ToDecimal(attributes[AppSetting.Field.QTY].ToString()));
                                    tempendingbalance = tempQty;
                                    FeaturesInfo.Attributes[AppSetting.Field.QTY] = tempQty;
                                }
                            }
                            await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                        }
                        IReadOnlyList<EditResult> productresult = await ProductInventoryFeatureTable.ApplyEditsAsync();
                        // Success is reassigned for each result group, so the last group decides
                        // the returned value. UpdateTransaction runs once for each group without
                        // errors. With no results, the method returns false.
                        foreach (EditResult grp in productresult)
                        {
                            if (grp.CompletedWithErrors)
                            {
                                success = false;
                            }
                            else
                            {
                                success = await UpdateTransaction(attributes, TreatedGUID);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception Ex)
        {
           
            // The error is sent to App Center, the busy indicator is cleared and whatever success
            // value had been reached is returned.
            Crashes.TrackError(Ex);
            recordActivityUpdateFormViewModel.IsBusy = false;
            
            return success;
        }
        return success;

    }

    /// <summary>
    /// Writes the new quantity, the product (when it changed) and the balances set by
    /// UpdateInventory onto every transaction row whose TreatId matches TreatedGUID. Offline, it
    /// returns true once any row is written. Online, it returns true when any ApplyEditsAsync
    /// result group completes without errors. Without matching rows it returns false.
    /// </summary>
    private async Task<bool> UpdateTransaction(Dictionary<string, object> attributes, string TreatedGUID)
    {
        bool Success = false;
        try
        {
            // A QTY value that cannot be converted to double throws here. The catch block then
            // returns false before any table is touched.
            double qty = Convert.ToDouble(attributes[AppSetting.Field.QTY]);
            // new Guid parses TreatedGUID, and an invalid string throws into the catch.
            // Guid.ToString gives the lowercase hyphenated form; wrapping it in braces and UPPER()
            // compares against values of the form {1A2B…} in upper case.
            QueryParameters queryParams = new()
            {
                WhereClause = AppSetting.Field.TreatId + " = UPPER('{" + new System.Guid(TreatedGUID) + "}')",
                ReturnGeometry = false
            };
            ArcGISFeature FeaturesInfo;
            if (AppSetting.IsOffline)
            {
                var table = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventoryTransactions, AppSetting.OfflineMapArea);
                List<Feature> featureLst = (await table.QueryFeaturesAsync(queryParams)).ToList();
                foreach (Feature feature in featureLst)
                {
                    FeaturesInfo = (ArcGISFeature)feature;
                    await FeaturesInfo.LoadAsync();
                    // Stores the transaction row's GlobalID in shared AppSetting state. When
                    // several rows match, the last one wins.
                    AppSetting.GlobalID = FeaturesInfo.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                    // Offline, the incoming QTY object is copied as is, including zero. The online
                    // path writes QTY only when it is above zero.
                    FeaturesInfo.Attributes[AppSetting.Field.QTY] = attributes[AppSetting.Field.QTY];

                    if (attributes.ContainsKey("OldProduct"))
                    {
                        FeaturesInfo.Attributes[AppSetting.Field.PRODUCT] = attributes[AppSetting.Field.PRODUCT];
                    }
                    // The ContainsKey checks limit the balance writes to rows that have these
                    // fields.
                    if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE))
                    {
                        FeaturesInfo.Attributes[AppSetting.Field.STARTINGBALANCE] = tempStartingBalance;
                    }
                    if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE))
                    {
                        FeaturesInfo.Attributes[AppSetting.Field.ENDINGBALANCE] = tempendingbalance;
                    }
                    await table.UpdateFeatureAsync(FeaturesInfo);
                    Success = true;
                }
            }
            else
            {
                ServiceFeatureTable ProductInventoryTransactionFeatureTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions);
                FeatureQueryResult response = await ProductInventoryTransactionFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAttributesOnly);
                List<Feature> featureLst = response.ToList();
                // With no matching transaction rows, Success stays false and no edits are applied.
                if (featureLst != null && featureLst.Count > 0)
                {
                    if (featureLst.Any())
                    {
                        foreach (Feature feature in response)
                        {
                            FeaturesInfo = (ArcGISFeature)feature;
                            await FeaturesInfo.LoadAsync();
                            // A quantity of zero or less leaves the row's existing QTY unchanged
                            // on the online path.
                            if (qty > 0)
                            {
                                double tempQty = qty;
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = tempQty;
                            }
                            if (attributes.ContainsKey("OldProduct"))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.PRODUCT] = attributes[AppSetting.Field.PRODUCT];
                            }
                            if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.STARTINGBALANCE] = tempStartingBalance;
                            }

                            if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.ENDINGBALANCE] = tempendingbalance;
                            }
                            await ProductInventoryTransactionFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                        }
                        IReadOnlyList<EditResult> results = await ProductInventoryTransactionFeatureTable.ApplyEditsAsync();
                        // Each failing result group clears the busy indicator and shows its own
                        // alert. Success becomes true if any group completes without errors.
                        foreach (EditResult grp in results)
                        {
                            if (grp.CompletedWithErrors)
                            {
                                recordActivityUpdateFormViewModel.IsBusy = false;
                                await Application.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                            }
                            else
                            {
                                Success = true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception Ex)
        {
            Crashes.TrackError(Ex);
            recordActivityUpdateFormViewModel.IsBusy = false;
            return Success;
        }
        return Success;
    }
    
    #region Methods 

    /// <summary>
    /// Disables the tapped option so it cannot be triggered again, enables the form and the Apply
    /// button, and sets the flags for edit mode. ApplyPrefillData runs between the two enable calls
    /// on MainFormLayout.
    /// </summary>
    private void EditOption_Tapped(object sender, TappedEventArgs e)
    {
        (sender as Frame).IsEnabled = false;
        MainFormStackLayout.IsEnabled = true;
        ApplyButton.IsEnabled = true;
        IsEditFlag = true;
        IsFirstTime = false;
        IsAvailableInInfoMode = false;
        Common.EnableDataFormControls(MainFormLayout, true);
        ApplyPrefillData(MainFormLayout);
        Common.EnableDataFormControls1(MainFormLayout, true);
    }

    /// <summary>
    /// The edit permission is checked here to show a message. DeleteInformation checks it again and
    /// also refuses to run while the view model is busy.
    /// </summary>
    private async void DeleteOption_Tapped(object sender, TappedEventArgs e)
    {
        if (EdittableFlag)
        {
            DeleteInformation();
        }
        else
        {
            await DisplayAlert("Info!", "You are not allowed to delete this feature", "OK");
        }
    }

    /// <summary>
    /// Asks for confirmation, then deletes the current feature by its ObjectId from the layer named
    /// by layerType. In both paths, once confirmed, the busy flag is cleared and the page is popped
    /// whatever the delete result was. An exception instead keeps the page open and shows its
    /// message.
    /// </summary>
    public async void DeleteInformation()
    {
        if (!recordActivityUpdateFormViewModel.IsBusy)
        {
            if (EdittableFlag)
            {
                AlertMessage = "";
                try
                {
                    bool delete = await DisplayAlert("Info!", "Are you sure you want to delete feature?", "Delete", "Cancel");
                    if (delete)
                    {
                        recordActivityUpdateFormViewModel.IsBusy = true;
                        QueryParameters queryParams = new();
                        FeatureQueryResult response = null;
                        if (AppSetting.IsOffline)
                        {
                            // Offline deletion goes through Common.DeleteFeature, which reports a
                            // bool. Setting IsRecordDeleted records the deletion in shared state.
                            bool deletestatus = await Common.DeleteFeature(Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]), this.layerType);
                            if (deletestatus == false)
                            {
                                AlertMessage = "Feature not deleted successfully.".ToString();
                            }
                            else
                            {
                                AlertMessage = "Feature deleted successfully.".ToString();
                                Common.IsRecordDeleted = true;
                            }
                            await DisplayAlert("Info!", AlertMessage, "OK");
                        }
                        else
                        {
                            ServiceFeatureTable ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(this.layerType, WebMapModel.Webmap);
                            // Online, the feature is located again by its ObjectId in the service
                            // table and then deleted from that table.
                            queryParams = new()
                            {
                                WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]).ToString(),
                            };
                            response = await ObjServiceFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAttributesOnly);
                            // If the query returns nothing, ApplyEditsAsync returns no results.
                            // The loop below then shows no message before the page is popped.
                            await ObjServiceFeatureTable.DeleteFeaturesAsync(response);

                            IReadOnlyList<EditResult> results = await ObjServiceFeatureTable.ApplyEditsAsync();

                            foreach (EditResult grp in results)
                            {
                                if (grp.CompletedWithErrors)
                                {
                                    AlertMessage = "Feature not deleted successfully.".ToString();
                                }
                                else
                                {
                                    // A new Dictionary copies the form's attribute entries, so the
                                    // call gets its own dictionary rather than
                                    // ObjAttributesValueDictionary itself. An alert is shown for
                                    // each result group.
                                    await Common.AddInventoryProduct(new Dictionary<string, Object>(ObjAttributesValueDictionary));
                                    AlertMessage = "Feature deleted successfully.".ToString();
                                    Common.IsRecordDeleted = true;
                                }
                                await DisplayAlert("Info!", AlertMessage, "OK");
                            }
                        }
                        recordActivityUpdateFormViewModel.IsBusy = false;
                        await Navigation.PopAsync();
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    recordActivityUpdateFormViewModel.IsBusy = false;
                    Common.DisplayExceptionMessage(ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// For an existing feature, a count label of "0" outside edit mode means there is nothing to
    /// show, so an alert is raised and the chooser is not opened. In create mode, media can always
    /// be added. The alert is not awaited.
    /// </summary>
    private void AttachmentOption_Tapped(object sender, TappedEventArgs e)
    {
        if (Featuresmode != AppConstant.FeaturesMode.Create.ToString())
        {
            if (CountBtn.Text == "0" && IsEditFlag == false)
            {
                DisplayAlert("Attachment not found!", "No attachment available for this location", "OK");
                return;
            }
            AddMedia();
        }
        else
        {
            AddMedia();
        }
    }

    /// <summary>
    /// If images are already loaded and isInside is false, the gallery is shown. Passing true skips
    /// the gallery and opens the file-type chooser directly.
    /// </summary>
    private async void AddMedia(bool isInside = false)
    {
        if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0 && isInside == false)
        {
            CreateImagGallery();
        }
        else
        {

            string action = await CurrentPage.Instance.DisplayActionSheet("Choose", "Cancel", null, AppConstant.fileOptions);

            // Choosing Cancel leaves fileExtension and the attachments unchanged.
            if (action == "Cancel")
            {
                return;
            }
            else
            {
                // The chosen text is mapped back to its position in AppConstant.fileOptions: 0
                // camera, 1 video, 2 PDF, 3 documents, 4 spreadsheets. Any text not in the list,
                // such as a null result, gives -1 and falls to default. The extension list is
                // cleared first so filters from an earlier choice do not add up.
                int index = AppConstant.fileOptions.ToList().IndexOf(action);
                fileExtension.Clear();
                switch (index)
                {
                    case 0:
                        {
                            TakePicture();
                        }
                        break;
                    case 1:
                        {
                            // Every case except the camera fills fileExtension and then calls
                            // AddPDF, which uses this list for the chosen type.
                            fileExtension.Add("MP4");
                            fileExtension.Add("AVI");
                            fileExtension.Add("MOV");
                            AddPDF();
                        }
                        break;
                    case 2:

                        fileExtension.Add("PDF");
                        AddPDF();
                        break;
                    case 3:

                        fileExtension.Add("DOC");
                        fileExtension.Add("DOCX");
                        fileExtension.Add("RTF");
                        fileExtension.Add("TXT");
                        AddPDF();
                        break;
                    case 4:

                        fileExtension.Add("XLS");
                        fileExtension.Add("XLSX");
                        fileExtension.Add("CSV");
                        AddPDF();
                        break;
                    // Any other index, including -1, does nothing.
                    default:
                        break;
                }
            }
        }

    }


    #endregion
}
