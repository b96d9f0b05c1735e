// Stand-in for the map SDK core (pop-up definitions): only the members the app calls.
using Esri.ArcGISRuntime.Data;

namespace Esri.ArcGISRuntime.Mapping.Popups
{
    public partial class PopupDefinition
    {
        internal PopupDefinition(FeatureTable table)
        {
            Title = table.Def.PopupTitle ?? table.DisplayName;
            foreach (Field field in table.Fields)
            {
                Fields.Add(new PopupField { FieldName = field.Name, Label = field.Alias, IsEditable = field.IsEditable, IsVisible = field.IsEditable });
            }
        }

        public IList<PopupField> Fields { get; } = new List<PopupField>();
        public string Title { get; set; }
        public bool AllowDelete { get; set; } = true;
        public bool AllowEdit { get; set; } = true;
        public PopupRelatedFeaturesDefinition RelatedFeaturesDefinition { get; } = new PopupRelatedFeaturesDefinition();
    }

    public partial class PopupField
    {
        public string FieldName { get; set; }
        public string Label { get; set; }
        public bool IsVisible { get; set; }
        public bool IsEditable { get; set; }
        public PopupFieldFormat Format { get; set; } = new PopupFieldFormat();
    }

    public partial class PopupFieldFormat
    {
        public PopupDateFormat DateFormat { get; set; } = PopupDateFormat.ShortDate;
    }

    /// <summary>
    /// This stub defines six date formats. The SDK's enum has more, such as month-year and
    /// year-only formats.
    /// </summary>
    public enum PopupDateFormat
    {
        ShortDate,
        LongDate,
        ShortDateShortTime,
        ShortDateLongTime,
        LongMonthDayYear,
        DayShortMonthYear
    }

    public partial class PopupRelatedFeaturesDefinition
    {
        public bool ShowRelatedFeatures { get; set; } = true;
    }
}
