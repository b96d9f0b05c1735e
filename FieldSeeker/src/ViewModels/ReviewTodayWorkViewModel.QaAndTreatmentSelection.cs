/*
 * Handles a tapped item on the review-today screen by opening the matching record in a detail
 * view. Each handler finds the record in an in-memory list (QAList, BarrierSprayList or
 * TreatmentAreaList) by comparing the string form of ObjcetID with the passed id. It then edits
 * that record's attribute dictionary in place, adding navigation keys such as FeaturesMode and
 * PrevioueForm. Next it queries more data through ArcGIS Runtime, using the local geodatabase when
 * AppSetting.IsOffline is set and the feature service otherwise. The QA handler gathers related
 * larva and observation features for QAMosquitoInspection. The barrier, ULV and storm drain
 * handlers merge the linked treatment record and open AddSprayLocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;

namespace FieldSeeker.ViewModels
{
    /// <summary>
    /// View model class for review today work
    /// </summary>
    public partial class ReviewTodayWorkViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
    {
        #region private methods
        /// <summary>
        /// Move to QA Redords view afer clicked.
        /// </summary>
        /// <param name="ObjId"></param>
        private async void QA_ItemSelected(string ObjId)
        {
            // Every failure lands in the catch and stops navigation. This includes no matching id
            // (indexing an empty list throws), a missing geometry, a table of the wrong type or a
            // missing LOCATIONNAME key. Because the method is async void, callers cannot await it
            // or observe errors.
            try
            {
                #region Set Atrributes paramter for navigation

                // Only the first record whose ObjcetID string equals ObjId is used; duplicates
                // after it are ignored.
                var g = QAList.Where(x => x.ObjcetID.ToString() == ObjId).ToList()[0];
                // The new dictionary is discarded at once, so the dictionary returned by
                // FeatureAttributeDictionary is itself modified. Keys added below remain in that
                // object.
                Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();
                AttributesDictionary = g.FeatureAttributeDictionary;

                // The center of the geometry's extent is written on every selection, so a value
                // left by an earlier visit is replaced rather than kept.
                if (!AttributesDictionary.ContainsKey("FeatureCenterPointGeometry"))
                {
                    AttributesDictionary.Add("FeatureCenterPointGeometry", g.FeatureGeometry.Extent.GetCenter());
                }
                else if (AttributesDictionary.ContainsKey("FeatureCenterPointGeometry"))
                {
                    AttributesDictionary["FeatureCenterPointGeometry"] = g.FeatureGeometry.Extent.GetCenter();
                }

                // These lists collect container and habitat values from related features. They
                // reach the dictionary only if those keys are not already there.
                List<string> ContainerType = new List<string>();
                List<string> HabitatType = new List<string>();

                // An ObjectId already on the record is kept; the passed id is stored only when the
                // key is missing.
                if (!AttributesDictionary.ContainsKey(FieldSeeker.Models.AppSetting.Field.ObjectId))
                {
                    AttributesDictionary.Add(FieldSeeker.Models.AppSetting.Field.ObjectId, ObjId);
                }

                #endregion

                #region Query all data related to make related

                // The QA feature is read again from the QA mosquito inspection layer, so the loop
                // below has table-bound ArcGISFeature objects to pass to
                // QueryRelatedFeaturesAsync.
                var QueryResult = new List<Esri.ArcGISRuntime.Data.Feature>();

                // The cast must match the mode: offline expects a GeodatabaseFeatureTable, online
                // a ServiceFeatureTable, and a mismatch throws into the catch.
                if (FieldSeeker.Models.AppSetting.IsOffline)
                {
                    var Table = (Esri.ArcGISRuntime.Data.GeodatabaseFeatureTable)(await
                       FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.QAMosquitoInspection,
                       FieldSeeker.Models.WebMapModel.Webmap)).FeatureTable;

                    Esri.ArcGISRuntime.Data.QueryParameters QueryParam = new Esri.ArcGISRuntime.Data.QueryParameters();
                    // The id is inserted without quotes, so it is compared as a number. For
                    // example, with field name F and ObjId "42" the clause is "F = 42".
                    QueryParam.WhereClause = FieldSeeker.Models.AppSetting.Field.ObjectId + " = " + ObjId;
                    // Geometry is not needed, because the center point was already taken from the
                    // in-memory record.
                    QueryParam.ReturnGeometry = false;

                    QueryResult = (await Table.QueryFeaturesAsync(QueryParam)).ToList();
                }

                #region Check query result from Server

                else
                {
                    var Table = (Esri.ArcGISRuntime.Data.ServiceFeatureTable)(await
                        FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.QAMosquitoInspection,
                        FieldSeeker.Models.WebMapModel.Webmap)).FeatureTable;

                    Esri.ArcGISRuntime.Data.QueryParameters QueryParam = new Esri.ArcGISRuntime.Data.QueryParameters();
                    QueryParam.WhereClause = FieldSeeker.Models.AppSetting.Field.ObjectId + " = " + ObjId;
                    QueryParam.ReturnGeometry = false;

                    // LoadAll asks the service for every field of the matched feature; the offline
                    // query above passes no field option.
                    QueryResult = (await Table.QueryFeaturesAsync(QueryParam, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll)).ToList();
                }

                #endregion

                #endregion

                #region Make related data to use in mosquito rearings

                // Related features are bucketed by table name into these two lists, and
                // DictionaryRelatedData hands them to the QA view under fixed keys.
                var LarvaData = new List<Esri.ArcGISRuntime.Data.Feature>();
                var OvservationData = new List<Esri.ArcGISRuntime.Data.Feature>();
                var DictionaryRelatedData = new Dictionary<string, List<Esri.ArcGISRuntime.Data.Feature>>();

                #region Get related data from preoject Query

                // The query is by object id, so this loop normally sees zero or one feature.
                foreach (Esri.ArcGISRuntime.Data.ArcGISFeature Feature in QueryResult)
                {
                    List<Esri.ArcGISRuntime.ArcGISServices.RelationshipInfo> Relation = new List<Esri.ArcGISRuntime.ArcGISServices.RelationshipInfo>();
                    Esri.ArcGISRuntime.Data.ServiceFeatureTable rowsTable = null;
                    Esri.ArcGISRuntime.Data.GeodatabaseFeatureTable Table = null;

                    // Only one of Table and rowsTable is assigned, chosen by IsOffline. The
                    // related query below must take the same branch or it would call through a
                    // null table.
                    if (FieldSeeker.Models.AppSetting.IsOffline)
                    {
                        Table = Feature.FeatureTable as Esri.ArcGISRuntime.Data.GeodatabaseFeatureTable;
                        Relation = Table.LayerInfo.RelationshipInfos.ToList<Esri.ArcGISRuntime.ArcGISServices.RelationshipInfo>();
                    }
                    else
                    {
                        rowsTable = Feature.FeatureTable as Esri.ArcGISRuntime.Data.ServiceFeatureTable;
                        Relation = rowsTable.LayerInfo.RelationshipInfos.ToList<Esri.ArcGISRuntime.ArcGISServices.RelationshipInfo>();
                    }


                    if (Relation != null)
                    {
                        IReadOnlyList<Esri.ArcGISRuntime.Data.RelatedFeatureQueryResult> RelateResults = null;

                        if (FieldSeeker.Models.AppSetting.IsOffline)
                        {
                            // Called with only the feature, QueryRelatedFeaturesAsync covers all
                            // of the table's relationships and returns one result set per
                            // relationship.
                            RelateResults = await Table.QueryRelatedFeaturesAsync(Feature);
                        }
                        else
                        {
                            RelateResults = await rowsTable.QueryRelatedFeaturesAsync(Feature);
                        }

                        if (RelateResults != null)
                        {
                            if (RelateResults.ToList().Any())
                            {
                                foreach (var relatedResultss in RelateResults.ToArray())
                                {
                                    // Relationships with no related rows are skipped.
                                    if (relatedResultss.ToArray().Length > 0)
                                    {
                                        foreach (Esri.ArcGISRuntime.Data.Feature inspection in relatedResultss.ToArray())
                                        {
                                            // Each related feature is loaded before its attributes
                                            // are copied, so the snapshot in inspectionattrs holds
                                            // its loaded field values.
                                            await (inspection as Esri.ArcGISRuntime.Data.ArcGISFeature).LoadAsync();
                                            var inspectionattrs = new Dictionary<string, object>(inspection.Attributes);

                                            // A related feature from a table other than these two
                                            // goes in neither list, but it is still scanned for
                                            // container and habitat values below.
                                            if (inspection.FeatureTable.TableName == FieldSeeker.Models.AppSetting.Layers.QALarvCount)
                                            {
                                                LarvaData.Add(inspection);
                                            }

                                            if (inspection.FeatureTable.TableName == FieldSeeker.Models.AppSetting.Layers.QAProductObservation)
                                            {
                                                OvservationData.Add(inspection);
                                            }

                                            // Non-null values from every related feature are added
                                            // as strings, and repeats are kept. For example, two
                                            // related rows with habitat "X" give HabitatType ["X",
                                            // "X"].
                                            if (inspectionattrs.ContainsKey(FieldSeeker.Models.AppSetting.Field.ContainerTypeKey))
                                            {
                                                if (inspectionattrs[FieldSeeker.Models.AppSetting.Field.ContainerTypeKey] != null)
                                                {
                                                    ContainerType.Add(inspectionattrs[FieldSeeker.Models.AppSetting.Field.ContainerTypeKey].ToString());
                                                }
                                            }

                                            if (inspectionattrs.ContainsKey(FieldSeeker.Models.AppSetting.Field.HABITATTYPE))
                                            {
                                                if (inspectionattrs[FieldSeeker.Models.AppSetting.Field.HABITATTYPE] != null)
                                                {
                                                    HabitatType.Add(inspectionattrs[FieldSeeker.Models.AppSetting.Field.HABITATTYPE].ToString());
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Both keys are always added, even with empty lists, so the QA view receives both
                // entries.
                DictionaryRelatedData.Add("LarvaData", LarvaData);
                DictionaryRelatedData.Add("OvservationData", OvservationData);
                #endregion
                #endregion

                #region Add keys in param for new view to which to navigate

                // Navigation keys are added only when the dictionary has at least one entry.
                if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                {
                    if (!AttributesDictionary.ContainsKey(FieldSeeker.Models.AppSetting.Field.HABITATTYPE))
                    {
                        // The collected lists are stored only when the record lacks these keys.
                        // The entry may therefore hold a List<string> from here or the record's
                        // original value.
                        AttributesDictionary.Add(FieldSeeker.Models.AppSetting.Field.HABITATTYPE, HabitatType);
                    }

                    if (!AttributesDictionary.ContainsKey(FieldSeeker.Models.AppSetting.Field.ContainerTypeKey))
                    {
                        AttributesDictionary.Add(FieldSeeker.Models.AppSetting.Field.ContainerTypeKey, ContainerType);
                    }

                    // FeaturesMode is forced to Information on every selection, while FeaturesType
                    // is set to Point only when missing.
                    if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                    {
                        AttributesDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString());
                    }
                    else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                    {
                        AttributesDictionary["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString();
                    }


                    if (!AttributesDictionary.ContainsKey("FeaturesType"))
                    {
                        AttributesDictionary.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString());
                    }

                    if (!AttributesDictionary.ContainsKey(FieldSeeker.Models.AppSetting.Field.Name))
                    {
                        // Name falls back to the LOCATIONNAME value. The indexer throws
                        // KeyNotFoundException if LOCATIONNAME is absent, which ends in the catch
                        // with no navigation.
                        AttributesDictionary.Add(FieldSeeker.Models.AppSetting.Field.Name, AttributesDictionary[FieldSeeker.Models.AppSetting.Field.LOCATIONNAME]);
                    }

                    // PageTitle and InfoTitle are always overwritten with the QA titles.
                    // PrevioueForm is added only when missing, so an existing value wins.
                    if (!AttributesDictionary.ContainsKey("PageTitle"))
                    {
                        AttributesDictionary.Add("PageTitle", "QA ACTIVITY");
                    }
                    else
                    {
                        AttributesDictionary["PageTitle"] = "QA ACTIVITY";
                    }
                    if (!AttributesDictionary.ContainsKey("InfoTitle"))
                    {
                        AttributesDictionary.Add("InfoTitle", "QA Inspection");
                    }
                    else
                    {
                        AttributesDictionary["InfoTitle"] = "QA Inspection";
                    }

                    if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                    {
                        AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
                    }
                }

                #endregion

                //Navigate to qa records view
                await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.RecordActvity.QAMosquitoInspection(AttributesDictionary, true, DictionaryRelatedData), true);
            }
            catch (Exception ex)
            {
                // The error is sent to App Center crash reporting, and nothing else happens here.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Move to barrier view
        /// </summary>
        /// <param name="objId"></param>
        private async void Barrier_ItemSelected(string objId)
        {
            // The first BarrierSprayList record whose ObjcetID string equals objId is used. An
            // empty match throws into the catch.
            try
            {
            // Get barrier record from id
            var barrierList = BarrierSprayList.Where(x => x.ObjcetID.ToString() == objId).ToList();

            var v = barrierList[0];
            Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();
            // As in the QA handler, the record's own attribute dictionary is edited in place.
            AttributesDictionary = v.FeatureAttributeDictionary;

            // Add geometry from barrier
            if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
            {
                // The full geometry, not its center, is stored and replaces any earlier value.
                AttributesDictionary.Add("FeatureGeometry", v.FeatureGeometry);
            }
            else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
            {
                AttributesDictionary["FeatureGeometry"] = v.FeatureGeometry;
            }


            // FeaturesMode is always reset to Information.
            if (!AttributesDictionary.ContainsKey("FeaturesMode"))
            {
                AttributesDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString());
            }
            else if (AttributesDictionary.ContainsKey("FeaturesMode"))
            {
                AttributesDictionary["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString();
            }

            // The image stream list is added only when missing, so a list already stored under
            // this key is kept.
            if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
            {
                AttributesDictionary.Add("ImageMemoryStreamList", v.ObjImageStreamDictionaryList);
            }

            // SelectedFeatureLayer is always set to the barrier spray layer, looked up again on
            // each selection.
            if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary["SelectedFeatureLayer"] = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.BarrierSpray,
                    FieldSeeker.Models.WebMapModel.Webmap);
            }
            else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary.Add("SelectedFeatureLayer", await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.BarrierSpray,
                    FieldSeeker.Models.WebMapModel.Webmap));
            }


            // PrevioueForm is added only when missing, so an existing value wins.
            if (!AttributesDictionary.ContainsKey("PrevioueForm"))
            {
                AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
            }

            #region Get Treatment record from barrier's treatment id

            // The linked treatment record is looked up in the Treatment layer by global id.
            var TreatmentLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.Treatment,
                FieldSeeker.Models.WebMapModel.Webmap);
            Esri.ArcGISRuntime.Data.QueryParameters queryParams = new Esri.ArcGISRuntime.Data.QueryParameters();
            // The treatment id is parsed as a Guid, printed in lowercase D format and wrapped in
            // braces. For example, "{3F2504E0-4F89-11D3-9A0C-0305E82C3301}" becomes "... =
            // UPPER('{3f2504e0-4f89-11d3-9a0c-0305e82c3301}')". There is no null check here: a
            // missing key, a null value or a non-Guid string throws into the catch.
            queryParams.WhereClause = FieldSeeker.Models.AppSetting.Field.GlobalIdUpper + " = UPPER('{" +
                    new Guid(barrierList[0].FeatureAttributeDictionary[FieldSeeker.Models.AppSetting.Field.TreatId].ToString())
                     .ToString() + "}')";
            queryParams.ReturnGeometry = false;

            Esri.ArcGISRuntime.Data.FeatureQueryResult TreatQueryResult = null;

            #region Check query from local geodatabase

            // The table is cast to the type for the current mode, and only the online query
            // requests all fields.
            if (FieldSeeker.Models.AppSetting.IsOffline)
            {
                TreatQueryResult = await
               (TreatmentLayer.FeatureTable as Esri.ArcGISRuntime.Data.GeodatabaseFeatureTable).QueryFeaturesAsync(queryParams);
            }

            #endregion

            #region Check query from Server

            else
            {
                TreatQueryResult = await
              ((TreatmentLayer.FeatureTable as Esri.ArcGISRuntime.Data.ServiceFeatureTable)).QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll);
            }

            #endregion

            // Treatment attributes are added only for keys the barrier record lacks, so barrier
            // values win on shared names. A colliding key that contains the ObjectId name is saved
            // once under TreatObjID. For example, if both records have the ObjectId field, the
            // barrier's value stays and the treatment's value goes to TreatObjID.
            if ((TreatQueryResult != null) && (TreatQueryResult.ToList().Any()))
            {
                foreach (var TreatFeature in TreatQueryResult.ToArray())
                {
                    foreach (KeyValuePair<string, object> feature in TreatFeature.Attributes)
                    {
                        if (!AttributesDictionary.ContainsKey(feature.Key))
                        {
                            AttributesDictionary.Add(feature.Key, feature.Value);
                        }
                        else if (feature.Key.Contains(FieldSeeker.Models.AppSetting.Field.ObjectId) &&
                            (!AttributesDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.TreatObjID)))
                        {
                            AttributesDictionary.Add(FieldSeeker.Models.AppSetting.Field.TreatObjID, feature.Value);
                        }
                    }
                }
            }

            #endregion

            // The same view is opened by the ULV and storm drain handlers; only the
            // NewLocationType value differs.
            await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.AddLocation.AddSprayLocation(AttributesDictionary, Enums.NewLocationType.BarrierLocation), true);
            }
            catch (Exception ex)
            {
                // Errors go to App Center crash reporting and skip navigation.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Move to ULV location view
        /// </summary>
        /// <param name="objId"></param>

        private async void ULV_ItemSelected(string objId)
        {
            try
            {
            // ULV records come from TreatmentAreaList, the same list the storm drain handler
            // searches.
            var treatmentList = TreatmentAreaList.Where(x => x.ObjcetID.ToString() == objId).ToList();

            var v = treatmentList[0];
            Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();
            // The record's dictionary is modified directly, not copied.
            AttributesDictionary = v.FeatureAttributeDictionary;

            // The geometry is always refreshed from the in-memory record.
            if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
            {
                AttributesDictionary.Add("FeatureGeometry", v.FeatureGeometry);
            }
            else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
            {
                AttributesDictionary["FeatureGeometry"] = v.FeatureGeometry;
            }


            // FeaturesMode is always reset to Information.
            if (!AttributesDictionary.ContainsKey("FeaturesMode"))
            {
                AttributesDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString());
            }
            else if (AttributesDictionary.ContainsKey("FeaturesMode"))
            {
                AttributesDictionary["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString();
            }

            // Image streams are added only when the key is missing.
            if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
            {
                AttributesDictionary.Add("ImageMemoryStreamList", v.ObjImageStreamDictionaryList);
            }

            // SelectedFeatureLayer is always replaced with the treatment area layer.
            if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary["SelectedFeatureLayer"] =
                    await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.TreatmentArea,
                    FieldSeeker.Models.WebMapModel.Webmap);
            }
            else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary.Add("SelectedFeatureLayer",
                    await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.TreatmentArea,
                    FieldSeeker.Models.WebMapModel.Webmap));
            }

            // PrevioueForm is added only when missing.
            if (!AttributesDictionary.ContainsKey("PrevioueForm"))
            {
                AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
            }

            #region Get Treatment record from ULV treatment id

            // The Treatment layer is fetched even when there is no treatment id to query.
            var TreatmentLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.Treatment,
                FieldSeeker.Models.WebMapModel.Webmap);
            Esri.ArcGISRuntime.Data.QueryParameters queryParams = new Esri.ArcGISRuntime.Data.QueryParameters();
            // Unlike the barrier handler, a null treatment id leaves WhereClause unset. The
            // indexer still throws if the TreatId key itself is missing.
            if (treatmentList[0].FeatureAttributeDictionary[FieldSeeker.Models.AppSetting.Field.TreatId] != null)
            {
                queryParams.WhereClause = FieldSeeker.Models.AppSetting.Field.GlobalIdUpper + " = UPPER('{" +
                       new Guid(treatmentList[0].FeatureAttributeDictionary[FieldSeeker.Models.AppSetting.Field.TreatId].ToString())
                        .ToString() + "}')";
            }

            queryParams.ReturnGeometry = false;

            Esri.ArcGISRuntime.Data.FeatureQueryResult TreatQueryResult = null;

            // With no where clause the query is skipped and TreatQueryResult stays null. The merge
            // below is then bypassed, and the view opens with the record's own attributes only.
            if (string.IsNullOrEmpty(queryParams.WhereClause))
            {
                // Without a treatment id there is no treatment to merge.
            }
            else if (FieldSeeker.Models.AppSetting.IsOffline)
            {
                TreatQueryResult = await
               (TreatmentLayer.FeatureTable as Esri.ArcGISRuntime.Data.GeodatabaseFeatureTable).QueryFeaturesAsync(queryParams);
            }
            else
            {
                TreatQueryResult = await
              ((TreatmentLayer.FeatureTable as Esri.ArcGISRuntime.Data.ServiceFeatureTable)).QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll);
            }


            // This uses the same merge rule as the barrier handler: existing keys win, and the
            // treatment's object id is saved under TreatObjID once.
            if ((TreatQueryResult != null) && (TreatQueryResult.ToList().Any()))
            {
                foreach (var TreatFeature in TreatQueryResult.ToArray())
                {
                    foreach (KeyValuePair<string, object> feature in TreatFeature.Attributes)
                    {
                        if (!AttributesDictionary.ContainsKey(feature.Key))
                        {
                            AttributesDictionary.Add(feature.Key, feature.Value);
                        }
                        else if (feature.Key.Contains(FieldSeeker.Models.AppSetting.Field.ObjectId) &&
                            (!AttributesDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.TreatObjID)))
                        {
                            AttributesDictionary.Add(FieldSeeker.Models.AppSetting.Field.TreatObjID, feature.Value);
                        }
                    }
                }
            }

            #endregion

            // This opens the spray location view as a ULV location.
            await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.AddLocation.AddSprayLocation(AttributesDictionary, Enums.NewLocationType.ULVLocation), true);
            }
            catch (Exception ex)
            {
                // Errors go to App Center crash reporting and skip navigation.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Move SD Location view.
        /// </summary>
        /// <param name="objId"></param>
        private async void SD_ItemSelected(string objId)
        {
            //Get the record from selected id
            try
            {
                // This handler matches the ULV handler step for step except for the location type
                // pushed and the way errors are reported.
                var treatmentList = TreatmentAreaList.Where(x => x.ObjcetID.ToString() == objId).ToList();

                var v = treatmentList[0];
                Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();
                // The record's dictionary is modified directly, not copied.
                AttributesDictionary = v.FeatureAttributeDictionary;

                //set retrive value into dictionary to navigate on given view
                if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                {
                    AttributesDictionary.Add("FeatureGeometry", v.FeatureGeometry);
                }
                else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                {
                    AttributesDictionary["FeatureGeometry"] = v.FeatureGeometry;
                }

                // FeaturesMode is always reset to Information.
                if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                {
                    AttributesDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString());
                }
                else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                {
                    AttributesDictionary["FeaturesMode"] = FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString();
                }

                // Image streams are added only when the key is missing.
                if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
                {
                    AttributesDictionary.Add("ImageMemoryStreamList", v.ObjImageStreamDictionaryList);
                }

                // SelectedFeatureLayer is always replaced with the treatment area layer.
                if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
                {
                    AttributesDictionary["SelectedFeatureLayer"] =
                        await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.TreatmentArea,
                        FieldSeeker.Models.WebMapModel.Webmap);
                }
                else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
                {
                    AttributesDictionary.Add("SelectedFeatureLayer",
                        await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.TreatmentArea,
                        FieldSeeker.Models.WebMapModel.Webmap));
                }

                // PrevioueForm is added only when missing.
                if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                {
                    AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
                }

                #region Get Treatment record from selected id's treatment id
                var TreatmentLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.Treatment,
                    FieldSeeker.Models.WebMapModel.Webmap);
                Esri.ArcGISRuntime.Data.QueryParameters queryParams = new Esri.ArcGISRuntime.Data.QueryParameters();
                // A null treatment id leaves the clause unset, and the treatment query below is
                // skipped.
                if (treatmentList[0].FeatureAttributeDictionary[FieldSeeker.Models.AppSetting.Field.TreatId] != null)
                {

                    queryParams.WhereClause = FieldSeeker.Models.AppSetting.Field.GlobalIdUpper + " = UPPER('{" +
                               new Guid(treatmentList[0].FeatureAttributeDictionary[FieldSeeker.Models.AppSetting.Field.TreatId].ToString())
                                .ToString() + "}')";
                }

                queryParams.ReturnGeometry = false;

                Esri.ArcGISRuntime.Data.FeatureQueryResult TreatQueryResult = null;

                // An unset clause skips the query, so no treatment attributes are merged.
                if (string.IsNullOrEmpty(queryParams.WhereClause))
                {
                    // Without a treatment id there is no treatment to merge.
                }
                else if (FieldSeeker.Models.AppSetting.IsOffline)
                {
                    TreatQueryResult = await
                       (TreatmentLayer.FeatureTable as Esri.ArcGISRuntime.Data.GeodatabaseFeatureTable).QueryFeaturesAsync(queryParams);
                }

                #region Check query result from server
                else
                {
                    TreatQueryResult = await
                        ((TreatmentLayer.FeatureTable as Esri.ArcGISRuntime.Data.ServiceFeatureTable)).QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll);
                }

                #endregion

                // Existing keys win, and the treatment's object id is stored under TreatObjID
                // once.
                if ((TreatQueryResult != null) && (TreatQueryResult.ToList().Any()))
                {
                    foreach (var TreatFeature in TreatQueryResult.ToArray())
                    {
                        foreach (KeyValuePair<string, object> feature in TreatFeature.Attributes)
                        {
                            if (!AttributesDictionary.ContainsKey(feature.Key))
                            {
                                AttributesDictionary.Add(feature.Key, feature.Value);
                            }
                            else if (feature.Key.Contains(FieldSeeker.Models.AppSetting.Field.ObjectId)
                                && (!AttributesDictionary.Keys.Contains(FieldSeeker.Models.AppSetting.Field.TreatObjID)))
                            {
                                AttributesDictionary.Add(FieldSeeker.Models.AppSetting.Field.TreatObjID, feature.Value);
                            }
                        }
                    }
                }
                #endregion

                // This opens the spray location view as a storm drain location.
                await Application.Current.MainPage.Navigation.PushAsync(new FieldSeeker.Views.AddLocation.AddSprayLocation(AttributesDictionary, Enums.NewLocationType.StormDrainLocation), true);
            }
            catch (Exception ex)
            {
                // Unlike the other three handlers, errors here are only written to the console and
                // are not sent to crash reporting.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Show loader
        /// </summary>
        void ShowLoader()
        {
            // Sets the busy flag with a fixed "Processing..." label. This method does not clear
            // the flag.
            IsBusy = true;
            this.LoaderLabelText = "Processing...";
        }
        #endregion
    }
}
