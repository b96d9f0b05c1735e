/*
 * Opens a form for one record picked from the view model's lists. Each handler takes the record's
 * object ID as text and takes the first matching entry from one list. It then fills that entry's
 * attribute dictionary with the keys the next page reads: geometry, an Information mode flag,
 * image streams, a feature layer looked up by name in the web map, and a previous-form marker.
 * Landing count and sample collection entries open RecordActivityUpdateForm with page and info
 * titles. Line, polygon, landing, sample and trap entries open AddNewLocation with the matching
 * NewLocationType. Any exception, including an ID with no match, goes to AppCenter crash reporting
 * and no page is pushed.
 */
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = Microsoft.Maui.Controls.Application;

namespace FieldSeeker.ViewModels;

public partial class ReviewTodayWorkViewModel : BaseViewModel
{
    /// <summary>
    /// Handles a landing count pick. Because the method is async void, callers cannot await it, so
    /// the try block is what keeps failures inside. Unlike the location handlers, it sets page
    /// titles and opens RecordActivityUpdateForm.
    /// </summary>
    private async void LandingCount_ItemSelected(string ObjId)
    {
        try
        {
            // IDs are compared as text through ObjcetID.ToString(), so a stored ID of 42 matches
            // "42" but not "042" or " 42".
            var FilterResult = LandingCountList.Where(x => x.ObjcetID.ToString() == ObjId).ToList();
            // When several entries share an ID, only the first is used. When none match, indexing
            // [0] throws and the catch reports it.
            var addLocationHelper = FilterResult[0];

            Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();

            // Every key below is written into the attribute dictionary taken from the entry, and
            // that dictionary is what the form receives.
            AttributesDictionary = addLocationHelper.FeatureAttributeDictionary;

            // The geometry is overwritten on every pick, whether or not the key already exists, so
            // the form always gets the entry's current FeatureGeometry.
            if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary.Add("FeatureGeometry", addLocationHelper.FeatureGeometry);
            else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary["FeatureGeometry"] = addLocationHelper.FeatureGeometry;

            // The mode is forced to the Information enum name as a string, replacing any other
            // mode left by an earlier pick.
            if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
            else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();

            // Images are only added when absent, so a list stored by an earlier pick of the same
            // entry is kept rather than refreshed.
            if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
            {
                AttributesDictionary.Add("ImageMemoryStreamList", addLocationHelper.ObjImageStreamDictionaryList);
            }

            // PageTitle and InfoTitle are both set to the same text here.
            // SampleCollection_ItemSelected gives them different values.
            if (AttributesDictionary.ContainsKey("PageTitle"))
            {
                AttributesDictionary["PageTitle"] = "Landing Count";
            }
            else if (!AttributesDictionary.ContainsKey("PageTitle"))
            {
                AttributesDictionary.Add("PageTitle", "Landing Count");
            }
            if (AttributesDictionary.ContainsKey("InfoTitle"))
            {
                AttributesDictionary["InfoTitle"] = "Landing Count";
            }
            else if (!AttributesDictionary.ContainsKey("InfoTitle"))
            {
                AttributesDictionary.Add("InfoTitle", "Landing Count");
            }

            // The layer lookup is awaited before navigation, so the form receives a resolved
            // layer. If the lookup throws, the catch runs and nothing is pushed.
            if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary["SelectedFeatureLayer"] =
                    await Common.GetFeatureLayerByName(AppSetting.Layers.LandingCount, WebMapModel.Webmap);
            }
            else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary.Add("SelectedFeatureLayer", await Common.GetFeatureLayerByName(AppSetting.Layers.LandingCount, WebMapModel.Webmap));
            }

