/*
 * Backs a screen for reviewing the current day's field work. It keeps one list of
 * FeatureAttributesHelper records per kind, builds heading and date text for them, and turns a tap
 * on a rendered record into navigation to a detail or edit page. ClickedLayoutName reads the
 * tapped Frame's ClassId and routes it to a per-kind handler. For Point, Rodant and TrapData taps,
 * the handler finds the record by object ID, writes navigation keys straight into that record's
 * attribute dictionary, resolves a feature layer from the web map and pushes AddNewLocation or
 * RecordActivityUpdateForm. GetSampleSpeciesAsync reads species from related sample-detail
 * features, using the offline or online table type chosen by AppSetting.IsOffline.
 */
using CommunityToolkit.Mvvm.Input;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.ViewModels;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using FieldSeeker.Helpers;
using Microsoft.Extensions.Primitives;
using Microsoft.Maui.Controls.Shapes;
using Esri.ArcGISRuntime.Symbology;
using static Microsoft.Maui.ApplicationModel.Permissions;
using FieldSeekerMAUI.Models;
using FieldSeekerMAUI.Constants;

namespace FieldSeeker.ViewModels
{
    public partial class ReviewTodayWorkViewModel : BaseViewModel
    {
        /// <summary>
        /// While false, ClickedLayoutName ignores every tap, so taps only navigate after this is
        /// set to true.
        /// </summary>
        bool IsRecordFound = false;
        public ICommand BackCommand { get; private set; }
        /// <summary>
        /// This property returns/sets the data for the title label
        /// </summary>
        private string _titleLableContent;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged. IsIconVisible and
        /// IsActionButtonVisible below only notify when the value actually changes.
        /// </summary>
        public string TitleLableContent
        {
            get { return _titleLableContent; }
            set
            {
                _titleLableContent = value;
                OnPropertyChanged("TitleLableContent");
            }
        }

        private bool _isIconVisible;
        public bool IsIconVisible
        {
            get => _isIconVisible;
            set
            {
                // Compared before assigning, so bindings are notified only on a real change.
                if (_isIconVisible != value)
                {
                    _isIconVisible = value;
                    OnPropertyChanged("IsIconVisible");
                }
            }
        }

        private bool _IsActionButtonVisible;
        public bool IsActionButtonVisible
        {
            get => _IsActionButtonVisible;
            set
            {
                if (_IsActionButtonVisible != value)
                {
                    _IsActionButtonVisible = value;
                    OnPropertyChanged("IsActionButtonVisible");
                }
            }
        }

        StackLayout MainFormStackLayout1, MainFormStackLayout2, MainFormStackLayout3, MainFormStackLayout4, MainFormStackLayout5, MainFormStackLayout6, MainFormStackLayout7, MainFormStackLayout8;
        StackLayout MainFormStackLayout9, MainFormStackLayout10, MainFormStackLayout11, MainFormStackLayout12, MainFormStackLayout13, MainFormStackLayout14, MainFormStackLayout15;
        bool IsBackPressed = false;

