/*
 * Handles a tap on a row of this page's list view and turns the selected FeatureAttributesHelper's
 * attribute dictionary into the input of the next page. The branch is chosen by the page's
 * _newLocationType. Most location kinds add create-mode keys, titles, geometries and a location
 * type, push RecordActivityUpdateForm and then remove this page from the navigation stack. QA,
 * site-visit sample and treatment rows push a detail page and keep this list underneath.
 * Site-visit sample rows first query related detail and container records from the sample's
 * feature table, either the offline geodatabase or the online service, and merge them in. The
 * handler reads and writes AttributesDictionary, InfoAttributeDictionary, ObjeDictionary,
 * SampleData, foreignKey and isEditSiteVisit, which the rest of the partial class shares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Constants;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using AppSetting = FieldSeeker.Models.AppSetting;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityForm : ContentPage
{
    /// <summary>
    /// Being async void, nothing awaits this handler, so every failure has to be caught inside it.
    /// The catch at the end does that for every branch.
    /// </summary>
    private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        try
        {
            // Clearing SelectedItem later in each branch makes the ListView raise ItemSelected
            // again with a null item. This return ends that second call before any cast runs.
            if (e.SelectedItem == null)
            {
                return;
            }

            // Only ListView senders whose selection is still set are handled. Any other sender
            // falls through and nothing happens.
            if (sender.GetType() == typeof(ListView) && RecordActivityListView.SelectedItem != null)
            {
                // This test starts its own if, apart from the chain that follows. A landing-count
                // row whose dictionary is null or empty therefore reaches the final else, and that
                // branch's own null/empty test then does nothing.
                if (_newLocationType == NewLocationType.LandingCountLocation)
                {
                    // The list's items are expected to be FeatureAttributesHelper. Any other item
                    // type throws InvalidCastException, which the catch at the end reports.
                    var featureHelper = (FeatureAttributesHelper)e.SelectedItem;
                    // The dictionary returned by the helper is stored in the shared field and
                    // extended in place. The next page receives that same object.
                    AttributesDictionary = featureHelper.FeatureAttributeDictionary;
                    if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                    {
                        // Dictionary.Add throws ArgumentException if a key is already present.
                        // Every key added here is therefore assumed to be absent from the
                        // feature's attributes.
                        AttributesDictionary.Add("FeaturesMode",
                            AppConstant.FeaturesMode.Create.ToString());
                        AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
                        AttributesDictionary.Add("PageTitle", "Landing Count");
                        AttributesDictionary.Add("InfoTitle", "Landing Count");
                        AttributesDictionary.Add("FeatureGeometry", featureHelper.FeatureGeometry);
                        AttributesDictionary.Add("FeatureCenterPointGeometry",
                            featureHelper.FeatureCenterPointGeometry);
                        // The location type is filled from featureHelper.Type only when it is
                        // missing or null. For example, LOCTYPE = null becomes the helper's Type,
                        // while an existing non-null value is left as it is.
                        if (AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE) &&
                            AttributesDictionary[AppSetting.Field.LOCTYPE] == null)
                        {
                            AttributesDictionary[AppSetting.Field.LOCTYPE] = featureHelper.Type;
                        }
                        else if (!AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
                        {
                            AttributesDictionary.Add(AppSetting.Field.LOCTYPE, featureHelper.Type);
                        }

                        // The push is awaited before this page is removed, so the new form is
                        // already on the stack. Going back from the form skips this list and
                        // returns to the page beneath it.
                        await Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary,
                            NewLocationType.LandingCountLocation));
                        (sender as ListView).SelectedItem = null;
                        // After the removal, this list page no longer exists in the stack.
                        Navigation.RemovePage(this);
                        return;
                    }
                }

                // This branch builds the same payload as the landing-count branch, with "Rodent
                // Inspection" as both titles.
                if (_newLocationType == NewLocationType.RodentInspection)
                {
                    var featureHelper = (FeatureAttributesHelper)e.SelectedItem;
                    AttributesDictionary = featureHelper.FeatureAttributeDictionary;
                    if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                    {
                        AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
                        AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
                        AttributesDictionary.Add("PageTitle", "Rodent Inspection");
                        AttributesDictionary.Add("InfoTitle", "Rodent Inspection");
                        AttributesDictionary.Add("FeatureGeometry", featureHelper.FeatureGeometry);
                        AttributesDictionary.Add("FeatureCenterPointGeometry",
                            featureHelper.FeatureCenterPointGeometry);
                        if (AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE) &&
                            AttributesDictionary[AppSetting.Field.LOCTYPE] == null)
                        {
                            AttributesDictionary[AppSetting.Field.LOCTYPE] = featureHelper.Type;
                        }
                        else if (!AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
                        {
                            AttributesDictionary.Add(AppSetting.Field.LOCTYPE, featureHelper.Type);
                        }

                        await Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary,
                            NewLocationType.RodentInspection));
                        (sender as ListView).SelectedItem = null;
                        Navigation.RemovePage(this);
                        return;
                    }
                }
                else if (_newLocationType == NewLocationType.QALarvCount)
                {
                    // QA rows are opened for viewing, not creation. There is no null or empty
                    // check here, and FeaturesMode is stored as the enum value rather than its
                    // string.
                    var featureHelper = (FeatureAttributesHelper)e.SelectedItem;
                    var attributesDictionary = featureHelper.FeatureAttributeDictionary;
                    attributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information);
                    // ObjeDictionary must hold PageTitle and InfoTitle. A missing key throws
                    // KeyNotFoundException, which the catch at the end reports.
                    attributesDictionary.Add("PageTitle", ObjeDictionary["PageTitle"]);
                    attributesDictionary.Add("InfoTitle", ObjeDictionary["InfoTitle"]);

                    // The third argument, true, is passed only by the two QA branches.
                    var qaLarvCountInformationPage = new RecordActivityUpdateForm(attributesDictionary,
                        NewLocationType.QALarvCount, true);
                    // The push task is handed to NoAwait instead of being awaited, so the
                    // selection is cleared at once. This page stays on the stack as the place to
                    // return to.
                    Navigation.PushAsync(qaLarvCountInformationPage).NoAwait();
                    (sender as ListView).SelectedItem = null;
                    return;
                }
                else if (_newLocationType == NewLocationType.QAProductObservation)
                {
                    // This branch matches the QA larval count branch, with the
                    // QAProductObservation location type.
                    var featureHelper = (FeatureAttributesHelper)e.SelectedItem;
                    var attributesDictionary = featureHelper.FeatureAttributeDictionary;
                    attributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information);
                    attributesDictionary.Add("PageTitle", ObjeDictionary["PageTitle"]);
                    attributesDictionary.Add("InfoTitle", ObjeDictionary["InfoTitle"]);

                    var qaFieldTechProductObservationPage = new RecordActivityUpdateForm(attributesDictionary,
                        NewLocationType.QAProductObservation, true);
                    Navigation.PushAsync(qaFieldTechProductObservationPage).NoAwait();
                    (sender as ListView).SelectedItem = null;
                    return;
                }
                else if (_newLocationType == NewLocationType.SampleLocation)
                {
                    // Sample locations use the create payload with "Sample Activity" titles. Here
                    // the page is removed before the selection is cleared, the reverse of the
                    // other create branches.
                    var featureHelper = (FeatureAttributesHelper)e.SelectedItem;
                    AttributesDictionary = featureHelper.FeatureAttributeDictionary;
                    if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                    {
                        AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
                        AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
                        AttributesDictionary.Add("PageTitle", "Sample Activity");
                        AttributesDictionary.Add("InfoTitle", "Sample Activity");
                        AttributesDictionary.Add("FeatureGeometry", featureHelper.FeatureGeometry);
                        AttributesDictionary.Add("FeatureCenterPointGeometry",
                            featureHelper.FeatureCenterPointGeometry);
                        if (AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE) &&
                            AttributesDictionary[AppSetting.Field.LOCTYPE] == null)
                        {
                            AttributesDictionary[AppSetting.Field.LOCTYPE] = featureHelper.Type;
                        }
                        else if (!AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
                        {
                            AttributesDictionary.Add(AppSetting.Field.LOCTYPE, featureHelper.Type);
                        }

                        await Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary,
                            NewLocationType.SampleLocation));
                        Navigation.RemovePage(this);
                        (sender as ListView).SelectedItem = null;
                        return;
                    }
                }
                else if (_newLocationType == NewLocationType.SiteVisitSampleList)
                {
                    // The empty dictionary is replaced on the next line by the row's own attribute
                    // dictionary, which is the one that gets extended.
                    var record = new Dictionary<string, object>();
                    record = ((FeatureAttributesHelper)e.SelectedItem).FeatureAttributeDictionary;


                    var sampleAttributeDictionary = new Dictionary<string, object>();
                    // The parent sample feature is the first in SampleData whose attribute values
                    // include this row's SAMPLEID. The match is by value across all attributes,
                    // not one field. With no match, inspection is null and the FeatureTable access
                    // below throws into the catch.
                    var inspection = SampleData.Where(x => x.Attributes.Values
                        .Contains(record[AppSetting.Field.SAMPLEID]!)).FirstOrDefault();

                    IReadOnlyList<RelatedFeatureQueryResult>? result = null;
                    var relationshipInfos = new List<RelationshipInfo>();

                    GeodatabaseFeatureTable geotable = null;
                    ServiceFeatureTable servicetable = null;
                    // The cast uses as, so if the table is not the kind IsOffline expects, the
                    // table is null and LayerInfo throws.
                    if (AppSetting.IsOffline)
                    {
                        geotable = inspection.FeatureTable as GeodatabaseFeatureTable;
                        relationshipInfos = geotable.LayerInfo.RelationshipInfos.ToList();
                    }
                    else
                    {
                        servicetable = inspection.FeatureTable as ServiceFeatureTable;
                        relationshipInfos = servicetable.LayerInfo.RelationshipInfos.ToList();
                    }

                    if (relationshipInfos != null)
                    {
                        foreach (var relationshipInfo in relationshipInfos)
                        {
                            // Detail rows come through the relationship with this exact name.
                            if (relationshipInfo.Name == "InspectionSampleDetailRelate")
                            {
                                var queryParams = new RelatedQueryParameters(relationshipInfo);
                                // The where clause "1=1" matches every related row.
                                queryParams.WhereClause = "1=1";
                                if (AppSetting.IsOffline)
                                {
                                    result = await geotable.QueryRelatedFeaturesAsync(
                                        inspection as ArcGISFeature, queryParams);
                                }
                                else
                                {
                                    // The online call passes no RelatedQueryParameters, so it
                                    // queries across all of the feature's relationships. The
                                    // TableName test below keeps only detail rows.
                                    result =
                                        await servicetable.QueryRelatedFeaturesAsync(inspection as ArcGISFeature);
                                }

                                // Each result holds the features of one relationship. Only rows
                                // from the InspectionSampleDetail table are loaded, and then their
                                // attributes are copied.
                                foreach (var queryResult in result.ToArray())
                                {
                                    if (queryResult.ToArray().Length > 0)
                                    {
                                        foreach (var item in queryResult.ToArray())
                                        {
                                            var ins = item;
                                            if (ins.FeatureTable.TableName ==
                                                AppSetting.Layers.InspectionSampleDetail)
                                            {
                                                // LoadAsync is called before the attributes are read
                                                // so that the feature's full set of fields is
                                                // available.
                                                await (ins as ArcGISFeature).LoadAsync();
                                                foreach (var attribute in ins.Attributes)
                                                {
                                                    // A key already copied keeps its first value, so a
                                                    // second related detail row does not replace it.
                                                    sampleAttributeDictionary.TryAdd(attribute.Key,
                                                        attribute.Value);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // The same ContainerRelate constant is compared with the relationship
                            // name here and with the table name below.
                            if (relationshipInfo.Name == AppSetting.Layers.ContainerRelate)
                            {
                                var queryParams = new RelatedQueryParameters(relationshipInfo);
                                queryParams.WhereClause = "1=1";
                                if (AppSetting.IsOffline)
                                {
                                    result = await geotable.QueryRelatedFeaturesAsync(
                                        inspection as ArcGISFeature, queryParams);
                                }
                                else
                                {
                                    // The online container query passes the parameters and
                                    // QueryFeatureFields.LoadAll, unlike the detail query above.
                                    result = await servicetable.QueryRelatedFeaturesAsync(
                                        inspection as ArcGISFeature, queryParams,
                                        QueryFeatureFields.LoadAll);
                                }

                                foreach (var queryResult in result.ToArray())
                                {
                                    if (queryResult.ToArray().Length > 0)
                                    {
                                        foreach (var item in queryResult.ToArray())
                                        {
                                            var ins = item;
                                            if (ins.FeatureTable.TableName ==
                                                AppSetting.Layers.ContainerRelate)
                                            {
                                                await (ins as ArcGISFeature).LoadAsync();
                                                // Only a non-null container type is written, and it
                                                // overwrites any value copied from a detail row.
                                                // When several containers have one, the last row
                                                // read wins.
                                                if (ins.Attributes.ContainsKey(AppSetting.Field
                                                    .ContainerTypeKey))
                                                {
                                                    if (ins.Attributes[AppSetting.Field.ContainerTypeKey] !=
                                                        null)
                                                    {
                                                        sampleAttributeDictionary[
                                                            AppSetting.Field.ContainerTypeKey] =
                                                            ins.Attributes[AppSetting.Field.ContainerTypeKey];
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Keys already in the record keep their values. Missing keys get Information
                    // mode and the titles.
                    if (!record.Keys.Contains("FeaturesMode"))
                    {
                        record.Add("FeaturesMode", AppConstant.FeaturesMode.Information);
                    }

                    if (!record.Keys.Contains("PageTitle"))
                    {
                        // Add still reads ObjeDictionary["PageTitle"], so that key must exist,
                        // even though the value is replaced with "Sample" on the next line.
                        record.Add("PageTitle", ObjeDictionary["PageTitle"]);
                        record["PageTitle"] = "Sample";
                    }

                    if (!record.Keys.Contains("InfoTitle"))
                    {
                        record.Add("InfoTitle", ObjeDictionary["InfoTitle"]);
                    }

                    // The related values are merged without displacing the record's own values.
                    // The detail's ObjectId goes under InsObjectID, the container type fills only
                    // a null record value, and any other key is added only when missing. For
                    // example, a record with ContainerTypeKey null and a container value of 3 ends
                    // up with 3.
                    foreach (var attribute in sampleAttributeDictionary)
                    {
                        if (attribute.Key == AppSetting.Field.ObjectId)
                        {
                            if (!record.ContainsKey(AppSetting.Field.InsObjectID))
                            {
                                record.Add(AppSetting.Field.InsObjectID, attribute.Value);
                            }
                        }

                        if (attribute.Key == AppSetting.Field.ContainerTypeKey && record.ContainsKey(AppSetting.Field.ContainerTypeKey))
                        {
                            if (record[AppSetting.Field.ContainerTypeKey]==null)
                            {
                                record[AppSetting.Field.ContainerTypeKey] = sampleAttributeDictionary[AppSetting.Field.ContainerTypeKey];
                            }
                        }

                        if (!record.Keys.Contains(attribute.Key))
                        {
                            record.Add(attribute.Key, attribute.Value);
                        }
                    }

                    // isEditSiteVisit is passed through to the sample detail page.
                    SiteVisitInspectionSampleDetail siteVisitInspection =
                        new SiteVisitInspectionSampleDetail(record, isEditSiteVisit);
                    // The save callback is attached before the push, so a save made on the sample
                    // page reaches OnSampleUpdate on this page, which stays on the stack.
                    siteVisitInspection.OnSampleUpdateSave += OnSampleUpdate;
                    await Navigation.PushAsync(siteVisitInspection);
                    (sender as ListView).SelectedItem = null;
                    return;
                }
                else if (_newLocationType == NewLocationType.SiteVisitList)
                {
                    // This static flag is cleared on every site-visit-list selection, even when
                    // the dictionary turns out to be empty.
                    AppSetting.isShow = false;
                    var featureHelper = (FeatureAttributesHelper)e.SelectedItem;
                    AttributesDictionary = featureHelper.FeatureAttributeDictionary;
                    // The type code is kept in a local because the site-visit path below turns it
                    // into a layer name.
                    string featureType = featureHelper.Type;
                    if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                    {
                        // Unlike the create branches, each key here is added only when absent, so
                        // values already on the row are kept and Add cannot throw.
                        if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                        {
                            AttributesDictionary.Add("FeaturesMode",
                                AppConstant.FeaturesMode.Create.ToString());
                        }

                        if (!AttributesDictionary.ContainsKey("FeaturesType"))
                        {
                            AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
                        }

                        if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                        {
                            AttributesDictionary.Add("FeatureGeometry", featureHelper.FeatureGeometry);
                        }

                        if (!AttributesDictionary.ContainsKey("FeatureCenterPointGeometry"))
                        {
                            AttributesDictionary.Add("FeatureCenterPointGeometry",
                                featureHelper.FeatureCenterPointGeometry);
                        }

                        // LOCTYPE is always set to the helper's Type, replacing any value already
                        // there.
                        if (!AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
                        {
                            AttributesDictionary.Add(AppSetting.Field.LOCTYPE, featureHelper.Type);
                        }
                        else
                        {
                            AttributesDictionary[AppSetting.Field.LOCTYPE] = featureHelper.Type;
                        }

                        // InfoAttributeDictionary["SiteType"] chooses the destination. If SiteType
                        // is missing or null, nothing is pushed and this page stays. If it matches
                        // neither known value, this page is still removed without a push.
                        if (InfoAttributeDictionary.ContainsKey("SiteType") &&
                            InfoAttributeDictionary["SiteType"] != null)
                        {
                            if (InfoAttributeDictionary["SiteType"].ToString() ==
                                AppConstant.SiteVisitType.QAActivityType.ToString())
                            {
                                if (!AttributesDictionary.ContainsKey("PageTitle"))
                                {
                                    AttributesDictionary.Add("PageTitle", "QA Activity");
                                }

                                if (!AttributesDictionary.ContainsKey("InfoTitle"))
                                {
                                    AttributesDictionary.Add("InfoTitle", "QA Activity");
                                }

                                await Navigation.PushAsync(new QAMosquitoInspection(AttributesDictionary, true));
                            }
                            else if (InfoAttributeDictionary["SiteType"].ToString() ==
                                     AppConstant.SiteVisitType.SiteVisitType.ToString())
                            {
                                if (!AttributesDictionary.ContainsKey("PageTitle"))
                                {
                                    AttributesDictionary.Add("PageTitle", "Site Visit");
                                }

                                if (!AttributesDictionary.ContainsKey("InfoTitle"))
                                {
                                    AttributesDictionary.Add("InfoTitle", "Inspection");
                                }

                                // The type code is matched without regard to case. "ln" maps to
                                // the line layer, "pt" to the point layer, and any other code maps
                                // to the polygon layer. A null type throws here.
                                if (featureType.ToLower() == "ln")
                                {
                                    featureType = AppSetting.Layers.LineLocation;
                                }
                                else if (featureType.ToLower() == "pt")
                                {
                                    featureType = AppSetting.Layers.PointLocation;
                                }
                                else
                                {
                                    featureType = AppSetting.Layers.PolygonLocation;
                                }

                                // The location layer's fields come from the web map. A coded value
                                // "treat" in its symbology domain sets a static flag, which this
                                // code never sets back to false.
                                var fields = await Common.GetFieldsByLayerName(featureType,
                                    WebMapModel.Webmap);
                                if (fields != null)
                                {
                                    foreach (var field in fields)
                                    {
                                        if (field.Name.ToLower() == "symbology" && field.Domain != null)
                                        {
                                            foreach (var cvd in
                                                     ((CodedValueDomain)field.Domain).CodedValues.ToList())
                                            {
                                                string key = cvd.Code.ToString().ToLower();
                                                if (key == "treat")
                                                {
                                                    AppSetting.SymbologyTreatPresent = true;
                                                    // break leaves only the coded-value loop. The scan
                                                    // of the remaining fields continues.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // This static flag is set before the site-visit inspection page is
                                // pushed.
                                AppSetting.SVTrue = true;
                                //navigate to the SV Mosquito with params...
                                await Navigation.PushAsync(new SiteVisitMosquitoInspection(AttributesDictionary,
                                    true));
                            }


                            (sender as ListView).SelectedItem = null;
                            Navigation.RemovePage(this);
                            return;
                        }
                    }
                }
                else if (_newLocationType == NewLocationType.SiteVisitTreatmentList)
                {
                    //SV treatment

                    var record = new Dictionary<string, object>();
                    // Treatment rows are taken as they are, with no related-record queries. Only
                    // the mode and titles are filled in, and only when missing.
                    record = ((FeatureAttributesHelper)e.SelectedItem).FeatureAttributeDictionary;

                    if (!record.Keys.Contains("FeaturesMode"))
                    {
                        record.Add("FeaturesMode", AppConstant.FeaturesMode.Information);
                    }

                    if (!record.Keys.Contains("PageTitle"))
                    {
                        record.Add("PageTitle", ObjeDictionary["PageTitle"]);
                        // As in the sample branch, ObjeDictionary must hold PageTitle even though
                        // "Treatment" replaces it.
                        record["PageTitle"] = "Treatment";
                    }

                    if (!record.Keys.Contains("InfoTitle"))
                    {
                        record.Add("InfoTitle", ObjeDictionary["InfoTitle"]);
                    }


                    // OnTreatmentUpdate is attached before the unawaited push, so saves on the
                    // treatment page come back to this list.
                    var siteVisitTreatment = new SiteVisitTreatment(record, isEditSiteVisit);
                    siteVisitTreatment.OnTreatmentUpdateSave += OnTreatmentUpdate;
                    Navigation.PushAsync(siteVisitTreatment).NoAwait();
                    (sender as ListView).SelectedItem = null;
                    return;
                }
                else if (_newLocationType == NewLocationType.TrapLocation)
                {
                    // Trap rows use the same create payload as landing counts, with "Trap Data" as
                    // both titles.
                    var featureHelper = (FeatureAttributesHelper)e.SelectedItem;
                    AttributesDictionary = featureHelper.FeatureAttributeDictionary;
                    if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                    {
                        AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
                        AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
                        AttributesDictionary.Add("PageTitle", "Trap Data");
                        AttributesDictionary.Add("InfoTitle", "Trap Data");
                        AttributesDictionary.Add("FeatureGeometry", featureHelper.FeatureGeometry);
                        AttributesDictionary.Add("FeatureCenterPointGeometry",
                            featureHelper.FeatureCenterPointGeometry);
                        if (AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE) &&
                            AttributesDictionary[AppSetting.Field.LOCTYPE] == null)
                        {
                            AttributesDictionary[AppSetting.Field.LOCTYPE] = featureHelper.Type;
                        }
                        else if (!AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
                        {
                            AttributesDictionary.Add(AppSetting.Field.LOCTYPE, featureHelper.Type);
                        }

                        await Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary,
                            NewLocationType.TrapLocation));
                        (sender as ListView).SelectedItem = null;
                        Navigation.RemovePage(this);
                        return;
                    }
                }
                else
                {
                    // Every other location type is treated as a non-FieldSeeker layer. Its
                    // geometry must be non-null, because its GeometryType enum value is read as
                    // FeaturesType.
                    var featureHelper = (FeatureAttributesHelper)e.SelectedItem;
                    AttributesDictionary = featureHelper.FeatureAttributeDictionary;
                    if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                    {
                        // InfoAttributeDictionary must contain "Layer", or KeyNotFoundException
                        // goes to the catch.
                        AttributesDictionary.Add("Layer", InfoAttributeDictionary["Layer"].ToString());
                        AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
                        AttributesDictionary.Add("FeaturesType", featureHelper.FeatureGeometry.GeometryType);
                        // Both titles come from the feature's table name, not from a fixed label.
                        AttributesDictionary.Add("PageTitle", featureHelper.TableName);
                        AttributesDictionary.Add("InfoTitle", featureHelper.TableName);
                        AttributesDictionary.Add("FeatureGeometry", featureHelper.FeatureGeometry);
                        AttributesDictionary.Add("FeatureCenterPointGeometry",
                            featureHelper.FeatureCenterPointGeometry);

                        // ForeignLayer always ends up holding this page's foreignKey, whether it
                        // is added or replaces an earlier value.
                        if (!AttributesDictionary.ContainsKey("ForeignLayer"))
                        {
                            AttributesDictionary.Add("ForeignLayer", foreignKey);
                        }
                        else
                        {
                            AttributesDictionary["ForeignLayer"] = foreignKey;
                        }

                        AttributesDictionary.Add("HasAttachment", featureHelper.HasAttachment);
                        await Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary,
                            NewLocationType.NonFieldseekerLayer));
                        (sender as ListView).SelectedItem = null;
                        Navigation.RemovePage(this);
                        return;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The error is reported to App Center, and the user gets no message. Without this
            // catch, an exception thrown in an async void handler would not be caught by any
            // caller.
            Crashes.TrackError(ex);
        }
    }
}
