using System.Linq;
using System.Text.RegularExpressions;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Models;

namespace FieldSeeker.Views.StormDrain;

public partial class StormDrainTreatment : ContentView
{
    // A repeat of the parameterless constructor in StormDrainTreatment.xaml.cs.
#if OTHER_CODEBASE_FORM
    public StormDrainTreatment()
    {
        InitializeComponent();
    }
#endif

    private static void ShowLayerMissingAlert()
    {
        Application.Current.MainPage.DisplayAlert("Info!", AppSetting.Layers.Treatment  + "  feature layer doesn't exist", "OK");
        // This alert alone also leaves the current page.
        Application.Current.MainPage.Navigation.PopAsync();
    }

    private static void ShowNoEditableAttributesAlert()
    {
        Application.Current.MainPage.DisplayAlert("Info!", AppSetting.Layers.Treatment + "  feature layer doesn't have any editable attributes", "OK");
    }

    private static void ShowPopupNotEnabledAlert()
    {
        Application.Current.MainPage.DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
    }

    private static void ShowRequiredFieldsHiddenAlert()
    {
        Application.Current.MainPage.DisplayAlert("Info!", "Some required fields are not displayed!", "OK");
    }

    /// <summary>
    /// Fits MatchEvaluator for Regex.Replace, and the upper-casing follows the current culture.
    /// </summary>
    private static string ToUpperMatch(Match s)
    {
        return s.Value.ToUpper();
    }

    private static string GetCodedValueName(CodedValue x)
    {
        return x.Name;
    }

    private static int GetPopupFieldIndex(PopupDefinition popupDefinition, Field field)
    {
        // IndexOf gives -1 for a field the popup setup does not list. Names match exactly and
        // case-sensitively. The name list is rebuilt on every call.
        return popupDefinition.Fields.Select(y => y.FieldName).ToList().IndexOf(field.Name);
    }

    private static bool IsPopupFieldFor(PopupField popupField, Field field)
    {
        // Exact, case-sensitive name match, as in GetPopupFieldIndex.
        return popupField.FieldName == field.Name;
    }
}
