/*
 * Holds one query-builder row as a bindable object: the selected field name and type,
 * SelectedQuery and its value, an expression, two date values and a string-keyed
 * FeatureQueryResult map. It implements INotifyPropertyChanged, but only
 * UniqueValueControllerVisible, ShouldShowDeleteButton, ExpressionValue and IsVisible raise
 * PropertyChanged. The other properties are plain get/set, so changing them in code does not
 * refresh a bound view.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FieldSeeker.Models
{
    public class QueryModel : INotifyPropertyChanged
    {
        #region public properties
        public bool IsCaseSensitive { get; set; }
        public int ID { get; set; }

        /// <summary>
        /// Raises PropertyChanged only on a real change, so assigning the same value is silent;
        /// IsVisible follows the same rule.
        /// </summary>
        public bool UniqueValueControllerVisible
        {
            get { return _uniqueValueControllerVisible; }
            set
            {
                if (_uniqueValueControllerVisible != value)
                {
                    _uniqueValueControllerVisible = value;
                    OnPropertyChanged("UniqueValueControllerVisible");
                }
            }
        }

        /// <summary>
        /// Unlike the guarded properties, this one and ExpressionValue notify on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public bool ShouldShowDeleteButton
        {
            get
            {
                return shouldShowDeleteButton;
            }

            set
            {
                shouldShowDeleteButton = value;
                OnPropertyChanged("ShouldShowDeleteButton");
            }
        }

        public string SelectedFieldName
        {
            get
            {
                return selectedFieldName;
            }

            set
            {
                selectedFieldName = value;
            }
        }

        public string SelectedFieldType
        {
            get
            {
                return selectedFieldType;
            }

            set
            {
                selectedFieldType = value;
            }
        }

        public string SelectedQuery
        {
            get
            {
                return selectedQuery;
            }

            set
            {
                selectedQuery = value;
            }
        }

        public string SelectedQueryValue
        {
            get
            {
                return selectedQueryValue;
            }

            set
            {
                selectedQueryValue = value;
            }
        }

        public string ExpressionValue
        {
            get
            {
                return expressionValue;
            }
            set
            {
                expressionValue = value;
                OnPropertyChanged("ExpressionValue");
            }
        }

        /// <summary>
        /// Stored by reference as given, so the caller and this model share and mutate the same
        /// dictionary.
        /// </summary>
        public Dictionary<string, FeatureQueryResult> FeatureQueryResult
        {
            set
            {
                featureQueryResult = value;
            }

            get
            {
                return featureQueryResult;
            }
        }

        /// <summary>
        /// DateTime is a value type, so an unset date reads as DateTime.MinValue;
        /// DateFieldValueSecondary behaves the same.
        /// </summary>
        public DateTime DateFieldValue
        {

            get
            {
                return _dateFieldValue;
            }

            set
            {
                _dateFieldValue = value;
            }
        }

        public DateTime DateFieldValueSecondary
        {
            get
            {
                return _dateFieldValueSecondary;
            }

            set
            {
                _dateFieldValueSecondary = value;
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion public properties

        #region private properties
        bool _uniqueValueControllerVisible = false;
        bool shouldShowDeleteButton = false;
        private string selectedFieldName;
        private string selectedFieldType;
        private string selectedQuery;
        private string selectedQueryValue;
        private string expressionValue;
        Dictionary<string, FeatureQueryResult> featureQueryResult;
        private DateTime _dateFieldValue;
        private DateTime _dateFieldValueSecondary;
        #endregion private propertie
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// IsVisible starts true, while both bool flags above start false.
        /// </summary>
        bool _isVisible = true;
    }
}
