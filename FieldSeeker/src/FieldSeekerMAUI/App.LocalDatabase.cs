/*
 * Turns each table in LayersInformation.LoadedTableList into an entity-type record, reached
 * through the single static App.DatabaseLocal instance. A record holds the table's name, its field
 * names and, as subtypes, the coded values of its InspectionMethod field. The list comes back as
 * an already completed task, so awaiting it does no asynchronous work.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Helpers;
using FieldSeeker.Models;

namespace FieldSeekerMAUI
{
    public partial class App
    {
        /// <summary>
        /// Entity types of the loaded tables.
        /// </summary>
        public static LocalDatabase DatabaseLocal { get; } = new LocalDatabase();
    }

    public class LocalDatabase
    {
        /// <summary>
        /// One entity type per loaded table: its name, its field names and the coded inspection methods as subtypes.
        /// </summary>
        public Task<List<EntityType>> GetEntityTypesData()
        {
            // With splitter 'N' the whole trimmed name is kept; otherwise only the text after the
            // last splitter, so '.' turns "db.Traps" into "Traps". Subtypes become an empty list
            // when the field is missing or has no coded-value domain.
            var list = LayersInformation.LoadedTableList.Select(t => new EntityType
            {
                EntityName = AppSetting.LayerNameSplitter == 'N' ? t.TableName.Trim() : t.TableName.Split(AppSetting.LayerNameSplitter).Last().Trim(),
                InstanceType = t.Fields.Select(f => f.Name).ToList(),
                EntityClass = new EntityClass
                {
                    Subtypes = (t.Fields.FirstOrDefault(f => f.Name == "InspectionMethod")?.Domain as CodedValueDomain)?.CodedValues
                        .Select(c => new EntitySubtype { SubtypeCode = Convert.ToInt32(c.Code), SubtypeName = c.Name }).ToList() ?? new List<EntitySubtype>()
                }
            }).ToList();
            return Task.FromResult(list);
        }
    }

    public class EntityType
    {
        public string EntityName { get; set; }
        public EntityClass EntityClass { get; set; }
        public List<string> InstanceType { get; set; }
    }

    public class EntityClass
    {
        public List<EntitySubtype> Subtypes { get; set; }
    }

    public class EntitySubtype
    {
        public int SubtypeCode { get; set; }
        public string SubtypeName { get; set; }
    }
}
