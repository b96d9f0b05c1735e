/*
 * Loads unit-conversion rows (from unit, to unit, multiplier) from a feature table once and caches
 * them in a static list for later calls. The rows come from the local geodatabase when the app is
 * offline, and otherwise from a table in the web map. Both paths query every row without geometry.
 * Errors are reported to crash tracking instead of being thrown.
 */
using Microsoft.AppCenter.Crashes;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Models;

namespace FieldSeekerMAUI.Helpers
{

    public class MeasurementConversions
    {
        public string From;
        public string To;
        public string MultiPlier;
        /// <summary>
        /// Shared cache, null until the first call; after that, every call returns it as is.
        /// </summary>
        private static List<MeasurementConversions> _measurementConversions;

        public static async Task<List<MeasurementConversions>> GetAllConversions()
        {
            if (_measurementConversions != null)
                return _measurementConversions;
            try
            {
                // The list is stored before the query runs, so if the query fails, later calls
                // still get this same empty or partial list and do not retry.
                _measurementConversions = new List<MeasurementConversions>();
                List<Feature> features = null;
                var queryParams = new QueryParameters
                {
                    WhereClause = "1=1",
                    ReturnGeometry = false
                };
                if (AppSetting.IsOffline)
                {
                    // Get from local GDB
                    features = await Common.GetFeatureData(queryParams, AppSetting.Layers.MeasurementConversions);
                }
                else
                {
                    ServiceFeatureTable featureTable;
                    FeatureQueryResult qResults;
                    featureTable = await Common.GetWebMapTable(AppSetting.Layers.MeasurementConversions);
                    if (featureTable != null)
                    {
                        qResults = await featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                        features = qResults.ToList();
                    }
                }

                // If no web map table was found, features is still null here, and the resulting
                // exception goes to the outer catch.
                if (features.Count > 0)
                    foreach (var feat in features)
                        try
                        {
                            // Each row is added inside its own try, so a row whose attribute
                            // lookup throws is recorded and skipped while the others still load.
                            // All three values stay strings; the multiplier is not parsed.
                            _measurementConversions.Add(new MeasurementConversions
                            {
                                From = feat.Attributes[AppSetting.Field.UnitFrom]?.ToString(),
                                To = feat.Attributes[AppSetting.Field.UnitTo]?.ToString(),
                                MultiPlier = feat.Attributes[AppSetting.Field.Multiplier]?.ToString()
                            });
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return _measurementConversions;
        }
    }
}
