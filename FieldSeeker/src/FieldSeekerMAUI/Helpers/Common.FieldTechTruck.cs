/*
 * Looks up a technician by name in the technician layer and returns that record's truck attribute
 * as text. When the app is offline the query runs against local feature data; otherwise it runs
 * against the named table's query result. Both paths feed the same attribute lookup. Any exception
 * is swallowed, so callers get an empty string when nothing matches or the query fails.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        public static async Task<string> CheckFieldnameIsExist(string fieldTech)
        {
            string fieldName = string.Empty;
            try
            {
                List<Feature>? features = null;
                // Single quotes in the name are doubled, so a name containing an apostrophe stays
                // one string literal in the where clause.
                QueryParameters queryParameters = new()
                {
                    ReturnGeometry = false,
                    WhereClause = $"{AppSetting.Field.Name} = '{fieldTech?.Replace("'", "''")}'",
                };
                if (AppSetting.IsOffline)
                {
                    features = await GetFeatureData(queryParameters, AppSetting.Layers.Technician);
                }
                else
                {
                    var result = await GetFeatureQueryResultByTableName(AppSetting.Layers.Technician, queryParameters);
                    if (result != null)
                        features = result.ToList();
                }

                if (features.Any())
                {
                    var TruckName = AppSetting.Field.Truck;
                    // Only the first match is read. If that match has no truck attribute, the
                    // default pair's null Value makes the result null rather than empty.
                    fieldName = features.FirstOrDefault()?.Attributes.Where(x => x.Key == TruckName).FirstOrDefault().Value?.ToString();
                }
                features = null;
            }
            catch (Exception)
            {
            }

            return fieldName;
        }
    }
}