        /// <summary>
        /// One list per record kind. ClickedLayoutName's handlers search the matching list by
        /// object ID, for example PointList for "Point", RodantList for "Rodant" and TrapDataList
        /// for "TrapData". PointList and ObjFeatureAttributesHelperList are public, so code outside
        /// this class can fill or read them.
        /// </summary>
        public List<FeatureAttributesHelper> PointList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> LineList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> PolygonList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> LandingList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> SampleList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> TraDatapList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> SiteList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> TimeList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> QAList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> LandingCountList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> TrapDataList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> SampleActivityList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> BarrierSprayList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> TreatmentAreaList = new List<FeatureAttributesHelper>();
        List<FeatureAttributesHelper> RodantList = new List<FeatureAttributesHelper>();
        public List<FeatureAttributesHelper> ObjFeatureAttributesHelperList = new List<FeatureAttributesHelper>();
        Dictionary<String, Object> AttributesDictionary = new Dictionary<String, Object>();
        private ActivityLoader ActivityLoader;
        private string _loaderLabelText;
        /// <summary>
        /// Notifies on every set, like TitleLableContent.
        /// </summary>
        public string LoaderLabelText
        {
            get => _loaderLabelText;
            set
            {
                _loaderLabelText = value;
                OnPropertyChanged("LoaderLabelText");
            }
        }
        /// <summary>
        /// Makes the icon visible only on iOS and Android. On other platforms _isIconVisible keeps
        /// its default of false. Setting IsActionButtonVisible to false raises no notification
        /// here, because its setter skips unchanged values.
        /// </summary>
        public ReviewTodayWorkViewModel()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {
                IsIconVisible = true;
            }
            IsActionButtonVisible = false;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. An exception from PopAsync is
        /// caught here and written to the console, not reported through Crashes.TrackError as the
        /// item handlers do.
        /// </summary>
        public async void OnBackButtonClicked()
        {
            try
            {
                // Set before the await, so the flag is already true while the pop is in progress.
                IsBackPressed = true;
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception " + e);
            }
        }

        private List<RelationshipInfo> AllRelatedTabel;
        ServiceFeatureTable serviceFeatureTable;
        GeodatabaseFeatureTable geodatabaseFeatureTable;
        IReadOnlyList<RelatedFeatureQueryResult> relatedQueryResults;

        /// <summary>
        /// Picks a heading for a record in this order: a non-null Name value, then a non-null value
        /// in the creator field named by editFieldsInfo, otherwise "Not Available". For example, a
        /// record whose Name is null but whose creator field holds "abc" gets "abc". Both values
        /// are cast to string, so the fields are expected to hold strings or null.
        /// </summary>
        string CreateLocationTitle(FeatureAttributesHelper featureAttributesHelper, EditFieldsInfo editFieldsInfo)
        {
            string locationtitle = "Not Available";
            if (featureAttributesHelper.FeatureAttributeDictionary.ContainsKey(
                FieldSeeker.Models.AppSetting.Field.Name))
            {
                var NameValue = (string)featureAttributesHelper.FeatureAttributeDictionary[FieldSeeker.Models.AppSetting.Field.Name];
                if (NameValue != null)
                {
                    locationtitle = NameValue;
                    return locationtitle;
                }
            }
            if (featureAttributesHelper.FeatureAttributeDictionary.ContainsKey(editFieldsInfo.CreatorField))
            {
                var NameValue = (string)featureAttributesHelper.FeatureAttributeDictionary[editFieldsInfo.CreatorField];
                if (NameValue != null)
                {
                    locationtitle = NameValue;
                    return locationtitle;
                }
            }
            return locationtitle;
        }

