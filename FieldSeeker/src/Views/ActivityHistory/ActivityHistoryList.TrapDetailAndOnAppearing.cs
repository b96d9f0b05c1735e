/*
 * Loads one trap record by its global ID, collects its file attachments and its related pool, pool
 * detail and species abundance features, and caches the combined result in PoolDetailModels under
 * the record's object ID. A later call with isNavigate set reads that cached entry and opens the
 * update form without querying again, so the loading call must run first for each object ID. The
 * page's PoolData, PoolDetail and SpeciesAbundance collections are filled during loading and
 * copied into the cached model. OnAppearing builds a fresh view model, resets shared related-data
 * state unless a record was just deleted, and rebinds the history list according to layerType.
 */
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Constants;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using System.Collections.Concurrent;
using System.Data.SqlTypes;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList : ContentPage
{
    /// <summary>
    /// Has two modes: when isNavigate is false it queries and caches the trap data; when true it
    /// only looks up the cached model for objID and navigates, using sender as the CollectionView
    /// whose selection is cleared.
    /// </summary>
    private async Task TrapData(FeatureAttributesHelper ObjSampleCollectionInformation, string objID, bool isNavigate = false, object sender = null)
    {
        var attDictionary = ObjSampleCollectionInformation.FeatureAttributeDictionary;
        if (!isNavigate)
        {
            // The loading overlay is shown before any layer lookup or query starts.
            DisplayModalLoading(true);
            
            FeatureLayer SelectedFeatureLayer = null;
            SelectedFeatureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.TrapData, WebMapModel.Webmap);
            var queryParams = new QueryParameters();
            // The GlobalID string is parsed into a Guid and written back in braces inside
            // UPPER(...), so the match does not depend on how the caller formatted the ID; a
            // string that is not a valid GUID makes the Guid constructor throw before any query
            // runs.
            queryParams.WhereClause = AppSetting.Field.GlobalId + " = UPPER('{" + new Guid(ObjSampleCollectionInformation.GlobalID).ToString() + "}')";
            queryParams.ReturnGeometry = false;
            Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();
            List<Feature> list = new List<Feature>();
            FeatureQueryResult selectedFeatures;

            // Offline, the match is selected on the layer, and that selection feeds the
            // relationship loop below, while the attribute and attachment list comes from a
            // separate GetFeatureData query.
            if (AppSetting.IsOffline)
            {
                await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                selectedFeatures = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
                list = await FieldSeekerMAUI.Helpers.Common.GetFeatureData(queryParams, AppSetting.Layers.TrapData);
            }
            else
            {
                ServiceFeatureTable serviceFeatureTable = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(AppSetting.Layers.TrapData, WebMapModel.Webmap);

                // Online, LoadAllFields returns every attribute, and the one result is used both
                // as the selection and as the attribute list.
                var result = await serviceFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAllFields);
                selectedFeatures = result;
                list = result.ToList();
            }
            
            var result2 = list;
            // With no match, AttributesDictionary stays empty, so the header keys further down are
            // skipped and the cached model has no attributes.
            if (result2.Any())
            {
                DisplayModalLoading(true);
                foreach (var feature in result2)
                {
                    // The dictionary is rebuilt for each feature, so when several features match,
                    // the attributes and attachments kept are those of the last feature in the
                    // list.
                    AttributesDictionary = new Dictionary<string, object>(feature.Attributes);
                    Task<IReadOnlyList<Attachment>> _Task = (feature as ArcGISFeature).GetAttachmentsAsync();
                    Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();
                    foreach (Attachment attachment in await _Task)
                    {
                        // string.Contains is an ordinal, case-sensitive comparison, so both
                        // spellings of the PDF type are listed; "text/" and "image/" accept any
                        // subtype, and other types are skipped without being read.
                        if (attachment.ContentType.Contains("image/")||attachment.ContentType.Contains("application/PDF")|| attachment.ContentType.Contains("application/pdf")|| attachment.ContentType.Contains("video/mp4")|| attachment.ContentType.Contains("application/octet-stream")|| attachment.ContentType.Contains("application/vnd.ms-excel")|| attachment.ContentType.Contains("application/msword")|| attachment.ContentType.Contains("text/")|| attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")|| attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                        {
                            using (Stream attachmentStream = await attachment.GetDataAsync())
                            {
                                // When two attachments share a name, only the first is kept.
                                if (!ObjImageStreamDictionaryLis.ContainsKey(attachment.Name))
                                {
                                    // The data is copied into a MemoryStream so it stays usable
                                    // after the attachment stream is disposed at the end of the
                                    // using block.
                                    ObjImageStreamDictionaryLis.Add(attachment.Name, await Common.CopyToMemoryStream(attachmentStream));
                                }
                            }
                        }
                    }
                    // The ImageMemoryStreamList key is added only when at least one attachment
                    // passed the filter.
                    if (ObjImageStreamDictionaryLis.Count > 0)
                    {
                        AttributesDictionary.Add("ImageMemoryStreamList", ObjImageStreamDictionaryLis);
                    }
                }
            }
            
            List<RelationshipInfo> relationShips = null;

            GeodatabaseFeatureTable geodatabaseFeatureTable = null;
            ServiceFeatureTable serviceFeatureTable2 = null;

            Dictionary<string, List<Feature>> DictionaryRelatedData = new Dictionary<string, List<Feature>>();


            // Each feature is selected on the layer, and its related records are read through the
            // table type that matches the offline setting.
            foreach (ArcGISFeature FeaturesInfo in selectedFeatures)
            {
                SelectedFeatureLayer.SelectFeature(FeaturesInfo);
                if (AppSetting.IsOffline)
                {
                    // Offline features belong to a GeodatabaseFeatureTable and online ones to a
                    // ServiceFeatureTable, and each table exposes its relationship definitions
                    // through LayerInfo.
                    geodatabaseFeatureTable = FeaturesInfo.FeatureTable as GeodatabaseFeatureTable;
                    relationShips = geodatabaseFeatureTable.LayerInfo.RelationshipInfos.ToList();
                }
                else
                {
                    serviceFeatureTable2 = FeaturesInfo.FeatureTable as ServiceFeatureTable;
                    relationShips = serviceFeatureTable2.LayerInfo.RelationshipInfos.ToList();
                }

                if (relationShips != null)
                {
                    IReadOnlyList<RelatedFeatureQueryResult> relatedFeatureQueryResults = null;
                    // The feature is loaded before the related-feature query runs.
                    await FeaturesInfo.LoadAsync();
                    if (AppSetting.IsOffline)
                    {
                        relatedFeatureQueryResults = await geodatabaseFeatureTable.QueryRelatedFeaturesAsync(FeaturesInfo);
                    }
                    else
                    {
                        relatedFeatureQueryResults = await serviceFeatureTable2.QueryRelatedFeaturesAsync(FeaturesInfo);
                    }
                    if (relatedFeatureQueryResults != null && relatedFeatureQueryResults.ToList().Any())
                    {
                        List<FeatureAttributesHelper> _temp = new List<FeatureAttributesHelper>();
                        // The query returns one result for each relationship, and each result may
                        // hold zero or more related features.
                        foreach (RelatedFeatureQueryResult relatedFeatureQuery in relatedFeatureQueryResults.ToArray())
                        {
                            if (relatedFeatureQuery.ToArray().Length > 0)
                            {
                                foreach (ArcGISFeature inspection in relatedFeatureQuery.ToArray())
                                {
                                    FeatureAttributesHelper ObjInspectionInformation = new FeatureAttributesHelper();
                                    await inspection.LoadAsync();
                                    await inspection.LoadAsync();
                                    Dictionary<string, object> attributeInspectionDictionary = new Dictionary<string, object>(inspection.Attributes);

                                    // Related features are sorted by their table name into the
                                    // page's three collections; features from any other related
                                    // table are ignored.
                                    if (inspection.FeatureTable.TableName == AppSetting.Layers.Pool)
                                    {
                                        PoolData.Add(inspection);
                                    }
                                    else if (inspection.FeatureTable.TableName == AppSetting.Layers.PoolDetail)
                                    {
                                        PoolDetail.Add(inspection);
                                    }
                                    else if (inspection.FeatureTable.TableName ==AppSetting.Layers.SpeciesAbundance)
                                    {
                                        SpeciesAbundance.Add(inspection);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            // Each collection is stored under its key, and an existing entry is overwritten rather
            // than added twice.
            if (!DictionaryRelatedData.ContainsKey(AppSetting.Field.PoolDataKey))
            {
                DictionaryRelatedData.Add(AppSetting.Field.PoolDataKey, PoolData);
            }
            else
            {
                DictionaryRelatedData[AppSetting.Field.PoolDataKey] = PoolData;
            }
            if (!DictionaryRelatedData.ContainsKey(AppSetting.Field.PoolDetailKey))
            {
                DictionaryRelatedData.Add(AppSetting.Field.PoolDetailKey, PoolDetail);
            }
            else
            {
                DictionaryRelatedData[AppSetting.Field.PoolDetailKey] = PoolDetail;
            }
            if (!DictionaryRelatedData.ContainsKey(AppSetting.Field.SpeciesAbundanceKey))
            {
                DictionaryRelatedData.Add(AppSetting.Field.SpeciesAbundanceKey, SpeciesAbundance);
            }
            else
            {
                DictionaryRelatedData[AppSetting.Field.SpeciesAbundanceKey] = SpeciesAbundance;
            }
            // These display keys are written over any attribute of the same name, marking the
            // record as information mode, point geometry, with the titles "History" and "Trap
            // Data".
            if (AttributesDictionary!=null && AttributesDictionary.Count>0)
            {
                if (AttributesDictionary.ContainsKey("FeaturesMode"))
                {
                    AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
                }
                else
                {
                    AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                }
                if (AttributesDictionary.ContainsKey("FeaturesType"))
                {
                    AttributesDictionary["FeaturesType"] = AppConstant.GeomType.Point.ToString();
                }
                else
                {
                    AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
                }
                if (AttributesDictionary.ContainsKey("PageTitle"))
                {
                    AttributesDictionary["PageTitle"] = "History";
                }
                else
                {
                    AttributesDictionary.Add("PageTitle", "History");
                }
                if (AttributesDictionary.ContainsKey("InfoTitle"))
                {
                    AttributesDictionary["InfoTitle"] = "Trap Data";
                }
                else
                {
                    AttributesDictionary.Add("InfoTitle", "Trap Data");
                }
            }
            // ToList copies the three collections, so later changes to the page's collections do
            // not alter this cached entry.
            PoolDetailModels.Add(new PoolDetailModel { ObjectId = objID, AttributesDictionary= AttributesDictionary, PoolData= PoolData.ToList(), PoolDetail=PoolDetail.ToList(), SpeciesAbundance= SpeciesAbundance.ToList() });
            
        }
        else
        {
            // This lookup expects an earlier non-navigating call with the same objID to have added
            // the model.
            var objPoolDetailModel = PoolDetailModels.Where(x => x.ObjectId == objID).FirstOrDefault();
            (sender as CollectionView).SelectedItem = null;
            // The update form receives the cached attribute dictionary, including any attachment
            // streams and display keys, together with the trap location type and the page's edit
            // flag.
            await Navigation.PushAsync(new RecordActivityUpdateForm(objPoolDetailModel.AttributesDictionary, NewLocationType.TrapLocation, _isEditFlag));
        }
    }

    /// <summary>
    /// Runs each time the page becomes visible, so the list is rebuilt on every return to the page.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // A new view model replaces the binding context on every appearance.
        BindingContext = activityHistoryViewModel = new ActivityHistoryViewModel();
        // After a deletion, the flag is reset and the treatment, sample and related data are kept;
        // on any other appearance those collections are cleared before rebinding.
        if (FieldSeekerMAUI.Helpers.Common.IsRecordDeleted)
        {
            FieldSeekerMAUI.Helpers.Common.IsRecordDeleted = false;
        }
        else
        {
            TreatmentData.Clear();
            SampleData.Clear();
            if (AppSetting.RelatedData != null)
            AppSetting.RelatedData.Clear();
        }
        // In most cases ItemsSource is set to null before the matching binder runs, so rows from
        // the previous binding are not shown while the new data loads.
        switch (layerType)
        {
            case LayerEnum.PointLocation:
                ActivityHistoryListView.ItemsSource = null;
                ProcessFeatures();
                break;
            case LayerEnum.LandingCount:
                ActivityHistoryListView.ItemsSource = null;
                BindLandingCountActivityHistoryList();
                break;
            case LayerEnum.StormDrain:
                ActivityHistoryListView.ItemsSource = null;
                BindStormDrainActivityHistoryList();
                break;
            case LayerEnum.ServiceRequest:
                ActivityHistoryListView.ItemsSource = null;
                LoadActivityHistoryList();
                break;
            // The inspection layers leave the list and its ItemsSource as they are.
            case LayerEnum.InspectionSample:
            case LayerEnum.InspectionSampleDetail:
            case LayerEnum.MosquitoInspection:
                break;
            case LayerEnum.SampleCollection:
                ActivityHistoryListView.ItemsSource = null;
                BindSampleActivityHistoryList();
                break;
            case LayerEnum.TrapData:
                ActivityHistoryListView.ItemsSource = null;
                BindTrapActivityHistoryList();
                break;
            case LayerEnum.BarrierSprayRoute:
                ActivityHistoryListView.ItemsSource = null;
                BindBarrierActivityHistoryList();
                break;
            case LayerEnum.ULVSprayRoute:
                ActivityHistoryListView.ItemsSource = null;
                BindULVActivityHistoryList();
                break;
            case LayerEnum.NonFieldseekerLayer:
                ActivityHistoryListView.ItemsSource = null;
                BindNonFieldseekerHistoryList();
                break;
            case LayerEnum.RodentLocation:
                ActivityHistoryListView.ItemsSource = null;
                BindRodentLocationActivityHistoryList();
                break;

        }
    }

    private void OnDropDownTapped(object sender, TappedEventArgs e)
    {

    }
}
