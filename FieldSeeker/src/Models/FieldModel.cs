/*
 * Describes one field of an Esri feature table for display. It carries the source Field, its name
 * and type text, and a bindable collection of domain values. FieldDataTypeToDisplay reduces the
 * type text to one of three labels, and DisplayName joins that label to the field name. The plain
 * setters raise no change notification.
 */
using Esri.ArcGISRuntime.Data;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace FieldSeeker.Models
{
    public class FieldModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Example: FieldName Depth with FieldType Float64 gives "Depth (Number)".
        /// </summary>
        public string DisplayName => FieldName + " (" + FieldDataTypeToDisplay + ")";
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public Field FieldInfo { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public ObservableCollection<string> DomainValues = new ObservableCollection<string>();

        public string FieldDataTypeToDisplay
        {
            get
            {
                // A null FieldType throws here, since ToString is called on it. Any type name not
                // listed below falls to Date, including names such as GlobalID or Blob.
                var fieldType = FieldType.ToString();
                switch (fieldType)
                {
                    case "Int16":
                    case "Int32":
                    case "Float32":
                    case "Float64":
                    case "OID":
                        return "Number";
                    case "Text":
                        return "String";
                    default:
                        return "Date";
                }
            }
        }
    }
}
