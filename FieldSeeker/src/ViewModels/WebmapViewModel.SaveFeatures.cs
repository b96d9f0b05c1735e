/*
 * Drives the map's drawing workflow: it turns a finished sketch, or a polygon built from
 * field-scouting points, into a measured attribute dictionary and opens the matching entry form,
 * and it tears the drawing state down again afterwards. SaveFeatures reads the geometry from the
 * SketchEditor, or from the static GetPolygonGeometry when PloygonFieldScouting is set. It
 * converts the area or length into the unit chosen by AppSetting.MeasureMentType and pushes
 * AddNewLocation, AddSprayLocation or AddNewNonFieldseekerLocation with the dictionary.
 * ResetGeomDrawTool restores the menu and frame layout, sets GeometryType to None and calls
 * ClearAllGraphicsOverlay. ClearAllGraphicsOverlay nulls the shared FeaturesSubmitModel fields and
 * removes overlays; when a sketch was active, it cancels it and re-arms the draw tool for the
 * current GeometryType.
 */
using CommunityToolkit.Mvvm.Input;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Maui;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Enums;
using FieldSeeker.Models;
using FieldSeeker.Views;
using FieldSeeker.Views.AddLocation;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using FieldSeekerMAUI.Views;
using Applications = Microsoft.Maui.Controls.Application;
using Color = System.Drawing.Color;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.ViewModels
{
    public partial class WebmapViewModel : BaseViewModel
    {
        /// <summary>
        /// Returns the screen to its non-drawing state. The menu it restores depends on context:
        /// field scouting keeps its own menu, and a storm drain activity other than TreatmentGroup
        /// goes back to the storm drain record menu. Everything else goes to the main menu with the
        /// floating frames reset. Exceptions are logged to Crashes and not rethrown.
        /// </summary>
        public void ResetGeomDrawTool()
        {
            try
            {
                //To reset toolbar to main menu
                if (BottomMenuType != "FieldScouting")
                {
                    // Example: StormDrainType "Inlet" selects the storm drain record menu, while
                    // an empty value or "TreatmentGroup" falls through to the main menu branch.
                    if (!String.IsNullOrEmpty(StormDrainType) && StormDrainType != "TreatmentGroup")
                    {
                        BottomMenuType = FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.RecordActivityStromDrain.ToString();
                    }
                    else
                    {
                        BottomMenuType = FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.MainMenu.ToString();
                        // Frames are matched by runtime type name and ClassId rather than by
                        // reference. Only children whose type name is exactly "Frame" are
                        // inspected, so a subclass of Frame would carry a different name and be
                        // skipped.
                        foreach (var child in MainScreenGrid.Children)
                        {
                            if (child.GetType().Name == "Frame")
                            {
                                Frame frame = (Frame)child;

                                if (frame.ClassId.Equals("ApplyFrame"))
                                {
                                    frame.IsVisible = false;
                                }
                                else if (frame.ClassId.Equals("TreatmentFrame"))
                                {
                                    frame.IsVisible = false;
                                }
                            }
                        }
                        // Together with the flags below, this puts back the main-menu layout:
                        // measurement, dynamic floater and storm drain floater frames hidden, and
                        // profile, tools, layer manager, GPS and compass frames shown.
                        ProfileRefreshStackMargin = new Thickness(0.0, 20.0, 20.0, 0.0);
                        MeasurementValueFrameVisibility = false;
                        ProfileFrameVisibility = true;
                        DynamicFloaterFrameVisibility = false;
                        ToolsFrameVisibility = true;
                        StormDrainFloaterFrameVisibility = false;
                        LayerManagerFrameVisibility = true;
                        GPSFrameVisibility = true;
                        CompassFrameVisibility = true;
                    }
                }
                else
                {
                    BottomMenuType = FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.FieldScouting.ToString();
                }
                // GeometryType becomes None before ClearAllGraphicsOverlay runs. None matches no
                // case in that method's switch, so no draw tool is re-armed from this path.
                GeometryType = FieldSeekerMAUI.Constants.AppConstant.GeomType.None.ToString();
                // Removes the drawn overlays, empties PointArrayList and nulls the shared submit
                // fields described in ClearAllGraphicsOverlay.
                ClearAllGraphicsOverlay();
                if (FieldSeeker.Helpers.FeaturesSubmitModel.FeatureMode != null)
                {
                    FieldSeeker.Helpers.FeaturesSubmitModel.FeatureServiceFeatureTable = null;
                    FieldSeeker.Helpers.FeaturesSubmitModel.FFeatureLayer = null;
                    FieldSeeker.Helpers.FeaturesSubmitModel.FeatureQueryParameters = null;
                    FieldSeeker.Helpers.FeaturesSubmitModel.FeatureAtteributesDictionary = null;
                    FieldSeeker.Helpers.FeaturesSubmitModel.FeatureMode = null;
                    FieldSeeker.Helpers.FeaturesSubmitModel.FeatureImageStreamDictionaryList = null;
                    SketchedGeometry = null;
                }
                // Checking CanExecute first means the cancel only runs when the editor still
                // reports a sketch that can be cancelled.
                if (WebMapView.SketchEditor.CancelCommand.CanExecute(null))
                {
                    WebMapView.SketchEditor.CancelCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it or see its exceptions; the catch at the end
        /// logs each failure and shows its message. The geometry source is chosen by
        /// PloygonFieldScouting: empty means the SketchEditor, anything else means the point-built
        /// field-scouting polygon.
        /// </summary>
        public async void SaveFeatures()
        {
            try
            {
                string MeasurementUnit = string.Empty;
                if (String.IsNullOrEmpty(PloygonFieldScouting))
                {
                    // A CompleteCommand that cannot execute means the sketch has nothing to
                    // complete. The check is skipped for an existing PTA location, which then
                    // proceeds with whatever SketchEditor.Geometry holds. The alert names
                    // selectedNonFieldseekerLayer for NonFieldseeker, else GeometryType itself,
                    // e.g. "Please draw a Polygon".
                    if (!WebMapView.SketchEditor.CompleteCommand.CanExecute(null) && !FieldSeeker.Helpers.AppPreFillData.IsExistingPTALocation)
                    {
                        await Applications.Current.MainPage.DisplayAlert("Info!", "Please draw a " + (GeometryType == "NonFieldseeker" ? selectedNonFieldseekerLayer : GeometryType), "OK");
                        return;
                    }
                    Geometry ObjGeometry = WebMapView.SketchEditor.Geometry;
                    // The area is computed for every geometry type, though only the polygon cases
                    // put it in the dictionary. The helper's value stays as-is for US and is
                    // multiplied by ACRS_TO_HACTARES otherwise, e.g. 2.5 becomes 2.5 ×
                    // ACRS_TO_HACTARES ha.
                    double MeasurementValue = FieldSeekerMAUI.Helpers.Common.GetPolygonAreaByGeom(ObjGeometry);
                    if (AppSetting.MeasureMentType.ToLower().Equals("US".ToLower()))
                    {
                        MeasurementUnit = "Acres";
                    }
                    else
                    {
                        MeasurementUnit = "ha";
                        MeasurementValue = MeasurementValue * AppConstant.ACRS_TO_HACTARES;
                    }
                    // A fresh dictionary is built on each save because Dictionary.Add throws on a
                    // duplicate key, so reusing the last save's dictionary would fail at
                    // "FeaturesType". This dictionary is the whole payload handed to the form
                    // page, and these first three keys are present in every case.
                    this.ObjAttributeValueDictionary = new Dictionary<string, object>();
                    this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                    this.ObjAttributeValueDictionary.Add("FeatureGeometry", ObjGeometry);
                    this.ObjAttributeValueDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());
                    // Cases split by what they measure: point cases send coordinates, line cases a
                    // length, and polygon cases an area. Any string not listed, including
                    // NonFieldseeker, falls to the default case.
                    switch (GeometryType)
                    {
                        case "ServicePoint":
                            // The Latitude key receives the extent center's X and Longitude its Y;
                            // for a point geometry the extent center is the point itself.
                            this.ObjAttributeValueDictionary.Add("Latitude", ObjGeometry.Extent.GetCenter().X);
                            this.ObjAttributeValueDictionary.Add("Longitude", ObjGeometry.Extent.GetCenter().Y);
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.ServiceRequestLocation));
                            break;
                        case "StormDrainPoint":
                            // A new StormDrainInformation is created on every storm drain save,
                            // and its type is copied from StromDrain only when one was chosen.
                            ObjStormDrainInformation = new StormDrainInformation();
                            if (!String.IsNullOrEmpty(StromDrain))
                            {
                                ObjStormDrainInformation.StromDrainType = StromDrain;
                            }
                            this.ObjAttributeValueDictionary.Add("Latitude", ObjGeometry.Extent.GetCenter().X);
                            this.ObjAttributeValueDictionary.Add("Longitude", ObjGeometry.Extent.GetCenter().Y);
                            // SelectedFeatureLayer is looked up in MainMap by the configured layer
                            // name, so the form receives the target layer alongside the
                            // attributes.
                            this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.StormDrain, MainMap));
                            if (!String.IsNullOrEmpty(StromDrain))
                            {
                                this.ObjAttributeValueDictionary.Add(AppSetting.Field.SymbologyLower, StromDrain);
                                // StromDrain is emptied once used, so a later storm drain save
                                // made without a new choice adds no symbology value.
                                StromDrain = string.Empty;
                            }
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.StormDrainLocation));
                            break;
                        case "SampleLocationPoint":
                            this.ObjAttributeValueDictionary.Add("Latitude", ObjGeometry.Extent.GetCenter().X);
                            this.ObjAttributeValueDictionary.Add("Longitude", ObjGeometry.Extent.GetCenter().Y);
                            this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.SampleLocation, MainMap));
                            // The second argument is PushAsync's animated flag, passed explicitly
                            // only here in the sketch branch.
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.SampleLocation), true);
                            break;
                        case "LandingCountPoint":
                            this.ObjAttributeValueDictionary.Add("Latitude", ObjGeometry.Extent.GetCenter().X);
                            this.ObjAttributeValueDictionary.Add("Longitude", ObjGeometry.Extent.GetCenter().Y);
                            this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.LandingCountLocation, MainMap));
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.LandingCountLocation));
                            break;
                        case "TrapLocationPoint":
                            this.ObjAttributeValueDictionary.Add("Latitude", ObjGeometry.Extent.GetCenter().X);
                            this.ObjAttributeValueDictionary.Add("Longitude", ObjGeometry.Extent.GetCenter().Y);
                            this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.TrapLocation, MainMap));
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.TrapLocation));
                            break;
                        case "Point":
                            this.ObjAttributeValueDictionary.Add("Latitude", ObjGeometry.Extent.GetCenter().X);
                            this.ObjAttributeValueDictionary.Add("Longitude", ObjGeometry.Extent.GetCenter().Y);
                            this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.PointLocation, MainMap));
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.PointLocation));
                            break;
                        case "RodentLocationPoint":
                            this.ObjAttributeValueDictionary.Add("Latitude", ObjGeometry.Extent.GetCenter().X);
                            this.ObjAttributeValueDictionary.Add("Longitude", ObjGeometry.Extent.GetCenter().Y);
                            this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.RodentLocation, MainMap));
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.RodentLocation));
                            break;
                        case "Line":
                            // The helper's length is scaled by MILES_TO_FEET for US with unit
                            // "Feet", otherwise by MILES_TO_METER with unit "m". For example, 0.5
                            // becomes 0.5 × MILES_TO_FEET feet.
                            double LineLength = FieldSeekerMAUI.Helpers.Common.GetLineLengthByGeom(ObjGeometry);
                            if (AppSetting.MeasureMentType.ToLower().Equals("US".ToLower()))
                            {
                                LineLength = LineLength * AppConstant.MILES_TO_FEET;
                                MeasurementUnit = "Feet";
                            }
                            else
                            {
                                LineLength = LineLength * AppConstant.MILES_TO_METER;
                                MeasurementUnit = "m";
                            }
                            this.ObjAttributeValueDictionary.Add("LineLength", LineLength);
                            this.ObjAttributeValueDictionary.Add(AppSetting.Field.Unit, MeasurementUnit);
                            this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.LineLocation, MainMap));
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.LineLocation));
                            break;
                        case "Polygon":
                            this.ObjAttributeValueDictionary.Add("PolygonArea", MeasurementValue);
                            this.ObjAttributeValueDictionary.Add(AppSetting.Field.Unit, MeasurementUnit);
                            this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.PolygonLocation, MainMap));
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.PolygonLocation));
                            break;
                        case "PTAPolygon":
                            this.ObjAttributeValueDictionary.Add("PolygonArea", MeasurementValue);
                            this.ObjAttributeValueDictionary.Add(AppSetting.Field.Unit, MeasurementUnit);
                            // Saves reaching this point always send IsPTANearBy as false.
                            this.ObjAttributeValueDictionary.Add("IsPTANearBy", false);
                            this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.ProposedTreatmentArea, MainMap));
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.PTALocation));
                            break;
                        case "ULVPolygon":
                            this.ObjAttributeValueDictionary.Add("PolygonArea", MeasurementValue);
                            this.ObjAttributeValueDictionary.Add(AppSetting.Field.Unit, MeasurementUnit);
                            // ULV and barrier saves open AddSprayLocation and, unlike the
                            // AddNewLocation cases, carry no SelectedFeatureLayer.
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddSprayLocation(this.ObjAttributeValueDictionary, NewLocationType.ULVLocation));
                            break;
                        case "BarrierLine":
                            // Same conversion as the Line case: the length is scaled from the
                            // helper's value into feet for US, or metres otherwise.
                            double BarrierLineLength = FieldSeekerMAUI.Helpers.Common.GetLineLengthByGeom(ObjGeometry);
                            if (AppSetting.MeasureMentType.ToLower().Equals("US".ToLower()))
                            {
                                BarrierLineLength = BarrierLineLength * AppConstant.MILES_TO_FEET;
                                MeasurementUnit = "Feet";
                            }
                            else
                            {
                                BarrierLineLength = BarrierLineLength * AppConstant.MILES_TO_METER;
                                MeasurementUnit = "m";
                            }
                            this.ObjAttributeValueDictionary.Add("LineLength", BarrierLineLength);
                            this.ObjAttributeValueDictionary.Add(AppSetting.Field.Unit, MeasurementUnit);
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddSprayLocation(this.ObjAttributeValueDictionary, NewLocationType.BarrierLocation));
                            break;
                        // Handles every other GeometryType as a non-FieldSeeker layer. The length
                        // is measured inside an inner try whose empty catch discards any failure,
                        // so the form still opens, just without a LineLength key.
                        default:
                            try
                            {
                                double NonFieldseekerLineLength = FieldSeekerMAUI.Helpers.Common.GetLineLengthByGeom(ObjGeometry);
                                if (AppSetting.MeasureMentType.ToLower().Equals("US".ToLower()))
                                {
                                    NonFieldseekerLineLength = NonFieldseekerLineLength * AppConstant.MILES_TO_FEET;
                                    MeasurementUnit = "Feet";
                                }
                                else
                                {
                                    NonFieldseekerLineLength = NonFieldseekerLineLength * AppConstant.MILES_TO_METER;
                                    MeasurementUnit = "m";
                                }
                                this.ObjAttributeValueDictionary.Add("LineLength", NonFieldseekerLineLength);
                            }
                            catch (Exception) { }
                            // The chosen non-FieldSeeker layer travels under the "Layer" key
                            // rather than SelectedFeatureLayer.
                            this.ObjAttributeValueDictionary.Add("Layer", selectedNonFieldseekerLayer);
                            await Applications.Current.MainPage.Navigation.PushAsync(new AddNewNonFieldseekerLocation(this.ObjAttributeValueDictionary, false));
                            break;
                    }
                }
                else
                {
                    // Field-scouting path: with no collected points, only the "Please Draw
                    // Geometry." alert is shown.
                    if (PointArrayList.Count > 0)
                    {
                        // The area of the static GetPolygonGeometry is computed before the
                        // three-point check, so it is also evaluated when only one or two points
                        // exist.
                        double MeasurementValue = FieldSeekerMAUI.Helpers.Common.GetPolygonAreaByGeom(WebmapViewModel.GetPolygonGeometry);
                        // The form takes the area as acres (US) or hectares, as in the sketch branch.
                        if (AppSetting.MeasureMentType.ToLower().Equals("US".ToLower()))
                        {
                            MeasurementUnit = "Acres";
                        }
                        else
                        {
                            MeasurementUnit = "ha";
                            MeasurementValue = MeasurementValue * AppConstant.ACRS_TO_HACTARES;
                        }
                        // Only Polygon and PTAPolygon are handled here; any other GeometryType in
                        // this branch does nothing and shows no alert.
                        if (GeometryType == FieldSeekerMAUI.Constants.AppConstant.GeomType.Polygon.ToString())
                        {
                            // Three points are the minimum for a polygon. For example, with two
                            // points the user gets "Please Draw Polygon." and no form opens.
                            if (PointArrayList.Count >= 3)
                            {
                                this.ObjAttributeValueDictionary = new Dictionary<string, object>();
                                this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                this.ObjAttributeValueDictionary.Add("FeatureGeometry", WebmapViewModel.GetPolygonGeometry);
                                this.ObjAttributeValueDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());
                                this.ObjAttributeValueDictionary.Add("PolygonArea", MeasurementValue);
                                this.ObjAttributeValueDictionary.Add(AppSetting.Field.Unit, MeasurementUnit);
                                this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.PolygonLocation, MainMap));
                                // Pushed with animation turned off through the animated flag.
                                await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.PolygonLocation), false);
                            }
                            else
                            {
                                await Applications.Current.MainPage.DisplayAlert("Info!", "Please Draw Polygon.", "OK");
                            }
                        }
                        else if (GeometryType == FieldSeekerMAUI.Constants.AppConstant.GeomType.PTAPolygon.ToString())
                        {
                            // Same three-point rule as the Polygon branch, for a PTA drawn from
                            // scouting points.
                            if (PointArrayList.Count >= 3)
                            {
                                this.ObjAttributeValueDictionary = new Dictionary<string, object>();
                                this.ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                                this.ObjAttributeValueDictionary.Add("FeatureGeometry", WebmapViewModel.GetPolygonGeometry);
                                this.ObjAttributeValueDictionary.Add("FeaturesMode", FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString());
                                this.ObjAttributeValueDictionary.Add("PolygonArea", MeasurementValue);
                                this.ObjAttributeValueDictionary.Add(AppSetting.Field.Unit, MeasurementUnit);
                                // As in the sketch branch, a PTA built here is sent with
                                // IsPTANearBy false.
                                this.ObjAttributeValueDictionary.Add("IsPTANearBy", false);
                                this.ObjAttributeValueDictionary.Add("SelectedFeatureLayer", FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.ProposedTreatmentArea, MainMap));
                                await Applications.Current.MainPage.Navigation.PushAsync(new AddNewLocation(this.ObjAttributeValueDictionary, NewLocationType.PTALocation));
                            }
                            else
                            {
                                await Applications.Current.MainPage.DisplayAlert("Info!", "Please Draw Polygon.", "OK");
                            }
                        }
                    }
                    else
                    {
                        await Applications.Current.MainPage.DisplayAlert("Info!", "Please Draw Geometry.", "OK");
                    }
                }


            }
            catch (Exception ex)
            {
                // Logs the exception and then shows its message to the user, so a failed save is
                // visible rather than silent.
                Crashes.TrackError(ex);
                FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
            }
        }

        /// <summary>
        /// Static because it works only on static state (WebMapView, PointArrayList, GeometryType,
        /// PloygonFieldScouting), so it can be called without a view model instance. Exceptions are
        /// logged and swallowed, so callers such as ResetGeomDrawTool carry on afterwards.
        /// </summary>
        public static void ClearAllGraphicsOverlay()
        {
            try
            {
                // Nulling these drops any pending submission: its attributes, geometry, image
                // streams, layer and mode.
                FieldSeeker.Helpers.FeaturesSubmitModel.FeatureAtteributesDictionary = null;
                FieldSeeker.Helpers.FeaturesSubmitModel.FeatureGeometry = null;
                FieldSeeker.Helpers.FeaturesSubmitModel.FeatureImageStreamDictionaryList = null;
                FieldSeeker.Helpers.FeaturesSubmitModel.FFeatureLayer = null;
                FieldSeeker.Helpers.FeaturesSubmitModel.FeatureMode = null;
                // Overlay removal runs only when at least one overlay exists, and PointArrayList
                // is also cleared only in that case.
                if (WebmapViewModel.WebMapView.GraphicsOverlays.ToArray().Length > 0)
                {
				    // To Remove Graphics Overlay for Multiple Points
                    if (!String.IsNullOrEmpty(AppSetting.FieldScoutingType))
                    {
                        if (PointArrayList.Count > 0)
                        {
                            // Removes from the end, one overlay per collected point, starting at
                            // the last index. Example: 5 overlays and 3 points remove indices 4, 3
                            // and 2, leaving overlays 0 and 1. This relies on the point overlays
                            // being the most recently added.
                            int i = WebmapViewModel.WebMapView.GraphicsOverlays.Count - 1;
                            for (int j = PointArrayList.Count; j > 0; j--)
                            {
                                WebmapViewModel.WebMapView.GraphicsOverlays.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                    else
                    {
                        // Outside field scouting, every overlay on the view is removed.
                        WebmapViewModel.WebMapView.GraphicsOverlays.Clear();
                    }

                    PointArrayList.Clear();                  
                }
                // The draw tool is re-armed only when a sketch could be cancelled, so an idle
                // editor is left untouched.
                if (WebmapViewModel.WebMapView.SketchEditor.CancelCommand.CanExecute(null))
                {
                    WebmapViewModel.WebMapView.SketchEditor.CancelCommand.Execute(null);

				    // To enable Draw tool Bar for the selected geometry.
                    if (WebmapViewModel.GeometryType != null && String.IsNullOrEmpty(WebmapViewModel.PloygonFieldScouting))
                    {
                        // Arguments map to tools: 0 for point, 1 for line and 2 for polygon.
                        // StormDrainUpdate is also treated as a point, and values not listed
                        // re-arm nothing.
                        switch (WebmapViewModel.GeometryType)
                        {
                            case "Point":
                            case "TrapLocationPoint":
                            case "LandingCountPoint":
                            case "SampleLocationPoint":
                            case "StormDrainPoint":
                            case "ServicePoint":
                            case "StormDrainUpdate":
                                {
                                    DrawButtonClick(0);
                                    break;
                                }
                            case "Line":
                            case "BarrierLine":
                                {
                                    DrawButtonClick(1);
                                    break;
                                }
                            case "PTAPolygon":
                            case "ULVPolygon":
                            case "Polygon":
                                {
                                    DrawButtonClick(2);
                                    break;
                                }
                            case "NonFieldseeker":
                                {
                                    // For a non-FieldSeeker layer, the tool follows that layer's
                                    // geometry type; any type other than point, polyline or
                                    // polygon re-arms nothing.
                                    if (WebmapViewModel.nonFieldseekerGeomType == Esri.ArcGISRuntime.Geometry.GeometryType.Point)
                                    {
                                        DrawButtonClick(0);
                                    }
                                    else if (WebmapViewModel.nonFieldseekerGeomType == Esri.ArcGISRuntime.Geometry.GeometryType.Polyline)
                                    {
                                        DrawButtonClick(1);
                                    }
                                    else if (WebmapViewModel.nonFieldseekerGeomType == Esri.ArcGISRuntime.Geometry.GeometryType.Polygon)
                                    {
                                        DrawButtonClick(2);
                                    }
                                    break;
                                }
						}
					}
				}
            }
            catch (Exception ex)
            {
                // Failures here are only logged, so the caller continues even if some overlays or
                // shared fields were not cleared.
                Crashes.TrackError(ex);
            }
        }
    }
}