        Label ReturnAndCreateTitleLabel(string title)
        {
            // FontSize is set directly on the label. In MAUI, a value set on the element takes
            // precedence over the same property in the GenericHeadingLabel style assigned
            // afterwards.
            var label = new Label { Text = title, FontSize = 16 };
            label.HorizontalOptions = LayoutOptions.Start;
            label.Style = (Style)Application.Current.Resources["GenericHeadingLabel"];
            return label;
        }
        /// <summary>
        /// Builds "start to end" text from the StartDateTimeKey and ENDDATETIME attributes. Each
        /// date is formatted with the month without a leading zero, a two-digit day, a four-digit
        /// year and a 12-hour time with AM/PM. The end value is read and cast without any check, so
        /// ENDDATETIME must be present and hold a DateTimeOffset. The start is optional.
        /// </summary>
        string CreateDateText(FeatureAttributesHelper featureAttributesHelper)
        {
            // Keeps its default value when there is no start; it is only read in the branch that
            // has one.
            DateTimeOffset AppliedDate = new DateTimeOffset();
            if (featureAttributesHelper.FeatureAttributeDictionary.ContainsKey(
              FieldSeeker.Models.AppSetting.Field.StartDateTimeKey) && featureAttributesHelper.FeatureAttributeDictionary[FieldSeeker.Models.AppSetting.Field.StartDateTimeKey] != null)
            {
                AppliedDate = (DateTimeOffset)featureAttributesHelper.FeatureAttributeDictionary[FieldSeeker.Models.AppSetting.Field.StartDateTimeKey];
            }
            DateTimeOffset DateTimeOffset = (DateTimeOffset)featureAttributesHelper.FeatureAttributeDictionary[FieldSeeker.Models.AppSetting.Field.ENDDATETIME];
            if (featureAttributesHelper.FeatureAttributeDictionary.ContainsKey(
               FieldSeeker.Models.AppSetting.Field.StartDateTimeKey) && featureAttributesHelper.FeatureAttributeDictionary[FieldSeeker.Models.AppSetting.Field.StartDateTimeKey] != null)
            {
                // DateTimeOffset.DateTime drops the offset and has Kind Unspecified, which
                // ToLocalTime treats as UTC. The clock time is therefore converted to local time
                // as if it were UTC.
                return AppliedDate.DateTime.ToLocalTime().ToString("M/dd/yyyy, hh:mm tt") + " to " + DateTimeOffset.DateTime.ToLocalTime().ToString("M/dd/yyyy, hh:mm tt");
            }
            else
            {
                // Without a start, the text still begins with the separator, so only the formatted
                // end time follows " to ".
                return " to " + DateTimeOffset.DateTime.ToLocalTime().ToString("M/dd/yyyy, hh:mm tt");
            }
        }

        private List<Esri.ArcGISRuntime.Data.Feature> TreatmentData = new List<Esri.ArcGISRuntime.Data.Feature>();
        private List<Esri.ArcGISRuntime.Data.Feature> SampleData = new List<Esri.ArcGISRuntime.Data.Feature>();
        private List<FieldSeeker.Models.HabitatRelateHistory> HabitatRelateHistories = new List<FieldSeeker.Models.HabitatRelateHistory>();
        private List<FieldSeeker.Models.ContainerRelateHistory> ContainerRelateHistories = new List<FieldSeeker.Models.ContainerRelateHistory>();
        private Dictionary<string, List<Esri.ArcGISRuntime.Data.Feature>> DictionaryRelatedData = new Dictionary<string, List<Esri.ArcGISRuntime.Data.Feature>>();
        private string locationType = string.Empty;
        private string treatmentData = string.Empty;
        /// <summary>
        /// Comma-separated species text that GetSampleSpeciesAsync appends to and returns. That
        /// method never clears it, so names build up across calls.
        /// </summary>
        private string sampleData = string.Empty;
        private List<FieldSeeker.Models.SiteVisitDetailModel> SiteVisitDetailModels = new List<FieldSeeker.Models.SiteVisitDetailModel>();
        /// <summary>
        /// Holds the attributes of the last related sample-detail feature read by
        /// GetSampleSpeciesAsync.
        /// </summary>
        private Dictionary<string, object> SampleAttributeDictionary = new Dictionary<string, object>();
        private List<FeatureAttributesHelper> ObjFeatureAttributesForReort = new List<FeatureAttributesHelper>();

