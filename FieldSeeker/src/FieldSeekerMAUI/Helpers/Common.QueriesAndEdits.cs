/*
 * Looks up and edits feature data, reading from an offline geodatabase when FgsEnums.IsOffline is
 * set and otherwise from the service tables of the loaded web map. Lookups build where clauses,
 * pass each quoted value through EscapeQueryValue, query a table and read the first matching row:
 * a technician and truck pairing, a unit conversion multiplier or a coded domain name.
 * EditFeatures loads features by object ID, changes their attachments and attributes and saves
 * them to a geodatabase table. UpdateClosedStatus marks service requests closed and applies each
 * edit to the service. Most methods log any exception through Crashes.TrackError and return a
 * default (false, 0, null or an empty string) rather than throwing.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Tasks;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FgsEnums = FieldSeeker.Models.AppSetting;
using ESRIOfflineMapTask = Esri.ArcGISRuntime.Tasks.Offline.OfflineMapTask;
using Microsoft.Maui.LifecycleEvents;
using CommunityToolkit.Maui.Views;
using System.Net.Http;
using System.Text.Json;
using System.Net.Http.Headers;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using FieldSeekerMAUI.Views;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        #region "Static Methods Declartion"
        /// <summary>
        /// Returns true only when the Technician table holds at least one row whose user name and
        /// truck both match the given values; any failure returns false.
        /// </summary>
        internal static async Task<bool> CheckVehicleByUser(string UserName, string VehicleID, string Role = null)
        {
            bool IsExist = false;
            try
            {
                List<Feature> features = null;
                QueryParameters queryParams = new QueryParameters();
                queryParams.ReturnGeometry = false;
                // Both values are quoted literals, so EscapeQueryValue doubles embedded quotes: a
                // truck value ab'c becomes 'ab''c' and cannot end the literal early.
                queryParams.WhereClause = FgsEnums.Field.UserName + " = " + "'" + EscapeQueryValue(UserName) + "'" + " and  " + FgsEnums.Field.Truck + " = " + "'" + EscapeQueryValue(VehicleID) + "'";
                // Offline, the query runs against the local data through GetFeatureData; online,
                // it runs against the Technician service table of the web map.
                if (FgsEnums.IsOffline)
                {
                    features = await Common.GetFeatureData(queryParams, FgsEnums.Layers.Technician);
                }
                else
                {
                    FeatureQueryResult webmapQueryResult = await GetFeatureQueryResultByTableName(FgsEnums.Layers.Technician, queryParams);
                    if (webmapQueryResult != null)
                    {
                        features = webmapQueryResult.ToList();
                    }
                }

                // If an exception is thrown here or in either query, it is logged below and
                // IsExist keeps its false value.
                if (features.Any())
                {
                    IsExist = true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return IsExist;
        }
        #region "Common Objects and Methods"
        /// <summary>
        /// Escapes a value placed between single quotes in a where clause
        /// </summary>
        /// <param name="value">Value to escape</param>
        /// <returns>Returns escaped value as string</returns>
        private static string EscapeQueryValue(string value)
        {
            // Each single quote becomes two, as where clause literals require; null stays null,
            // and the callers' string concatenation then writes nothing between the quotes.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Returns feature quryresult
        /// </summary>
        /// <param name="TableName">Layer Service Name as string</param>
        /// <param name="QueryParameter">QueryParameters</param>
        /// <param name="Webmap">Webmap</param>
        /// <returns>Returns FeatureQueryResult</returns>
        private static async Task<FeatureQueryResult> GetFeatureQueryResultByTableName(string TableName, QueryParameters QueryParameter, Map Webmap = null)
        {
            // Stays null when the table name or parameters are null, the table is not found or the
            // query throws, so callers must check for null.
            FeatureQueryResult ObjFeatureQueryResult = null;
            try
            {
                // The Webmap argument is replaced by LoadWebmap's result, and the table lookup
                // below is not passed a map, so it resolves the table through WebMapModel.Webmap.
                Webmap = LoadWebmap();
                if (TableName != null && QueryParameter != null)
                {
                    if (Webmap == null)
                    {
                        var webmap = WebMapModel.Webmap;
                    }
                    ServiceFeatureTable ObjServiceFeatureTable = await GetServiceFeatureTableByTableName(TableName);
                    if (ObjServiceFeatureTable != null)
                    {
                        // LoadAll returns every field of each feature, not only the minimal set.
                        ObjFeatureQueryResult = await ObjServiceFeatureTable.QueryFeaturesAsync(QueryParameter, QueryFeatureFields.LoadAll);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return ObjFeatureQueryResult;
        }

        /// <summary>
        /// Returns servicefeaturetable
        /// </summary>
        /// <param name="TableName">Layer Service Name as string</param>
        /// <returns>Returns ServiceFeatureTable</returns>
        private static async Task<ServiceFeatureTable> GetServiceFeatureTableByTableName(string TableName, Map Webmap = null)
        {
            // Uses the supplied map when one is given, else WebMapModel.Webmap; returns null if
            // GetWebMapTable throws.
            ServiceFeatureTable ObjServiceFeatureTable = null;
            try
            {
                Map WebmapObj = null;
                if (Webmap == null)
                {
                    WebmapObj = WebMapModel.Webmap;
                }
                else { WebmapObj = Webmap; }

                ObjServiceFeatureTable = await GetWebMapTable(TableName, WebmapObj);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return ObjServiceFeatureTable;
        }

        /// <summary>
        /// Return Line length
        /// </summary>
        /// <param name="geometry">Geometry</param>
        /// <returns>Returns lenth as doulbe</returns>
        public static double GetLineLengthByGeom(Esri.ArcGISRuntime.Geometry.Geometry geometry)
        {
            double Result = 0;
            try
            {
                // Measures the geodesic length of the line and scales it by
                // AppConstant.METERS_TO_MILES; an invalid or null geometry makes the call throw
                // and the method returns 0.
                Result = GeometryEngine.LengthGeodetic(geometry, null, GeodeticCurveType.Geodesic) * FieldSeekerMAUI.Constants.AppConstant.METERS_TO_MILES;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return Result;
        }

        /// <summary>
        /// Return Polygon area
        /// </summary>
        public static double GetPolygonAreaByGeom(Esri.ArcGISRuntime.Geometry.Geometry geometry)
        {
            double Result = 0;
            try
            {
                // Returns the geodesic area directly in acres, with no further scaling; any
                // exception returns 0.
                Result = GeometryEngine.AreaGeodetic(geometry, Esri.ArcGISRuntime.Geometry.AreaUnits.Acres, GeodeticCurveType.Geodesic);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return Result;
        }

        /// <summary>
        /// Measurement Uinit conversion method from config table
        /// </summary>
        public static async Task<double> MeasurementConversion(string Dimension, string UnitFrom, string UnitTo, string UnitType = null)
        {
            // Returns a multiplier, not a converted value; callers multiply their own measurement
            // by it. It stays 0 when either lookup finds no row.
            double MeasureValue = 0;
            List<Feature> features = null;
            string _measurementType = string.Empty;
            // A null UnitType falls back to the app-wide FgsEnums.MeasureMentType measurement
            // system.
            _measurementType = UnitType == null ? FgsEnums.MeasureMentType : UnitType;
            try
            {
                #region for Fromunit
                // UnitFrom may be given either as a unit name or as a unit value, since both
                // columns are tested with OR inside the parentheses.
                var queryParams = new QueryParameters()
                {
                    WhereClause = FgsEnums.Field.SystemName + "='" + EscapeQueryValue(_measurementType) + "' And " + FgsEnums.Field.Dimension + " ='" + EscapeQueryValue(Dimension) + "'" +
                " And (" + FgsEnums.Field.UnitName + "='" + EscapeQueryValue(UnitFrom) + "' OR " + FgsEnums.Field.UnitValue + "='" + EscapeQueryValue(UnitFrom) + "')",
                    ReturnGeometry = false
                };
                if (FgsEnums.IsOffline)
                {
                    features = await GetFeatureData(queryParams, FgsEnums.Layers.MeasurementUnits);
                }
                else
                {
                    ServiceFeatureTable FeatureTable = await GetWebMapTable(FgsEnums.Layers.MeasurementUnits);
                    if (FeatureTable != null)
                    {
                        var result = (await FeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll));
                        features = result.ToList();
                    }
                }
                // The first matching unit row is used; its stored UnitValue, not the caller's
                // text, becomes the UnitFrom key of the second query, so a unit passed by name
                // still finds its conversion row.
                if (features.Count > 0)
                {
                    var UnitValue = features[0];
                    List<Feature> UnitFeature = null;
                    string unitValue = UnitValue.GetAttributeValue(FgsEnums.Field.UnitValue).ToString();
                    // The same QueryParameters object is reused, so ReturnGeometry stays false and
                    // only the where clause changes. UnitTo is compared as given, without the
                    // name-to-value resolution done for UnitFrom.
                    queryParams.WhereClause = FgsEnums.Field.Dimension + "='" + EscapeQueryValue(Dimension) + "' And " + FgsEnums.Field.UnitFrom + "='" + EscapeQueryValue(unitValue) + "' And " + FgsEnums.Field.UnitTo + "='" + EscapeQueryValue(UnitTo) + "'";
                    if (FgsEnums.IsOffline)
                    {
                        UnitFeature = await GetFeatureData(queryParams, FgsEnums.Layers.MeasurementConversions);
                    }
                    else
                    {
                        ServiceFeatureTable FeatureTable = await GetWebMapTable(FgsEnums.Layers.MeasurementConversions);
                        if (FeatureTable != null)
                        {
                            var result = (await FeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll));
                            UnitFeature = result.ToList();
                        }
                    }
                    if (UnitFeature.Count > 0)
                    {
                        // Only the first conversion row counts; its Multiplier attribute is
                        // converted to double and becomes the result.
                        MeasureValue= Convert.ToDouble(UnitFeature[0].GetAttributeValue(FgsEnums.Field.Multiplier));
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return MeasureValue;
        }
        /// <summary>
        /// Method to used to Edit layer by ArcGISFeature and Uploading Images
        /// </summary>
        public static async Task<bool> EditFeatures(List<string> ObjectId, bool ISAttachMent, List<string> DeleteImageList, Dictionary<string, string> ObjImageFilePath, Dictionary<string, object> Attributes, string LayerName, Dictionary<string, MemoryStream> FeatureImageStreamDictionaryList = null, bool isSRColsed=false)
        {
            // Starts as true and turns false only when an exception reaches the catch block.
            bool IsEdit = true;
            try
            {
                List<ArcGISFeature> arcGISFeaturesList = new List<ArcGISFeature>();
                GeodatabaseFeatureTable FeatureTable = null;
                foreach (var id in ObjectId)
                {
                    // Always edits the geodatabase table of FgsEnums.OfflineMapArea, whatever the
                    // online state; the table from the last loop pass is the one used for every
                    // update below.
                    FeatureTable = await GetGeoDatabaseTableName(LayerName, FgsEnums.OfflineMapArea);
                    QueryParameters queryParams = new QueryParameters();
                    // Each ID is parsed as an integer, so a non-numeric ID throws, the batch stops
                    // and false is returned.
                    queryParams.WhereClause = FgsEnums.Field.ObjectId + " = " + Convert.ToInt32(id);
                    queryParams.ReturnGeometry = false;
                    List<Feature> features = (await FeatureTable.QueryFeaturesAsync(queryParams)).ToList();
                    // An ID with no match adds null, and the later LoadAsync call on it throws,
                    // ending the batch with false.
                    arcGISFeaturesList.Add((ArcGISFeature)features.FirstOrDefault());
                }

                foreach (var FeaturesInfo in arcGISFeaturesList)
                {
                    //Loading Features
                    await FeaturesInfo.LoadAsync();
                    // The shared FgsEnums.GlobalID is overwritten for each feature, so after the
                    // loop it holds the last feature's global ID.
                    FgsEnums.GlobalID = FeaturesInfo.GetAttributeValue(FgsEnums.Field.GlobalId).ToString();
                    if (ISAttachMent)
                    {
                        var AttachmentResultresult = await FeaturesInfo.GetAttachmentsAsync();
                        if (DeleteImageList != null)
                        {
                            if (AttachmentResultresult.Count > 0 && DeleteImageList.Count > 0)
                            {
                                foreach (var item in DeleteImageList)
                                {
                                    // Every attachment whose Name equals the listed name is
                                    // deleted, not only the first.
                                    var attachmentsToDelete = AttachmentResultresult.Where(X => X.Name == item).ToList();
                                    await FeaturesInfo.DeleteAttachmentsAsync(attachmentsToDelete);
                                }
                            }
                        }
                        if (ObjImageFilePath != null)
                        {
                            if (FeatureImageStreamDictionaryList != null)
                            {
                                // Only streams whose key also appears among ObjImageFilePath's
                                // keys are uploaded; the path values themselves are not read here.
                                var Files1 = FeatureImageStreamDictionaryList.Where(x => ObjImageFilePath.Keys.Contains(x.Key));
                                foreach (var Files in Files1)
                                {
                                    // The attachment name is the layer name, a hyphen and the key
                                    // without colons: layer X with key IMG 10:30.PNG gives X-IMG
                                    // 1030.PNG.
                                    string filename = LayerName + "-" + Files.Key.ToString().Replace(":", "");
                                    string ContentType = string.Empty;
                                    // The content type is picked by case-sensitive substring tests
                                    // in this order, first match winning; a key containing pdf in
                                    // lower case, or any unlisted type, falls through to
                                    // image/PNG.
                                    if (Files.Key.Contains("PDF"))
                                    {
                                        ContentType = "application/PDF";
                                    }
                                    else if (Files.Key.Contains("DOC") || Files.Key.Contains("DOCX") || Files.Key.Contains("RTF") || Files.Key.Contains("TXT"))
                                    {
                                        ContentType = "application/msword";
                                    }
                                    else if (Files.Key.Contains("XLS") || Files.Key.Contains("XLSX") || Files.Key.Contains("CSV"))
                                    {
                                        ContentType = "application/vnd.ms-excel";
                                    }
                                    else if (Files.Key.Contains("MP4") || Files.Key.Contains("MOV") || Files.Key.Contains("AVI"))
                                    {
                                        ContentType = "video/mp4";
                                    }
                                    else
                                    {
                                        ContentType = "image/PNG";

                                    }
                                    // The whole stream is copied into a byte array and added as
                                    // one attachment.
                                    await FeaturesInfo.AddAttachmentAsync(filename, ContentType, Files.Value.ToArray());
                                }
                            }
                        }
                    }
                    foreach (KeyValuePair<string, object> item in Attributes)
                    {
                        // Offline, the FeatureGeometry entry is left out; every other supplied
                        // attribute overwrites the feature's value.
                        if (!(FgsEnums.IsOffline && item.Key == "FeatureGeometry"))
                        {
                            FeaturesInfo.Attributes[item.Key] = item.Value;
                        }

                    }
                    // An empty Priority is stored as Low; a missing Priority key is left alone.
                    if ((FeaturesInfo.Attributes.Keys.Contains(FgsEnums.Field.Priority) && (string)FeaturesInfo.Attributes[FgsEnums.Field.Priority] == string.Empty))
                    {
                        FeaturesInfo.Attributes[FgsEnums.Field.Priority] = "Low";
                    }
                    // These three fields are removed from the attribute set before saving, after
                    // the caller's values have been applied.
                    FeaturesInfo.Attributes.Remove("USETYPE");
                    FeaturesInfo.Attributes.Remove(FgsEnums.Field.HABITAT);
                    FeaturesInfo.Attributes.Remove("REQSTATE");
                    // Saves the edit to the table only; nothing here applies edits to a service.
                    await FeatureTable.UpdateFeatureAsync(FeaturesInfo);
                    if (isSRColsed)
                    {
                        if (FeaturesInfo.Attributes.ContainsKey(FgsEnums.Field.FieldTech))
                        {
                            var fieldTech = FeaturesInfo.Attributes[FgsEnums.Field.AssignedTech]?.ToString() == FgsEnums.FieldTech;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // Features updated before the exception keep their saved edits, although the
                // method reports false.
                IsEdit = false;
            }
            return IsEdit;

        }

        /// <summary>
        /// Method to used to Edit servicefeature layer
        /// </summary>
        public static async Task<bool> UpdateClosedStatus(List<string> ObjectIds, string ClosedCommemts = null)
        {
            // IsSuccess reflects the latest applied result, while HasFailed records that any
            // earlier result failed and holds IsSuccess false for the rest of the batch.
            bool IsSuccess = false;
            bool HasFailed = false;
            try
            {
                //find all the request ids that need to be updated and convert it into 'id1,id2,id3' string format
                string AllIDs = string.Empty;
                foreach (var item in ObjectIds)
                {
                    // Non-numeric IDs are skipped, so ["12", "x", "15"] yields 12,15 for the IN
                    // list.
                    if (!long.TryParse(item, out _))
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(AllIDs))
                    {
                        AllIDs = item;
                    }
                    else
                    {
                        AllIDs = AllIDs + "," + item;
                    }
                }
                //Variables declartion
                string LayerName = FieldSeeker.Models.AppSetting.Layers.ServiceRequest;
                // Looks up the display name of the FieldRectified code in the Status domain; if it
                // is not found, an empty string is written as the status.
                string ClosedStatus = await GetCodedNameByCode(LayerName, "FieldRectified", FieldSeeker.Models.AppSetting.Field.Status);
                FeatureLayer _featureLayer = await GetFeatureLayerByName(LayerName, WebMapModel.Webmap);
                ServiceFeatureTable ObjServiceFeatureTable = await GetServiceFeatureTableByName(LayerName, WebMapModel.Webmap);
                #region Selecting features
                var queryParams = new QueryParameters()
                {
                    WhereClause = FieldSeeker.Models.AppSetting.Field.ObjectId + " IN (" + AllIDs + ")",
                    ReturnGeometry = false
                };
                // Selecting with SelectionMode.New replaces any selection already shown on the
                // layer, and the selected features are then read back for editing.
                await _featureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                var _featureTable = await _featureLayer.GetSelectedFeaturesAsync();
                #endregion
                foreach (ArcGISFeature FeaturesInfo in _featureTable)
                {
                    await FeaturesInfo.LoadAsync();
                    // Both timestamps start at 0 as a marker for not set in this pass; nonzero
                    // values are Unix times in milliseconds.
                    NotificationTimestamp notification = new NotificationTimestamp()
                    {
                        statusUpdateTimestamp = 0,
                        assigneeUpdateTimestamp = 0
                    };
                    if (FeaturesInfo.Attributes.TryGetValue(FgsEnums.Field.Status, out var statusValue))
                    {
                        // The status timestamp is refreshed to now unless the stored status is
                        // Rejected.
                        if (statusValue?.ToString() != "Rejected".ToString())
                        {
                            notification.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                        }
                    }
                    // Any timestamp still 0 is copied from the stored NOTIFICATIONTIMESTAMP JSON;
                    // the assignee timestamp always takes this path, since this method never sets
                    // it.
                    if (notification.statusUpdateTimestamp == 0 || notification.assigneeUpdateTimestamp == 0)
                    {
                        if (FeaturesInfo.Attributes.TryGetValue("NOTIFICATIONTIMESTAMP", out var notificationValue) && notificationValue != null)
                        {
                            // JSON that cannot be parsed throws, which ends the batch in the catch
                            // block.
                            var existingNotification = JsonSerializer.Deserialize<NotificationTimestamp>(notificationValue.ToString());
                            if (notification.statusUpdateTimestamp == 0)
                            {
                                notification.statusUpdateTimestamp = existingNotification.statusUpdateTimestamp;
                            }
                            if (notification.assigneeUpdateTimestamp == 0)
                            {
                                notification.assigneeUpdateTimestamp = existingNotification.assigneeUpdateTimestamp;
                            }
                        }
                    }
                    // The merged timestamps are written back as a JSON string in the
                    // NOTIFICATIONTIMESTAMP attribute.
                    string jsonString = JsonSerializer.Serialize(notification);
                    FeaturesInfo.Attributes["NOTIFICATIONTIMESTAMP"] = jsonString;
                    // A null ClosedCommemts clears the Comments field.
                    FeaturesInfo.Attributes[FgsEnums.Field.Comments] = ClosedCommemts;
                    FeaturesInfo.Attributes[FgsEnums.Field.Status] = ClosedStatus;
                    // The action text records the UTC time as text, while DATETIMECLOSED below
                    // takes local time.
                    FeaturesInfo.Attributes[FgsEnums.Field.REQPROGRAMACTIONS] = "Closed On " + DateTime.UtcNow.ToString() + " by " + FieldSeeker.Helpers.LoggedUser.UserName;
                    FeaturesInfo.Attributes[FgsEnums.Field.DATETIMECLOSED] = DateTime.Now;
                    FeaturesInfo.Attributes[FgsEnums.Field.TECHCLOSED] = FgsEnums.FieldTech;
                    await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                    // Edits are applied to the service once per feature, not once per batch.
                    // Once any result fails, IsSuccess stays false for the rest of the batch.
                    var UpdateEdits = await ObjServiceFeatureTable.ApplyEditsAsync();
                    foreach (var results in UpdateEdits)
                    {
                        // A result counts as failed only when it is flagged CompletedWithErrors
                        // and also carries an Error.
                        if (results.CompletedWithErrors && results.Error != null)
                        {
                            HasFailed = true;
                            IsSuccess = false;
                        }
                        else
                        {
                            IsSuccess = !HasFailed;
                            var isAssignedTech = FeaturesInfo.Attributes[FgsEnums.Field.AssignedTech]?.ToString() == FgsEnums.FieldTech;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The method returns IsSuccess as it stood when the exception was thrown, so true
                // is possible if earlier features were applied successfully.
                Crashes.TrackError(ex);
            }
            return IsSuccess;
        }
        /// <summary>
        /// Returns coded name by using code and codeddomains
        /// </summary>
        /// <param name="LayerName">LayerName</param>
        /// <param name="coddeValue">CoddeValue</param>
        /// <param name="CodedDomain">CodedDomain</param>
        /// <returns>Return coded name as string</returns>
        public static async Task<string> GetCodedNameByCode(string LayerName, string coddeValue, string CodedDomain)
        {
            // Stays empty when any argument is empty, the domain is missing or no code matches.
            string SRStatus = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(coddeValue) && !string.IsNullOrEmpty(LayerName) && !string.IsNullOrEmpty(CodedDomain))
                {
                    List<CodedValueDomain> ObjCodedValueDomain = await GetCodedValueByLayerName(LayerName, WebMapModel.Webmap, CodedDomain);
                    if (ObjCodedValueDomain != null)
                    {
                        if (ObjCodedValueDomain.Count > 0)
                        {
                            // Only the first domain in the list is read; GetCodedValueByLayerName
                            // adds at most one.
                            var values = ObjCodedValueDomain[0].CodedValues;
                            if (values != null && values.Count > 0)
                            {
                                // Codes are compared as lower-case text, so fieldrectified matches
                                // a code stored as FieldRectified; the first match's Name is
                                // returned.
                                var codedVal = values.Where(x => x.Code.ToString().ToLower() == coddeValue.ToLower()).ToList();
                                if (codedVal != null && codedVal.Count > 0)
                                {
                                    SRStatus = codedVal[0].Name;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return SRStatus;
        }
        /// <summary>
        /// Returns codeddomain object by using layername , webmap and fieldname.
        /// </summary>
        /// <param name="LayerName">LayerName</param>
        /// <param name="WebMap">Webmap object</param>
        /// <param name="fieldName">FieldName</param>
        public static async Task<List<CodedValueDomain>> GetCodedValueByLayerName(string LayerName, Map WebMap, string fieldName = null)
        {
            // Null is returned when the layer is not found; once the layer loads, the result is a
            // list holding zero or one domain.
            List<CodedValueDomain> ObjCodedValueDomainList = null;
            try
            {
                // The WebMap argument is replaced by LoadWebmap's result before the layer is
                // looked up.
                WebMap = LoadWebmap();
                FeatureLayer FeatureLayerObj = await GetFeatureLayerByName(LayerName, WebMap);
                if (FeatureLayerObj != null)
                {
                    // The layer is loaded before its table's fields are read.
                    await FeatureLayerObj.LoadAsync();
                    // Only fields listed in EditableAttributeFields are searched, so the named
                    // field must be one of these.
                    var fields = ((ArcGISFeatureTable)FeatureLayerObj.FeatureTable).EditableAttributeFields;
                    ObjCodedValueDomainList = new List<CodedValueDomain>();
                    // The field name is matched ignoring case, and the first match's domain is
                    // taken; a field without a domain yields null and nothing is added.
                    var codedValues = fields.Where(x => x.Name.ToLower() == fieldName.ToLower()).Select(x => x.Domain).FirstOrDefault();
                    if (codedValues != null)
                    {
                        // The domain is cast to CodedValueDomain; a domain of another kind throws,
                        // and the catch returns the empty list created above.
                        ObjCodedValueDomainList.Add((CodedValueDomain)codedValues);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return ObjCodedValueDomainList;
        }
        #endregion
        #endregion
    }
}
