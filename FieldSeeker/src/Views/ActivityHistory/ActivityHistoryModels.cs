/*
 * Defines plain data containers that group ArcGIS Runtime Feature records and attribute
 * dictionaries for a site visit or a pool, each identified by an object id string. The classes
 * carry no logic: callers fill and read the auto-properties directly, and every property stays
 * null until assigned.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Newtonsoft.Json;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics.Platform;
using Path = Microsoft.Maui.Controls.Shapes.Path;
using Esri.ArcGISRuntime.Geometry;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using Esri.ArcGISRuntime.Tasks.Offline;
using Point = Microsoft.Maui.Graphics.Point;
using Microsoft.Maui.Graphics;
using Size = Microsoft.Maui.Graphics.Size;
using Font = Microsoft.Maui.Graphics.Font;

namespace FieldSeeker.Views.ActivityHistory
{
    public class SiteVisitDetailModel
    {
        /// <summary>
        /// Kept as a string; nothing here parses or checks it.
        /// </summary>
        public string ObjectId { get; set; }
        public Dictionary<string, object> AttributesDictionary { get; set; } // contains all the attributes of parent and its related tables attributes
        public Dictionary<string, List<Feature>> DictionaryRelatedData { get; set; } // dictionary of related table global id and its records
        public List<Feature> TreatmentData { get; set; } // tblTreatment
        public List<Feature> SampleData { get; set; } //tblSample
        public List<HabitatRelateHistory> HabitatRelateHistories { get; set; } // related data of habitaits
        public List<ContainerRelateHistory> ContainerRelateHistories { get; set; } // related data of containers 
    }

    public class PoolDetailModel
    {
        public string ObjectId { get; set; }
        /// <summary>
        /// String-keyed attribute values, boxed as object so fields of mixed types share one
        /// dictionary.
        /// </summary>
        public Dictionary<string, object> AttributesDictionary { get; set; }
        /// <summary>
        /// These three Feature lists are independent; the model itself does not link records across
        /// them.
        /// </summary>
        public List<Feature> PoolData { get; set; }
        public List<Feature> PoolDetail { get; set; }
        public List<Feature> SpeciesAbundance { get; set; }
    }
}