        /// <summary>
        /// Returns species text for a sample feature by querying all its related features and
        /// reading FIELDSPECIES from a related InspectionSampleDetail record. The feature's table
        /// is cast to GeodatabaseFeatureTable when AppSetting.IsOffline is true and to
        /// ServiceFeatureTable otherwise. The flag must therefore match the source of the feature,
        /// or the cast throws.
        /// </summary>
        async Task<string> GetSampleSpeciesAsync(Esri.ArcGISRuntime.Data.Feature feature)
        {
            IReadOnlyList<RelatedFeatureQueryResult> relatedResults;
            if (FieldSeeker.Models.AppSetting.IsOffline)
            {
                relatedResults =
             await ((GeodatabaseFeatureTable)feature.FeatureTable).
             QueryRelatedFeaturesAsync((ArcGISFeature)feature);
            }
            else
            {
                relatedResults =
            await ((ServiceFeatureTable)feature.FeatureTable).
            QueryRelatedFeaturesAsync((ArcGISFeature)feature);
            }

            SampleAttributeDictionary = new Dictionary<string, object>();
            // Each result covers one relationship. Empty results are skipped, and only features
            // whose table name is InspectionSampleDetail are used.
            foreach (RelatedFeatureQueryResult relatedFeatureQueryResult in relatedResults.ToArray())
            {
                var relatedFeatures = relatedFeatureQueryResult.ToArray<Feature>();

                if (relatedFeatures.Length != 0)
                {
                    foreach (Esri.ArcGISRuntime.Data.Feature relatedFeature in relatedFeatures)
                    {
                        if (relatedFeature.FeatureTable.TableName == FieldSeeker.Models.AppSetting.Layers.InspectionSampleDetail)
                        {
                            // The feature is loaded before its attributes are copied, so all of
                            // its fields can be read.
                            await ((ArcGISFeature)relatedFeature).LoadAsync();
                            // Copied into a field that is reset at the start of each call. If
                            // several related sample-detail features exist, the last one wins. If
                            // none exist, no species is added below.
                            SampleAttributeDictionary = new Dictionary<string, object>(relatedFeature.Attributes);
                        }
                    }
                }
            }
            if (SampleAttributeDictionary.Keys.Contains("FIELDSPECIES"))
            {
                string SpeciesValue = (string)SampleAttributeDictionary["FIELDSPECIES"];
                // A null species returns the current text unchanged. Otherwise the species and ",
                // " are appended to sampleData and the new text is returned. Starting from empty
                // text, species A and then B give "A, " and then "A, B, ", keeping the trailing
                // separator.
                return SpeciesValue == null ? sampleData : sampleData = sampleData + SpeciesValue + ", ";
            }
            else
            {
                // When no sample-detail record supplied FIELDSPECIES, the accumulated text is
                // returned as it is.
                return sampleData;
            }
        }

