/*
 * Builds the grouped or flat record list that the page's list view shows, and runs the address
 * search that fills such lists with service request features. GroupingRequest takes either the
 * shared filteredList or the collection it is passed, splits it by one record field, and rebinds
 * ListCollectionView; it also sets GroupingEnable, and isGroupingApplied in the "None" case.
 * GetServiceRequestSearchDataLists builds an attribute where-clause from the current status tab
 * and the search text. It queries the offline geodatabase or the online service table depending on
 * AppSetting.IsOffline, then maps each feature into a FeatureAttributesHelper sorted by title. The
 * search's output carries the same string fields (ZONE, RecDateTime, ReqTarget-style fields,
 * Priority, AssignedTech) that the grouping keys read, so the formatting chosen during search
 * decides how records later group.
 */
using FieldSeekerMAUI;
using FieldSeekerMAUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using FieldSeekerMAUI.Helpers;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Location;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.Tasks.NetworkAnalysis;
using Microsoft.AppCenter.Crashes;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using CommunityToolkit.Maui.Core.Extensions;
using FieldSeeker.Models;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui;
using FieldSeeker.Helpers;
using Esri.ArcGISRuntime.Geometry.Offline;
using System.Runtime.CompilerServices;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using System.Collections.Immutable;
using Microsoft.Maui.Controls;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.ViewModels
{
    public partial class ServiceRequestPageViewModel : BaseViewModel
    {
        // Grouping function - places all records within the appropriate grouping list.
        private void GroupingRequest(string Title, string GroupingType, ObservableCollection<FeatureAttributesHelper> FeatureAttributesHelpers)
        {
            // A new group collection is built on every call, so the list never receives a
            // collection it was already bound to in a grouped mode.
            var objGrouping = new ObservableCollection<FeatureAttributesHelperGroupList>();

            // Every grouping branch follows one pattern: choose a source, GroupBy one string
            // property, wrap each group as a FeatureAttributesHelperGroupList keyed by that value,
            // then rebind the list. An unmatched GroupingType changes nothing.
            if (GroupingType == "Zone")
                {
                    var zonegroup = new List<IGrouping<string, FeatureAttributesHelper>>();

                    // When ImgFilterReset is true, the shared filteredList is grouped instead of
                    // the passed collection, so grouping respects an active filter; otherwise the
                    // full collection argument is used.
                    if (ImgFilterReset)
                    {
                         // GroupBy keeps keys in order of first appearance and keeps record order
                         // inside each group. For example, zones A, B, A give group A with two
                         // records followed by group B with one.
                         zonegroup = filteredList.GroupBy(x => x.ZONE).ToList();
                    }
                    else
                    {
                         zonegroup = FeatureAttributesHelpers.GroupBy(x => x.ZONE).ToList();
                    }

                    foreach (var group in zonegroup)
                    {
                        // Each group is copied with ToList, so the group lists are snapshots and
                        // later changes to the source collection do not reach them.
                        objGrouping.Add(new FeatureAttributesHelperGroupList(group.Key, group.ToList()));
                    }
                    try
                    {
                            GroupingEnable = true;
                    }
                    catch(Exception)
                    {
                    }
                    // Clearing ItemsSource before assigning makes the view drop its old items and
                    // read the new source from scratch.
                    ListCollectionView.ItemsSource = null;
                    ListCollectionView.ItemsSource = objGrouping;
                }
                  else if (GroupingType == "Request Date")
                  {
                    var ReqRecDatetimegroup = new List<IGrouping<string, FeatureAttributesHelper>>();

                    if (ImgFilterReset)
                    {
                        // RecDateTime is the local-time string written by the search mapping, so
                        // grouping is by exact timestamp text: two requests on the same day but at
                        // different times fall into separate groups.
                        ReqRecDatetimegroup = filteredList.GroupBy(x => x.RecDateTime).ToList();
                    }
                    else
                    {
                        ReqRecDatetimegroup = FeatureAttributesHelpers.GroupBy(x => x.RecDateTime).ToList();
                    }

                    foreach (var group in ReqRecDatetimegroup)
                    {
                        objGrouping.Add(new FeatureAttributesHelperGroupList(group.Key, group.ToList()));
                    }
                    GroupingEnable = true;

                    ListCollectionView.ItemsSource = null;
                    ListCollectionView.ItemsSource = objGrouping;
                  }
                  else if (GroupingType == "Request Target Type")
                  {

                    var ReqTargetTypegroup = new List<IGrouping<string, FeatureAttributesHelper>>();

                    if (ImgFilterReset)
                    {
                        // Groups by the ReqTarget string; records with the same target text share
                        // one header.
                        ReqTargetTypegroup = filteredList.GroupBy(x => x.ReqTarget).ToList();
                    }
                    else
                    {
                        ReqTargetTypegroup = FeatureAttributesHelpers.GroupBy(x => x.ReqTarget).ToList();
                    }

                    foreach (var group in ReqTargetTypegroup)
                    {
                        objGrouping.Add(new FeatureAttributesHelperGroupList(group.Key, group.ToList()));
                    }
                    GroupingEnable = true;

                    ListCollectionView.ItemsSource = null;
                    ListCollectionView.ItemsSource = objGrouping;
                  }
                  else if (GroupingType == "Priority")
                  {
                    var Prioritygroup = new List<IGrouping<string, FeatureAttributesHelper>>();

                    if (ImgFilterReset)
                    {
                        // Priority groups use the raw priority text, so values other than Low,
                        // Medium and High get their own groups as well.
                        Prioritygroup = filteredList.GroupBy(x => x.Priority).ToList();
                    }
                    else
                    {
                        Prioritygroup = FeatureAttributesHelpers.GroupBy(x => x.Priority).ToList();
                    }

                    foreach (var group in Prioritygroup)
                    {
                        objGrouping.Add(new FeatureAttributesHelperGroupList(group.Key, group.ToList()));
                    }
                    GroupingEnable = true;

                    ListCollectionView.ItemsSource = null;
                    ListCollectionView.ItemsSource = objGrouping;
                  }
                  else if (GroupingType == "Assigned To")
                  {
                    var AssignedTolist = new List<IGrouping<string, FeatureAttributesHelper>>();

                    if (ImgFilterReset)
                    {
                        // Records with an unset AssignedTech share a single group whose key is
                        // that unset value.
                        AssignedTolist = filteredList.GroupBy(x => x.AssignedTech).ToList();
                    }
                    else
                    {
                        AssignedTolist = FeatureAttributesHelpers.GroupBy(x => x.AssignedTech).ToList();
                    }

                    foreach (var group in AssignedTolist)
                    {
                        objGrouping.Add(new FeatureAttributesHelperGroupList(group.Key, group.ToList()));
                    }
                    GroupingEnable = true;

                    ListCollectionView.ItemsSource = null;
                    ListCollectionView.ItemsSource = objGrouping;
                  }
                  else if (GroupingType == "None")
                  {
                    // "None" turns grouping off and binds the passed collection directly, without
                    // applying filteredList as the grouped branches do.
                    GroupingEnable = false;
                    isGroupingApplied = false;
                    ListCollectionView.ItemsSource = null;
                    ListCollectionView.ItemsSource = FeatureAttributesHelpers;
                  }

        }

        //Function to search and return the workorder list which matches the search text. 
        public async Task<ObservableCollection<FeatureAttributesHelper>> GetServiceRequestSearchDataLists(String address)
        {
            // IsBusy is raised through the main thread so the busy indicator can update while the
            // rest of the method runs; the one-second delay follows before any query starts.
            MainThread.BeginInvokeOnMainThread(() => { IsBusy = true; });
            await Task.Delay(1000);

            // The list stays null until at least one feature is found, so callers get null rather
            // than an empty collection when nothing matches.
            FeatureAttributesHelper ObjFeatureAttributesHelper = null;
            ObservableCollection<FeatureAttributesHelper> ObjFeatureAttributesHelperList = null;

            try
            {
                Map ServiceRequestWebMap = WebMapModel.Webmap;
                List<Feature> SearchServiceRequestFeatureList = new List<Feature>();

                // Called before the query for the current zone map area, with null as its
                // argument.
                Common.GetCurrentZoneMapArea(null);

                var SelectedZoneName = AppSetting.SelectedZoneName;

                // Each single quote is doubled so the text can sit inside a quoted literal in the
                // where-clause; for example O'Brien becomes O''Brien. A null address concatenates
                // as empty text, giving the pattern '%%'.
                string escapedAddress = address?.Replace("'", "''");

                string SearchQueryStr = null;

                // Each status tab yields the same clause shape with a different status value, for
                // example "(<status field> in ('Open') AND <address field> LIKE '%text%')". The
                // "Rectified" tab searches for the stored value 'FieldRectified'. Any other
                // StatusTitle leaves the clause null.
                if (AppSetting.StatusTitle == "Open")
                {
                    SearchQueryStr = "(" + AppSetting.Field.Status + " in ('Open') AND " +
                                                                     AppSetting.Field.REQADDR1 + " LIKE '%" +
                                                                     escapedAddress + "%')";
                }
                else if (AppSetting.StatusTitle == "Assigned")
                {
                    SearchQueryStr = "(" + AppSetting.Field.Status + " in ('Assigned') AND " + 
                                                                     AppSetting.Field.REQADDR1 + " LIKE '%" + 
                                                                     escapedAddress + "%')";
                }
                else if (AppSetting.StatusTitle == "Rectified")
                {
                    SearchQueryStr = "(" + AppSetting.Field.Status + " in ('FieldRectified') AND " + 
                                                                     AppSetting.Field.REQADDR1 + " LIKE '%" + 
                                                                     escapedAddress + "%')";
                }
                else if (AppSetting.StatusTitle == "Closed")
                {
                    SearchQueryStr = "(" + AppSetting.Field.Status + " in ('Closed') AND " + 
                                                                     AppSetting.Field.REQADDR1 + " LIKE '%" + 
                                                                     escapedAddress + "%')";
                }
                else if (AppSetting.StatusTitle == "Rejected")
                {
                    SearchQueryStr = "(" + AppSetting.Field.Status + " in ('Rejected') AND " + 
                                                                     AppSetting.Field.REQADDR1 + " LIKE '%" + 
                                                                     escapedAddress + "%')";
                }
                // ReturnGeometry is requested because each result keeps its geometry and geometry
                // type for the map.
                QueryParameters QParameters = new QueryParameters()
                {
                    WhereClause = SearchQueryStr,
                    ReturnGeometry = true
                };

                // Offline mode reads the service request table from the downloaded map area;
                // online mode reads it from the web map. Both paths add the same ordering.
                if (AppSetting.IsOffline == true)
                {
                    GeodatabaseFeatureTable layer = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ServiceRequest, AppSetting.OfflineMapArea);
                    // When the layer exposes edit-tracking info, results are ordered
                    // newest-created first by its creation date field. Without that info, no
                    // ordering is added.
                    if (layer.LayerInfo != null && layer.LayerInfo.EditFieldsInfo != null)
                    {
                        string name = layer.LayerInfo.EditFieldsInfo.CreationDateField;
                        QParameters.OrderByFields.Add(new OrderBy(name, SortOrder.Descending));
                    }
                    // The offline table is used only to find the ordering field; the query itself
                    // goes through Common.GetFeatureData by layer name.
                    SearchServiceRequestFeatureList = await Common.GetFeatureData(QParameters, AppSetting.Layers.ServiceRequest);
                }
                else
                {
                    ServiceFeatureTable layer = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, ServiceRequestWebMap);
                    if (layer.LayerInfo != null && layer.LayerInfo.EditFieldsInfo != null)
                    {
                        string name = layer.LayerInfo.EditFieldsInfo.CreationDateField;
                        QParameters.OrderByFields.Add(new OrderBy(name, SortOrder.Descending));
                    }
                    // LoadAll asks the service for every attribute, which the mapping below needs
                    // because it copies the whole attribute dictionary.
                    SearchServiceRequestFeatureList = (await layer.QueryFeaturesAsync(QParameters, QueryFeatureFields.LoadAll)).ToList();

                }

                if (SearchServiceRequestFeatureList.Any())
                {
                    ObjFeatureAttributesHelperList = new ObservableCollection<FeatureAttributesHelper>();
                    foreach (Feature feature in SearchServiceRequestFeatureList)
                    {
                        ObjFeatureAttributesHelper = new FeatureAttributesHelper();

                        // The attributes are copied into a new dictionary, so edits to
                        // FeatureAttributeDictionary do not change the feature's own attribute
                        // collection.
                        var value = new Dictionary<string, object>(feature.Attributes);
                        ObjFeatureAttributesHelper.FeatureAttributeDictionary = value;

                        // GlobalID and ObjcetID are read without a presence check. If either call
                        // throws, the catch below returns the list as built so far.
                        ObjFeatureAttributesHelper.GlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                        ObjFeatureAttributesHelper.ObjcetID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                        
                        // The optional fields below are assigned only when present and non-null;
                        // otherwise the helper property keeps its unset value.
                        if (feature.Attributes.ContainsKey(AppSetting.Field.Status)
                            && feature.GetAttributeValue(AppSetting.Field.Status) != null)
                            ObjFeatureAttributesHelper.STATUS = feature.GetAttributeValue(AppSetting.Field.Status).ToString();

                        if (feature.Attributes.ContainsKey(AppSetting.Field.AssignedTech)
                            && feature.GetAttributeValue(AppSetting.Field.AssignedTech) != null)
                            ObjFeatureAttributesHelper.AssignedTech = feature.GetAttributeValue(AppSetting.Field.AssignedTech).ToString();

                        if (feature.Attributes.ContainsKey(AppSetting.Field.RECDATETIME)
                         && feature.GetAttributeValue(AppSetting.Field.RECDATETIME) != null)
                        {
                            // The value is parsed from its string form. A parsed value of
                            // unspecified kind is treated as UTC by ToLocalTime and then turned
                            // back into a local-time string. Text that cannot be parsed is stored
                            // unchanged.
                            var RecDateTimeStr = feature.GetAttributeValue(AppSetting.Field.RECDATETIME);
                            DateTime RecDateTime;
                            var success = DateTime.TryParse(RecDateTimeStr.ToString(), out RecDateTime);
                            if (success)
                                ObjFeatureAttributesHelper.RecDateTime = RecDateTime.ToLocalTime().ToString();
                            else
                                ObjFeatureAttributesHelper.RecDateTime = RecDateTimeStr.ToString();
                        }
                        // A missing, null or empty address becomes "N/A", so the title sort below
                        // places all such records together under that text.
                        if (feature.Attributes.ContainsKey(AppSetting.Field.REQADDR1)
                            && feature.GetAttributeValue(AppSetting.Field.REQADDR1) != null
                            && feature.GetAttributeValue(AppSetting.Field.REQADDR1).ToString() != string.Empty)
                        {
                            ObjFeatureAttributesHelper.Title = feature.GetAttributeValue(AppSetting.Field.REQADDR1).ToString();
                        }
                        else
                        {
                            ObjFeatureAttributesHelper.Title = "N/A";
                        }

                        // The city uses the same rule as the address: missing, null or empty
                        // becomes "N/A".
                        if (feature.Attributes.ContainsKey(AppSetting.Field.REQCITY)
                            && feature.GetAttributeValue(AppSetting.Field.REQCITY) != null
                            && feature.GetAttributeValue(AppSetting.Field.REQCITY).ToString() != string.Empty)
                        {
                            ObjFeatureAttributesHelper.RequestCity = feature.GetAttributeValue(AppSetting.Field.REQCITY).ToString();
                        }
                        else
                        {
                            ObjFeatureAttributesHelper.RequestCity = "N/A";
                        }

                        if (feature.Attributes.ContainsKey(AppSetting.Field.Zone)
                            && feature.GetAttributeValue(AppSetting.Field.Zone) != null)
                            ObjFeatureAttributesHelper.ZONE = feature.GetAttributeValue(AppSetting.Field.Zone).ToString();


                        // Priority only sets the look of the list row. Low, Medium and High each
                        // get an icon and two colours from the "Colors" resource dictionary. Any
                        // other value, or a missing one, gets white colours and no icon.
                        if (feature.Attributes.ContainsKey(AppSetting.Field.Priority)
                          && feature.GetAttributeValue(AppSetting.Field.Priority) != null)
                        {
                            switch (feature.GetAttributeValue(AppSetting.Field.Priority).ToString())
                            {
                                case "Low":
                                    ObjFeatureAttributesHelper.ListIcon = "low_priority.png";
                                    ObjFeatureAttributesHelper.IconBackgroundColor = (Color)App.ResourceDictionary["Colors"]["LowPriority"];
                                    ObjFeatureAttributesHelper.FrameColor = (Color)App.ResourceDictionary["Colors"]["TertiaryGreen"];
                                    break;
                                case "Medium":
                                    ObjFeatureAttributesHelper.ListIcon = "medium_priority.png";
                                    ObjFeatureAttributesHelper.IconBackgroundColor = (Color)App.ResourceDictionary["Colors"]["MediumPriority"];
                                    ObjFeatureAttributesHelper.FrameColor = (Color)App.ResourceDictionary["Colors"]["TertiaryDarkBrown"];
                                    break;
                                case "High":
                                    ObjFeatureAttributesHelper.ListIcon = "high_priority.png";
                                    ObjFeatureAttributesHelper.IconBackgroundColor = (Color)App.ResourceDictionary["Colors"]["HighPriority"];
                                    ObjFeatureAttributesHelper.FrameColor = (Color)App.ResourceDictionary["Colors"]["SecondaryRed"];
                                    break;
                                default:
                                    ObjFeatureAttributesHelper.IconBackgroundColor = (Color)App.ResourceDictionary["Colors"]["White"];
                                    ObjFeatureAttributesHelper.FrameColor = (Color)App.ResourceDictionary["Colors"]["White"];
                                    break;
                            }
                        }
                        else
                        {
                            ObjFeatureAttributesHelper.IconBackgroundColor = (Color)App.ResourceDictionary["Colors"]["White"];
                            ObjFeatureAttributesHelper.FrameColor = (Color)App.ResourceDictionary["Colors"]["White"];
                        }

                        // The geometry is stored even when it is null; Type stays unset in that
                        // case, and otherwise holds the runtime class name of the geometry.
                        ObjFeatureAttributesHelper.FeatureGeometry = feature.Geometry;
                        if (feature.Geometry != null)
                        {
                            ObjFeatureAttributesHelper.Type = feature.Geometry.GetType().Name;
                        }
                        ObjFeatureAttributesHelperList.Add(ObjFeatureAttributesHelper);
                    }
                    // The results are sorted by Title and refilled into the same collection
                    // instance. OrderBy is stable, so records with equal titles keep the query's
                    // creation-date order where the query applied it.
                    if (ObjFeatureAttributesHelperList.Count > 0)
                    {
                        var orderedCollection = ObjFeatureAttributesHelperList.OrderBy(x => x.Title).ToList();
                        ObjFeatureAttributesHelperList.Clear();
                        foreach (var item in orderedCollection)
                        {
                            ObjFeatureAttributesHelperList.Add(item);
                        }
                    }
                }

                IsBusy = false;
                return ObjFeatureAttributesHelperList;
            }
            catch (Exception ex)
            {
                // After an exception, the error is reported and a message is shown, then the
                // method returns what was built so far. That is null if the failure came before
                // the first result, otherwise a partly filled and unsorted list.
                Crashes.TrackError(ex);
                Common.DisplayExceptionMessage(ex.Message);
                IsBusy = false;
            }

            return ObjFeatureAttributesHelperList;
        }
    }
}
