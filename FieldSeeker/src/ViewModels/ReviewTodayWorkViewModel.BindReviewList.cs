/*
 * Rebuilds today's work list. For each of fifteen layers, in a fixed order, it queries every
 * feature, keeps those the signed-in user created today, stores them in the matching list, and
 * draws a tappable row for each into the layout at the same position. Tables come from the offline
 * area or from the web map, depending on AppSetting.IsOffline. A layer with no edit-tracking info,
 * or with no matching records, leaves its layout empty, and IsRecordFound becomes true once any
 * layer has a row.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.ViewModels
{
    public partial class ReviewTodayWorkViewModel
    {
        /// <summary>
        /// Fills the page's layouts, in page order, with the records the signed-in user created today
        /// in each layer; a tap on a row opens the record through ClickedLayoutName.
        /// </summary>
        public async void BindReviewList(params StackLayout[] layouts)
        {
            try
            {
                // The position in this array decides which layout receives each layer, so the
                // array order and the order of the layouts passed in must agree.
                var groups = new (string Type, string Layer, List<FeatureAttributesHelper> List)[]
                {
                    ("Point", AppSetting.Layers.PointLocation, PointList), ("Line", AppSetting.Layers.LineLocation, LineList), ("Polygon", AppSetting.Layers.PolygonLocation, PolygonList),
                    ("Landing", AppSetting.Layers.LandingCountLocation, LandingList), ("Sample", AppSetting.Layers.SampleLocation, SampleList), ("Trap", AppSetting.Layers.TrapLocation, TraDatapList),
                    ("Mosquito", AppSetting.Layers.MosquitoInspection, SiteList), ("Time", AppSetting.Layers.TimeCard, TimeList), ("QA", AppSetting.Layers.QAMosquitoInspection, QAList),
                    ("LandingCount", AppSetting.Layers.LandingCount, LandingCountList), ("TrapData", AppSetting.Layers.TrapData, TrapDataList), ("SampleCollection", AppSetting.Layers.SampleCollection, SampleActivityList),
                    ("Barrier", AppSetting.Layers.BarrierSpray, BarrierSprayList), ("TreatmentArea", AppSetting.Layers.TreatmentArea, TreatmentAreaList), ("Rodant", AppSetting.Layers.RodentLocation, RodantList)
                };
                // Extra layers or extra layouts are ignored; when five layouts are passed in, only
                // the first five layers are filled.
                for (int i = 0; i < groups.Length && i < layouts.Length; i++)
                {
                    var (type, layer, list) = groups[i];
                    // Both the list and the layout are cleared before the query, so a layer whose
                    // table cannot be found ends empty rather than keeping the rows from the last
                    // call.
                    list.Clear();
                    layouts[i].Children.Clear();
                    ArcGISFeatureTable table = AppSetting.IsOffline ? await Common.GetGeoDatabaseTableName(layer, AppSetting.OfflineMapArea) : await Common.GetServiceFeatureTableByName(layer, WebMapModel.Webmap);
                    var info = table?.LayerInfo?.EditFieldsInfo;
                    if (info == null)
                    {
                        continue;
                    }
                    // The where clause "1=1" returns every feature, so the creator and date filter
                    // runs on the device over the whole table.
                    foreach (Feature feature in await table.QueryFeaturesAsync(new QueryParameters { WhereClause = "1=1" }))
                    {
                        var created = feature.GetAttributeValue(info.CreationDateField);
                        // A value that is neither type, such as null, becomes DateTime.MinValue
                        // and is then dropped by the today check.
                        DateTime createdLocal = created is DateTimeOffset offset ? offset.LocalDateTime : created is DateTime date ? date.ToLocalTime() : DateTime.MinValue;
                        // DateTime.Today is local midnight, so any record from midnight onward
                        // counts; the creator must equal LoggedUser.UserName exactly, case
                        // included.
                        if (createdLocal < DateTime.Today || feature.GetAttributeValue(info.CreatorField) as string != LoggedUser.UserName)
                        {
                            continue;
                        }
                        var item = new FeatureAttributesHelper { FeatureAttributeDictionary = new Dictionary<string, object>(feature.Attributes), FeatureGeometry = feature.Geometry, ObjcetID = Convert.ToInt32(feature.GetAttributeValue("OBJECTID")), TableName = table.TableName, ArcGISFeature = feature as ArcGISFeature };
                        item.Title = CreateLocationTitle(item, info);
                        list.Add(item);
                        if (type == "Mosquito")
                        {
                            // The site visit's form opens from what this gathers (its related treatments, samples and location).
                            await Site_ItemSelected(item.ObjcetID.ToString());
                        }
                    }
                    // A layer with no rows for today gets no title label either.
                    if (list.Count == 0)
                    {
                        continue;
                    }
                    layouts[i].Children.Add(ReturnAndCreateTitleLabel(layer));
                    foreach (var item in list)
                    {
                        // ClassId joins the type and the object id with an underscore, for example
                        // "Trap_42" for the trap record with object id 42.
                        var frame = new Frame { ClassId = type + "_" + item.ObjcetID, Padding = 10, Content = new Label { Text = item.Title } };
                        var tap = new TapGestureRecognizer();
                        tap.Tapped += ClickedLayoutName;
                        frame.GestureRecognizers.Add(tap);
                        layouts[i].Children.Add(frame);
                    }
                    // This is set only when a layer produced rows, and it is never set back to
                    // false here.
                    IsRecordFound = true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
