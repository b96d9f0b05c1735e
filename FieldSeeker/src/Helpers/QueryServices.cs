using Esri.ArcGISRuntime.Data;
using FieldSeeker.Models;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// Queries of the map's loaded tables.
    /// </summary>
    public class QueryServices
    {
        /// <summary>
        /// Rows of the entity's table whose parent field holds the given parent global id; empty when the table is not loaded.
        /// </summary>
        public async Task<List<Feature>> GetRelatedFeatures(object fetchMode, string tableName, string entityName, string parentGlobalId, string parentField)
        {
            ServiceFeatureTable table = LayersInformation.LoadedTableList?.FirstOrDefault(x => (AppSetting.LayerNameSplitter == 'N' ? x.TableName.Trim() : x.TableName.Split(AppSetting.LayerNameSplitter).Last().Trim()) == entityName);
            if (table == null)
            {
                return new List<Feature>();
            }
            var result = await table.QueryFeaturesAsync(new QueryParameters { WhereClause = parentField + "='" + parentGlobalId.Replace("'", "''") + "'" });
            return result.ToList();
        }
    }
}
