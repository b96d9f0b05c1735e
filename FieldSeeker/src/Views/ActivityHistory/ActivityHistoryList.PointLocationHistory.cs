/*
 * Builds the activity history list for a location by querying every related table except
 * Treatment, keeping recent records and showing them grouped by table. ProcessFeatures takes the
 * feature table from the offline geodatabase or from the online service, depending on
 * AppSetting.IsOffline, and reads that table's relationship and edit-field metadata. It then
 * queries each relationship for all rows. Each related row becomes a FeatureAttributesHelper whose
 * title is built from its start and end dates, and only rows that pass both the creation-date
 * check and the end-date check are collected. Inspection rows then get treatment and technician
 * text through Inspection, which works through the shared TreatmentData, SampleData,
 * SiteVisitDetailModels and treatmentData members, before the page either shows the grouped list
 * or alerts and navigates back.
 */
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace FieldSeeker.Views.ActivityHistory;

public partial class ActivityHistoryList : ContentPage
    {
        /// <summary>
        /// Runs the whole load from start to finish. It shows the modal loader first, and every
        /// exit hides it again. The outer catch reports the error to crash tracking but shows no
        /// alert, so the page stays open with whatever list it already held.
        /// </summary>
        public async Task ProcessFeatures()
        {
            // Reset for each row and set only by the end-date check below. It is read once, when
            // deciding whether the row is added to features.
            bool isAddNoteSignVisible = false;
            DisplayModalLoading(true);
            // dateRange holds the title date text of the current row. features stays null until
            // relationship metadata has been read.
            string dateRange = string.Empty;
            FeatureAttributesHelper objFeatureAttributesHelper = null;
            List<FeatureAttributesHelper> features = null;
            try
            {
                // In offline mode this may be null, and the search table and search result below
                // are used instead. Online mode reads its table directly.
                var selectedFeature = _pointLocationFeaturesInformation.SelectedArcGISFeature;
                RelatedQueryParameters Relparameters;
                List<RelationshipInfo> LstRelationshipInfo = null;
                GeodatabaseFeatureTable objServices = null;
                ServiceFeatureTable objservices = null;
                EditFieldsInfo EditInfo = null;
                // Offline mode reads metadata from the local geodatabase table. With no selected
                // feature it uses AppSetting.searchFeatureTable, and the related query below then
                // takes the first AppSetting.SearchInfo entry as the parent feature.
                if (AppSetting.IsOffline)
                {
                    if (selectedFeature != null)
                    {
                        objServices = selectedFeature.FeatureTable as GeodatabaseFeatureTable;
                        // EditInfo names the creation date field used by the age check.
                        // RelationshipInfos lists the relationships queried below.
                        EditInfo = objServices.LayerInfo.EditFieldsInfo;
                        LstRelationshipInfo = objServices.LayerInfo.RelationshipInfos.ToList();
                    }
                    else
                    {
                        objServices = AppSetting.searchFeatureTable as GeodatabaseFeatureTable;
                        EditInfo = objServices.LayerInfo.EditFieldsInfo;
                        LstRelationshipInfo = objServices.LayerInfo.RelationshipInfos.ToList();
                    }
                }
                else
                {
                    // Online mode needs a selected feature. If its table is null,
                    // LstRelationshipInfo stays null and the no-history alert is shown.
                    if (selectedFeature.FeatureTable != null)
                    {
                        objservices = selectedFeature.FeatureTable as ServiceFeatureTable;
                        EditInfo = objservices.LayerInfo.EditFieldsInfo;
                        LstRelationshipInfo = objservices.LayerInfo.RelationshipInfos.ToList();
                    }
                }

                // A null list means no table metadata was read, so the load goes straight to the
                // no-history alert and back navigation.
                if (LstRelationshipInfo!=null)
                {
                    // features collects rows across all relationships. Later sorting and title
                    // passes therefore see every row gathered so far, not only the rows of the
                    // current relationship.
                    features = new List<FeatureAttributesHelper>();

                    foreach (var item in LstRelationshipInfo)
                    {
                        // The Treatment relationship is not listed on its own. Treatment details
                        // reach the list only as text added to inspection titles after Inspection
                        // runs.
                        if (item.Name== AppSetting.Layers.Treatment)
                        {
                            continue;
                        }
                        System.Collections.Generic.IReadOnlyList<RelatedFeatureQueryResult> ResultFeature = null;
                        Relparameters = new RelatedQueryParameters(item);
                        // This filter matches every related row, so all age filtering happens in
                        // the loop below.
                        Relparameters.WhereClause = "1=1";
                        if (AppSetting.IsOffline)
                        {
                            if (selectedFeature != null)
                            {
                                ResultFeature = await objServices.QueryRelatedFeaturesAsync(selectedFeature, Relparameters);
                            }
                            else
                            {
                                var oInfo = AppSetting.SearchInfo[0];
                                ResultFeature = await objServices.QueryRelatedFeaturesAsync((oInfo.SelectedArcGISFeature), Relparameters);
                            }
                        }
                        else
                        {
                            try
                            {
                                // The online query asks for all fields of the related rows. If one
                                // relationship fails, the error goes to the console and the loop
                                // moves on to the next relationship instead of ending the load.
                                objservices.FeatureRequestMode = FeatureRequestMode.ManualCache;
                                ResultFeature = await objservices.QueryRelatedFeaturesAsync(selectedFeature, Relparameters, QueryFeatureFields.LoadAll);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("issue in Layer: " + ex.Message);
                                continue;
                            }

                        }

                        // The cutoff is today's date taken through UTC and moved HistoryDaysLimit
                        // days back, and it is recomputed for every relationship. With a limit of
                        // 30, a row created exactly at or before that point is skipped at the
                        // creation-date check.
                        var convertedDate = Convert.ToDateTime(DateTime.Today.ToUniversalTime().ToString()).ToUniversalTime();
                        DateTimeOffset currentDate =  convertedDate.AddDays(-AppSetting.HistoryDaysLimit);
                        if (ResultFeature!=null)
                        {
                            // Each RelatedFeatureQueryResult holds the rows of one relationship.
                            // Empty results are skipped before any table name is read.
                            if (ResultFeature.ToList().Any())
                            {
                                var relationships = ResultFeature.ToArray();
                                foreach (var relationship in relationships)
                                {
                                    if (relationship.ToArray().Length==0)
                                    {
                                        continue;
                                    }
                                    // After the loop this holds the display name of the last row's
                                    // table. It is read only for relationships that have no name.
                                    string SubTableName = string.Empty;
                                    var resultsList = relationship.ToArray();
                                    foreach (var geoElement in resultsList)
                                    {
                                        SubTableName = geoElement.FeatureTable.DisplayName.ToString();
                                        objFeatureAttributesHelper = new FeatureAttributesHelper();
                                        dateRange = string.Empty;
                                        isAddNoteSignVisible = false;
                                        // The feature is loaded before its attributes are copied.
                                        // The dictionary is a new copy, so changes made through
                                        // the helper do not reach the feature.
                                        await  (geoElement as ArcGISFeature).LoadAsync();
                                        Dictionary<string, object> dictionary  = new Dictionary<string, object>(geoElement.Attributes);
                                        object date = geoElement.GetAttributeValue(EditInfo.CreationDateField);
                                        // Rows at or before the cutoff are dropped before any
                                        // other work. A row with no creation field, or a null
                                        // value in it, is kept, and its CreatedDate is left unset,
                                        // which affects the final newest-first ordering.
                                        if (dictionary.ContainsKey(EditInfo.CreationDateField)&& date!=null)
                                        {
                                            // The cast requires the stored creation value to be a
                                            // DateTimeOffset.
                                            if (((DateTimeOffset)date ) <= currentDate)
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                objFeatureAttributesHelper.CreatedDate = ((DateTimeOffset)(geoElement.GetAttributeValue(EditInfo.CreationDateField))).DateTime.ToLocalTime() ;
                                            }
                                        }

                                        objFeatureAttributesHelper.FeatureAttributeDictionary = dictionary;
                                        // ToString requires a non-null GlobalID. Convert.ToInt32
                                        // turns a null object id into 0.
                                        objFeatureAttributesHelper.GlobalID = (geoElement.GetAttributeValue(AppSetting.Field.GlobalId)).ToString();
                                        objFeatureAttributesHelper.ObjcetID = Convert.ToInt32( (geoElement.GetAttributeValue(AppSetting.Field.ObjectId)));
                                        // Every row gets the same parent link, the GlobalID of the
                                        // selected location.
                                        objFeatureAttributesHelper.ParenetFeatureGlobalID = _pointLocationFeaturesInformation.GlobalID.ToString();
                                        objFeatureAttributesHelper.TableName = geoElement.FeatureTable.TableName;

                                        // The title date prefers the start date and falls back to
                                        // RECDATETIME. dateRange is cleared for each record, so a
                                        // record with neither field starts from empty text.
                                        if (geoElement.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey)&& geoElement.GetAttributeValue(AppSetting.Field.StartDateTimeKey) != null)
                                        {
                                            // The title and StartDateTime use the same fixed
                                            // month-day-year, 24-hour format here. In the
                                            // RECDATETIME fallback below, StartDateTime uses the
                                            // default culture format while the title keeps the
                                            // fixed one.
                                            var createdDate = ((DateTimeOffset)(geoElement.GetAttributeValue(AppSetting.Field.StartDateTimeKey))).DateTime.ToLocalTime() ;
                                            dateRange = createdDate.ToString("MM-dd-yyyy HH:mm:ss");
                                            objFeatureAttributesHelper.StartDateTime = createdDate.ToString("MM-dd-yyyy HH:mm:ss");
                                        }
                                        else if (geoElement.Attributes.ContainsKey(AppSetting.Field.RECDATETIME) && geoElement.GetAttributeValue(AppSetting.Field.RECDATETIME) != null)
                                        {
                                            var createdDate = ((DateTimeOffset)(geoElement.GetAttributeValue(AppSetting.Field.RECDATETIME))).DateTime.ToLocalTime();
                                            dateRange = createdDate.ToString("MM-dd-yyyy HH:mm:ss");
                                            objFeatureAttributesHelper.StartDateTime = createdDate.ToString();
                                        }
                                        // The end date, or ESTCOMPLETEDATE if there is none,
                                        // decides whether a record is listed. It is kept only if
                                        // it ended fewer than HistoryDaysLimit calendar days
                                        // before today. With a limit of 30, an end 29 days back is
                                        // kept and one 30 days back is not. The flag is reset for
                                        // each record, so a record with neither field is not
                                        // listed.
                                        if (geoElement.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME) && geoElement.GetAttributeValue(AppSetting.Field.ENDDATETIME) != null)
                                        {
                                            // " to " and the end date are appended to whatever
                                            // start text exists. A row with only an end date
                                            // therefore gets a title that begins with " to ". The
                                            // day count compares local calendar dates, so the time
                                            // of day does not matter.
                                            var createdDate = ((DateTimeOffset)(geoElement.GetAttributeValue(AppSetting.Field.ENDDATETIME))).DateTime.ToLocalTime();
                                            dateRange = dateRange + " to " + createdDate.ToString("MM-dd-yyyy HH:mm:ss");
                                            objFeatureAttributesHelper.EndDateTime = createdDate.ToString("MM-dd-yyyy HH:mm:ss");
                                            var DaysDifference = (DateTime.Now.Date - createdDate.Date);
                                            if (DaysDifference.Days < AppSetting.HistoryDaysLimit)
                                            {
                                                isAddNoteSignVisible = true;
                                            }
                                            else
                                            {
                                                isAddNoteSignVisible = false;
                                            }
                                        }
                                        else if (geoElement.Attributes.ContainsKey("ESTCOMPLETEDATE") && geoElement.GetAttributeValue("ESTCOMPLETEDATE") != null)
                                        {
                                            // Here the date format comes from
                                            // AppSetting.DateFormats when it is set. EndDateTime
                                            // is not filled in this branch.
                                            var createdDate = ((DateTimeOffset)(geoElement.GetAttributeValue("ESTCOMPLETEDATE"))).DateTime.ToLocalTime();
                                            dateRange = dateRange + " to " + createdDate.ToString(AppSetting.DateFormats == null ? "MM-dd-yyyy HH:mm:ss" : AppSetting.DateFormats);
                                            var DaysDifference = (DateTime.Now.Date - createdDate.Date);
                                            if (DaysDifference.Days < AppSetting.HistoryDaysLimit)
                                            {
                                                isAddNoteSignVisible = true;
                                            }
                                            else
                                            {
                                                isAddNoteSignVisible = false;
                                            }
                                        }


                                        // Every row in this list gets the point, line and polygon
                                        // visibility flag set, and the other three cleared.
                                        objFeatureAttributesHelper.VisibilityPonintLinePoly = true;
                                        objFeatureAttributesHelper.VisibilityStormDrain = false;
                                        objFeatureAttributesHelper.VisibilityTrapLandServiceSample = false;
                                        objFeatureAttributesHelper.VisibilityULV = false;
                                        // With both dates the title reads "start to end, ". The
                                        // inspection passes below may append treatment and
                                        // technician text after the comma.
                                        objFeatureAttributesHelper.Title = dateRange + ", ";
                                        FeatureAttributesHelper other2 = features.Where(x => x == objFeatureAttributesHelper).ToList().FirstOrDefault();
                                        if (isAddNoteSignVisible)
                                        {
                                            // A row that passed the creation check but has no end
                                            // date, or whose end date is too old, is dropped here.
                                            features.Add(objFeatureAttributesHelper);
                                        }

                                        continue;
                                    }

                                    // This pass runs after each relationship result once features
                                    // holds anything, and the relationship name chooses the
                                    // post-processing.
                                    if (features.Count > 0)
                                    {
                                        if (!string.IsNullOrEmpty(item.Name))
                                        {
                                            switch (item.Name)
                                            {
                                                // Inspection relationships: the rows are sorted
                                                // newest start first, and MosquitoInspection rows
                                                // get treatment and technician text.
                                                case "LineLocationInspectionRelate":
                                                case "PointLocationInspectionRelate":
                                                case "PolygonLocationInspectionRelate":
                                                case "MosquitoInspection":
                                                case "fieldseekerservice_mosquitoinspection":
                                                    // A record without the start date key sorts as
                                                    // having no start date.
                                                    features = features.OrderByDescending(x=> x.FeatureAttributeDictionary.TryGetValue(AppSetting.Field.StartDateTimeKey, out var startValue) ? startValue : null).ToList();
                                                    // The sort compares the raw start values as objects,
                                                    // newest first. SiteVisitDetailModels is emptied
                                                    // once before the inspection calls.
                                                    SiteVisitDetailModels.Clear();
                                                    foreach (var itemProperties in features)
                                                    {
                                                        // Only rows whose TableName is MosquitoInspection
                                                        // are enriched. TreatmentData and SampleData are
                                                        // cleared before each Inspection call, so
                                                        // TreatmentData as read below starts empty for this
                                                        // row.
                                                        if (itemProperties.TableName== "MosquitoInspection")
                                                        {
                                                            TreatmentData.Clear();
                                                            SampleData.Clear();
                                                            await Inspection(itemProperties,itemProperties.ObjcetID.ToString(),false);
                                                            if (TreatmentData.Count > 0)
                                                            {
                                                                // Each treatment adds its quantity, unit and product
                                                                // followed by ", ". Two treatments give "Treatment:
                                                                // q1 u1 p1, q2 u2 p2, ". TitleActivity and
                                                                // TitleValue keep only the last treatment.
                                                                treatmentData ="Treatment: ";
                                                            }
                                                            foreach (var itm in TreatmentData)
                                                            {
                                                                treatmentData = treatmentData + itm.GetAttributeValue(AppSetting.Field.QTY).ToString()+" " + itm.GetAttributeValue(AppSetting.Field.QTYUNIT).ToString()+ " " + itm.GetAttributeValue(AppSetting.Field.PRODUCT).ToString()+", ";
                                                                itemProperties.TitleActivity="Treatment";
                                                                itemProperties.TitleValue= (itm.GetAttributeValue(AppSetting.Field.QTY).ToString() + " " + itm.GetAttributeValue(AppSetting.Field.QTYUNIT).ToString() + " " + itm.GetAttributeValue(AppSetting.Field.PRODUCT).ToString() + ", ");

                                                            }
                                                            // With no treatments nothing is appended, as long as
                                                            // treatmentData was empty beforehand. It is emptied
                                                            // after each row.
                                                            itemProperties.Title = itemProperties.Title + treatmentData;
                                                            // Indexing needs the FieldTech key in the
                                                            // attributes. A missing key throws, and the outer
                                                            // catch ends the whole load. Here Technician is set
                                                            // even when the value is null, unlike the QA and
                                                            // unnamed-relationship branches.
                                                            var FieldTech = (string)itemProperties.FeatureAttributeDictionary[AppSetting.Field.FieldTech];
                                                            if (FieldTech != null)
                                                            {
                                                                itemProperties.Title = itemProperties.Title + "(By: " + FieldTech.ToString() + ")";
                                                            }
                                                            itemProperties.Technician = FieldTech;
                                                            treatmentData = string.Empty;
                                                            continue;
                                                        }
                                                    }
                                                    // Nothing follows the switch in the relationship
                                                    // loop, so this continue has the same effect as the
                                                    // break used below.
                                                    continue;
                                                // QA relationships are only sorted and given a
                                                // technician suffix on QAMosquitoInspection rows. No
                                                // treatment lookup runs, and SiteVisitDetailModels
                                                // is not cleared.
                                                case "PointLocationQAInspectionRelate":
                                                case "LineLocationQAInspectionRelate":
                                                case "PolygonLocationQAInspectionRelate":

                                                    features = features.OrderByDescending(x => x.FeatureAttributeDictionary.TryGetValue(AppSetting.Field.StartDateTimeKey, out var startValue) ? startValue : null).ToList();
                                                    foreach (var itemProperties in features)
                                                    {
                                                        if (itemProperties.TableName== "QAMosquitoInspection")
                                                        {
                                                            var FieldTech = (string)itemProperties.FeatureAttributeDictionary[AppSetting.Field.FieldTech];
                                                            if (FieldTech != null)
                                                            {
                                                                itemProperties.Title = itemProperties.Title + "(By: " + FieldTech.ToString() + ")";
                                                                itemProperties.Technician = FieldTech;
                                                            }
                                                        }

                                                    }
                                                    break;
                                            }
                                        }
                                        else if (string.IsNullOrEmpty(item.Name) && (SubTableName == "MosquitoInspection" || SubTableName == "fieldseekerservice_mosquitoinspection") )
                                        {
                                            features = features.OrderByDescending(x => x.FeatureAttributeDictionary.TryGetValue(AppSetting.Field.StartDateTimeKey, out var startValue) ? startValue : null).ToList();
                                            SiteVisitDetailModels.Clear();
                                            foreach (var itemProperties in features)
                                            {
                                                if (itemProperties.TableName == "MosquitoInspection")
                                                {
                                                    TreatmentData.Clear();
                                                    await Inspection(itemProperties, itemProperties.ObjcetID.ToString(), false);
                                                    if (TreatmentData.Count > 0)
                                                    {
                                                        treatmentData = "Treatment: ";
                                                    }
                                                    foreach (var itm in TreatmentData)
                                                    {
                                                        treatmentData = treatmentData + itm.GetAttributeValue(AppSetting.Field.QTY).ToString() + " " + itm.GetAttributeValue(AppSetting.Field.QTYUNIT).ToString() + " " + itm.GetAttributeValue(AppSetting.Field.PRODUCT).ToString() + ", ";
                                                        itemProperties.TitleActivity = "Treatment";
                                                        itemProperties.TitleValue = (itm.GetAttributeValue(AppSetting.Field.QTY).ToString() + " " + itm.GetAttributeValue(AppSetting.Field.QTYUNIT).ToString() + " " + itm.GetAttributeValue(AppSetting.Field.PRODUCT).ToString() + ", ");
                                                    }
                                                    itemProperties.Title = itemProperties.Title + treatmentData;
                                                    var FieldTech = (string)itemProperties.FeatureAttributeDictionary[AppSetting.Field.FieldTech];
                                                    if (FieldTech != null)
                                                    {
                                                        itemProperties.Title = itemProperties.Title + "(By: " + FieldTech.ToString() + ")";
                                                        itemProperties.Technician = FieldTech;
                                                    }
                                                    treatmentData = string.Empty;
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

                    // Rows are ordered by creation date, newest first, and then grouped by table.
                    // GroupBy keeps that order inside each group and orders the groups by their
                    // first row, so the table holding the newest row comes first.
                    if (features.Count > 0)
                    {
                        var groupedData = features.OrderByDescending(x => x.CreatedDate).GroupBy(p => p.TableName).ToList();
                        List<FeatureAttributesHelperGroupList> source = new List<FeatureAttributesHelperGroupList>();
                        foreach (var key in groupedData)
                        {
                            source.Add(new FeatureAttributesHelperGroupList(key.Key, key.ToList()));
                        }
                        // The grouped list replaces the list view's whole source in one
                        // assignment.
                        ActivityHistoryListView.ItemsSource = source;
                        DisplayModalLoading(false);
                    }
                    else
                    {
                        // Both empty outcomes hide the loader and show the same alert. The alert
                        // is awaited, so the page is left only after the user dismisses it.
                        DisplayModalLoading(false);
                        await DisplayAlert("Info!", "No related history found for this location", "OK");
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
                // Any failure, including a missing attribute key or a failed cast, ends here. The
                // loader is hidden, but no message is shown and no navigation happens.
                Crashes.TrackError(ex);
                DisplayModalLoading(false);
            }
        }
    }
