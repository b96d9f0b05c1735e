using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Views.RecordActvity;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// Colours of the form texts.
    /// </summary>
    public static class ColorConstants
    {
        public static readonly Color DarkText = Colors.White;
    }

    /// <summary>
    /// Pages a site visit opens to add a treatment or a sample.
    /// </summary>
    public static class InspectionPageNavigation
    {
        public static Page TreatmentLocation() => new SiteVisitTreatment(AppPreFillData.SiteVisitDictionary);

        public static Page SampleLocation(Feature siteVisitPoint) => new RecordActivityForm(new Dictionary<string, object>(siteVisitPoint.Attributes), NewLocationType.SiteVisitSampleList);
    }

    /// <summary>
    /// Makes the handler that copies a time picker's time into the form attribute named by key.
    /// </summary>
    public class CreateTimeHandler
    {
        public EventHandler<object> OnCreateTimeHandler(string key)
        {
            return (sender, e) =>
            {
                if (sender is CustomTimePick picker)
                {
                    FieldSeekerMAUI.Helpers.Common.Attributes[key] = picker.Time;
                }
            };
        }
    }

    /// <summary>
    /// Closes the loading popup when it is on top.
    /// </summary>
    public static class LoginHelper
    {
        public static void CloseLoadingBar(INavigation navigation)
        {
            if (navigation?.ModalStack.LastOrDefault() is DisplayLoadingPopup)
            {
                _ = navigation.PopModalAsync();
            }
        }
    }
}