            // This is only added when missing, so a PrevioueForm value already in the dictionary
            // takes precedence over ReviewToDayWork.
            if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
            // The form gets the LandingCountLocation type and false as its third argument, while
            // the layer above is looked up under LandingCount.
            await Application.Current.MainPage.Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary, NewLocationType.LandingCountLocation, false));
        }
        catch (Exception e)
        {
            // The error is reported and swallowed, so the user stays on the current page with no
            // message.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
    }

    /// <summary>
    /// Follows the same steps as LandingCount_ItemSelected over LineList, but it sets no titles and
    /// opens AddNewLocation for a line location.
    /// </summary>
    private async void Line_ItemSelected(string ObjId)
    {
        try
        {
            var FilterResult = LineList.Where(x => x.ObjcetID.ToString() == ObjId).ToList();
            // With no matching ID this throws, and the catch below reports it.
            var addLocationHelper = FilterResult[0];

            Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();

            AttributesDictionary = addLocationHelper.FeatureAttributeDictionary;

            if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary.Add("FeatureGeometry", addLocationHelper.FeatureGeometry);
            else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary["FeatureGeometry"] = addLocationHelper.FeatureGeometry;

            if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
            else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();

            // An existing image list is left in place, just as in the other handlers.
            if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
            {
                AttributesDictionary.Add("ImageMemoryStreamList", addLocationHelper.ObjImageStreamDictionaryList);
            }

            // Resolves the LineLocation layer, which is the layer that AddNewLocation will work
            // with for this entry.
            if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary["SelectedFeatureLayer"] =
                    await Common.GetFeatureLayerByName(AppSetting.Layers.LineLocation, WebMapModel.Webmap);
            }
            else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary.Add("SelectedFeatureLayer", await Common.GetFeatureLayerByName(AppSetting.Layers.LineLocation, WebMapModel.Webmap));
            }
            // A previous-form marker already stored on the entry is kept.
            if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
            // No titles are set here, so AddNewLocation sees whatever PageTitle or InfoTitle the
            // dictionary already holds, if any.
            await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(AttributesDictionary, NewLocationType.LineLocation));
        }
        catch (Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
    }

    /// <summary>
    /// Polygon version of the location flow. It searches PolygonList, resolves the PolygonLocation
    /// layer and opens AddNewLocation as a polygon location.
    /// </summary>
    private async void Polygon_ItemSelected(string ObjId)
    {
        try
        {
            // The match is by text, like the other handlers, and only the first hit is used.
            var FilterResult = PolygonList.Where(x => x.ObjcetID.ToString() == ObjId).ToList();
            var addLocationHelper = FilterResult[0];

            Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();

            AttributesDictionary = addLocationHelper.FeatureAttributeDictionary;

            if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary.Add("FeatureGeometry", addLocationHelper.FeatureGeometry);
            else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary["FeatureGeometry"] = addLocationHelper.FeatureGeometry;

            if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
            else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();

            if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
            {
                AttributesDictionary.Add("ImageMemoryStreamList", addLocationHelper.ObjImageStreamDictionaryList);
            }

            // The layer is replaced on every pick, even when a layer is already stored under the
            // key.
            if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary["SelectedFeatureLayer"] =
                    await Common.GetFeatureLayerByName(AppSetting.Layers.PolygonLocation, WebMapModel.Webmap);
            }
            else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary.Add("SelectedFeatureLayer", await Common.GetFeatureLayerByName(AppSetting.Layers.PolygonLocation, WebMapModel.Webmap));
            }
            if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
            // The push is only reached after all keys are set and the layer lookup has finished.
            await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(AttributesDictionary, NewLocationType.PolygonLocation));
        }
        catch (Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
    }

    /// <summary>
    /// Handles a landing location pick from LandingList. It resolves the LandingCountLocation
    /// layer, not LandingCount as LandingCount_ItemSelected does, and opens AddNewLocation rather
    /// than the record form.
    /// </summary>
    private async void Landing_ItemSelected(string ObjId)
    {
        try
        {
            // An unmatched ID makes the indexing below throw, which ends in the catch without
            // navigation.
            var FilterResult = LandingList.Where(x => x.ObjcetID.ToString() == ObjId).ToList();
            var addLocationHelper = FilterResult[0];

            Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();

            AttributesDictionary = addLocationHelper.FeatureAttributeDictionary;

            if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary.Add("FeatureGeometry", addLocationHelper.FeatureGeometry);
            else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary["FeatureGeometry"] = addLocationHelper.FeatureGeometry;

            if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
            else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();

            if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
            {
                AttributesDictionary.Add("ImageMemoryStreamList", addLocationHelper.ObjImageStreamDictionaryList);
            }

            // The lookup name is the LandingCountLocation setting.
            if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary["SelectedFeatureLayer"] =
                    await Common.GetFeatureLayerByName(AppSetting.Layers.LandingCountLocation, WebMapModel.Webmap);
            }
            else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary.Add("SelectedFeatureLayer", await Common.GetFeatureLayerByName(AppSetting.Layers.LandingCountLocation, WebMapModel.Webmap));
            }
            if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
            // The same NewLocationType is passed as in LandingCount_ItemSelected, but the
            // destination page differs.
            await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(AttributesDictionary, NewLocationType.LandingCountLocation));
        }
        catch (Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
    }

    /// <summary>
    /// Handles a sample pick. sampleType chooses the list to search: only the exact, case-sensitive
    /// text "Sample" selects SampleList. Any other value, including null or "sample", searches
    /// SampleActivityList.
    /// </summary>
    private async void Sample_ItemSelected(string ObjId, string sampleType)
    {
        try
        {
            List<FeatureAttributesHelper> FilterResult = null;
            // For example, a call with ("7", "Sample") searches SampleList, while ("7",
            // "Activity") searches SampleActivityList for ID 7.
            if (sampleType == "Sample")
            {
                FilterResult = SampleList.Where(x => x.ObjcetID.ToString() == ObjId).ToList();
            }
            else
            {
                FilterResult = SampleActivityList.Where(x => x.ObjcetID.ToString() == ObjId).ToList();
            }
            // Whichever list was searched, an empty result throws here and is reported by the
            // catch.
            var addLocationHelper = FilterResult[0];

            Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();

            AttributesDictionary = addLocationHelper.FeatureAttributeDictionary;

            if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary.Add("FeatureGeometry", addLocationHelper.FeatureGeometry);
            else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary["FeatureGeometry"] = addLocationHelper.FeatureGeometry;

            if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
            else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();

            if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
            {
                AttributesDictionary.Add("ImageMemoryStreamList", addLocationHelper.ObjImageStreamDictionaryList);
            }

            // The SampleLocation layer is used whichever list supplied the entry.
            if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary["SelectedFeatureLayer"] =
                    await Common.GetFeatureLayerByName(AppSetting.Layers.SampleLocation, WebMapModel.Webmap);
            }
            else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary.Add("SelectedFeatureLayer", await Common.GetFeatureLayerByName(AppSetting.Layers.SampleLocation, WebMapModel.Webmap));
            }
            if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
            // Opens AddNewLocation as a sample location. SampleCollection_ItemSelected opens the
            // record form for entries from the same activity list.
            await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(AttributesDictionary, NewLocationType.SampleLocation));
        }
        catch (Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
    }

    /// <summary>
    /// Opens a SampleActivityList entry in RecordActivityUpdateForm with the SampleCollection
    /// layer. Sample_ItemSelected can pick from the same list but sends the entry to AddNewLocation
    /// instead.
    /// </summary>
    private async void SampleCollection_ItemSelected(string ObjId)
    {
        try
        {
            var FilterResult = SampleActivityList.Where(x => x.ObjcetID.ToString() == ObjId).ToList();
            var addLocationHelper = FilterResult[0];

            Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();

            AttributesDictionary = addLocationHelper.FeatureAttributeDictionary;

            if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary.Add("FeatureGeometry", addLocationHelper.FeatureGeometry);
            else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary["FeatureGeometry"] = addLocationHelper.FeatureGeometry;

            if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
            else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();

            if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
            {
                AttributesDictionary.Add("ImageMemoryStreamList", addLocationHelper.ObjImageStreamDictionaryList);
            }

            // PageTitle and InfoTitle are set on every pick, so titles left by another form are
            // replaced.
            if (AttributesDictionary.ContainsKey("PageTitle"))
            {
                AttributesDictionary["PageTitle"] = "Sample Collection";
            }
            else if (!AttributesDictionary.ContainsKey("PageTitle"))
            {
                AttributesDictionary.Add("PageTitle", "Sample Collection");
            }
            // The info title differs from the page title here, while the landing count form uses
            // one text for both.
            if (AttributesDictionary.ContainsKey("InfoTitle"))
            {
                AttributesDictionary["InfoTitle"] = "Sample Activity";
            }
            else if (!AttributesDictionary.ContainsKey("InfoTitle"))
            {
                AttributesDictionary.Add("InfoTitle", "Sample Activity");
            }

            // The SampleCollection layer is resolved by name before the form opens.
            if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary["SelectedFeatureLayer"] =
                    await Common.GetFeatureLayerByName(AppSetting.Layers.SampleCollection, WebMapModel.Webmap);
            }
            else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary.Add("SelectedFeatureLayer", await Common.GetFeatureLayerByName(AppSetting.Layers.SampleCollection, WebMapModel.Webmap));
            }
            if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
            // Uses the SampleLocation type with false as the third argument, the same argument the
            // landing count form receives.
            await Application.Current.MainPage.Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary, NewLocationType.SampleLocation, false));
        }
        catch (Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
    }

    /// <summary>
    /// Trap version of the location flow. It searches TraDatapList, resolves the TrapLocation layer
    /// and opens AddNewLocation as a trap location.
    /// </summary>
    private async void Trap_ItemSelected(string ObjId)
    {
        try
        {
            // The match is by text, with the first hit winning and an empty result ending in the
            // catch.
            var FilterResult = TraDatapList.Where(x => x.ObjcetID.ToString() == ObjId).ToList();
            var addLocationHelper = FilterResult[0];

            Dictionary<string, object> AttributesDictionary = new Dictionary<string, object>();

            AttributesDictionary = addLocationHelper.FeatureAttributeDictionary;

            if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary.Add("FeatureGeometry", addLocationHelper.FeatureGeometry);
            else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                AttributesDictionary["FeatureGeometry"] = addLocationHelper.FeatureGeometry;

            if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
            else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();

            if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
            {
                AttributesDictionary.Add("ImageMemoryStreamList", addLocationHelper.ObjImageStreamDictionaryList);
            }

            // The TrapLocation layer replaces any layer already stored on the entry.
            if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary["SelectedFeatureLayer"] =
                    await Common.GetFeatureLayerByName(AppSetting.Layers.TrapLocation, WebMapModel.Webmap);
            }
            else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
            {
                AttributesDictionary.Add("SelectedFeatureLayer", await Common.GetFeatureLayerByName(AppSetting.Layers.TrapLocation, WebMapModel.Webmap));
            }
            if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
            // The dictionary already carries Information mode, so AddNewLocation receives the
            // entry in that mode.
            await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(AttributesDictionary, NewLocationType.TrapLocation));
        }
        catch (Exception e)
        {
            // Reported like the other handlers, with no navigation and no message shown to the
            // user.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
    }
}
