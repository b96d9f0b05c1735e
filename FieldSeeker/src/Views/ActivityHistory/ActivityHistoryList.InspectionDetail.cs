/*
 * Loads a mosquito inspection and its related records for the activity history page, caches them,
 * and later opens them in the site-visit inspection screen. A call with isNavigate false builds a
 * where clause from the parent location's global ID and the inspection's global ID. It then
 * queries the inspection layer, from the local geodatabase when offline or the feature service
 * when online, reads the inspection's attachments and walks its related tables. Related treatments
 * and samples are appended to the page's TreatmentData and SampleData lists, container and habitat
 * types are collected, and the result is stored as a SiteVisitDetailModel keyed by objID. A later
 * call with isNavigate true finds that cached model, stamps display keys and a location type code
 * onto its attributes and pushes the detail page.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Mopups.Services;
using Newtonsoft.Json;
using System;
using Colors = Microsoft.Maui.Graphics.Colors;
using ContentPage = Microsoft.Maui.Controls.ContentPage;
using System.Linq;
using FieldSeeker.Enums;
using System.Threading.Tasks;
using Location = Esri.ArcGISRuntime.Location;
using Microsoft.Maui.Platform;
using Plugin.Firebase.CloudMessaging;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls;
using Image = Microsoft.Maui.Controls.Image;
using Microsoft.Extensions.Logging;
using Mopups.Interfaces;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Shapes;
using Application = Microsoft.Maui.Controls.Application;
using View = Microsoft.Maui.Controls.View;
using Color = Microsoft.Maui.Graphics.Color;

namespace FieldSeeker.Views.ActivityHistory;

/// <summary>
/// Interaction logic for ActivityHistoryList.xaml
/// </summary>
public partial class ActivityHistoryList : ContentPage
{

      /// <summary>
      /// Works in one of two modes chosen by isNavigate: false gathers and caches data without
      /// navigating, true reads the cache for objID and navigates. A gathering call for the same
      /// objID must therefore come first. The sender is used only in the navigating mode, where it
      /// is cast to CollectionView.
      /// </summary>
      private async Task Inspection(FeatureAttributesHelper ObjSampleCollectionInformation, string objID, bool isNavigate = false, Object sender = null)
    {
        try
        {
            // Both timestamps are read before either mode runs. The indexer throws
            // KeyNotFoundException if either key is absent, and that lands in the outer catch. The
            // navigating mode copies these values onto the cached attributes, so the times shown
            // come from the current call's helper rather than from the cached query.
            var AttributesDictionaryLocal = ObjSampleCollectionInformation.FeatureAttributeDictionary;
            var objEnddatetime = AttributesDictionaryLocal[AppSetting.Field.ENDDATETIME];
            var objStartDateTime = AttributesDictionaryLocal[AppSetting.Field.StartDateTimeKey];
            if (!isNavigate)
            {
                // ContainerType and HabitatType collect each trimmed type value from every related
                // record found in this call.
                DisplayModalLoading(true);
                List<string> ContainerType = new List<string>();
                List<string> HabitatType = new List<string>();
               
                // A non-empty INSP_ID names the inspection to load; when it is absent or empty the
                // helper's own GlobalID is used instead.
                string ins_Id = string.Empty;
                if(AttributesDictionaryLocal.ContainsKey(AppSetting.Field.INSP_ID))
                {
                    ins_Id = AttributesDictionaryLocal[AppSetting.Field.INSP_ID].ToString();
                }
                var SelectedFeatureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
                QueryParameters queryParams = new QueryParameters();
                // The parent key field depends on GeometryType: POINTLOCID, LINELOCID,
                // POLYGONLOCID, or SRID for any other value. Each ID is normalised with
                // Guid.Parse(...).ToString(), which gives the lowercase hyphenated form without
                // braces, then wrapped in braces inside UPPER. For a parent ID
                // 3F2504E0-4F89-11D3-9A0C-0305E82C3301 the first half reads POINTLOCID  =
                // UPPER('{3f2504e0-4f89-11d3-9a0c-0305e82c3301}'). Guid.Parse throws for a null or
                // malformed ID.
                if (GeometryType == GeometryTypeLocal.Point)
                {
                    if (!string.IsNullOrEmpty(ins_Id))
                    {
                        queryParams.WhereClause = AppSetting.Field.POINTLOCID + "  = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.ParenetFeatureGlobalID).ToString() + "}') AND " + AppSetting.Field.GlobalId + " = UPPER('{" + Guid.Parse(ins_Id).ToString() + "}')";
                    }
                    else
                    {
                        queryParams.WhereClause = AppSetting.Field.POINTLOCID + "  = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.ParenetFeatureGlobalID).ToString() + "}') AND " + AppSetting.Field.GlobalId + " = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.GlobalID).ToString() + "}')";
                    }
                   
                }
                else if (GeometryType == GeometryTypeLocal.Line)
                {
                    if (!string.IsNullOrEmpty(ins_Id))
                    {
                        queryParams.WhereClause = AppSetting.Field.LINELOCID + "  = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.ParenetFeatureGlobalID).ToString() + "}') AND " + AppSetting.Field.GlobalId + " = UPPER('{" + Guid.Parse(ins_Id).ToString() + "}')";
                    }
                    else
                    {
                        queryParams.WhereClause = AppSetting.Field.LINELOCID + "  = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.ParenetFeatureGlobalID).ToString() + "}') AND " + AppSetting.Field.GlobalId + " = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.GlobalID).ToString() + "}')";
                    }
                   
                }
                else if (GeometryType == GeometryTypeLocal.Polygon)
                {
                    if (!string.IsNullOrEmpty(ins_Id))
                    {
                        queryParams.WhereClause = AppSetting.Field.POLYGONLOCID + "  = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.ParenetFeatureGlobalID).ToString() + "}') AND " + AppSetting.Field.GlobalId + " = UPPER('{" + Guid.Parse(ins_Id).ToString() + "}')";
                    }
                    else
                    {
                        queryParams.WhereClause = AppSetting.Field.POLYGONLOCID + "  = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.ParenetFeatureGlobalID).ToString() + "}') AND " + AppSetting.Field.GlobalId + " = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.GlobalID).ToString() + "}')";
                    }
                }
                else
                {
                    // Any geometry type other than point, line or polygon keys the inspection to
                    // its parent through the SRID field.
                    if (!string.IsNullOrEmpty(ins_Id))
                    {
                        queryParams.WhereClause = AppSetting.Field.SRID + "  = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.ParenetFeatureGlobalID).ToString() + "}') AND " + AppSetting.Field.GlobalId + " = UPPER('{" + Guid.Parse(ins_Id).ToString() + "}')";
                    }
                    else
                    {
                        queryParams.WhereClause = AppSetting.Field.SRID + "  = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.ParenetFeatureGlobalID).ToString() + "}') AND " + AppSetting.Field.GlobalId + " = UPPER('{" + Guid.Parse(ObjSampleCollectionInformation.GlobalID).ToString() + "}')";
                    }
                   
                }

                // Only attributes and attachments are read from the inspection, so geometry is not
                // requested.
                queryParams.ReturnGeometry = false;
                // AttributesDictionary stays empty unless the query returns at least one
                // inspection. It is replaced on each pass of the loop below, so with several
                // matches only the last feature's attributes are kept.
                Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();
                 var mosquitoInspection = new List<Feature>();
                FeatureQueryResult selectedFeatures;
               
                // Offline, the selection (SelectionMode.New replaces any earlier selection on the
                // layer) supplies selectedFeatures for the relationship pass. The attribute copy
                // comes from a separate Common.GetFeatureData query with the same parameters.
                // Online, a single query with all fields loaded serves both roles.
                if (AppSetting.IsOffline)
                {
                    await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                    selectedFeatures = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
                    mosquitoInspection = await FieldSeekerMAUI.Helpers.Common.GetFeatureData(queryParams, AppSetting.Layers.MosquitoInspection);
                }
                else
                {
                    var result = await (await Common.GetServiceFeatureTableByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap)).QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                     selectedFeatures = result;
                    mosquitoInspection = result.ToList();
                }



                if (mosquitoInspection.Any())
                {
                  
                    DisplayModalLoading(true);
                    foreach (Feature? FeaturesInfo in mosquitoInspection)
                    {
                      
                        // Copying the attributes lets the keys added below go into a separate
                        // dictionary instead of the feature's own attribute collection.
                        AttributesDictionary = new Dictionary<string, object>(FeaturesInfo.Attributes);
                        var resultAttachement = await ((ArcGISFeature)FeaturesInfo).GetAttachmentsAsync();
                        Dictionary<string, System.IO.MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, System.IO.MemoryStream>();
                        foreach (var attachment in resultAttachement)
                        {
                            // String.Contains compares ordinally and is case-sensitive, which is
                            // why PDF is checked in both letter cases. The prefixes "image/" and
                            // "text/" match any subtype. Attachments of other content types are
                            // skipped.
                            if (attachment.ContentType.Contains("image/") || attachment.ContentType.Contains("application/PDF") || attachment.ContentType.Contains("application/pdf") || attachment.ContentType.Contains("video/mp4") || attachment.ContentType.Contains("application/octet-stream") || attachment.ContentType.Contains("application/vnd.ms-excel") || attachment.ContentType.Contains("application/msword") || attachment.ContentType.Contains("text/") || attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") || attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                            {
                                // The attachment stream is disposed after its contents are copied,
                                // so the dictionary holds MemoryStream copies.
                                using (var stream = await attachment.GetDataAsync())
                                {
                                    // When two attachments share a name, the first one read is
                                    // kept; later ones are fetched but discarded.
                                    if (!ObjImageStreamDictionaryLis.ContainsKey(attachment.Name))
                                    {
                                        ObjImageStreamDictionaryLis.Add(attachment.Name, await Common.CopyToMemoryStream(stream));
                                    }
                                }
                            }
                          
                        }
                        // The key is only added when at least one attachment matched, so a missing
                        // ImageMemoryStreamList key means no usable attachments.
                        if (ObjImageStreamDictionaryLis.Count > 0)
                        {
                            AttributesDictionary.Add("ImageMemoryStreamList", ObjImageStreamDictionaryLis);
                           
                        }
                    }
                }

                List<HabitatRelateHistory> HabitatRelateHistories = new List<HabitatRelateHistory>();
                List<ContainerRelateHistory> ContainerRelateHistories = new List<ContainerRelateHistory>();

                IReadOnlyList<RelationshipInfo>? relationshipInfos = null;
                GeodatabaseFeatureTable geodatabaseFeatureTable = null;
                ServiceFeatureTable serviceFeatureTable = null;
                Dictionary<string, List<Feature>> DictionaryRelatedData = new Dictionary<string, List<Feature>>();
                // Second pass over the queried features, one at a time. Each feature is added to
                // the layer selection, its relationship metadata is read from the table's layer
                // info, and then the feature is loaded and all its related features are queried.
                foreach (Esri.ArcGISRuntime.Data.ArcGISFeature FeaturesInfo in selectedFeatures)
                {
                    SelectedFeatureLayer.SelectFeature(FeaturesInfo);
                    if (AppSetting.IsOffline)
                    {
                        // The table cast follows the mode: a geodatabase table offline, a service
                        // table online.
                        geodatabaseFeatureTable = FeaturesInfo.FeatureTable as GeodatabaseFeatureTable;
                        relationshipInfos = geodatabaseFeatureTable.LayerInfo.RelationshipInfos.ToList();

                    }
                    else
                    {
                        serviceFeatureTable = FeaturesInfo.FeatureTable as ServiceFeatureTable;
                        relationshipInfos = serviceFeatureTable.LayerInfo.RelationshipInfos.ToList();
                    }
                    if (relationshipInfos != null)
                    {
                        IReadOnlyList<RelatedFeatureQueryResult>? relatedQueryResults = null;
                        await FeaturesInfo.LoadAsync();
                        if (AppSetting.IsOffline)
                        {
                            relatedQueryResults = await geodatabaseFeatureTable.QueryRelatedFeaturesAsync(FeaturesInfo);
                        }
                        else
                        {
                            // An online related-feature query that fails is written to the console
                            // and leaves relatedQueryResults null. That feature then contributes
                            // no related data, and the rest of the method continues.
                            try
                            {
                                relatedQueryResults = await serviceFeatureTable.QueryRelatedFeaturesAsync(FeaturesInfo);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }

                        }

                        if (relatedQueryResults != null && relatedQueryResults.ToList().Any())
                        {
                            List<FeatureAttributesHelper> FeatureAttributesHelperList = new List<FeatureAttributesHelper>();
                            // Each RelatedFeatureQueryResult holds the features from one
                            // relationship of the inspection, so all related tables are visited in
                            // turn.
                            foreach (RelatedFeatureQueryResult? relatedQueryResult in relatedQueryResults.ToArray())
                            {
                                if (relatedQueryResult.ToArray().Length > 0)
                                {
                                    foreach (Feature? inspection in relatedQueryResult.ToArray())
                                    {
                                        FeatureAttributesHelper featureAttributesHelper = new FeatureAttributesHelper();
                                        await ((ArcGISFeature)inspection).LoadAsync();
                                        ArcGISFeature ObjArcGISFeature = (ArcGISFeature)inspection;
                                        await ObjArcGISFeature.LoadAsync();
                                        var resultAttachement = ObjArcGISFeature.GetAttachmentsAsync();
                                        var AttributesDictionaryInfo = new Dictionary<string, object>(inspection.Attributes);

                                        // Rows are routed by table name: treatment rows go to
                                        // TreatmentData and inspection sample rows to SampleData.
                                        // Rows from any other related table are checked for a
                                        // container type first, and for a habitat type only when
                                        // no container type is set.
                                        if (inspection.FeatureTable.TableName == AppSetting.Layers.Treatment)
                                        {
                                            TreatmentData.Add(inspection);
                                        }
                                        else if (inspection.FeatureTable.TableName == AppSetting.Layers.InspectionSample)
                                        {
                                            SampleData.Add(inspection);

                                        }
                                        else
                                        {
                                            // Values are split on the pipe and trimmed. For "Tire
                                            // | Bucket" the split gives "Tire " and " Bucket",
                                            // which are added as Tire and Bucket. A single value
                                            // such as "Tire " yields Tire, and an empty string
                                            // adds one empty entry, since Split always returns at
                                            // least one element.
                                            if (AttributesDictionaryInfo.ContainsKey(AppSetting.Field.ContainerTypeKey) && AttributesDictionaryInfo[AppSetting.Field.ContainerTypeKey] != null)
                                            {
                                                var ArrayOfType = AttributesDictionaryInfo[AppSetting.Field.ContainerTypeKey].ToString();
                                                var arrayOfContainerTypesData = ArrayOfType.Split("|");
                                                if (arrayOfContainerTypesData.Length > 1)
                                                {
                                                    foreach (var containerTypeString in arrayOfContainerTypesData)
                                                    {
                                                        ContainerType.Add(containerTypeString.ToString().Trim());
                                                    }
                                                }
                                                else
                                                {
                                                    ContainerType.Add(arrayOfContainerTypesData.FirstOrDefault().Trim());


                                                }
                                               
                                            // The history row keeps the untrimmed, unsplit string
                                            // alongside the record's ObjectId; the ObjectId
                                            // indexer throws if that key is missing.
                                            ContainerRelateHistories.Add(new ContainerRelateHistory { ObjectId = AttributesDictionaryInfo[AppSetting.Field.ObjectId].ToString(),  ContainerType = ArrayOfType});
                                           
                                            }
                                            else if (AttributesDictionaryInfo.ContainsKey(AppSetting.Field.HABITATTYPE) && AttributesDictionaryInfo[AppSetting.Field.HABITATTYPE] != null)
                                            {
                                                // A record with both a container type and a habitat
                                                // type contributes only its container type, because
                                                // this branch runs only when the container key is
                                                // absent or null.
                                                var ArrayOfType = AttributesDictionaryInfo[AppSetting.Field.HABITATTYPE].ToString();
                                                var arrayOfContainerTypesData = ArrayOfType.Split("|");
                                                if (arrayOfContainerTypesData.Length > 1)
                                                {
                                                    foreach (var containerTypeString in arrayOfContainerTypesData)
                                                    {
                                                        HabitatType.Add(containerTypeString.ToString().Trim());
                                                    }
                                                }
                                                else
                                                {
                                                    HabitatType.Add(arrayOfContainerTypesData.FirstOrDefault().Trim());


                                                }
                                                HabitatRelateHistories.Add(new HabitatRelateHistory { ObjectId = AttributesDictionaryInfo[AppSetting.Field.ObjectId].ToString(), HabitatType = ArrayOfType});
                                            }
                                        }
                                    }

                                  

                                }


                            }

                        }
                        // Reset per feature so a failed online query on the next feature cannot
                        // reuse this feature's results.
                        relatedQueryResults = null;
                    }


                }
                if (!DictionaryRelatedData.ContainsKey(AppSetting.Field.TreatmentDataKey))
                {
                    DictionaryRelatedData.Add(AppSetting.Field.TreatmentDataKey, TreatmentData);
                }
                else
                {
                    DictionaryRelatedData[AppSetting.Field.TreatmentDataKey] = TreatmentData;
                }
                if (!DictionaryRelatedData.ContainsKey(AppSetting.Field.SampleDataKey))
                {
                    DictionaryRelatedData.Add(AppSetting.Field.SampleDataKey, SampleData);
                }
                else
                {
                    DictionaryRelatedData[AppSetting.Field.SampleDataKey] = SampleData;
                }
                // Defaults are only filled when inspection attributes exist, and existing
                // attribute values win over them. LPObjectIdKey is the exception: it is always set
                // to LPPObjectId.
                if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                {
                    if (!AttributesDictionary.ContainsKey(AppSetting.Field.HABITATTYPE))
                    {
                        AttributesDictionary.Add(AppSetting.Field.HABITATTYPE, HabitatType);
                    }
                    if (!AttributesDictionary.ContainsKey(AppSetting.Field.ContainerTypeKey))
                    {
                        AttributesDictionary.Add(AppSetting.Field.ContainerTypeKey, ContainerType);
                    }
                    if (!AttributesDictionary.ContainsKey("FeaturesMode")) 
                    {
                        AttributesDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString());
                    }
                    if (!AttributesDictionary.ContainsKey(AppSetting.Field.Name))
                    {
                        AttributesDictionary.Add(AppSetting.Field.Name, LblLocation.Text);
                    }
                    if (!AttributesDictionary.ContainsKey("PageTitle"))
                    {
                        AttributesDictionary.Add("PageTitle", "History");
                    }
                    if (!AttributesDictionary.ContainsKey("InfoTitle"))
                    {
                        AttributesDictionary.Add("InfoTitle", "Site Visit");
                    }
                    if (!AttributesDictionary.ContainsKey(AppSetting.Field.NEXTACTIONDATESCHEDULED))
                    {
                        // With LarvInspectIntrval of 7, the default next action date is seven days
                        // after the current local time.
                        AttributesDictionary.Add(AppSetting.Field.NEXTACTIONDATESCHEDULED, DateTime.Now.AddDays(AppSetting.LarvInspectIntrval));
                    }
                    if (!AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
                    {
                        // LOCTYPE starts empty here; the navigating mode overwrites it with PT,
                        // LN, PL or SR.
                        AttributesDictionary.Add(AppSetting.Field.LOCTYPE,"");
                    }
                    if (!AttributesDictionary.ContainsKey(AppSetting.Field.LPObjectIdKey))
                    {
                        AttributesDictionary.Add(AppSetting.Field.LPObjectIdKey, LPPObjectId);
                    }
                    else
                    {
                        AttributesDictionary[AppSetting.Field.LPObjectIdKey] = LPPObjectId;

                    }
                    // The centre point geometry from TempAttributesDictionary, when present,
                    // overwrites any value already in the attributes.
                    if (TempAttributesDictionary != null && TempAttributesDictionary.ContainsKey("FeatureCenterPointGeometry"))
                    {
                        AttributesDictionary["FeatureCenterPointGeometry"] = TempAttributesDictionary["FeatureCenterPointGeometry"];
                    }
                }
                // The cached model takes ToList snapshots of the page-level TreatmentData and
                // SampleData lists. This method appends to those lists without clearing them, so
                // each snapshot holds whatever they already contained plus this call's rows. A
                // model is added even when no inspection matched, with an empty attribute
                // dictionary. Repeated calls with the same objID add more models, and the lookup
                // below takes the first.
                SiteVisitDetailModels.Add(new SiteVisitDetailModel { ObjectId = objID, AttributesDictionary = AttributesDictionary, TreatmentData = TreatmentData.ToList(), SampleData = SampleData.ToList(), HabitatRelateHistories = HabitatRelateHistories, ContainerRelateHistories = ContainerRelateHistories });
            }
            else
            {
                // If no gathering call cached this objID, objSiteVisitDetailModel is null. The
                // attribute accesses below then throw, and the outer catch logs the exception
                // without navigating.
                var objSiteVisitDetailModel = SiteVisitDetailModels.Where(x => x.ObjectId == objID).FirstOrDefault();
                // The related-data map is rebuilt from the cached lists; a key is left out when
                // its list is null.
                Dictionary<string, List<Feature>> DictionaryRelatedData = new Dictionary<string, List<Feature>>();
                if (objSiteVisitDetailModel != null)
                {
                    if (objSiteVisitDetailModel.TreatmentData != null)
                    {
                        DictionaryRelatedData.Add(AppSetting.Field.TreatmentDataKey, objSiteVisitDetailModel.TreatmentData);
                    }
                    if (objSiteVisitDetailModel.SampleData != null)
                    {
                        DictionaryRelatedData.Add(AppSetting.Field.SampleDataKey, objSiteVisitDetailModel.SampleData);
                    }
                }

                // Point, line or polygon location information takes precedence over service
                // request information. When both are null, nothing is stamped and no page opens.
                if (_pointLocationFeaturesInformation != null)
                {
                    // Each branch writes the same keys and differs only in FeaturesType and the
                    // LOCTYPE code: PT for a point location, LN for a line location, PL for any
                    // other location type.
                    if (_pointLocationFeaturesInformation.FeaturesType == AppSetting.Layers.PointLocation)
                    {
                        // FeaturesType is added only when absent, while the other keys are
                        // overwritten on every navigation. The detail page receives the cached
                        // dictionary itself, not a copy.
                        if (!objSiteVisitDetailModel.AttributesDictionary.ContainsKey("FeaturesType"))
                        {
                            objSiteVisitDetailModel.AttributesDictionary.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString());
                        }
                        objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.LOCTYPE] = "PT";
                        objSiteVisitDetailModel.AttributesDictionary["PageTitle"] = "History";
                        objSiteVisitDetailModel.AttributesDictionary["InfoTitle"] = "Site Visit";
                        objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.ENDDATETIME] = objEnddatetime;
                        objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.StartDateTimeKey] = objStartDateTime;
                        objSiteVisitDetailModel.AttributesDictionary["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString();
                        // The loading overlay is hidden before the page is pushed so it does not
                        // cover the detail screen.
                        DisplayModalLoading(false);
                        await Navigation.PushAsync(new SiteVisitMosquitoInspection(objSiteVisitDetailModel.AttributesDictionary, _isEditFlag, DictionaryRelatedData, objSiteVisitDetailModel.HabitatRelateHistories, objSiteVisitDetailModel.ContainerRelateHistories));
                        (sender as CollectionView).SelectedItem = null;
                    }
                    else if (_pointLocationFeaturesInformation.FeaturesType == AppSetting.Layers.LineLocation)
                    {
                        if (!objSiteVisitDetailModel.AttributesDictionary.ContainsKey("FeaturesType"))
                        {
                            objSiteVisitDetailModel.AttributesDictionary.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Line.ToString());
                        }
                        objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.LOCTYPE] = "LN";
                        objSiteVisitDetailModel.AttributesDictionary["PageTitle"] = "History";
                        objSiteVisitDetailModel.AttributesDictionary["InfoTitle"] = "Site Visit";
                        objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.ENDDATETIME] = objEnddatetime;
                        objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.StartDateTimeKey] = objStartDateTime;
                        objSiteVisitDetailModel.AttributesDictionary["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString();
                        DisplayModalLoading(false);
                        await Navigation.PushAsync(new SiteVisitMosquitoInspection(objSiteVisitDetailModel.AttributesDictionary, _isEditFlag, DictionaryRelatedData, objSiteVisitDetailModel.HabitatRelateHistories, objSiteVisitDetailModel.ContainerRelateHistories));
                        (sender as CollectionView).SelectedItem = null;
                    }
                    else
                    {
                        // Any location type other than point or line is treated as a polygon.
                        if (!objSiteVisitDetailModel.AttributesDictionary.ContainsKey("FeaturesType"))
                        {
                            objSiteVisitDetailModel.AttributesDictionary.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Polygon.ToString());
                        }
                        objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.LOCTYPE] = "PL";
                        objSiteVisitDetailModel.AttributesDictionary["PageTitle"] = "History";
                        objSiteVisitDetailModel.AttributesDictionary["InfoTitle"] = "Site Visit";
                        objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.ENDDATETIME] = objEnddatetime;
                        objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.StartDateTimeKey] = objStartDateTime;
                        objSiteVisitDetailModel.AttributesDictionary["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString();
                        DisplayModalLoading(false);
                        await Navigation.PushAsync(new SiteVisitMosquitoInspection(objSiteVisitDetailModel.AttributesDictionary, _isEditFlag, DictionaryRelatedData, objSiteVisitDetailModel.HabitatRelateHistories, objSiteVisitDetailModel.ContainerRelateHistories));
                        (sender as CollectionView).SelectedItem = null;
                    }
                }
                else if (_servicesRequestInformation != null)
                {
                    // A service request opens as a polygon geometry type with the location type
                    // code SR.
                    if (!objSiteVisitDetailModel.AttributesDictionary.ContainsKey("FeaturesType"))
                    {
                        objSiteVisitDetailModel.AttributesDictionary.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Polygon.ToString());
                    }

                    objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.LOCTYPE] = "SR";
                    objSiteVisitDetailModel.AttributesDictionary["PageTitle"] = "History";
                    objSiteVisitDetailModel.AttributesDictionary["InfoTitle"] = "Site Visit";
                    objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.ENDDATETIME] = objEnddatetime;
                    objSiteVisitDetailModel.AttributesDictionary[AppSetting.Field.StartDateTimeKey] = objStartDateTime;
                    objSiteVisitDetailModel.AttributesDictionary["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString();
                    DisplayModalLoading(false);
                    await Navigation.PushAsync(new SiteVisitMosquitoInspection(objSiteVisitDetailModel.AttributesDictionary, _isEditFlag, DictionaryRelatedData, objSiteVisitDetailModel.HabitatRelateHistories, objSiteVisitDetailModel.ContainerRelateHistories));
                    (sender as CollectionView).SelectedItem = null;
                }
            }
        }
        catch (Exception ex)
        {


            // ToString includes the stack trace. The exception is not rethrown, so the caller sees
            // a normal completion.
            Console.WriteLine(ex.ToString());
        }






    }
}
