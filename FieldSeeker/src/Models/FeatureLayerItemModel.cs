/*
 * Holds one symbology entry for a feature layer: a symbology label, a code and a visibility flag.
 * Each setter raises the inherited OnPropertyChanged only when the new value differs. Three static
 * lists, one each for line, point and polygon locations, start empty and are shared by every
 * caller.
 */
using System.Collections.Generic;
using FieldSeekerMAUI.ViewModels;

namespace FieldSeeker.Models
{
    public class FeatureLayerItemModel : BaseViewModel
    {
        public FeatureLayerItemModel()
        { 
        }

        string symbology;
        public string Symbology
        {
            get
            {
                return symbology;
            }
            set
            {
                if (symbology != value)
                {
                    symbology = value;
                    OnPropertyChanged();
                }
            }
        }

        string code;
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                if (code != value)
                {
                    code = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Defaults to true, so a new entry counts as visible until a caller sets it false.
        /// </summary>
        bool _visible = true;
        public bool visible
        {
            get
            {
                return _visible;
            }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    OnPropertyChanged();
                }
            }

        }

        /// <summary>
        /// Static, so the lists live for the whole process and entries added by one caller are seen
        /// by all others.
        /// </summary>
        public static List<FeatureLayerItemModel> LineLocationSymbologyList = new List<FeatureLayerItemModel>();
        public static List<FeatureLayerItemModel> PonintLocationSymbologyList = new List<FeatureLayerItemModel>();
        public static List<FeatureLayerItemModel> PolygonLocationSymbologyList = new List<FeatureLayerItemModel>();
    }
}
