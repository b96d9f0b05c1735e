/*
 * Builds the data behind the Review Today's Work list and opens detail pages for a chosen site
 * visit or time card entry. A site selection runs twice: first without navigation, which collects
 * the site's attributes and related inspection records and caches them as a SiteVisitDetailModel
 * keyed by object id; later with navigation, which reads that cache and pushes the Site Visit
 * Mosquito Inspection page. The two phases share state through class fields: AttributesDictionary,
 * DictionaryRelatedData, TreatmentData, SampleData, the history lists, locationType and the last
 * queried feature table and related results. A time selection needs no preparation step and goes
 * straight to the activity update form. Exceptions are caught and reported to App Center, so a
 * failed step ends the call without navigating.
 */
using System.Linq;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Models;
using FieldSeeker.Enums;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System.Globalization;
using FieldSeekerMAUI.Constants;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.Views;
using Microsoft.Maui.Graphics;
using Esri.ArcGISRuntime.ArcGISServices;
using FieldSeeker.Helpers;

namespace FieldSeeker.ViewModels;

public partial class ReviewTodayWorkViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
{
  /// <summary>
  /// With isNavigate false, ObjId must match an item in SiteList. With isNavigate true, an earlier
  /// non-navigating call must already have cached a model for the same ObjId.
  /// </summary>
  private async Task Site_ItemSelected(string ObjId, bool isNavigate = false)
  {
    try
    {
      if (!isNavigate)
      {
        // An unmatched ObjId leaves the list empty, so indexing it throws and the catch block
        // records the error.
        List<FeatureAttributesHelper> list = SiteList.Where((FeatureAttributesHelper x) => x.ObjcetID.ToString() == ObjId).ToList();
        // The field is cleared so the later Add calls for the treatment and sample keys do not
        // throw on a duplicate key when a second site is loaded.
        DictionaryRelatedData?.Clear();
        FeatureAttributesHelper SelectedData = list[0];
        // This is the same dictionary instance held by the SiteList item, not a copy, so every key
        // added below also stays on that list item.
        AttributesDictionary = SelectedData.FeatureAttributeDictionary;
        if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
          AttributesDictionary.Add("FeatureGeometry", SelectedData.FeatureGeometry);
        else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
          AttributesDictionary["FeatureGeometry"] = SelectedData.FeatureGeometry;
        // The id is added only when missing, and an existing value is never overwritten.
        if (!AttributesDictionary.ContainsKey(AppSetting.Field.ObjectId))
          AttributesDictionary.Add(AppSetting.Field.ObjectId, ObjId);
        if (!AttributesDictionary.ContainsKey("FeaturesMode"))
          AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
        else if (AttributesDictionary.ContainsKey("FeaturesMode"))
          AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
        if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
          AttributesDictionary.Add("ImageMemoryStreamList", SelectedData.ObjImageStreamDictionaryList);
        // Titles are set here only when absent. Once set, the later title defaults in this method
        // do not replace them.
        if (AttributesDictionary != null && !AttributesDictionary.ContainsKey("PageTitle"))
          AttributesDictionary.Add("PageTitle", "History");
        if (AttributesDictionary != null && !AttributesDictionary.ContainsKey("InfoTitle"))
          AttributesDictionary.Add("InfoTitle", "Inspection");
#pragma warning disable
        // Location Name
        object locationName = SelectedData.FeatureAttributeDictionary.Where((KeyValuePair<string, object> X) => X.Key == AppSetting.Field.LOCATIONNAME).ToList()[0].Value;
#pragma warning restore
        if (!AttributesDictionary.ContainsKey(AppSetting.Field.Name))
          AttributesDictionary.Add(AppSetting.Field.Name, locationName);
        List<string> ContainerType = new List<string>();
        List<string> HabitatType = new List<string>();
        FeatureLayer featureLayerByName = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
        // Parsing ObjId as a long rejects non-numeric input with a FormatException before any
        // query runs. Formatting with the invariant culture keeps the clause in plain digits, e.g.
        // ObjId "42" gives the ObjectId field name followed by "= 42".
        QueryParameters queryParameters = new QueryParameters()
        {
          WhereClause = AppSetting.Field.ObjectId + "= " + long.Parse(ObjId, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture),
          ReturnGeometry = false
        };
        FeatureQueryResult results = null;
        // The offline mode queries the local geodatabase table. Online mode queries the feature
        // service and requests all fields with LoadAll.
        if (AppSetting.IsOffline)
          results = await (featureLayerByName.FeatureTable as GeodatabaseFeatureTable).QueryFeaturesAsync(queryParameters);
        else
          results = await (featureLayerByName.FeatureTable as ServiceFeatureTable).QueryFeaturesAsync(queryParameters, QueryFeatureFields.LoadAll);
        // For each matching feature, the table, its relationship definitions and its
        // related-feature results are stored in fields. If the query returns more than one
        // feature, the last one's values remain.
        foreach (ArcGISFeature arcGisFeature in results)
        {
          if (AppSetting.IsOffline)
          {
            this.geodatabaseFeatureTable = arcGisFeature.FeatureTable as GeodatabaseFeatureTable;
            this.AllRelatedTabel = geodatabaseFeatureTable.LayerInfo.RelationshipInfos.ToList<RelationshipInfo>();
            this.relatedQueryResults = await geodatabaseFeatureTable.QueryRelatedFeaturesAsync(arcGisFeature);
          }
          else
          {
            this.serviceFeatureTable = arcGisFeature.FeatureTable as ServiceFeatureTable;
            this.AllRelatedTabel = serviceFeatureTable.LayerInfo.RelationshipInfos.ToList<RelationshipInfo>();
            this.relatedQueryResults = await serviceFeatureTable.QueryRelatedFeaturesAsync(arcGisFeature);
          }
          if (this.AllRelatedTabel != null && this.relatedQueryResults != null && this.relatedQueryResults.ToList<RelatedFeatureQueryResult>().Any<RelatedFeatureQueryResult>())
          {
            foreach (RelatedFeatureQueryResult relatedQueryResult in this.relatedQueryResults.ToArray<RelatedFeatureQueryResult>())
            {
              if (relatedQueryResult.ToArray<Feature>().Length != 0)
              {
                foreach (Feature inspection in (IEnumerable<Feature>) relatedQueryResult.ToArray<Feature>())
                {
                  // Each related feature is loaded before its attributes are copied, so the copy
                  // contains the feature's attributes after loading.
                  await (inspection as ArcGISFeature).LoadAsync();
                  Dictionary<string, object> attribute = new Dictionary<string, object>(inspection.Attributes);
                  
                  // Related features are sorted by their table name. Treatment and sample records
                  // are kept as features, location records supply an id and type code, and any
                  // other record is checked for container types first and habitat types second.
                  if (inspection.FeatureTable.TableName == AppSetting.Layers.Treatment)
                    TreatmentData.Add(inspection);
                  else if (inspection.FeatureTable.TableName == AppSetting.Layers.InspectionSample)
                    SampleData.Add(inspection);
                  else if (inspection.FeatureTable.TableName == AppSetting.Layers.PolygonLocation || inspection.FeatureTable.TableName == AppSetting.Layers.PointLocation || inspection.FeatureTable.TableName == AppSetting.Layers.LineLocation)
                  {
                    // The related location's object id is stored under LPObjectIdKey. A later
                    // location overwrites an earlier one.
                    if (attribute.ContainsKey(AppSetting.Field.ObjectId) && attribute[AppSetting.Field.ObjectId] != null)
                    {
                      if (!AttributesDictionary.ContainsKey(AppSetting.Field.LPObjectIdKey))
                        AttributesDictionary.Add(AppSetting.Field.LPObjectIdKey, attribute[AppSetting.Field.ObjectId].ToString());
                      else
                        AttributesDictionary[AppSetting.Field.LPObjectIdKey] = attribute[AppSetting.Field.ObjectId].ToString();
                    }

                    // The location type is reduced to a short code: polygon gives "PL", point
                    // gives "PT" and line gives "LN".
                    if (inspection.FeatureTable.TableName == AppSetting.Layers.PolygonLocation)
                    {
                      this.locationType = "PL";
                    }
                    else if (inspection.FeatureTable.TableName == AppSetting.Layers.PointLocation)
                    {
                      this.locationType = "PT";
                    }
                    else if (inspection.FeatureTable.TableName == AppSetting.Layers.LineLocation)
                    {
                      this.locationType = "LN";
                    }
                  }
                  else if (attribute.ContainsKey(AppSetting.Field.ContainerTypeKey) && attribute[AppSetting.Field.ContainerTypeKey] != null)
                  {
                    // The stored value may hold several types separated by "|", e.g. "Tire |
                    // Bucket" becomes "Tire" and "Bucket" after trimming. A value without a
                    // separator adds one trimmed entry.
                    string containerTypes = attribute[AppSetting.Field.ContainerTypeKey].ToString();
                    string[] strArray = containerTypes.Split("|");
                    if (strArray.Count<string>() > 1)
                    {
                      foreach (string? entry in strArray)
                        ContainerType.Add(entry.ToString().Trim());
                    }
                    else
                      ContainerType.Add(strArray.FirstOrDefault<string>().Trim());
                    // This reads the ObjectId attribute without checking that it is present, so a
                    // record lacking it throws here.
                    ContainerRelateHistories.Add(new ContainerRelateHistory()
                    {
                      ObjectId = attribute[AppSetting.Field.ObjectId].ToString(),
                      ContainerType = containerTypes
                    });
                  }
                  else if (attribute.ContainsKey(AppSetting.Field.HABITATTYPE) && attribute[AppSetting.Field.HABITATTYPE] != null)
                  {
                    // Habitat values are split on "|" and trimmed the same way as container
                    // values.
                    string habitatTypes = attribute[AppSetting.Field.HABITATTYPE].ToString();
                    string[] strArray = habitatTypes.Split("|");
                    if (strArray.Count<string>() > 1)
                    {
                      foreach (string? entry in strArray)
                        HabitatType.Add(entry.ToString().Trim());
                    }
                    else
                      HabitatType.Add(strArray.FirstOrDefault<string>().Trim());
                    HabitatRelateHistories.Add(new HabitatRelateHistory()
                    {
                      ObjectId = attribute[AppSetting.Field.ObjectId].ToString(),
                      HabitatType = habitatTypes
                    });
                  }
                }
              }
            }
          }
        }
        // locationType is a field that this method never resets. If this site has no related
        // location, the code from a previously loaded site is written here.
        if (this.locationType != null && !string.IsNullOrEmpty(this.locationType))
        {
          if (!AttributesDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
            AttributesDictionary.Add(AppSetting.Field.LOCTYPE, locationType);
          else
            AttributesDictionary[AppSetting.Field.LOCTYPE] = locationType;
        }
        // The treatment and sample lists are fields that this method does not clear, so they also
        // hold records gathered for earlier sites.
        this.DictionaryRelatedData.Add(AppSetting.Field.TreatmentDataKey, this.TreatmentData);
        this.DictionaryRelatedData.Add(AppSetting.Field.SampleDataKey, this.SampleData);
        
        if (this.AttributesDictionary != null && this.AttributesDictionary.Count > 0)
        { 
          // The collected habitat and container lists are stored only when the key is absent. If
          // the site attributes already carry that field, its existing value is kept and the list
          // is discarded.
          if (!this.AttributesDictionary.ContainsKey(AppSetting.Field.HABITATTYPE))
              this.AttributesDictionary.Add(AppSetting.Field.HABITATTYPE, HabitatType);
          if (!this.AttributesDictionary.ContainsKey(AppSetting.Field.ContainerTypeKey))
              this.AttributesDictionary.Add(AppSetting.Field.ContainerTypeKey, ContainerType);
          if (!AttributesDictionary.ContainsKey("FeaturesMode"))
            AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
          else if (AttributesDictionary.ContainsKey("FeaturesMode"))
            AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
          if (!AttributesDictionary.ContainsKey("FeaturesType"))
            AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.Point.ToString());
          if (!AttributesDictionary.ContainsKey("PageTitle"))
            AttributesDictionary.Add("PageTitle", "Review Today's Work");
          if (!AttributesDictionary.ContainsKey("InfoTitle"))
            AttributesDictionary.Add("InfoTitle", "Site Visit");
          // The default next action date is today plus LarvInspectIntrval days, e.g. an interval
          // of 7 schedules it one week ahead.
          if (!AttributesDictionary.ContainsKey(AppSetting.Field.NEXTACTIONDATESCHEDULED))
            AttributesDictionary.Add(AppSetting.Field.NEXTACTIONDATESCHEDULED, DateTime.Now.AddDays(AppSetting.LarvInspectIntrval));
     
          // Features Center Point
          if (!AttributesDictionary.ContainsKey("FeatureCenterPointGeometry"))
          {
              // The center of the geometry's bounding extent gives a single point for any point,
              // line or polygon site.
              AttributesDictionary["FeatureCenterPointGeometry"] = SelectedData.FeatureGeometry.Extent.GetCenter();
          }
          
          if (!AttributesDictionary.ContainsKey("PrevioueForm"))
              this.AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
        }
        
        // The model stores ToList copies of the treatment and sample lists. The history lists and
        // the attribute dictionary are stored as the same instances. Each non-navigating call adds
        // a new entry, and lookups take the first match for an ObjId.
        SiteVisitDetailModels.Add(new SiteVisitDetailModel()
          {
              ObjectId = ObjId,
              AttributesDictionary = AttributesDictionary,
              TreatmentData = TreatmentData.ToList(),
              SampleData = SampleData.ToList(),
              HabitatRelateHistories = HabitatRelateHistories,
              ContainerRelateHistories = ContainerRelateHistories
              
          });
      }
      else
      {
        // Open Site Visit Mosquito Inspection
        bool IsRecordActivityEditsView = true;

        // This cached model is the only input the page receives. The class field
        // DictionaryRelatedData is not used here, because a local variable of the same name
        // replaces it.
        var siteVisitDetailModel = SiteVisitDetailModels
            .Where(x => x.ObjectId == ObjId)
            .FirstOrDefault();
        Dictionary<string, List<Feature>> DictionaryRelatedData =
            new Dictionary<string, List<Feature>>();
        // If the model is missing, the related-data dictionary stays empty, and the constructor
        // arguments below then dereference null and throw into the catch block.
        if (siteVisitDetailModel != null)
        {
            if (siteVisitDetailModel.TreatmentData != null)
            {
                DictionaryRelatedData.Add(AppSetting.Field.TreatmentDataKey,
                    siteVisitDetailModel.TreatmentData);
            }

            if (siteVisitDetailModel.SampleData != null)
            {
                DictionaryRelatedData.Add(AppSetting.Field.SampleDataKey,
                    siteVisitDetailModel.SampleData);
            }
        }
        
        // The global flag is set only on this navigate path, immediately before the inspection
        // page is created.
        AppSetting.RtwRelatedData = true;
        // The page opens in edit view with the cached attributes, related treatment and sample
        // features, and both history lists.
        await Application.Current.MainPage.Navigation.PushAsync(new
            SiteVisitMosquitoInspection(siteVisitDetailModel.AttributesDictionary, IsRecordActivityEditsView,
                DictionaryRelatedData, siteVisitDetailModel.HabitatRelateHistories,siteVisitDetailModel.ContainerRelateHistories), true);
      }
    }
    catch (Exception ex)
    {
      // Errors are reported as handled errors, so the method returns normally without navigating
      // or showing any message.
      Crashes.TrackError(ex);
    }
  }

