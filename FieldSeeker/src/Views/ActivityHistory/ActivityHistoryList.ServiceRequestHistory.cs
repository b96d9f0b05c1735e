/*
 * Loads the activity history shown for the selected service request. It reads from the local
 * geodatabase table when AppSetting.IsOffline is set and from the service feature table otherwise,
 * then queries every relationship of that table except the Treatment one. Each related record that
 * passes the creation-date and end-date limits becomes a FeatureAttributesHelper whose title is
 * built from its start date, end date and technician. Inspection and trap relationships also run
 * the Inspection and TrapData loaders, and trap titles gain positive-pool counts. Kept records are
 * grouped by table name into ActivityHistoryListView; with none, an alert is shown and the page is
 * popped.
 */
using CommunityToolkit.Maui.Core.Extensions;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.ArcGISServices;
using Microsoft.Maui.Controls;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList : ContentPage
{
    public async Task LoadActivityHistoryList()
    {
        bool isWithinHistoryLimit = false;
        // The loading overlay shown here is hidden on every exit path below: after binding the
        // list, before either "no history" alert, and in the catch block.
        DisplayModalLoading(true);
        string filterString = string.Empty;
        // These start as null-forgiven placeholders. The helper is replaced for each feature, and
        // the list is created only once a relationship list is found.
        FeatureAttributesHelper featureAttributesHelper = null!;
        List<FeatureAttributesHelper> featureAttributesHelperList = null!;

        try
        {
            // Determine the related table (online or offline) based on AppSetting.IsOffline
            ArcGISFeature servicesFeature = _servicesRequestInformation.SelectedArcGISFeature!;
            List<RelationshipInfo>? relateTableList = null;

            GeodatabaseFeatureTable localGeodatabaseFeatureTable = null!;
            ServiceFeatureTable liveGeodatabaseFeatureTable = null!;
            EditFieldsInfo localEditFieldInfo = null!;

            if (AppSetting.IsOffline)
            {
                if (servicesFeature != null)
                {
                    // Offline reads come from the local geodatabase. Without a selected feature,
                    // the search table supplies the layer and relationship info, and the search
                    // result with this request's GlobalID is the parent feature.
                    localGeodatabaseFeatureTable = (servicesFeature.FeatureTable as GeodatabaseFeatureTable)!;
                    // The edit-fields info supplies the creation-date field name that the date
                    // filter below reads from every related record, in both offline and online
                    // modes.
                    localEditFieldInfo = localGeodatabaseFeatureTable.LayerInfo!.EditFieldsInfo!;
                    relateTableList = localGeodatabaseFeatureTable.LayerInfo!.RelationshipInfos.ToList();
                }
                else
                {
                    localGeodatabaseFeatureTable = (AppSetting.searchFeatureTable as GeodatabaseFeatureTable)!;
                    localEditFieldInfo = localGeodatabaseFeatureTable.LayerInfo!.EditFieldsInfo!;
                    relateTableList = localGeodatabaseFeatureTable.LayerInfo!.RelationshipInfos.ToList();
                }
            }
            else
            {
                if (servicesFeature.FeatureTable != null)
                {
                    liveGeodatabaseFeatureTable = (servicesFeature.FeatureTable as ServiceFeatureTable)!;
                    localEditFieldInfo = liveGeodatabaseFeatureTable.LayerInfo!.EditFieldsInfo!;
                    relateTableList = liveGeodatabaseFeatureTable.LayerInfo!.RelationshipInfos.ToList();
                }
            }

            // A null list means no table was resolved, which leads to the "no related history"
            // alert and a pop of the page.
            if (relateTableList != null)
            {
                featureAttributesHelperList = new List<FeatureAttributesHelper>();

                foreach (RelationshipInfo relationshipInfo in relateTableList)
                {
                    // Treatment relationships are never queried, so they never appear in this
                    // history.
                    if (relationshipInfo.Name == AppSetting.Layers.Treatment)
                    {
                        continue;
                    }

                    IReadOnlyList<RelatedFeatureQueryResult>? relatedResults = null;
                    // DateTime.Today is local midnight, and ToUniversalTime converts it to a UTC
                    // instant. The next two lines rebuild that same clock time with an Unspecified
                    // kind.
                    DateTime todayUtc = DateTime.Today.ToUniversalTime();
                    DateTime utcDate = new DateTime(todayUtc.Year, todayUtc.Month, todayUtc.Day);
                    utcDate = utcDate.Add(todayUtc.TimeOfDay);
                    // The string round trip uses the current culture's default format, which keeps
                    // only whole seconds. The result still has an Unspecified kind.
                    DateTime convertedDate = Convert.ToDateTime(utcDate.ToString());
                    // ToUniversalTime treats an Unspecified value as local time, so the value is
                    // shifted by the local offset before the limit is subtracted. With
                    // HistoryDaysLimit of 30, the cutoff falls 30 days before that instant.
                    DateTime historyLimitDate = convertedDate.ToUniversalTime().AddDays(-AppSetting.HistoryDaysLimit);

                    RelatedQueryParameters relatedQueryParameters = new RelatedQueryParameters(relationshipInfo);
                    // "1=1" matches every related row. Date limits are applied in code, per
                    // feature, rather than in the query.
                    relatedQueryParameters.WhereClause = "1=1";

                    if (AppSetting.IsOffline)
                    {
                        // With no selected feature offline, the parent is looked up in
                        // AppSetting.SearchInfo by this request's GlobalID. If none matches,
                        // relatedResults stays null and the relationship is skipped.
                        if (servicesFeature != null)
                            relatedResults = await localGeodatabaseFeatureTable.QueryRelatedFeaturesAsync(servicesFeature, relatedQueryParameters);
                        else if (AppSetting.SearchInfo.FirstOrDefault(x => x.GlobalID == _servicesRequestInformation.GlobalID) is SearchResultInformation searchResult)
                            relatedResults = await localGeodatabaseFeatureTable.QueryRelatedFeaturesAsync(searchResult.SelectedArcGISFeature, relatedQueryParameters);
                    }
                    else
                    {
                        // LoadAll asks the service for all fields, so the attribute reads below
                        // have values to work with.
                        relatedResults = await liveGeodatabaseFeatureTable.QueryRelatedFeaturesAsync(servicesFeature, relatedQueryParameters, QueryFeatureFields.LoadAll);
                    }

                    // A relationship with no related results adds nothing and moves on to the next
                    // one.
                    if (relatedResults == null || !relatedResults.ToList().Any())
                    {
                        continue;
                    }

                    foreach (RelatedFeatureQueryResult relatedResult in relatedResults.ToArray())
                    {
                        if (relatedResult.ToArray().Length == 0)
                        {
                            continue;
                        }

                        foreach (Feature feature in relatedResult.ToArray())
                        {
                            featureAttributesHelper = new FeatureAttributesHelper();
                            // The title text and the limit flag are reset for each feature, so one
                            // record's dates or technician never carry over into the next.
                            filterString = string.Empty;
                            isWithinHistoryLimit = false;
                            // The feature is loaded before its attributes are copied, so the
                            // dictionary holds every field and not just a partial set.
                            await (feature as ArcGISFeature)!.LoadAsync();

                            Dictionary<string, object> attributes = new Dictionary<string, object>(feature.Attributes!);
                            object? creationDate = feature.GetAttributeValue(localEditFieldInfo.CreationDateField!);
                            // Records created on or before the cutoff are dropped here. A record
                            // with no creation date skips this check and is judged only by the
                            // end-date check below.
                            if (attributes.ContainsKey(localEditFieldInfo.CreationDateField!) && creationDate != null)
                            {
                                if ((DateTimeOffset)creationDate <= (DateTimeOffset)historyLimitDate)
                                {
                                    continue;
                                }
                                // DateTimeOffset.DateTime has an Unspecified kind, and ToLocalTime
                                // treats that as UTC when converting it to local time.
                                featureAttributesHelper.CreatedDate = ((DateTimeOffset)feature.GetAttributeValue(localEditFieldInfo.CreationDateField!)!).DateTime.ToLocalTime();
                            }

                            featureAttributesHelper.FeatureAttributeDictionary = attributes;
                            featureAttributesHelper.GlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId)!.ToString();
                            featureAttributesHelper.ObjcetID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                            featureAttributesHelper.ParenetFeatureGlobalID = _servicesRequestInformation.GlobalID.ToString();
                            featureAttributesHelper.TableName = feature.FeatureTable!.TableName;

                            if (feature.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey) && feature.GetAttributeValue(AppSetting.Field.StartDateTimeKey) != null)
                            {
                                // The title is built as start text, then " to " and the end text,
                                // then "(By: name)" with no space before it. A record with only an
                                // end date therefore gets a title that begins with " to ".
                                DateTime startDate = ((DateTimeOffset)feature.GetAttributeValue(AppSetting.Field.StartDateTimeKey)!).DateTime.ToLocalTime();
                                string startDateText = startDate.ToString("MM-dd-yyyy HH:mm:ss");
                                filterString = startDateText;
                                featureAttributesHelper.StartDateTime = startDateText;
                            }

                            if (feature.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME) && feature.GetAttributeValue(AppSetting.Field.ENDDATETIME) != null)
                            {
                                DateTime endDate = ((DateTimeOffset)feature.GetAttributeValue(AppSetting.Field.ENDDATETIME)!).DateTime.ToLocalTime();
                                string endDateText = endDate.ToString("MM-dd-yyyy HH:mm:ss");
                                filterString = filterString + " to " + endDateText;
                                featureAttributesHelper.EndDateTime = endDateText;

                                // This counts whole calendar days between today and the end date.
                                // With a limit of 30, an end date 29 days ago is kept, while one
                                // 30 days ago is not.
                                TimeSpan dayDifference = DateTime.Now.Date - endDate.Date;
                                if (dayDifference.Days < AppSetting.HistoryDaysLimit)
                                {
                                    isWithinHistoryLimit = true;
                                }
                                else
                                {
                                    isWithinHistoryLimit = false;
                                }
                            }

                            if (feature.Attributes.ContainsKey(AppSetting.Field.FieldTech) && feature.GetAttributeValue(AppSetting.Field.FieldTech) != null)
                            {
                                string technician = feature.GetAttributeValue(AppSetting.Field.FieldTech)!.ToString()!;
                                filterString = filterString + "(By: " + technician + ")";
                                featureAttributesHelper.Technician = technician;
                            }

                            // Every entry gets the same visibility flags: only
                            // VisibilityTrapLandServiceSample is true.
                            featureAttributesHelper.VisibilityPonintLinePoly = false;
                            featureAttributesHelper.VisibilityStormDrain = false;
                            featureAttributesHelper.VisibilityTrapLandServiceSample = true;
                            featureAttributesHelper.VisibilityULV = false;
                            featureAttributesHelper.Title = filterString;

                            // Only the end-date check sets this flag, so an entry is added only
                            // when that check passed for this record.
                            if (isWithinHistoryLimit)
                            {
                                featureAttributesHelperList.Add(featureAttributesHelper);
                            }
                        }

                        // The count checked here is for the list gathered across all relationships
                        // so far, not just this result. The switch below therefore works on the
                        // whole list each time it runs.
                        if (featureAttributesHelperList.Count <= 0)
                        {
                            continue;
                        }

                        // Relationship names not listed in the cases only contribute list entries
                        // and run no extra loader.
                        switch (relationshipInfo.Name)
                        {
                            case "fieldseekerservice_mosquitoinspection":
                            case "MosquitoInspection":
                            case "PointLocationInspectionRelate":
                            case "LineLocationInspectionRelate":
                            case "PolygonLocationInspectionRelate":
                            case "ServiceRequestInspectionRelate":
                                // The sort reads the attribute dictionary. An entry without the
                                // start date field sorts after entries that have one.
                                featureAttributesHelperList = featureAttributesHelperList
                                    .OrderByDescending(x => x.FeatureAttributeDictionary.TryGetValue(AppSetting.Field.StartDateTimeKey, out object? startValue) ? startValue : null)
                                    .ToList();
                                // Site-visit details are cleared before Inspection runs again for
                                // every MosquitoInspection entry in the list, so items added on an
                                // earlier pass are not repeated.
                                SiteVisitDetailModels.Clear();
                                foreach (FeatureAttributesHelper inspectionItem in featureAttributesHelperList)
                                {
                                    if (inspectionItem.TableName == "MosquitoInspection")
                                    {
                                        await Inspection(inspectionItem, inspectionItem.ObjcetID.ToString(), false, null);
                                    }
                                }
                                break;

                            case "TrapData":
                                featureAttributesHelperList = featureAttributesHelperList
                                    .OrderByDescending(x => x.FeatureAttributeDictionary.TryGetValue(AppSetting.Field.StartDateTimeKey, out object? startValue) ? startValue : null)
                                    .ToList();
                                // The pool models and combinedDatas are recreated, so
                                // combinedDatas ends up holding one entry per TrapData item, in
                                // the sorted order of those items.
                                PoolDetailModels = new List<PoolDetailModel>();
                                combinedDatas = new List<List<Feature>>();
                                foreach (FeatureAttributesHelper trapItem in featureAttributesHelperList)
                                {
                                    if (trapItem.TableName != "TrapData")
                                    {
                                        continue;
                                    }

                                    // PoolData and PoolDetail are cleared before TrapData runs.
                                    // The counting below reads them exactly as they stand after
                                    // the call returns.
                                    PoolData.Clear();
                                    PoolDetail.Clear();
                                    PoolDetail = new List<Feature>();
                                    // A fresh SpeciesAbundance list is created for each trap, so
                                    // every list added to combinedDatas is a separate object.
                                    SpeciesAbundance = new List<Feature>();
                                    await TrapData(trapItem, trapItem.ObjcetID.ToString(), false, null);

                                    int positivePoolCount = 0;
                                    List<string> positiveSpecies = new List<string>();
                                    foreach (Feature pool in PoolData)
                                    {
                                        // A pool counts as positive whenever DISEASEPOS holds any
                                        // non-null value. It is counted even when no pool detail
                                        // matches its GlobalID.
                                        if (pool.Attributes.TryGetValue("DISEASEPOS", out object? diseasePositive) && diseasePositive != null)
                                        {
                                            foreach (Feature poolDetail in PoolDetail)
                                            {
                                                // Only the first detail whose POOL_ID equals the
                                                // pool's GlobalID supplies the species, because the
                                                // loop breaks on that match.
                                                if (pool.Attributes["GlobalID"]!.ToString() == poolDetail.Attributes["POOL_ID"]!.ToString())
                                                {
                                                    string species = poolDetail.Attributes["SPECIES"]!.ToString() + ": ";
                                                    positiveSpecies.Add(species + diseasePositive?.ToString());
                                                    break;
                                                }
                                            }
                                            positivePoolCount++;
                                        }
                                    }

                                    if (positivePoolCount > 0)
                                    {
                                        // With two positive pools, the title becomes "<title>,
                                        // Positive pools: 2, A: x, B: y", where each pair is a
                                        // species and its DISEASEPOS value.
                                        trapItem.Title = trapItem.Title + ", Positive pools: " + positivePoolCount.ToString() + ", " + string.Join(", ", positiveSpecies);
                                    }
                                    trapItem.PlusButtonVisible = true;
                                    combinedDatas.Add(SpeciesAbundance);
                                }
                                break;
                        }
                    }
                }

                if (featureAttributesHelperList.Count > 0)
                {
                    // The list is ordered by creation date, newest first, and then grouped by
                    // table name. GroupBy keeps that order inside each group and orders the groups
                    // by their first appearance.
                    List<IGrouping<string, FeatureAttributesHelper>> groupedHistory = featureAttributesHelperList
                        .OrderByDescending(x => x.CreatedDate)
                        .GroupBy(p => p.TableName)
                        .ToList();

                    List<FeatureAttributesHelperGroupList> historyGroupList = new List<FeatureAttributesHelperGroupList>();
                    foreach (IGrouping<string, FeatureAttributesHelper> historyGroup in groupedHistory)
                    {
                        historyGroupList.Add(new FeatureAttributesHelperGroupList(historyGroup.Key, historyGroup.ToList()));
                    }

                    ActivityHistoryListView.ItemsSource = historyGroupList;
                    DisplayModalLoading(false);
                }
                else
                {
                    DisplayModalLoading(false);
                    await DisplayAlert("Info!", "No related history found for this location", "OK");
                    // When there is no history, the alert is awaited first and then this page is
                    // removed from the navigation stack.
                    await Navigation.PopAsync();
                }
            }
            else
            {
                DisplayModalLoading(false);
                await DisplayAlert("Info!", "No related history found for this location", "OK");
                await Navigation.PopAsync();
            }
        }
        catch (Exception ex)
        {
            // Any failure is reported to App Center and the overlay is hidden. The page stays open
            // without a list being set.
            Crashes.TrackError(ex);
            DisplayModalLoading(false);
        }
    }
}
