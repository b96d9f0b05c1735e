/*
 * Builds the menu entries used to record activities, to add locations and to act on a search
 * result, each entry pairing a display title with a layer index. The three list builders walk the
 * static LayersInformation.LayesrInformationList, turn each recognised layer name into a fixed
 * title and copy that layer's index, so that list must be filled before they are called.
 * RecordeActivity and AddLocation then add entries for names in the non-FieldSeeker lists that
 * match a layer in the supplied map layers. Every method catches its own exceptions, reports them
 * to App Center Crashes and returns whatever it had built.
 */
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Plugin.Firebase.CloudMessaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// One menu entry: ToolTitle is the text shown and LayerIndex identifies the layer the entry
    /// acts on.
    /// </summary>
    public class ToolsList
    {
        public string ToolTitle { get; set; }
        public string ToolLauer { get; set; }
        /// <summary>
        /// For entries from LayesrInformationList this is that layer's own LayerIndex; for
        /// non-FieldSeeker entries it is instead the entry's position in the returned list at the
        /// moment it was added.
        /// </summary>
        public int LayerIndex { get; set; }
        public bool ToolIsVisible { get; set; }
        /// <summary>
        /// Returns entries for activity-recording layers, or an empty list when no layer
        /// information is loaded; layers is only read for the non-FieldSeeker names.
        /// </summary>
        public static List<ToolsList> RecordeActivity(List<Layer> layers)
        {
            List<ToolsList> toolsLists = new List<ToolsList>();
            ToolsList tools = null;
            try
            {
                // Null and empty lists are both skipped rather than thrown on, so a call before
                // layer information is loaded yields no FieldSeeker entries.
                if (LayersInformation.LayesrInformationList != null && LayersInformation.LayesrInformationList.Count > 0)
                {
                    foreach (LayersInformation info in LayersInformation.LayesrInformationList)
                    {
                        // A new entry is made for each layer, but it is only added when the name
                        // matches a case below; unlisted names fall through with no default and
                        // are dropped.
                        tools = new ToolsList();
                        // Matching is exact and case-sensitive after trimming surrounding
                        // whitespace, so "TrapData " matches but "trapdata" does not.
                        switch (info.LayerName.ToString().Trim())
                        {

                            case "MosquitoInspection":
                                tools.ToolTitle = "Site Visit";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "LandingCount":
                                tools.ToolTitle = "Landing Count";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "FieldScoutingLog":
                                tools.ToolTitle = "Field Scouting";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "TrapData":
                                tools.ToolTitle = "Trap Data";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "TimeCard":
                                tools.ToolTitle = "Activities and Time";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "QAMosquitoInspection":
                                tools.ToolTitle = "QA Activity";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "StormDrain":
                                tools.ToolTitle = "Storm Drain Treatment";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "SampleCollection":
                                tools.ToolTitle = "Sample Activity";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "RodentInspection":
                                tools.ToolTitle = "Rodent Inspection";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                        }
                    }
                }
                // Runs after the FieldSeeker entries, so the indices assigned below start at their
                // count.
                if (LayersInformation.NonFieldseekerActivityList !=null && LayersInformation.NonFieldseekerActivityList.Count > 0)
                {
                    foreach (string layerName in LayersInformation.NonFieldseekerActivityList)
                    {
                        // Each configured name is kept only if some supplied map layer has the
                        // same name ignoring case; a name with no matching layer adds nothing.
                        foreach (var layer in layers)
                        {
                            if (layer.Name.ToLower() == layerName.ToLower())
                            {
                                tools = new ToolsList();
                                // Example: with three FieldSeeker entries already added, the first
                                // matching non-FieldSeeker layer gets LayerIndex 3 and the next
                                // gets 4, whatever their position in layers.
                                tools.LayerIndex = toolsLists.Count;
                                tools.ToolTitle = layerName;
                                toolsLists.Add(tools);
                                // Stops at the first matching layer, so two map layers sharing a
                                // name still add one entry; a name repeated in the configured list
                                // adds one entry per repeat.
                                break;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, for instance a null layers argument when non-FieldSeeker names
                // exist, ends the scan; it is reported, and the entries built before it are still
                // returned.
                Crashes.TrackError(ex);
            }
            // Never null; an empty list means nothing matched or nothing was loaded.
            return toolsLists;
        }

        /// <summary>
        /// Uses the same two-pass build as RecordeActivity, but over location layers and
        /// NonFieldseekerLocationList.
        /// </summary>
        public static List<ToolsList> AddLocation(List<Layer> layers)
        {
            List<ToolsList> toolsLists = new List<ToolsList>();
            ToolsList tools = null;
            try
            {
                if (LayersInformation.LayesrInformationList != null && LayersInformation.LayesrInformationList.Count > 0)
                {
                    foreach (LayersInformation info in LayersInformation.LayesrInformationList)
                    {
                        tools = new ToolsList();
                        switch (info.LayerName.ToString().Trim())
                        {

                            case "PointLocation":
                                tools.ToolTitle = "Point";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "LineLocation":
                                tools.ToolTitle = "Line";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "PolygonLocation":
                                tools.ToolTitle = "Polygon";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "ProposedTreatmentArea":
                                tools.ToolTitle = "Proposed Treatment Area";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "ServiceRequest":
                                tools.ToolTitle = "Service Request";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "TreatmentArea":
                                tools.ToolTitle = "ULV Spray Treatment";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            // TreatmentLine and BarrierSpray share one title, so if both layers
                            // exist the list holds two "Barrier Spray Treatment" entries that only
                            // LayerIndex tells apart.
                            case "TreatmentLine":
                                tools.ToolTitle = "Barrier Spray Treatment";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "BarrierSpray":
                                tools.ToolTitle = "Barrier Spray Treatment";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "TrapLocation":
                                tools.ToolTitle = "Trap Location";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "LandingCountLocation":
                                tools.ToolTitle = "Landing Count Location";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "SampleLocation":
                                tools.ToolTitle = "Sample Location";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            // StormDrain also appears in RecordeActivity, titled "Storm Drain
                            // Treatment" there, so the same layer index backs one entry in each
                            // list.
                            case "StormDrain":
                                tools.ToolTitle = "Storm Drain";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "RodentLocation":
                                tools.ToolTitle = "Rodent Location";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                        }
                    }
                }
                if (LayersInformation.NonFieldseekerLocationList != null && LayersInformation.NonFieldseekerLocationList.Count > 0)
                {
                    foreach (string layerName in LayersInformation.NonFieldseekerLocationList)
                    {
                        foreach (var layer in layers)
                        {
                            if (layer.Name.ToLower() == layerName.ToLower())
                            {
                                tools = new ToolsList();
                                // This is the position in the returned list, as in
                                // RecordeActivity, not the layer's own index.
                                tools.LayerIndex = toolsLists.Count;
                                tools.ToolTitle = layerName;
                                toolsLists.Add(tools);
                                break;
                            }
                        }
                      
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return toolsLists;
        }

        /// <summary>
        /// Takes no layers argument and adds no non-FieldSeeker entries; it offers a subset of
        /// RecordeActivity's layers, leaving out field scouting, QA, storm drain and rodent
        /// inspection.
        /// </summary>
        public static List<ToolsList> AddActivity()
        {
            List<ToolsList> toolsLists = new List<ToolsList>();
            ToolsList tools = null;
            try
            {
                if (LayersInformation.LayesrInformationList != null && LayersInformation.LayesrInformationList.Count > 0)
                {
                    foreach (LayersInformation info in LayersInformation.LayesrInformationList)

                    {
                        tools = new ToolsList();
                        // Uses the same trimmed, case-sensitive matching; names not listed here
                        // are skipped even where RecordeActivity accepts them.
                        switch (info.LayerName.ToString().Trim())
                        {
                            case "MosquitoInspection":
                                tools.ToolTitle = "Site Visit";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "LandingCount":
                                tools.ToolTitle = "Landing Count";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;


                            case "TrapData":
                                tools.ToolTitle = "Trap Data";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;
                            case "TimeCard":
                                tools.ToolTitle = "Activites and Time";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;

                            case "SampleCollection":
                                tools.ToolTitle = "Sample Activity";
                                tools.LayerIndex = info.LayerIndex;
                                toolsLists.Add(tools);
                                break;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return toolsLists;
        }

        /// <summary>
        /// Returns the action names offered for a search result on the given layer; unlike the
        /// other builders it reads no layer information and returns plain strings.
        /// </summary>
        public static List<String> AddSearchActivity(string layerName)
        {
            List<String> toolsLists = new List<string>();
            try
            {
                // The first two actions are offered for every layer, known or not.
                string loc = "Zoom to Location";
                toolsLists.Add(loc);
                string direction = "Show Directions";
                toolsLists.Add(direction);
                // Uses an exact, case-sensitive match with no trimming; a null or unlisted name
                // matches no case and yields only the three fixed actions.
                switch (layerName)
                {

                    // All three generic location layers lead to a site visit.
                    case "PointLocation":
                    case "LineLocation":
                    case "PolygonLocation":
                        string site = "Site Visit";
                        toolsLists.Add(site);
                        break;
                    case "LandingCountLocation":

                        string lan = "Landing Count";
                        toolsLists.Add(lan);
                        break;
                    case "TrapLocation":
                        string trap = "Trap Data";
                        toolsLists.Add(trap);
                        break;
                    case "SampleLocation":
                        string samp = "Sample Activity";
                        toolsLists.Add(samp);
                        break;
                }
                // Always added last, so for "TrapLocation" the result is Zoom to Location, Show
                // Directions, Trap Data, View Activity History.
                string his = "View Activity History";
                toolsLists.Add(his);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return toolsLists;
        }

    }
}