        /// <summary>
        /// Tap handler for a record's Frame. ClassId holds the kind and the object ID joined by an
        /// underscore. Split('_') puts the kind in element 0 and the ID in element 1, so "Point_42"
        /// calls Point_ItemSelected("42"). Only element 1 is passed on, so an ID containing another
        /// underscore arrives cut short. Kinds without a matching case do nothing.
        /// </summary>
        void ClickedLayoutName(object sender, EventArgs e)
        {
            try
            {
                if (IsRecordFound)
                {
                    var Clickval = ((Frame)sender).ClassId.Split('_');
                    switch (Clickval[0])
                    {
                        case "Point":
                            Point_ItemSelected(Clickval[1]);
                            break;
                        case "Line":
                            Line_ItemSelected(Clickval[1]);
                            break;
                        case "Polygon":
                            Polygon_ItemSelected(Clickval[1]);
                            break;
                        case "Landing":
                            Landing_ItemSelected(Clickval[1]);
                            break;
                        case "SampleCollection":
                            SampleCollection_ItemSelected(Clickval[1]);
                            break;
                        case "Sample":
                            // Also passes the kind string, which in this case is always "Sample".
                            Sample_ItemSelected(Clickval[1], Clickval[0]);
                            break;
                        case "Trap":
                            Trap_ItemSelected(Clickval[1]);
                            break;
                        case "Mosquito":
                            // "Mosquito" goes to Site_ItemSelected, with true as its second
                            // argument.
                            Site_ItemSelected(Clickval[1], true);
                            break;

                        case "Time":
                            Time_ItemSelected(Clickval[1]);
                            break;
                        case "QA":
                            QA_ItemSelected(Clickval[1]);
                            break;
                        case "LandingCount":
                            LandingCount_ItemSelected(Clickval[1]);
                            break;
                        case "TrapData":
                            TrapData_ItemSelected(Clickval[1]);
                            break;

                        case "Barrier":
                            Barrier_ItemSelected(Clickval[1]);
                            break;
                        case "TreatmentArea":
                            // "TreatmentArea" routes to ULV_ItemSelected and "SDTreatmentArea"
                            // routes to SD_ItemSelected.
                            ULV_ItemSelected(Clickval[1]);
                            break;
                        case "SDTreatmentArea":
                            SD_ItemSelected(Clickval[1]);
                            break;
                        case "Rodant":
                            Rodant_ItemSelected(Clickval[1]);
                            break;
                    }
                }
            }
            catch (Exception err)
            {
                // A failure while dispatching is reported to App Center instead of ending the app.
                // Examples are a ClassId without an underscore, which makes Clickval[1] throw, or
                // a sender that is not a Frame.
                Crashes.TrackError(err);
            }
        }
        /// <summary>
        /// Opens AddNewLocation in Information mode for the tapped point record. The record is
        /// found by comparing the string form of ObjcetID with the ID from ClassId. If nothing
        /// matches, ToList()[0] throws and the catch below reports it. If several records share the
        /// ID, the first in list order is used.
        /// </summary>
        async void Point_ItemSelected(string ObjId)
        {
            try
            {
                var SelectedItemData = PointList.Where(x => x.ObjcetID.ToString() == ObjId).ToList()[0];
                Dictionary<String, Object> AttributesDictionary = new Dictionary<String, Object>();
                // This makes AttributesDictionary the record's own FeatureAttributeDictionary. The
                // keys added below therefore stay on the record in PointList and are still there
                // on the next tap. That is why each key is checked before Add, which throws on a
                // duplicate key.
                AttributesDictionary = SelectedItemData.FeatureAttributeDictionary;
                if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                {
                    // Geometry, mode and layer are overwritten on every tap so they match the
                    // current item. ImageMemoryStreamList and PrevioueForm are only added when
                    // absent, so they keep whichever value was stored first.
                    AttributesDictionary.Add("FeatureGeometry", SelectedItemData.FeatureGeometry);
                }
                else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                {
                    AttributesDictionary["FeatureGeometry"] = SelectedItemData.FeatureGeometry;
                }
                if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                {
                    AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                }
                else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                {
                    AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
                }
                if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
                {
                    AttributesDictionary.Add("ImageMemoryStreamList", SelectedItemData.ObjImageStreamDictionaryList);
                }
                if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
                {
                    // The layer is looked up by the PointLocation name in the current web map on
                    // every tap, not cached.
                    AttributesDictionary["SelectedFeatureLayer"] = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.PointLocation, FieldSeeker.Models.WebMapModel.Webmap);
                }
                else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
                {
                    AttributesDictionary.Add("SelectedFeatureLayer", await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.PointLocation, FieldSeeker.Models.WebMapModel.Webmap));
                }
                if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                {
                    AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
                }
                // The page is pushed onto the navigation stack of Application.Current.MainPage.
                await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(AttributesDictionary, FieldSeeker.Enums.NewLocationType.PointLocation));
            }
            catch (Exception err)
            {
                Crashes.TrackError(err);
            }
        }
        /// <summary>
        /// Same steps as Point_ItemSelected, but it searches RodantList and uses the RodentLocation
        /// layer and location type. The added keys likewise stay on the record in RodantList.
        /// </summary>
        async void Rodant_ItemSelected(string ObjId)
        {
            try
            {
                var SelectedItemData = RodantList.Where(x => x.ObjcetID.ToString() == ObjId).ToList()[0];
                Dictionary<String, Object> AttributesDictionary = new Dictionary<String, Object>();
                AttributesDictionary = SelectedItemData.FeatureAttributeDictionary;
                if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                {
                    AttributesDictionary.Add("FeatureGeometry", SelectedItemData.FeatureGeometry);
                }
                else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                {
                    AttributesDictionary["FeatureGeometry"] = SelectedItemData.FeatureGeometry;
                }
                if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                {
                    AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                }
                else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                {
                    AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
                }
                if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
                {
                    AttributesDictionary.Add("ImageMemoryStreamList", SelectedItemData.ObjImageStreamDictionaryList);
                }
                if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
                {
                    AttributesDictionary["SelectedFeatureLayer"] = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.RodentLocation, FieldSeeker.Models.WebMapModel.Webmap);
                }
                else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
                {
                    AttributesDictionary.Add("SelectedFeatureLayer", await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.RodentLocation, FieldSeeker.Models.WebMapModel.Webmap));
                }
                if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                {
                    AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
                }
                await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(AttributesDictionary, FieldSeeker.Enums.NewLocationType.RodentLocation));
            }
            catch (Exception err)
            {
                Crashes.TrackError(err);
            }
        }
        /// <summary>
        /// Same steps as Point_ItemSelected, applied to TrapDataList. It also sets PageTitle and
        /// InfoTitle to "Trap Data" on every tap, and it opens RecordActivityUpdateForm for a
        /// TrapLocation instead of AddNewLocation.
        /// </summary>
        async void TrapData_ItemSelected(string ObjId)
        {
            try
            {
                var SelectedItemData = TrapDataList.Where(x => x.ObjcetID.ToString() == ObjId).ToList()[0];
                Dictionary<String, Object> AttributesDictionary = new Dictionary<String, Object>();
                AttributesDictionary = SelectedItemData.FeatureAttributeDictionary;
                if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                {
                    AttributesDictionary.Add("FeatureGeometry", SelectedItemData.FeatureGeometry);
                }
                else if (AttributesDictionary.ContainsKey("FeatureGeometry"))
                {
                    AttributesDictionary["FeatureGeometry"] = SelectedItemData.FeatureGeometry;
                }
                if (!AttributesDictionary.ContainsKey("FeaturesMode"))
                {
                    AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                }
                else if (AttributesDictionary.ContainsKey("FeaturesMode"))
                {
                    AttributesDictionary["FeaturesMode"] = AppConstant.FeaturesMode.Information.ToString();
                }
                if (!AttributesDictionary.ContainsKey("ImageMemoryStreamList"))
                {
                    AttributesDictionary.Add("ImageMemoryStreamList", SelectedItemData.ObjImageStreamDictionaryList);
                }
                if (AttributesDictionary.ContainsKey("PageTitle"))
                {
                    AttributesDictionary["PageTitle"] = "Trap Data";
                }
                else if (!AttributesDictionary.ContainsKey("PageTitle"))
                {
                    AttributesDictionary.Add("PageTitle", "Trap Data");
                }
                if (AttributesDictionary.ContainsKey("InfoTitle"))
                {
                    AttributesDictionary["InfoTitle"] = "Trap Data";
                }
                else if (!AttributesDictionary.ContainsKey("InfoTitle"))
                {
                    AttributesDictionary.Add("InfoTitle", "Trap Data");
                }
                if (AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
                {               
                     // The TrapData layer is fetched again on each tap and replaces any layer
                     // stored by an earlier tap.
                     AttributesDictionary["SelectedFeatureLayer"] = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.TrapData, FieldSeeker.Models.WebMapModel.Webmap);
                }
                else if (!AttributesDictionary.ContainsKey("SelectedFeatureLayer"))
                {
                    AttributesDictionary.Add("SelectedFeatureLayer", await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(FieldSeeker.Models.AppSetting.Layers.TrapData, FieldSeeker.Models.WebMapModel.Webmap));
                }
                if (!AttributesDictionary.ContainsKey("PrevioueForm"))
                {
                    AttributesDictionary.Add("PrevioueForm", "ReviewToDayWork");
                }
                // The record's own dictionary is handed to the form. The catch below also covers
                // failures in the layer lookup and in building the page.
                await Application.Current.MainPage.Navigation.PushAsync(new RecordActivityUpdateForm(AttributesDictionary, FieldSeeker.Enums.NewLocationType.TrapLocation, false, false, null));
            }
            catch (Exception err)
            {
                Crashes.TrackError(err);
            }
        }
    }
}