  /// <summary>
  /// Because the method is async void, callers cannot await it. The try block therefore contains
  /// every failure, including an ObjId that is not in TimeList.
  /// </summary>
  private async void Time_ItemSelected(string ObjId)
  {
    try
    {
      ActivitesAndTimeInformation ObjActivitesAndTimeInformation = new ActivitesAndTimeInformation();
      FeatureAttributesHelper SelectedData = this.TimeList.Where<FeatureAttributesHelper>(x => x.ObjcetID.ToString() == ObjId).ToList<FeatureAttributesHelper>()[0];
      // This local variable hides the AttributesDictionary property and refers to the TimeList
      // item's own dictionary, so the keys added below also stay on that item.
      Dictionary<string, object> AttributesDictionary = SelectedData.FeatureAttributeDictionary;
      if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
        AttributesDictionary.Add("FeatureGeometry", SelectedData.FeatureGeometry);
      else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
          AttributesDictionary["FeatureGeometry"] = SelectedData.FeatureGeometry;
      if (!AttributesDictionary.ContainsKey("FeaturesMode"))
        AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
      else if (AttributesDictionary.ContainsKey("FeaturesMode"))
        AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
      if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
        AttributesDictionary.Add("ImageMemoryStreamList", SelectedData.ObjImageStreamDictionaryList);
      // Both branches assign the same value: the time card layer looked up in the current web map,
      // which replaces any layer stored earlier.
      if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
        AttributesDictionary["SelectedFeatureLayer"] = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.TimeCard, WebMapModel.Webmap);
      else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
        AttributesDictionary.Add("SelectedFeatureLayer", await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.TimeCard, WebMapModel.Webmap));
      // The form is opened for an activities-time record with a new, empty
      // ActivitesAndTimeInformation and both boolean options false.
      await Application.Current.MainPage.Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary, NewLocationType.ActivitiesTime, false, false, ObjActivitesAndTimeInformation), true);
    }
    catch (Exception ex)
    {
      // Failures are recorded with App Center, and the form is not opened.
      Crashes.TrackError(ex);
    }
  }
}
