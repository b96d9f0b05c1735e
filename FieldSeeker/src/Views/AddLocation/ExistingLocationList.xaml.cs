/*
 * Shows a list of existing map features that the user picks as the basis for a new location:
 * barrier spray routes, ULV spray routes or nearby polygons, depending on the NewLocationType
 * given to the constructor. The constructor sets the title and asks FieldScotingViewModel, which
 * receives the ListView, to fill the list. When a row is picked, OnItemSelected adds mode, type
 * and geometry entries to that row's attribute dictionary. It then pushes AddSprayLocation or
 * AddNewLocation and removes this page from the stack. BindBarrierSprayRouteList runs a barrier
 * route query on the page itself, reading offline data or the online service table, and fills the
 * list sorted by title.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.Views.AddLocation
{
    public partial class ExistingLocationList : ContentPage
    {
        /// <summary>
        /// Service table for the barrier spray route layer; assigned only on the online path of
        /// BindBarrierSprayRouteList.
        /// </summary>
        ServiceFeatureTable _featureTable;
        /// <summary>
        /// Holds the selected row's own dictionary, not a copy, so keys added during selection stay
        /// on that list item.
        /// </summary>
        Dictionary<string, object> AttributesDictionary;
        FieldScotingViewModel fieldScotingViewModel { get; set; }
        NewLocationType _newLocationType;

        /// <summary>
        /// The same NewLocationType decides both which list is bound here and which branch
        /// OnItemSelected takes later.
        /// </summary>
        public ExistingLocationList(NewLocationType newLocationType)
        {
            InitializeComponent();
            BindingContext = fieldScotingViewModel = new FieldScotingViewModel(ExistingLocationListView);
            _newLocationType = newLocationType;
            // Resets the shared attribute dictionary on FeaturesSubmitModel each time this page is
            // built.
            FeaturesSubmitModel.FeatureAtteributesDictionary = null;
            if (_newLocationType == NewLocationType.BarrierLocation)
            {
            
                fieldScotingViewModel.BindBarrierSprayRouteList();
                ExistingLocationListView.ItemsSource = null;
                Title = "Barrier spray route";
            }
            else if (_newLocationType == NewLocationType.ULVLocation)
            {
                fieldScotingViewModel.BindUlvSprayRouteList();
                ExistingLocationListView.ItemsSource = null;
                Title = "ULV spray route";
            }
            else
            {
                ExistingLocationListView.ItemsSource = null;
                fieldScotingViewModel.BindExistingNearByPoligonsList();
                Title = "Nearby Polygons";
            }
        }


        /// <summary>
        /// Handles a row tap for the three location types; any exception, including one from a
        /// failed navigation, is sent to App Center and the page stays open.
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (sender.GetType() == typeof(ListView))
                {
                    // SelectedItem is null when the selection is cleared, and in that case nothing
                    // is done.
                    if (ExistingLocationListView.SelectedItem == null)
                        return;


                    if (_newLocationType == NewLocationType.BarrierLocation)
                    {
                        FeatureAttributesHelper selectedFeatureAttributes = (FeatureAttributesHelper)(e.SelectedItem);


                        AttributesDictionary = selectedFeatureAttributes.FeatureAttributeDictionary;
                        // A row with a null or empty dictionary is ignored, so tapping it does not
                        // navigate.
                        if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                        {
                            // Dictionary.Add throws if the key already exists; that exception ends
                            // in the catch below and stops the navigation.
                            AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.ListMode.ToString());
                            AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.BarrierLine.ToString());
                            AttributesDictionary.Add("FeatureGeometry", selectedFeatureAttributes.FeatureGeometry);
                            // The result is multiplied by mile-based factors, so the helper's
                            // length is treated as miles.
                            var length = FieldSeekerMAUI.Helpers.Common.GetLineLengthByGeom(selectedFeatureAttributes.FeatureGeometry);
                            var unit = string.Empty;
                            // The check ignores case, so "us" and "Us" also select feet. Example:
                            // a helper result of 0.5 with US becomes 0.5 × MILES_TO_FEET with unit
                            // "Feet"; any other setting gives 0.5 × MILES_TO_METER with "m".
                            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                            {
                                length = length * AppConstant.MILES_TO_FEET;
                                unit = "Feet";
                            }
                            else
                            {
                                length = length * AppConstant.MILES_TO_METER;
                                unit = "m";
                            }
                            AttributesDictionary.Add("LineLength", length);
                            // The unit is stored under the configured Unit field name, not a fixed
                            // key.
                            AttributesDictionary.Add(AppSetting.Field.Unit, unit);


                            // The page is removed only after the push finishes, so Back on the
                            // next page skips this list.
                            await Navigation.PushAsync(new AddSprayLocation(AttributesDictionary, NewLocationType.BarrierLocation));
                            Navigation.RemovePage(this);
                        }
                    }
                    else if (_newLocationType == NewLocationType.ULVLocation)
                    {
                        // ULV rows carry both the full geometry and the center point that
                        // BindBarrierSprayRouteList-style binding computes from the extent.
                        FeatureAttributesHelper selectedFeatureAttributes = (FeatureAttributesHelper)(e.SelectedItem);
                        AttributesDictionary = selectedFeatureAttributes.FeatureAttributeDictionary;
                        if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                        {
                            AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.ListMode.ToString());
                            AttributesDictionary.Add("FeatureGeometry", selectedFeatureAttributes.FeatureGeometry);
                            AttributesDictionary.Add("FeatureCenterPointGeometry", selectedFeatureAttributes.FeatureCenterPointGeometry);
                            AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.ULVPolygon.ToString());
                            await Navigation.PushAsync(new AddSprayLocation(AttributesDictionary, NewLocationType.ULVLocation));
                            Navigation.RemovePage(this);
                        }
                    }
                    else
                    {
                        FeatureAttributesHelper selectedFeatureAttributes = (FeatureAttributesHelper)(e.SelectedItem);
                        AttributesDictionary = selectedFeatureAttributes.FeatureAttributeDictionary;
                        if (AttributesDictionary != null && AttributesDictionary.Count > 0)
                        {
                            // Only FeatureGeometry is guarded, because a nearby polygon's
                            // dictionary may already hold it; the other three keys are added
                            // without a check.
                            if (!AttributesDictionary.ContainsKey("FeatureGeometry"))
                            {
                                AttributesDictionary.Add("FeatureGeometry", selectedFeatureAttributes.FeatureGeometry);
                            }
                            // Nearby polygons open AddNewLocation in Create mode as PTA locations,
                            // and IsPTANearBy marks where they came from.
                            AttributesDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
                            AttributesDictionary.Add("FeaturesType", AppConstant.GeomType.PTAPolygon.ToString());
                            AttributesDictionary.Add("IsPTANearBy", true);
                            await Navigation.PushAsync(new AddNewLocation(AttributesDictionary, NewLocationType.PTALocation));
                            Navigation.RemovePage(this);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged; unlike BindBarrierSprayRouteList, no message is
                // shown to the user.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Builds one FeatureAttributesHelper per barrier route. IsBusy is reset on both the
        /// success path and the error path.
        /// </summary>
        async Task BindBarrierSprayRouteList()
        {
            try
            {
                Map map = WebMapModel.Webmap;
                IsBusy = true;
                FeatureAttributesHelper featureAttributesHelper = null;
                List<FeatureAttributesHelper> featureAttributesHelpersList = new List<FeatureAttributesHelper>();
                List<Feature> features = new List<Feature>();
                QueryParameters queryParams = new QueryParameters();
                queryParams.ReturnGeometry = true;
                // Selects every feature whose object id is greater than zero.
                queryParams.WhereClause = AppSetting.Field.ObjectId + " >0";
                // Offline mode reads from the local data through Common; online mode looks up the
                // service table by layer name in the current web map.
                if (AppSetting.IsOffline)
                {
                    features = await Common.GetFeatureData(queryParams, AppSetting.Layers.BarrierSprayRoute);
                }
                else
                {
                    _featureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.BarrierSprayRoute, map);
                    // LoadAll makes every attribute available for the dictionaries built below.
                    features = (await _featureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll)).ToList();
                }
                if (features.Any())
                {
                    featureAttributesHelpersList = new List<FeatureAttributesHelper>();
                    foreach (var feature in features)
                    {
                        featureAttributesHelper = new FeatureAttributesHelper();

                        // Copies the attributes, so keys added during selection do not change the
                        // feature itself.
                        var dictionary = new Dictionary<string, object>(feature.Attributes);

                        featureAttributesHelper.FeatureAttributeDictionary = dictionary;
                        // ToString on a null GlobalId throws, which sends the whole bind to the
                        // catch block.
                        featureAttributesHelper.GlobalID = feature.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                        featureAttributesHelper.ObjcetID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));

                        // Title stays unset when the name field is absent or null.
                        if (feature.Attributes.ContainsKey(AppSetting.Field.Name) && feature.GetAttributeValue(AppSetting.Field.Name) != null)
                        {
                            featureAttributesHelper.Title = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                        }
                        featureAttributesHelper.ListIcon = "LN.png";
                        featureAttributesHelper.FeatureGeometry = feature.Geometry;
                        // The center is taken from the extent of the geometry's boundary, not from
                        // the geometry itself.
                        featureAttributesHelper.FeatureCenterPointGeometry = feature != null ? GeometryEngine.Boundary(feature.Geometry).Extent.GetCenter() : default;
                        featureAttributesHelpersList.Add(featureAttributesHelper);
                    }
                    if (featureAttributesHelpersList.Count > 0)
                    {
                        // Sorting by Title with the default string comparer puts rows without a
                        // name first.
                        featureAttributesHelpersList = featureAttributesHelpersList.OrderBy(x => x.Title).ToList();
                        ExistingLocationListView.ItemsSource = featureAttributesHelpersList;
                    }
                }
                else
                {
                    // When there are no routes, the user is told and the page pops itself instead
                    // of showing an empty list.
                    await DisplayAlert("Info!", "No Barrier Spray Route found", "OK");
                    await Navigation.PopAsync();
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // Busy state is cleared before the message is shown, so the page is not left
                // marked busy after a failure.
                IsBusy = false;
                Common.DisplayExceptionMessage(ex.Message);
            }

        }



    }
}
