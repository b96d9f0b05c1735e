// Stand-in for the feature service: tables kept in a local SQLite file, made and seeded from stubs/portal.
using System.Globalization;
using System.Text.Json.Nodes;
using Esri.ArcGISRuntime.ArcGISServices;
using Microsoft.Data.Sqlite;

namespace Esri.ArcGISRuntime.Data
{
    internal sealed partial class TableDef
    {
        public long Id;
        public string Name = "";
        public string PopupTitle;
        public string GeometryType;
        public string Service;
        public bool HasAttachments;
        public List<Field> Fields = new List<Field>();
        public List<RelationshipInfo> Relationships = new List<RelationshipInfo>();
        public JsonArray Features = new JsonArray();
        public string OidField = "OBJECTID";
        public string GidField = "GlobalID";
        public EditFieldsInfo EditFields = new EditFieldsInfo();
        public Field Field(string name) => Fields.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Settings and content of the stand-in portal folder (FIELDSEEKER_PORTAL_DIR, FIELDSEEKER_DATA_DIR).</summary>
    internal static partial class StandIn
    {
        private static List<TableDef> _tables;

        public static string PortalDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("FIELDSEEKER_PORTAL_DIR");
                if (!string.IsNullOrEmpty(dir))
                {
                    return dir;
                }
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                {
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        string candidate = Path.Combine(d.FullName, "stubs", "portal");
                        if (File.Exists(Path.Combine(candidate, "portal.json")))
                        {
                            return candidate;
                        }
                    }
                }
                return Path.Combine(AppContext.BaseDirectory, "portal");
            }
        }

        public static string DataDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("FIELDSEEKER_DATA_DIR");
                dir = string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "fieldseeker-data") : dir;
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static JsonNode Json(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(PortalDir, name)));

        public static string UserName => (string)Json("portal.json")["user"]["username"];

        public static List<TableDef> Tables
        {
            get
            {
                if (_tables == null)
                {
                    _tables = LoadTables();
                }
                return _tables;
            }
        }

        public static TableDef Table(string name) => Tables.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

        public static TableDef Table(long id) => Tables.FirstOrDefault(x => x.Id == id);

        // Field spec: "NAME|Type|Length|Alias|Domain"; the service's own fields come first.
        private static List<TableDef> LoadTables()
        {
            JsonObject domains = Json("domains.json").AsObject();
            var defs = new List<TableDef>();
            foreach (string file in Directory.GetFiles(Path.Combine(PortalDir, "tables"), "*.json").OrderBy(x => x))
            {
                JsonNode json = JsonNode.Parse(File.ReadAllText(file));
                var def = new TableDef
                {
                    Id = (long)json["id"],
                    Name = Path.GetFileNameWithoutExtension(file),
                    GeometryType = (string)json["geometry"],
                    // A table of another feature service than the app's own ("data").
                    Service = (string)json["service"] ?? "data",
                    HasAttachments = (bool?)json["attachments"] ?? false,
                    Features = json["features"]?.AsArray() ?? new JsonArray(),
                };
                def.PopupTitle = (string)json["popupTitle"];
                def.EditFields = new EditFieldsInfo { CreationDateField = "CreationDate", CreatorField = "Creator", EditDateField = "EditDate", EditorField = "Editor" };
                var specs = new List<string> { "OBJECTID|OID", "GlobalID|GlobalID", "CreationDate|Date", "Creator|Text|128", "EditDate|Date", "Editor|Text|128" };
                specs.AddRange(json["fields"].AsArray().Select(x => (string)x));
                foreach (string spec in specs)
                {
                    string[] p = spec.Split('|');
                    var type = Enum.Parse<FieldType>(p[1]);
                    var field = new Field
                    {
                        Name = p[0],
                        FieldType = type,
                        Length = p.Length > 2 && p[2] != "" ? int.Parse(p[2]) : type == FieldType.Text ? 255 : type == FieldType.Guid || type == FieldType.GlobalID ? 38 : 0,
                        Alias = p.Length > 3 && p[3] != "" ? p[3] : p[0],
                        Index = def.Fields.Count,
                        IsNullable = type != FieldType.OID && type != FieldType.GlobalID,
                        IsEditable = def.Fields.Count >= 6,
                    };
                    if (p.Length > 4 && p[4] != "")
                    {
                        field.Domain = new CodedValueDomain
                        {
                            Name = p[4],
                            CodedValues = domains[p[4]].AsArray().Select(x => new CodedValue { Code = FeatureStore.FromJson(x[0], type), Name = (string)x[1] }).ToList(),
                        };
                    }
                    def.Fields.Add(field);
                }
                defs.Add(def);
                foreach (JsonNode relate in json["relates"]?.AsArray() ?? new JsonArray())
                {
                    def.Relationships.Add(new RelationshipInfo { Id = def.Relationships.Count, Name = (string)relate["to"], KeyField = (string)relate["key"] ?? def.GidField, RelatedKeyField = (string)relate["fk"], Role = RelationshipRole.Origin });
                }
            }
            foreach (TableDef def in defs)
            {
                foreach (RelationshipInfo origin in def.Relationships.Where(x => x.Role == RelationshipRole.Origin).ToList())
                {
                    TableDef destination = defs.First(x => x.Name == origin.Name);
                    origin.RelatedTableId = destination.Id;
                    origin.Description = destination.Name;
                    destination.Relationships.Add(new RelationshipInfo { Id = destination.Relationships.Count, Name = def.Name, Description = def.Name, RelatedTableId = def.Id, KeyField = origin.RelatedKeyField, RelatedKeyField = origin.KeyField, Role = RelationshipRole.Destination });
                }
            }
            return defs;
        }
    }

    /// <summary>One SQLite file holding tables: the service's own, or a local offline copy.</summary>
    internal sealed partial class FeatureStore
    {
        private static FeatureStore _service;
        private static readonly object Gate = new object();

        public FeatureStore(string path, bool seed)
        {
            FilePath = path;
            using var connection = Open();
            Execute(connection, "CREATE TABLE IF NOT EXISTS __attachments (ATTACHMENTID INTEGER PRIMARY KEY AUTOINCREMENT, tbl TEXT, oid INTEGER, name TEXT, contenttype TEXT, data BLOB)");
            Execute(connection, "CREATE TABLE IF NOT EXISTS __deleted (tbl TEXT, gid TEXT)");
            Execute(connection, "CREATE TABLE IF NOT EXISTS __meta (key TEXT PRIMARY KEY, value TEXT)");
            foreach (TableDef def in StandIn.Tables)
            {
                long exists = (long)Scalar(connection, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @p0", def.Name);
                if (exists > 0)
                {
                    continue;
                }
                var columns = def.Fields.Select(f => $"\"{f.Name}\" " + (f.FieldType == FieldType.OID ? "INTEGER PRIMARY KEY AUTOINCREMENT" : IsText(f.FieldType) ? "TEXT COLLATE NOCASE" : f.FieldType == FieldType.Float32 || f.FieldType == FieldType.Float64 ? "REAL" : "INTEGER"));
                Execute(connection, $"CREATE TABLE \"{def.Name}\" ({string.Join(", ", columns)}, SHAPE TEXT, __edited INTEGER DEFAULT 0)");
                if (seed)
                {
                    foreach (JsonNode row in def.Features)
                    {
                        var attributes = row.AsObject().Where(x => x.Key != "SHAPE").ToDictionary(x => x.Key, x => FromJson(x.Value, def.Field(x.Key)?.FieldType ?? FieldType.Text));
                        Insert(connection, def, attributes, (string)row["SHAPE"], false);
                    }
                }
            }
        }

        public string FilePath { get; }

        public static FeatureStore Service
        {
            get
            {
                lock (Gate)
                {
                    return _service ??= new FeatureStore(Path.Combine(StandIn.DataDir, "service.sqlite"), true);
                }
            }
        }

        public SqliteConnection Open()
        {
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = FilePath, Pooling = false }.ToString());
            connection.Open();
            return connection;
        }

        private static bool IsText(FieldType type) => type == FieldType.Text || type == FieldType.Date || type == FieldType.Guid || type == FieldType.GlobalID;

        private static SqliteCommand Command(SqliteConnection connection, string sql, params object[] values)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        public static int Execute(SqliteConnection connection, string sql, params object[] values)
        {
            using var command = Command(connection, sql, values);
            return command.ExecuteNonQuery();
        }

        public static object Scalar(SqliteConnection connection, string sql, params object[] values)
        {
            using var command = Command(connection, sql, values);
            return command.ExecuteScalar();
        }

        public static object FromJson(JsonNode node, FieldType type) => node == null ? null : FromDb(node.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)node : (double)node, type);

        /// <summary>Value as the table hands it out.</summary>
        public static object FromDb(object value, FieldType type)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            switch (type)
            {
                case FieldType.OID:
                case FieldType.Int64: return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case FieldType.Int32: return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case FieldType.Int16: return Convert.ToInt16(value, CultureInfo.InvariantCulture);
                case FieldType.Float32: return Convert.ToSingle(value, CultureInfo.InvariantCulture);
                case FieldType.Float64: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case FieldType.Date: return value is DateTimeOffset ? value : DateTimeOffset.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                case FieldType.Guid:
                case FieldType.GlobalID: return value is Guid ? value : Guid.Parse(value.ToString());
                default: return value.ToString();
            }
        }

        /// <summary>Value as the SQLite file keeps it: dates as UTC text, ids as upper-case braced text.</summary>
        public static object ToDb(object value, FieldType type)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            switch (type)
            {
                case FieldType.Date:
                    DateTimeOffset date = value is DateTimeOffset offset ? offset : value is DateTime dateTime ? new DateTimeOffset(dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Local) : dateTime) : DateTimeOffset.Parse(value.ToString(), CultureInfo.InvariantCulture);
                    return date.UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case FieldType.Guid:
                case FieldType.GlobalID:
                    return Guid.TryParse(value.ToString(), out Guid guid) ? guid.ToString("B").ToUpperInvariant() : value.ToString();
                case FieldType.Text:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    return value is bool flag ? (flag ? 1 : 0) : value is string text ? (string.IsNullOrWhiteSpace(text) ? null : double.Parse(text, CultureInfo.InvariantCulture)) : value;
            }
        }

        public (long ObjectId, Guid GlobalId) Insert(TableDef def, IDictionary<string, object> attributes, string wkt, bool edited)
        {
            using var connection = Open();
            return Insert(connection, def, attributes, wkt, edited);
        }

        private static (long ObjectId, Guid GlobalId) Insert(SqliteConnection connection, TableDef def, IDictionary<string, object> attributes, string wkt, bool edited)
        {
            var values = Row(def, attributes);
            values.Remove(def.OidField);
            Guid globalId = values.TryGetValue(def.GidField, out object gid) && gid != null ? Guid.Parse(gid.ToString()) : Guid.NewGuid();
            values[def.GidField] = ToDb(globalId, FieldType.GlobalID);
            string now = (string)ToDb(DateTimeOffset.UtcNow, FieldType.Date);
            values[def.EditFields.CreationDateField] = values.GetValueOrDefault(def.EditFields.CreationDateField) ?? now;
            values[def.EditFields.EditDateField] = now;
            values[def.EditFields.CreatorField] = values.GetValueOrDefault(def.EditFields.CreatorField) ?? StandIn.UserName;
            values[def.EditFields.EditorField] = StandIn.UserName;
            values["SHAPE"] = wkt;
            values["__edited"] = edited ? 1 : 0;
            var names = values.Keys.ToList();
            string sql = $"INSERT INTO \"{def.Name}\" ({string.Join(", ", names.Select(x => $"\"{x}\""))}) VALUES ({string.Join(", ", names.Select((x, i) => "@p" + i))}); SELECT last_insert_rowid()";
            long objectId = (long)Scalar(connection, sql, names.Select(x => values[x]).ToArray());
            return (objectId, globalId);
        }

        public void Update(TableDef def, long objectId, IDictionary<string, object> attributes, string wkt, bool edited)
        {
            var values = Row(def, attributes);
            values.Remove(def.OidField);
            values.Remove(def.GidField);
            values[def.EditFields.EditDateField] = ToDb(DateTimeOffset.UtcNow, FieldType.Date);
            values[def.EditFields.EditorField] = StandIn.UserName;
            // A feature read without its geometry keeps the stored one, as a feature service does.
            if (wkt != null)
            {
                values["SHAPE"] = wkt;
            }
            if (edited)
            {
                values["__edited"] = 1;
            }
            var names = values.Keys.ToList();
            string sql = $"UPDATE \"{def.Name}\" SET {string.Join(", ", names.Select((x, i) => $"\"{x}\" = @p{i}"))} WHERE \"{def.OidField}\" = @p{names.Count}";
            using var connection = Open();
            Execute(connection, sql, names.Select(x => values[x]).Append(objectId).ToArray());
        }

        public bool Delete(TableDef def, long objectId, bool edited)
        {
            using var connection = Open();
            object gid = Scalar(connection, $"SELECT \"{def.GidField}\" FROM \"{def.Name}\" WHERE \"{def.OidField}\" = @p0", objectId);
            if (edited && gid != null)
            {
                Execute(connection, "INSERT INTO __deleted (tbl, gid) VALUES (@p0, @p1)", def.Name, gid);
            }
            Execute(connection, "DELETE FROM __attachments WHERE tbl = @p0 AND oid = @p1", def.Name, objectId);
            return Execute(connection, $"DELETE FROM \"{def.Name}\" WHERE \"{def.OidField}\" = @p0", objectId) > 0;
        }

        private static Dictionary<string, object> Row(TableDef def, IDictionary<string, object> attributes)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in attributes)
            {
                Field field = def.Field(pair.Key);
                if (field != null)
                {
                    values[field.Name] = ToDb(pair.Value, field.FieldType);
                }
            }
            return values;
        }

        /// <summary>Rows matching the app's where clause (given SQL, run as is) and the values the stand-in adds (as parameters).</summary>
        public List<(Dictionary<string, object> Attributes, string Wkt)> Select(TableDef def, string whereClause, IList<OrderBy> orderBy, int limit, string extraWhere = null, params object[] values)
        {
            var clauses = new List<string>();
            if (!string.IsNullOrWhiteSpace(whereClause))
            {
                clauses.Add("(" + whereClause + ")");
            }
            if (extraWhere != null)
            {
                clauses.Add(extraWhere);
            }
            string sql = $"SELECT * FROM \"{def.Name}\"" + (clauses.Count > 0 ? " WHERE " + string.Join(" AND ", clauses) : "");
            if (orderBy != null && orderBy.Count > 0)
            {
                sql += " ORDER BY " + string.Join(", ", orderBy.Select(x => $"\"{x.FieldName}\"" + (x.SortOrder == SortOrder.Descending ? " DESC" : "")));
            }
            // A limit of 0 or less returns every matching row, whereas a feature service stops at
            // its maximum record count.
            if (limit > 0)
            {
                sql += " LIMIT " + limit;
            }
            var rows = new List<(Dictionary<string, object>, string)>();
            using var connection = Open();
            using var command = Command(connection, sql, values);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (Field field in def.Fields)
                {
                    attributes[field.Name] = FromDb(reader[field.Name], field.FieldType);
                }
                rows.Add((attributes, reader["SHAPE"] as string));
            }
            return rows;
        }

        public long Count(TableDef def)
        {
            using var connection = Open();
            return (long)Scalar(connection, $"SELECT COUNT(*) FROM \"{def.Name}\"");
        }

        public IReadOnlyList<Attachment> GetAttachments(TableDef def, long objectId)
        {
            var attachments = new List<Attachment>();
            using var connection = Open();
            using var command = Command(connection, "SELECT ATTACHMENTID, name, contenttype, length(data) FROM __attachments WHERE tbl = @p0 AND oid = @p1 ORDER BY ATTACHMENTID", def.Name, objectId);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                attachments.Add(NewAttachment(reader.GetInt64(0), reader.GetString(1), reader.IsDBNull(2) ? null : reader.GetString(2), reader.IsDBNull(3) ? 0 : reader.GetInt64(3)));
            }
            return attachments;
        }

        public Attachment AddAttachment(TableDef def, long objectId, string name, string contentType, byte[] data, bool edited)
        {
            using var connection = Open();
            long id = (long)Scalar(connection, "INSERT INTO __attachments (tbl, oid, name, contenttype, data) VALUES (@p0, @p1, @p2, @p3, @p4); SELECT last_insert_rowid()", def.Name, objectId, name, contentType, data ?? Array.Empty<byte>());
            Execute(connection, $"UPDATE \"{def.Name}\" SET __edited = 1 WHERE \"{def.OidField}\" = @p0 AND @p1", objectId, edited);
            return NewAttachment(id, name, contentType, data?.Length ?? 0);
        }

        public void DeleteAttachment(TableDef def, long id, bool edited)
        {
            using var connection = Open();
            Execute(connection, $"UPDATE \"{def.Name}\" SET __edited = 1 WHERE \"{def.OidField}\" = (SELECT oid FROM __attachments WHERE ATTACHMENTID = @p0) AND @p1", id, edited);
            Execute(connection, "DELETE FROM __attachments WHERE ATTACHMENTID = @p0", id);
        }

        private Attachment NewAttachment(long id, string name, string contentType, long size) => new Attachment
        {
            Id = id,
            Name = name,
            ContentType = contentType,
            Size = size,
            Data = () =>
            {
                using var connection = Open();
                return Scalar(connection, "SELECT data FROM __attachments WHERE ATTACHMENTID = @p0", id) as byte[] ?? Array.Empty<byte>();
            },
        };
    }
}
