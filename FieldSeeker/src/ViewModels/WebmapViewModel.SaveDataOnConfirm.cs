/*
 * Handles the map screen's confirm action. It takes the geometry the user drew, either from the
 * sketch editor or from the collected PointArrayList, and then does one of three things: opens the
 * treatment site-visit page, creates a new feature, or moves an existing one. New features go to
 * the local geodatabase through Common.InsertFeatureData when AppSetting.IsOffline is set;
 * otherwise they go to a ServiceFeatureTable with attachments and ApplyEditsAsync. Treatment
 * records also write a secondary barrier or ULV record through Common.AddBarrierOrULVData. All of
 * this is driven by the shared FeaturesSubmitModel and AppPreFillData, which earlier screens fill
 * before this runs; on the way out the method resets the draw tool, the frame visibilities and
 * IsBusy.
 */
using FieldSeeker.Models;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Views.Profile;
using FieldSeeker.Views.RecordActvity;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Models;
using FieldSeekerMAUI.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.ServiceRequestManager;
using Rectangle = Microsoft.Maui.Controls.Shapes.Rectangle;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Storage;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Plugin.Firebase.CloudMessaging;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Polygon = Esri.ArcGISRuntime.Geometry.Polygon;
using Geometry = Esri.ArcGISRuntime.Geometry.Geometry;
using Microsoft.Maui.Controls.Compatibility;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Portal;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Symbology;
using ApplicationLoader = Microsoft.Maui.Controls.Application;
using System.Net;
using FieldSeekerMAUI;
using CommunityToolkit.Maui.Core.Primitives;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui;
using Microsoft.Extensions.Logging;
using AppConstant = FieldSeekerMAUI.Constants.AppConstant;
using Microsoft.Maui.Graphics;

