namespace FieldSeeker.Constants
{
    /// <summary>
    /// Field type names as the feature service writes them.
    /// </summary>
    public static class EsriFieldType
    {
        public const string ESRIFieldTypeOID = "esriFieldTypeOID";
        public const string ESRIFieldTypeGlobalID = "esriFieldTypeGlobalID";
        public const string ESRIFieldTypeDate = "esriFieldTypeDate";
        public const string ESRIFieldTypeTime = "esriFieldTypeTime";
    }

    /// <summary>
    /// Keys of the form's field names and of a layer's cached service result.
    /// </summary>
    public static class KeyConstants
    {
        public const string ISSUERPTD = "ISSUERPTD";
        public const string SITECONDITIONS = "SITECONDITIONS";
        public const string CodesList = "CodesList";
    }
}