namespace FieldSeeker.ViewModels
{
    public partial class WebmapViewModel : BaseViewModel
    {
        /// <summary>
        /// Save All Info Data on Confirm Button 
        /// </summary>
        public async Task SaveDataOnConfirm()
        {
            // Every failure below, including exceptions from Esri calls, casts and First() on an
            // empty sequence, lands in the catch at the end. That catch records the error and
            // shows two alerts, so the caller never sees an exception from this method.
            try
            {
                // IsBusy is set first so the busy indicator covers the alerts and awaits below.
                // Every early return and every branch end clears it again by hand, so a new early
                // exit also has to reset it.
                IsBusy = true;
                // SketchedGeometry is the shape the new or moved feature is saved with. It stays
                // null when the existing-PTA path is taken or when PointArrayList is empty. Later
                // code that reads it, such as the Extent call for treatments or the zone lookups
                // for moves, relies on one of the drawing paths having filled it.
                Geometry SketchedGeometry = null; // create geometry to store the sketched geometry
                // FeatureGeom is only filled for the Treatment layer. It holds the full drawn
                // shape, which goes into the secondary barrier or ULV record, while the treatment
                // feature itself is saved at a single point.
                Geometry FeatureGeom = null; // create geometry to store the sketched geometry
                // IsPoint starts true, so any geometry type other than Polygon or PTAPolygon is
                // treated as a single point, namely the last collected point.
                bool IsPoint = true;
                //block to create geometry  
                if (!AppPreFillData.IsExistingPTALocation)
                {
                    if (string.IsNullOrEmpty(PloygonFieldScouting))
                    {
                        // CompleteCommand.CanExecute returns false while the sketch editor has no
                        // geometry it could complete. In that case the user is asked to draw the
                        // current GeometryType, and nothing is saved.
                        if (WebMapView.SketchEditor.CompleteCommand.CanExecute(null) == false)
                        {
                            await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Please draw a " + GeometryType, "OK");
                            IsBusy = false;
                            return;
                        }
                        SketchedGeometry = WebMapView.SketchEditor.Geometry;
                    }
                    else
                    {
                        // With an empty PointArrayList, neither branch runs and SketchedGeometry
                        // stays null, so the later steps that need a geometry will fail into the
                        // outer catch.
                        if (PointArrayList.Count > 0)
                        {
                            if (GeometryType == AppConstant.GeomType.Polygon.ToString() || GeometryType == AppConstant.GeomType.PTAPolygon.ToString())
                            {
                                // A polygon needs at least three vertices. For example, two tapped
                                // points make PointArrayList.Count 2, which triggers this alert
                                // and returns without saving.
                                if (PointArrayList.Count < 3)
                                {
                                    await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Please Draw Polygon.", "OK");
                                    IsBusy = false;
                                    return;
                                }
                            }
                            if (GeometryType == AppConstant.GeomType.Polygon.ToString() || GeometryType == AppConstant.GeomType.PTAPolygon.ToString())
                            {
                                // For polygon types the shape is taken from GetPolygonGeometry,
                                // which is built from the collected points. IsPoint is cleared so
                                // the point assignment below does not overwrite it.
                                SketchedGeometry = GetPolygonGeometry;
                                IsPoint = false;
                            }
                            if (IsPoint)
                            {
                                // For point-like types only the most recent entry is used. For
                                // example, after three taps at A, B and C, the feature is saved at
                                // C.
                                SketchedGeometry = PointArrayList.ElementAt(PointArrayList.Count - 1);
                            }
                        }
                    }
                }
                // The treatment-drawing flow does not save anything here. It packs the sketch into
                // a new ObjAttributeValueDictionary and hands it to the SiteVisitTreatment page,
                // returning before the save logic below.
                if(IsTreatment)
                {
                    // The drawing check is skipped for an existing PTA location, because that flow
                    // reuses geometry chosen earlier instead of a new sketch. For NonFieldseeker
                    // drawings, the alert names selectedNonFieldseekerLayer rather than the
                    // generic type string.
                    if (WebMapView.SketchEditor.CompleteCommand.CanExecute(null) == false && !AppPreFillData.IsExistingPTALocation)
                    {
                        await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Please draw a " + (GeometryType == "NonFieldseeker" ? selectedNonFieldseekerLayer : GeometryType), "OK");
                        IsBusy = false;
                        return;
                    }
                    // IsTreatment is cleared before the page is pushed. This way, the next confirm
                    // on this view model goes through the normal save path instead of reopening
                    // the treatment page.
                    IsTreatment = false;
                    string unit = string.Empty;
                    // The geometry is read straight from the sketch editor, even if the point-list
                    // path above filled SketchedGeometry. This is also the geometry used when
                    // IsExistingPTALocation skipped the drawing check.
                    Geometry geom = WebMapView.SketchEditor.Geometry; // create geometry to store the sketched geometry 
                    // The value from Common.GetPolygonAreaByGeom is used as acres without
                    // conversion in the US branch. For metric settings it is multiplied by
                    // AppConstant.ACRS_TO_HACTARES and labelled "ha".
                    double PolygonArea = Common.GetPolygonAreaByGeom(geom);
                    // MeasureMentType is compared without regard to case, so "us", "US" and "Us"
                    // all select acres. Any other value, including an empty string, selects
                    // hectares, and a null value throws on ToLower.
                    if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                    {
                        unit = "Acres";
                    }
                    else
                    {
                        unit = "ha";
                        PolygonArea = PolygonArea * AppConstant.ACRS_TO_HACTARES;
                    }

                    // A fresh dictionary is created on each treatment confirm, so no keys from a
                    // previous treatment or feature carry over to the SiteVisitTreatment page.
                    ObjAttributeValueDictionary = new Dictionary<string, object>();
                    ObjAttributeValueDictionary.Add("FeaturesType", GeometryType);
                    ObjAttributeValueDictionary.Add("FeatureGeometry", geom);
                    ObjAttributeValueDictionary.Add("FeaturesMode", AppConstant.FeaturesMode.Create.ToString());
                    if (ObjAttributeValueDictionary.ContainsKey("PageTitle"))
                    {
                        ObjAttributeValueDictionary["PageTitle"] = "Treatment";
                    }
                    else
                    {
                        ObjAttributeValueDictionary.Add("PageTitle", "Treatment");
                    }
                    if (ObjAttributeValueDictionary.ContainsKey("InfoTitle"))
                    {
                        ObjAttributeValueDictionary["InfoTitle"] = "Treatment";
                    }
                    else
                    {
                        ObjAttributeValueDictionary.Add("InfoTitle", "Treatment");
                    }
                    ObjAttributeValueDictionary.Add("PolygonArea", PolygonArea);
                    // The unit is stored under the key named by AppSetting.Field.Unit. It matches
                    // the PolygonArea value above: "Acres" when the area was left unconverted,
                    // "ha" after the hectare conversion.
                    ObjAttributeValueDictionary.Add(AppSetting.Field.Unit, unit);
                    ObjAttributeValueDictionary.Add("IsTreatmentDraw", true);
                    // The target layer is looked up by the TreatmentArea layer name in MainMap.
                    // The page receives the layer object itself, not just its name.
                    ObjAttributeValueDictionary.Add("SelectedFeatureLayer", Common.GetFeatureLayerByName(AppSetting.Layers.TreatmentArea, MainMap));
                    // Only a "Yes" answer stores the drawn shape as the secondary treatment
                    // polygon. A "No" answer leaves any earlier
                    // SecondaryFeatureAtteributesDictionary as it was, and the page is opened
                    // either way.
                    if (await ApplicationLoader.Current.MainPage.DisplayAlert("Do you want to save treat polygon?", null, "Yes", "No"))
                    {
                        FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary = new Dictionary<string, object>
                        {
                            { "TreatmentPolygon",true},
                            { "FeatureGeometry",ObjAttributeValueDictionary["FeatureGeometry"]},
                        };
                    }
                    // The draw tool is reset before navigating, so the sketch is cleared while the
                    // treatment page is shown.
                    ResetGeomDrawTool();
                    await ApplicationLoader.Current.MainPage.Navigation.PushAsync(new SiteVisitTreatment(ObjAttributeValueDictionary, true));
                    IsBusy = false;
                    return;
                }
                else
                {
                    // Reusing an existing PTA location always counts as creating a new feature,
                    // whatever mode an earlier screen left in FeaturesSubmitModel.
                    if (AppPreFillData.IsExistingPTALocation)
                    {
                        FeaturesSubmitModel.FeatureMode = AppConstant.FeaturesMode.Create.ToString();
                    }
                    // The attribute form must have been filled, which is the only way
                    // FeatureAtteributesDictionary becomes non-null. FilledAttributes records the
                    // outcome for the bindings of this view model.
                    if (FeaturesSubmitModel.FeatureAtteributesDictionary == null)
                    {
                        FilledAttributes = false;
                        await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Please fill all attributes", "OK");
                        IsBusy = false;
                        return;
                    }
                    else
                    {
                        FilledAttributes = true;
                    }
                    // The service table and layer name come from the attribute form that filled
                    // FeaturesSubmitModel. The service table is only used in the online create
                    // path, and the layer name decides treatment handling and activity logging.
                    ServiceFeatureTable ObjServiceFeatureTable = FeaturesSubmitModel.FeatureServiceFeatureTable;
                    string LayreName = FeaturesSubmitModel.LayerName;
                    // A treatment record is split in two. The treatment feature itself is stored
                    // at a single point, and the full drawn shape is kept in FeatureGeom for the
                    // secondary layer record.
                    if (LayreName == AppSetting.Layers.Treatment)
                    {
                        if (string.IsNullOrEmpty(PloygonFieldScouting))
                        {
                            // On the sketch path the full shape comes from the sketch editor. On
                            // the point-list path it comes from the geometry an earlier step
                            // placed in FeaturesSubmitModel.FeatureGeometry.
                            FeatureGeom = WebMapView.SketchEditor.Geometry; // create geometry to store the sketched geometry
                        }
                        else
                        {
                            FeatureGeom = FeaturesSubmitModel.FeatureGeometry;
                        }
                        // FeatureGeometry is cleared here and only set back for existing PTA
                        // locations. As a result, the create calls below, which read it only when
                        // IsExistingPTALocation is set, use the full shape in that case and the
                        // centre point otherwise.
                        FeaturesSubmitModel.FeatureGeometry = null;
                        if (!AppPreFillData.IsExistingPTALocation)
                        {
                            // The treatment point is the centre of the drawn shape's bounding box.
                            // For example, a shape spanning x 0 to 10 and y 0 to 4 is saved at (5,
                            // 2). SketchedGeometry must be non-null here.
                            SketchedGeometry = SketchedGeometry.Extent.GetCenter();
                        }
                        else
                        {
                            FeaturesSubmitModel.FeatureGeometry = FeatureGeom;
                        }
                    }
                    // SecondaryLayerName names the layer that receives the barrier or ULV
                    // companion record. It is also used to pick the activity log type and the
                    // layer to show.
                    string SecondaryLayer = FeaturesSubmitModel.SecondaryLayerName;

                    if (FeaturesSubmitModel.FeatureAtteributesDictionary != null)
                    {
                        PloygonFieldScouting = string.Empty;
                        // Only "Create" and "MoveTo" do any work. "Information" and any other mode
                        // do nothing and drop through to the draw-tool reset at the end.
                        switch (FeaturesSubmitModel.FeatureMode)
                        {
                            case "Information":
                                break;
                            case "Create":
                                // The time is rebuilt from its date and time-of-day parts and then
                                // round-tripped through the current culture's general string
                                // format. That round trip drops fractions of a second.
                                // ToUniversalTime then treats the parsed value as local time. For
                                // example, 14:05:33.812 local at UTC+2 becomes 12:05:33 UTC.
                                DateTime currentTime = DateTime.Now;
                                DateTime newDateTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day);
                                newDateTime = newDateTime.Add(currentTime.TimeOfDay);
                                DateTime dtAsString = Convert.ToDateTime(newDateTime.ToString());
                                dtAsString = dtAsString.ToUniversalTime();

                                // CreateDate and CreatedBy are filled in when the key is missing
                                // or holds null. A value the form already set is kept.
                                if (!FeaturesSubmitModel.FeatureAtteributesDictionary.ContainsKey(AppSetting.Field.CreateDate))
                                {
                                    FeaturesSubmitModel.FeatureAtteributesDictionary.Add(AppSetting.Field.CreateDate, dtAsString);
                                }
                                else
                                {
                                    if (FeaturesSubmitModel.FeatureAtteributesDictionary[AppSetting.Field.CreateDate] == null)
                                    {
                                        FeaturesSubmitModel.FeatureAtteributesDictionary[AppSetting.Field.CreateDate] = dtAsString;
                                    }
                                }
                                if (!FeaturesSubmitModel.FeatureAtteributesDictionary.ContainsKey(AppSetting.Field.CreatedByInUpperCase))
                                {
                                    FeaturesSubmitModel.FeatureAtteributesDictionary.Add(AppSetting.Field.CreatedByInUpperCase, LoggedUser.UserName);
                                }
                                else
                                {
                                    if (FeaturesSubmitModel.FeatureAtteributesDictionary[AppSetting.Field.CreatedByInUpperCase] == null)
                                    {
                                        FeaturesSubmitModel.FeatureAtteributesDictionary[AppSetting.Field.CreatedByInUpperCase] = LoggedUser.UserName;
                                    }
                                }
                                // Zone is only added when the key is missing. A key that is
                                // present but null is left as it is.
                                if (!FeaturesSubmitModel.FeatureAtteributesDictionary.ContainsKey(AppSetting.Field.Zone))
                                {
                                    FeaturesSubmitModel.FeatureAtteributesDictionary.Add(AppSetting.Field.Zone, AppSetting.ZoneArea);
                                }
                                bool IsInsert;
                                if (AppSetting.IsOffline)
                                {
                                    // For an existing PTA location the full geometry from
                                    // FeaturesSubmitModel is inserted; otherwise SketchedGeometry
                                    // is used, which for treatments is the centre point computed
                                    // above. Attachments are passed as both the stream list and
                                    // the file map.
                                    IsInsert = await Common.InsertFeatureData(FeaturesSubmitModel.FeatureAtteributesDictionary, AppPreFillData.IsExistingPTALocation ? FeaturesSubmitModel.FeatureGeometry : SketchedGeometry, LayreName, FeaturesSubmitModel.FeatureImageStreamDictionaryList, FeaturesSubmitModel.FeatureImageStream);
                                    if (IsInsert)
                                    {
                                        // After a successful offline insert, the layer that
                                        // received the feature is made visible. Non-treatment
                                        // layers are matched by a case-insensitive check that
                                        // LayreName contains the layer's name. For example, a
                                        // layer named "Trap" matches "TrapLocation". First()
                                        // throws if nothing matches.
                                        if (LayreName != AppSetting.Layers.Treatment)
                                        {
                                            MainMap.OperationalLayers.ToArray().Where(x => LayreName.ToLower().Contains(x.Name.ToLower())).First().IsVisible = true;
                                        }
                                        else
                                        {
                                            foreach (Esri.ArcGISRuntime.Mapping.Layer layer in MainMap.OperationalLayers)
                                            {
                                                // Treatment records become visible on the secondary
                                                // layer, matched by the geodatabase table name. The
                                                // casts assume every operational layer checked
                                                // before the match is a FeatureLayer over a
                                                // GeodatabaseFeatureTable; any other layer type
                                                // throws an InvalidCastException into the outer
                                                // catch.
                                                if ((((GeodatabaseFeatureTable)((FeatureLayer)layer).FeatureTable)).TableName.ToLower() == SecondaryLayer.ToLower())
                                                {
                                                    layer.IsVisible = true;
                                                    break;
                                                }
                                            }
                                        }
                                        // Each location layer maps to its own activity log type. A
                                        // treatment is logged as ULV for ULV route or
                                        // treatment-area secondaries, and as BARRIER for barrier
                                        // route, barrier spray or treatment-line secondaries. A
                                        // layer not in this chain is not logged.
                                        if (LayreName == AppSetting.Layers.PointLocation)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.POINT);
                                        }
                                        else if (LayreName == AppSetting.Layers.LineLocation)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.LINE);
                                        }
                                        else if (LayreName == AppSetting.Layers.PolygonLocation)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.POLYGON);
                                        }
                                        else if (LayreName == AppSetting.Layers.TrapLocation)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.TRAPLOCATION);
                                        }
                                        else if (LayreName == AppSetting.Layers.LandingCountLocation)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.LCLOCATION);
                                        }
                                        else if (LayreName == AppSetting.Layers.SampleLocation)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.SAMPLELOCATION);
                                        }
                                        else if (LayreName == AppSetting.Layers.StormDrain)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.SD);
                                        }
                                        else if (LayreName == AppSetting.Layers.ServiceRequest)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.CREATESR);

                                        }
                                        else if (LayreName == AppSetting.Layers.BarrierSpray)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.BARRIER);
                                        }
                                        else if (LayreName == AppSetting.Layers.ULVSprayRoute)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.ULV);
                                        }

                                        else if (LayreName == AppSetting.Layers.ProposedTreatmentArea)
                                        {
                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.PTA);
                                        }
                                        else if (LayreName == AppSetting.Layers.Treatment)
                                        {
                                            if (SecondaryLayer == AppSetting.Layers.ULVSprayRoute ||
                                                SecondaryLayer == AppSetting.Layers.TreatmentArea)
                                            {
                                                await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.ULV);

                                            }
                                            else if (SecondaryLayer == AppSetting.Layers.BarrierSprayRoute ||
                                                SecondaryLayer == AppSetting.Layers.BarrierSpray || SecondaryLayer == AppSetting.Layers.TreatmentLine)
                                            {
                                                await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.BARRIER);
                                            }
                                        }
                                    }
                                    // For non-treatment layers, a successful insert finishes the
                                    // save. For treatment layers, the companion barrier or ULV
                                    // record is written next, and the success message depends on
                                    // that second write.
                                    if (IsInsert && LayreName != AppSetting.Layers.Treatment)
                                    {
                                        if (GeometryType == AppConstant.GeomType.ServicePoint.ToString())
                                        {
                                            await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                        }
                                        else
                                        {
                                            await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                        }
                                        IsBusy = false;
                                    }
                                    else if (IsInsert && LayreName == AppSetting.Layers.Treatment)
                                    {
                                        Dictionary<string, object> secondaryValudDict = FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary;
                                        secondaryValudDict.Add(AppSetting.Field.FeatureGeomKey, FeatureGeom);
                                        secondaryValudDict.Add(AppSetting.Field.TreatId, new Guid(AppSetting.GlobalID));
                                        secondaryValudDict.Add("SecondaryLayer", SecondaryLayer);

                                        // Common.AddBarrierOrULVData receives both attribute sets
                                        // and the secondary layer name. Its boolean result alone
                                        // decides which message the user sees.
                                        bool dataSaveStatus = await Common.AddBarrierOrULVData(FeaturesSubmitModel.FeatureAtteributesDictionary, secondaryValudDict, SecondaryLayer);
                                        if (dataSaveStatus)
                                        {
                                            await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                            IsBusy = false;
                                        }
                                        else
                                        {
                                            await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                            IsBusy = false;
                                        }
                                    }
                                    else
                                    {
                                        await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                        IsBusy = false;
                                    }
                                    
                                    // These settings put the main-map controls back after an
                                    // offline create, whatever the outcome. The loop then hides
                                    // every direct Frame child of MainScreenGrid whose ClassId is
                                    // "ApplyFrame". The type-name check matches only the exact
                                    // Frame type.
                                    ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                                    MeasurementValueFrameVisibility = false;
                                    ProfileFrameVisibility = true;
                                    DynamicFloaterFrameVisibility = false;
                                    ToolsFrameVisibility = true;
                                    LayerManagerFrameVisibility = true;
                                    StormDrainFloaterFrameVisibility = false;
                                    GPSFrameVisibility = true;
                                    CompassFrameVisibility = true;
                                    ControlFrameVisibility = false;
                                    PTAFrameVisibility = true;
                                    SubmitFrameVisibility = false;
                                    foreach (IView parentViewElement in MainScreenGrid.Children)
                                    {
                                        if (parentViewElement.GetType().Name == "Frame")
                                        {
                                            Frame childFrame = (Frame)parentViewElement;
                                            if (childFrame.ClassId.Equals("ApplyFrame"))
                                            {
                                                childFrame.IsVisible = false;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (ObjServiceFeatureTable != null)
                                    {
                                        IsBusy = true;
                                        // The table is loaded on demand. If loading does not reach
                                        // Loaded, the create block is skipped without an alert,
                                        // and only IsBusy is reset.
                                        if (ObjServiceFeatureTable.LoadStatus != Esri.ArcGISRuntime.LoadStatus.Loaded)
                                        {
                                            await ObjServiceFeatureTable.LoadAsync();
                                        }
                                        if (ObjServiceFeatureTable.LoadStatus == Esri.ArcGISRuntime.LoadStatus.Loaded)
                                        {
                                            //block to crate Feature 'Feature'
                                            Feature AGSFeature = ObjServiceFeatureTable.CreateFeature(FeaturesSubmitModel.FeatureAtteributesDictionary, AppPreFillData.IsExistingPTALocation ? FeaturesSubmitModel.FeatureGeometry : SketchedGeometry);
                                            // Attachments and ApplyEditsAsync need an
                                            // ArcGISFeature. The as-cast yields null for any other
                                            // feature type, and the next call on it would throw
                                            // into the outer catch.
                                            ArcGISFeature AGSFeatures = AGSFeature as ArcGISFeature;
                                            if (FeaturesSubmitModel.FeatureImageStream != null)
                                            {
                                                foreach (var item in FeaturesSubmitModel.FeatureImageStream)
                                                {
                                                    // Each attachment name is the table name plus the
                                                    // entry's key with colons removed. For example,
                                                    // table "Trap" and key "PDF 10:15" give "Trap-PDF
                                                    // 1015".
                                                    string fileName = ObjServiceFeatureTable.TableName + "-" + item.Key.ToString().Replace(":", "");
                                                    string[] FileNameUrl = item.Value.Split(".");
                                                    // With an enterprise login, the extension is taken
                                                    // from the text after the last dot in item.Value, so
                                                    // "report.pdf" adds ".pdf". A value without a dot
                                                    // appends the whole value after the dot.
                                                    if (AppSetting.EnterPriseLogin)
                                                    {
                                                        int LstIndex = FileNameUrl.Length - 1;
                                                        fileName = fileName + "." + FileNameUrl[LstIndex];
                                                    }
                                                    string fileUri = item.Value;
                                                    string attachmentContentType = string.Empty;
                                                    // The content type is chosen by substrings of the
                                                    // key, and checked in this order: PDF, then document
                                                    // types, then spreadsheets, then video. Anything
                                                    // else is sent as a PNG image. A key containing
                                                    // "DOCX" is already caught by the "DOC" test, and
                                                    // "TXT" is labelled as msword.
                                                    if (item.Key.Contains("PDF"))
                                                    {
                                                        attachmentContentType = "application/PDF";
                                                    }
                                                    else if (item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") ||
                                                        item.Key.Contains("TXT"))
                                                    {
                                                        attachmentContentType = "application/msword";
                                                    }
                                                    else if (item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV"))
                                                    {
                                                        attachmentContentType = "application/vnd.ms-excel";
                                                    }
                                                    else if (item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                                                    {
                                                        attachmentContentType = "video/mp4";
                                                    }
                                                    else
                                                    {
                                                        attachmentContentType = "image/PNG";
                                                    }

                                                    // The uploaded bytes come from the stream stored
                                                    // under the same key in
                                                    // FeatureImageStreamDictionaryList. item.Value only
                                                    // supplies the extension.
                                                    var itemobj = FeaturesSubmitModel.FeatureImageStreamDictionaryList.Where(x => x.Key == item.Key).FirstOrDefault();
                                                    System.IO.MemoryStream memoryStream = itemobj.Value;
                                                    byte[] data = memoryStream.ToArray();
                                                    // Attachments are added to the feature before it is
                                                    // added to the table, so they are sent together with
                                                    // it by the ApplyEditsAsync below.
                                                    Esri.ArcGISRuntime.Data.Attachment AGSattachment = await AGSFeatures.AddAttachmentAsync(fileName, attachmentContentType, data);
                                                }
                                            }

                                            // AddFeatureAsync only stages the feature in the
                                            // service table's local edits. Nothing reaches the
                                            // service until ApplyEditsAsync runs.
                                            await (ObjServiceFeatureTable.AddFeatureAsync(AGSFeatures));
                                            IReadOnlyList<Esri.ArcGISRuntime.Data.EditResult> EditResult = null;
                                            try
                                            {
                                                //block to 'Edit Result' apply edits
                                                EditResult = await ObjServiceFeatureTable.ApplyEditsAsync();
                                            }
                                            catch (Exception ex)
                                            {
                                                Console.WriteLine(ex);
                                                // If applying fails, the staged feature is deleted
                                                // from the table. Without this, it would stay
                                                // pending and be sent again by the next
                                                // ApplyEditsAsync on the same table, and the method
                                                // returns after the alert.
                                                await ObjServiceFeatureTable.DeleteFeatureAsync(AGSFeatures);
                                                await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                                IsBusy = false;
                                                return;
                                            }
                                            // Each result is handled on its own, so each
                                            // successful result repeats the secondary write, layer
                                            // visibility, activity log, message and UI reset. An
                                            // empty result list shows no message at all.
                                            foreach (Esri.ArcGISRuntime.Data.EditResult edit in EditResult)
                                            {
                                                // A result counts as failed when it reports
                                                // CompletedWithErrors or carries an Error. A failed
                                                // result gets an alert but does not stop the loop.
                                                if (edit.CompletedWithErrors || edit.Error != null)
                                                {
                                                    await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                                    IsBusy = false;
                                                }
                                                else
                                                {
                                                    IsInsert = true;
                                                    if (LayreName != null)
                                                    {
                                                        if (LayreName == AppSetting.Layers.Treatment)
                                                        {
                                                            Dictionary<string, object> secondaryValudDict = FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary;
                                                            secondaryValudDict.Add(AppSetting.Field.FeatureGeomKey, FeatureGeom);
                                                            // Online treatments link their secondary record
                                                            // through the GlobalId the service returned for this
                                                            // edit. The offline branch instead reads
                                                            // AppSetting.GlobalID.
                                                            secondaryValudDict.Add(AppSetting.Field.TreatId, new Guid(edit.GlobalId));
                                                            IsInsert = await Common.AddBarrierOrULVData(FeaturesSubmitModel.FeatureAtteributesDictionary, secondaryValudDict, SecondaryLayer);
                                                        }
                                                    }
                                                    // LayreName is replaced by the service table's own
                                                    // name. The visibility lookup and the activity-log
                                                    // chain below therefore compare against the table
                                                    // name, not the layer name chosen on the form.
                                                    LayreName = FeaturesSubmitModel.FeatureServiceFeatureTable.TableName;
                                                    if (LayreName != AppSetting.Layers.Treatment)
                                                    {
                                                        try
                                                        {
                                                            // This lookup needs an exact, case- and
                                                            // space-insensitive name match. It is wrapped
                                                            // because First() throws when no layer matches; in
                                                            // that case the error is sent to Crashes and the
                                                            // save still completes. The treatment lookup below
                                                            // is not wrapped, so a missing match there goes to
                                                            // the outer catch.
                                                            MainMap.OperationalLayers.ToArray().Where(x => LayreName.Trim().ToLower().Equals(x.Name.Trim().ToLower())).First().IsVisible = true;
                                                        }
                                                        catch (Exception secondaryex)
                                                        {
                                                            Crashes.TrackError(secondaryex);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Treatment records show the first layer whose name
                                                        // is contained, ignoring case, in the secondary
                                                        // layer name. Here the containment runs the other
                                                        // way from the non-treatment check above.
                                                        MainMap.OperationalLayers.ToArray().Where(x => SecondaryLayer.ToLower().Contains(x.Name.ToLower())).First().IsVisible = true;
                                                    }

                                                    if (LayreName == AppSetting.Layers.PointLocation)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.POINT);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.LineLocation)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.LINE);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.PolygonLocation)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.POLYGON);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.TrapLocation)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.TRAPLOCATION);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.LandingCountLocation)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.LCLOCATION);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.SampleLocation)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.SAMPLELOCATION);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.StormDrain)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.SD);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.ServiceRequest)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.CREATESR);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.BarrierSpray)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.BARRIER);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.ULVSprayRoute)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.ULV);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.ProposedTreatmentArea)
                                                    {
                                                        await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.PTA);
                                                    }
                                                    else if (LayreName == AppSetting.Layers.Treatment)
                                                    {
                                                        if (SecondaryLayer == AppSetting.Layers.ULVSprayRoute ||
                                                            SecondaryLayer == AppSetting.Layers.TreatmentArea)
                                                        {
                                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.ULV);
                                                        }
                                                        else if (SecondaryLayer == AppSetting.Layers.BarrierSprayRoute ||
                                                            SecondaryLayer == AppSetting.Layers.BarrierSpray || SecondaryLayer == AppSetting.Layers.TreatmentLine)
                                                        {
                                                            await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.BARRIER);
                                                        }
                                                    }


                                                    if (IsInsert)
                                                    { 
                                                        await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                                    }

                                                    // After a storm drain point, the storm drain floater
                                                    // is shown with most other controls hidden. When the
                                                    // bottom menu is the main menu, the second block
                                                    // overrides this with the main-map layout, in which
                                                    // the PTA frame stays hidden.
                                                    if (GeometryType == AppConstant.GeomType.StormDrainPoint.ToString())
                                                    {
                                                        ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                                                        MeasurementValueFrameVisibility = false;
                                                        ProfileFrameVisibility = false;
                                                        DynamicFloaterFrameVisibility = false;
                                                        ToolsFrameVisibility = false;
                                                        LayerManagerFrameVisibility = false;
                                                        StormDrainFloaterFrameVisibility = true;
                                                        GPSFrameVisibility = true;
                                                        CompassFrameVisibility = false;
                                                        ControlFrameVisibility = false;
                                                        PTAFrameVisibility = false;
                                                        SubmitFrameVisibility = false;
                                                        if (BottomMenuType == AppConstant.BottomMenuType.MainMenu.ToString())
                                                        {
                                                            ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                                                            MeasurementValueFrameVisibility = false;
                                                            ProfileFrameVisibility = true;
                                                            DynamicFloaterFrameVisibility = false;
                                                            ToolsFrameVisibility = true;
                                                            LayerManagerFrameVisibility = true;
                                                            StormDrainFloaterFrameVisibility = false;
                                                            GPSFrameVisibility = true;
                                                            CompassFrameVisibility = true;
                                                            ControlFrameVisibility = false;
                                                            PTAFrameVisibility = false;
                                                            SubmitFrameVisibility = false;
                                                        }
                                                        foreach (IView parentViewElement in MainScreenGrid.Children)
                                                        {
                                                            if (parentViewElement.GetType().Name == "Frame")
                                                            {
                                                                Frame childFrame = (Frame)parentViewElement;
                                                                if (childFrame.ClassId.Equals("ApplyFrame"))
                                                                {
                                                                    childFrame.IsVisible = false;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Every other geometry type returns to the main-map
                                                        // layout with the PTA frame visible. The
                                                        // "ApplyFrame" overlays are hidden as in the other
                                                        // branches.
                                                        ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                                                        MeasurementValueFrameVisibility = false;
                                                        ProfileFrameVisibility = true;
                                                        DynamicFloaterFrameVisibility = false;
                                                        ToolsFrameVisibility = true;
                                                        LayerManagerFrameVisibility = true;
                                                        StormDrainFloaterFrameVisibility = false;
                                                        GPSFrameVisibility = true;
                                                        CompassFrameVisibility = true;
                                                        ControlFrameVisibility = false;
                                                        PTAFrameVisibility = true;
                                                        SubmitFrameVisibility = false;
                                                        foreach (IView parentViewElement in MainScreenGrid.Children)
                                                        {
                                                            if (parentViewElement.GetType().Name == "Frame")
                                                            {
                                                                Frame childFrame = (Frame)parentViewElement;
                                                                if (childFrame.ClassId.Equals("ApplyFrame"))
                                                                {
                                                                    childFrame.IsVisible = false;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    IsBusy = false;
                                                }
                                            }
                                        }
                                        IsBusy = false;
                                    }
                                }
                                // The shared submit model is kept while a PTA flow is active, and
                                // cleared otherwise, so the next drawing starts from empty
                                // attributes.
                                if (!IsPTA)
                                {
                                    Common.ClearFeaturesSubmitModelData();
                                }
                                break;
                            // MoveTo relocates an existing feature. It looks the feature up by
                            // object id, replaces its geometry with SketchedGeometry, recomputes
                            // its zone values and rebuilds the summary title for the attribute
                            // page.
                            case "MoveTo":
                                //block to create Query parameter
                                IsBusy = true;
                                // The query does not return geometry because the geometry is about
                                // to be replaced. The where clause is built from the stored object
                                // id, for example "<ObjectId field> = 42". A missing key or a
                                // non-numeric value throws into the outer catch.
                                QueryParameters queryParams = new QueryParameters();
                                queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(FeaturesSubmitModel.FeatureAtteributesDictionary[AppSetting.Field.ObjectId]).ToString();
                                queryParams.ReturnGeometry = false;
                                string zone2Area;

                                // The zone values are looked up spatially at the new location. Any
                                // empty result becomes "N/A", so the zone attributes are always
                                // overwritten when the feature has those fields.
                                string zoneArea = Common.GetCurrentZoneSpatial(SketchedGeometry);
                                if (string.IsNullOrEmpty(zoneArea))
                                {
                                    zoneArea = "N/A";
                                }
                                zone2Area = Common.GetCurrentZone2Spatial(SketchedGeometry);
                                if (string.IsNullOrEmpty(zone2Area))
                                {
                                    zone2Area = "N/A";
                                }

                                if (AppSetting.IsOffline)
                                {
                                    // Offline moves edit the local geodatabase table for the
                                    // current offline map area. No apply step is needed, and the
                                    // success alert after the loop is shown whether or not any
                                    // feature matched.
                                    GeodatabaseFeatureTable GeodatabaseFeatureTable = await Common.GetGeoDatabaseTableName(FeaturesSubmitModel.LayerName, AppSetting.OfflineMapArea);
                                    FeatureQueryResult queryResult = await GeodatabaseFeatureTable.QueryFeaturesAsync(queryParams);

                                    foreach (Feature feature in queryResult)
                                    {
                                        if (feature.Attributes.ContainsKey("zone") && !string.IsNullOrEmpty(zoneArea))
                                            feature.Attributes["zone"] = zoneArea;

                                        if (feature.Attributes.ContainsKey("zone2") && !string.IsNullOrEmpty(zone2Area))
                                            feature.Attributes["zone2"] = zone2Area;

                                        // The new geometry and zones are written with
                                        // UpdateFeatureAsync. Refresh then reloads the feature, so
                                        // the title below is built from the stored values.
                                        feature.Geometry = SketchedGeometry;
                                        await GeodatabaseFeatureTable.UpdateFeatureAsync(feature);
                                        feature.Refresh();
                                        // The popup title template drives the summary text. For
                                        // example, "{NAME}, {RECDATETIME}" loses its braces and
                                        // splits into "NAME" and " RECDATETIME", which are trimmed
                                        // before lookup. If there is no popup definition or the
                                        // title is empty, the list stays empty.
                                        string popupFieldsInOrder = GeodatabaseFeatureTable.PopupDefinition?.Title;

                                        var popupFieldsInOrderlst = new List<string>();
                                        if (!string.IsNullOrWhiteSpace(popupFieldsInOrder))
                                        {
                                            popupFieldsInOrder = popupFieldsInOrder.Replace("{", "");
                                            popupFieldsInOrder = popupFieldsInOrder.Replace("}", "");
                                            popupFieldsInOrderlst = popupFieldsInOrder.Split(",").ToList();
                                        }

                                        string Title = "";
                                        // The title joins the non-null values of the listed fields
                                        // with ", ". A RECDATETIME value is converted to local
                                        // time and formatted as "M/dd/yyyy, hh:mm:ss tt". For
                                        // example, NAME "Pond 3" followed by a date gives "Pond 3,
                                        // " plus the formatted date. Any "+00:00" text is removed
                                        // before each field is added.
                                        foreach (string popupField in popupFieldsInOrderlst)
                                        {
                                            if (feature.Attributes.ContainsKey(popupField.Trim()))
                                            {
                                                if (feature.GetAttributeValue(popupField.Trim()) != null)
                                                {
                                                    Title = Title.Replace("+00:00", "");
                                                    if (Title == string.Empty)
                                                    {
                                                        // For the first field the date check uses the
                                                        // literal "RECDATETIME". For later fields it uses
                                                        // AppSetting.Field.RECDATETIME. Either way the field
                                                        // name is upper-cased and trimmed before comparing.
                                                        if (popupField.ToUpper().Trim() == "RECDATETIME")
                                                        {
                                                            DateTime dt = Convert.ToDateTime(feature.GetAttributeValue(popupField.Trim()).ToString());
                                                            dt = dt.ToLocalTime();
                                                            Title = dt.ToString("M/dd/yyyy, hh:mm:ss tt");
                                                        }
                                                        else
                                                        {
                                                            Title = feature.GetAttributeValue(popupField.Trim()).ToString();
                                                        }
                                                    }
                                                    else if (popupField.ToUpper().Trim() == AppSetting.Field.RECDATETIME)
                                                    {
                                                        DateTime dt = Convert.ToDateTime(feature.GetAttributeValue(popupField.Trim()).ToString());
                                                        dt = dt.ToLocalTime();
                                                        var dateString = dt.ToString("M/dd/yyyy, hh:mm:ss tt");
                                                        Title = Title + ", " + dateString;
                                                    }
                                                    else
                                                    {
                                                        Title = Title + ", " + feature.GetAttributeValue(popupField.Trim()).ToString();
                                                    }
                                                }
                                            }
                                        }
                                        // If no template field gave a value, the fallback title is
                                        // the local record time, then the first request address
                                        // with a trailing ", " when present, then the zone. It is
                                        // only built when RECDATETIME is present and not null.
                                        if (string.IsNullOrWhiteSpace(Title) || string.IsNullOrEmpty(Title))
                                        {
                                            if (feature.Attributes.ContainsKey(AppSetting.Field.RECDATETIME) && feature.Attributes[AppSetting.Field.RECDATETIME] != null)
                                            {
                                                // The parsed date goes through DateTimeOffset, whose
                                                // DateTime part keeps the same clock time.
                                                // ToLocalTime then shifts it unless the parsed value
                                                // was already local.
                                                DateTime FDt = ((DateTimeOffset)Convert.ToDateTime(feature.GetAttributeValue(AppSetting.Field.RECDATETIME).ToString())).DateTime;
                                                FDt = FDt.ToLocalTime();
                                                Title = FDt.ToString("M/dd/yyyy, hh:mm:ss tt") + ", " + (string.IsNullOrEmpty(feature.Attributes[AppSetting.Field.REQADDR1]?.ToString()) ? string.Empty : (feature.Attributes[AppSetting.Field.REQADDR1]?.ToString() + ", ")) + (feature.Attributes[AppSetting.Field.Zone]?.ToString());
                                            }
                                        }
                                        // The submit model's attributes are replaced by a copy of
                                        // the updated feature's attributes plus the computed
                                        // Title. The service request navigation below reads these
                                        // refreshed values, which come from the last feature in
                                        // the loop.
                                        FeaturesSubmitModel.FeatureAtteributesDictionary = new Dictionary<string, object>(feature.Attributes);
                                        FeaturesSubmitModel.FeatureAtteributesDictionary.Add("Title", Title);
                                    }
                                    await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature updated successfully.", "OK");
                                    ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                                    MeasurementValueFrameVisibility = false;
                                    ProfileFrameVisibility = true;
                                    DynamicFloaterFrameVisibility = false;
                                    ToolsFrameVisibility = true;
                                    LayerManagerFrameVisibility = true;
                                    GPSFrameVisibility = true;
                                    CompassFrameVisibility = true;
                                    ControlFrameVisibility = false;
                                    PTAFrameVisibility = true;
                                    SubmitFrameVisibility = false;
                                    foreach (IView parentViewElement in MainScreenGrid.Children)
                                    {
                                        if (parentViewElement.GetType().Name == "Frame")
                                        {
                                            Frame childFrame = (Frame)parentViewElement;
                                            if (childFrame.ClassId.Equals("ApplyFrame"))
                                            {
                                                childFrame.IsVisible = false;
                                            }
                                        }
                                    }
                                    IsBusy = false;

                                    // The bottom menu goes back to the main menu once an offline
                                    // move has finished.
                                    BottomMenuType = AppConstant.BottomMenuType.MainMenu.ToString();
                                }
                                else
                                {
                                    // Online moves look up the service table by layer name in the
                                    // web map. LoadAll fetches every field, so the update keeps
                                    // all attributes and the title can use any popup field.
                                    ServiceFeatureTable serviceFeatureTable = await Common.GetServiceFeatureTableByName(FeaturesSubmitModel.LayerName, WebMapModel.Webmap);
                                    FeatureQueryResult featureQueryResult = await serviceFeatureTable.QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll);
                                    foreach (Feature feature in featureQueryResult)
                                    {
                                        if (feature.Attributes.ContainsKey("zone") && !string.IsNullOrEmpty(zoneArea))
                                            feature.Attributes["zone"] = zoneArea;

                                        if (feature.Attributes.ContainsKey("zone2") && !string.IsNullOrEmpty(zone2Area))
                                            feature.Attributes["zone2"] = zone2Area;


                                        //Update feature's Geometry                             
                                        feature.Geometry = SketchedGeometry;

                                        // UpdateFeatureAsync only stages the change in the table.
                                        // The service is updated by the single ApplyEditsAsync
                                        // after the loop.
                                        await serviceFeatureTable.UpdateFeatureAsync(feature);
                                        feature.Refresh();
                                        //===popuptitle============================================
                                        string popupFieldsInOrder = serviceFeatureTable.PopupDefinition?.Title;

                                        var popupFieldsInOrderlst = new List<string>();
                                        if (!string.IsNullOrWhiteSpace(popupFieldsInOrder))
                                        {
                                            popupFieldsInOrder = popupFieldsInOrder.Replace("{", "");
                                            popupFieldsInOrder = popupFieldsInOrder.Replace("}", "");
                                            popupFieldsInOrderlst = popupFieldsInOrder.Split(",").ToList();
                                        }

                                        string Title = "";
                                        foreach (string popupField in popupFieldsInOrderlst)
                                        {
                                            if (feature.Attributes.ContainsKey(popupField.Trim()))
                                            {
                                                if (feature.GetAttributeValue(popupField.Trim()) != null)
                                                {
                                                    Title = Title.Replace("+00:00", "");
                                                    if (Title == string.Empty)
                                                    {
                                                        if (popupField.ToUpper().Trim() == "RECDATETIME")
                                                        {
                                                            DateTime date = Convert.ToDateTime(feature.GetAttributeValue(popupField.Trim()).ToString());
                                                            date = date.ToLocalTime();
                                                            Title = date.ToString("M/dd/yyyy, hh:mm:ss tt");
                                                        }
                                                        else
                                                        {
                                                            Title = feature.GetAttributeValue(popupField.Trim()).ToString();
                                                        }
                                                    }
                                                    else if (popupField.ToUpper().Trim() == AppSetting.Field.RECDATETIME)
                                                    {
                                                        DateTime curDate = Convert.ToDateTime(feature.GetAttributeValue(popupField.Trim()).ToString());
                                                        curDate = curDate.ToLocalTime();
                                                        var dateString = curDate.ToString("M/dd/yyyy, hh:mm:ss tt");
                                                        Title = Title + ", " + dateString;
                                                    }
                                                    else
                                                    {
                                                        Title = Title + ", " + feature.GetAttributeValue(popupField.Trim()).ToString();
                                                    }
                                                }
                                            }
                                        }
                                        if (string.IsNullOrWhiteSpace(Title) || string.IsNullOrEmpty(Title))
                                        {
                                            if (feature.Attributes.ContainsKey(AppSetting.Field.RECDATETIME) && feature.Attributes[AppSetting.Field.RECDATETIME] != null)
                                            {
                                                DateTime fetDate = ((DateTimeOffset)Convert.ToDateTime(feature.GetAttributeValue(AppSetting.Field.RECDATETIME).ToString())).DateTime;
                                                fetDate=fetDate.ToLocalTime();
                                                Title = fetDate.ToString("M/dd/yyyy, hh:mm:ss tt") + ", " + (string.IsNullOrEmpty(feature.Attributes[AppSetting.Field.REQADDR1]?.ToString()) ? string.Empty : (feature.Attributes[AppSetting.Field.REQADDR1]?.ToString() + ", ")) + (feature.Attributes[AppSetting.Field.Zone]?.ToString());
                                            }
                                        }
                                        FeaturesSubmitModel.FeatureAtteributesDictionary = new Dictionary<string, object>(feature.Attributes);
                                        FeaturesSubmitModel.FeatureAtteributesDictionary.Add("Title", Title);
                                    }
                                    // All staged updates are sent together, and each result gets
                                    // its own alert. In this branch, a result is treated as failed
                                    // only when CompletedWithErrors and a non-null Error are both
                                    // present.
                                    IReadOnlyList<Esri.ArcGISRuntime.Data.EditResult> editResults = await serviceFeatureTable.ApplyEditsAsync();
                                    foreach (Esri.ArcGISRuntime.Data.EditResult result in editResults)
                                    {
                                        if (result.CompletedWithErrors && result.Error != null)
                                        {
                                            await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature not updated successfully.", "OK");
                                            IsBusy = false;
                                        }
                                        else
                                        {
                                            // A successful update restores the main-map controls
                                            // and hides the "ApplyFrame" overlays. Unlike the
                                            // offline branch, this layout does not set the
                                            // control, PTA or submit frames.
                                            await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", "Feature updated successfully.", "OK");
                                            ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                                            MeasurementValueFrameVisibility = false;
                                            ProfileFrameVisibility = true;
                                            DynamicFloaterFrameVisibility = false;
                                            ToolsFrameVisibility = true;
                                            LayerManagerFrameVisibility = true;
                                            GPSFrameVisibility = true;
                                            CompassFrameVisibility = true;
                                            foreach (IView parentViewElement in MainScreenGrid.Children)
                                            {
                                                if (parentViewElement.GetType().Name == "Frame")
                                                {
                                                    Frame childFrame = (Frame)parentViewElement;
                                                    if (childFrame.ClassId.Equals("ApplyFrame"))
                                                    {
                                                        childFrame.IsVisible = false;
                                                    }
                                                }
                                            }
                                            IsBusy = false;
                                        }
                                    }

                                    IsBusy = false;
                                    BottomMenuType = AppConstant.BottomMenuType.MainMenu.ToString();
                                }
                                // After a service request location is moved, the attribute
                                // dictionary is topped up with the new geometry and Information
                                // mode. The user is then routed by status: Assigned opens
                                // AcceptedService, Open and Closed open PendingServiceRequests
                                // with the closed flag, FieldRectified stays on the map, and any
                                // other status opens AddNewLocation.
                                if (GeometryType == AppConstant.GeomType.ServiceRequestUpdate.ToString())
                                {
                                    var iserviceRequestAttribute = FeaturesSubmitModel.FeatureAtteributesDictionary;
                                    if (!iserviceRequestAttribute.ContainsKey("FeatureGeometry"))
                                        iserviceRequestAttribute.Add("FeatureGeometry", SketchedGeometry);
                                    if (!iserviceRequestAttribute.ContainsKey("FeaturesMode"))
                                        iserviceRequestAttribute.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());

                                    // IsLoadFirstTime is cleared before the request pages are
                                    // pushed. The Status key must be present and non-null, or the
                                    // ToString calls throw into the outer catch.
                                    AppPreFillData.IsLoadFirstTime = false;
                                    if (iserviceRequestAttribute[AppSetting.Field.Status].ToString() == AppConstant.ServiceRequestStatus.Assigned.ToString())
                                    {
                                        await ApplicationLoader.Current.MainPage.Navigation.PushAsync(new AcceptedService(iserviceRequestAttribute));
                                    }
                                    else if (iserviceRequestAttribute[AppSetting.Field.Status].ToString() == AppConstant.ServiceRequestStatus.FieldRectified.ToString()) { }
                                    else if (iserviceRequestAttribute[AppSetting.Field.Status].ToString() == AppConstant.ServiceRequestStatus.Open.ToString())
                                    {
                                        await ApplicationLoader.Current.MainPage.Navigation.PushAsync(new PendingServiceRequests(iserviceRequestAttribute, false));
                                    }
                                    else if (iserviceRequestAttribute[AppSetting.Field.Status].ToString() == AppConstant.ServiceRequestStatus.Closed.ToString()) 
                                    {
                                        await ApplicationLoader.Current.MainPage.Navigation.PushAsync(new PendingServiceRequests(iserviceRequestAttribute, true));
                                    }
                                    else
                                    {
                                        await ApplicationLoader.Current.MainPage.Navigation.PushAsync(new AddNewLocation(iserviceRequestAttribute, Enums.NewLocationType.ServiceRequestLocation));
                                    }
                                }
                                // Move state is always cleared after a MoveTo, unlike Create,
                                // which keeps it during a PTA flow.
                                Common.ClearFeaturesSubmitModelData();
                                break;
                        }
                    }
                }
                // The draw tool is reset on every path that reaches here. Early returns and the
                // treatment branch skip this line; the treatment branch resets the tool itself
                // before navigating.
                ResetGeomDrawTool();
                if (IsPTA)
                {
                    // In a PTA flow, the inspection page is opened with the prepared site-visit
                    // dictionary after the save. IsPTA is then cleared, so a later confirm does
                    // not repeat the navigation.
                    await ApplicationLoader.Current.MainPage.Navigation.PushAsync(new SiteVisitMosquitoInspection(AppPreFillData.SiteVisitDictionary, true));
                    IsPTA = false;
                }
            }
            catch (Exception ex)
            {
                // Every exception is sent to Crashes before the user is told. A message containing
                // "No such host is known" is shown as a lost internet connection; anything else is
                // reported as missing mandatory attributes, with the exception text added.
                Crashes.TrackError(ex);
                var Response = ex.Message.ToString()+ ex.StackTrace.ToString();
                await ApplicationLoader.Current.MainPage.DisplayAlert("Info!", ex.Message.Contains("No such host is known") ? "You are not connected to Internet" : "Some of mandatory fields are not there in attributes form, please contact administrator.\nError: " + ex.Message,"OK");
                // A second alert shows the raw message and stack trace, joined without a
                // separator. IsBusy is cleared afterwards, since no code after the failure point
                // ran.
                await ApplicationLoader.Current.MainPage.DisplayAlert(" Error occurred  in ",Response,"Ok");
                IsBusy = false;
            }
        }
    }
}
