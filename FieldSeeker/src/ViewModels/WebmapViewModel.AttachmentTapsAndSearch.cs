/*
 * Handles the attachment, drawing, measuring and search actions of the web map view model, all on
 * shared instance state. Attachment taps look up bytes in ObjImageStreamDictionaryLis by the
 * tapped control's ClassId. A label's bytes are written to the cache folder and then shown as a
 * PDF page or opened in another app; an image's bytes are shown on a pushed image page. Polygon
 * drawing adds tapped points to PointArrayList, and sketch edits are turned into a length or area
 * text in US or metric units. Search entry clears the previous search and opens a search page, and
 * search results are zoomed to or drawn as highlight overlays on the shared WebMapView.
 */
#nullable disable
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Maui;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Models;
using FieldSeeker.Views.Search;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FieldSeeker.ViewModels
{
    /// <summary>
    /// View model for WebMap
    /// </summary>
    public partial class WebmapViewModel : BaseViewModel
    {
        #region Functions
        /// <summary>
        /// Label taps open a document attachment and Image taps open a full-page image. Any
        /// failure, such as a ClassId with no stored stream, is tracked and its message is shown to
        /// the user instead of escaping the async void handler.
        /// </summary>
        private async void OnTapGestureRecognizerTapped_Tapped(object sender, EventArgs e)
        {
            try
            {
                string ext = string.Empty;
                if (sender is Label)
                {
                    Label lbl = sender as Label;
                    string Documentpath = string.Empty;

                    // The dictionary key is the ClassId itself, so FileName ends up equal to
                    // lbl.ClassId whenever a stream is stored under it.
                    KeyValuePair<string, MemoryStream> MemoryStreamFile = ObjImageStreamDictionaryLis.Where(x => x.Key == lbl.ClassId).FirstOrDefault();
                    string FileName = MemoryStreamFile.Key;
                    #region Extention
                    // The extension comes from the ending of ClassId. If nothing matches, ext
                    // stays empty and the file name ends in a bare dot.
                    if (lbl.ClassId.ToLower().EndsWith("MP4".ToLower()) || lbl.ClassId.ToLower().EndsWith("MOV".ToLower()) || lbl.ClassId.ToLower().EndsWith("AVI".ToLower()))
                    {
                        if (lbl.ClassId.ToLower().EndsWith("MP4".ToLower()))
                        {
                            ext = "mp4";
                        }
                        else if (lbl.ClassId.ToLower().EndsWith("MOV".ToLower()))
                        {
                            ext = "mov";
                        }
                        else if (lbl.ClassId.ToLower().EndsWith("AVI".ToLower()))
                        {
                            ext = "avi";
                        }
                    }
                    // These ending groups are separate if blocks, but their endings exclude one
                    // another, so at most one of them sets ext.
                    if (lbl.ClassId.ToLower().EndsWith("DOC".ToLower()) || lbl.ClassId.ToLower().EndsWith("DOCX".ToLower()) || lbl.ClassId.ToLower().EndsWith("RTF".ToLower()) || lbl.ClassId.ToLower().EndsWith("TXT".ToLower()))
                    {
                        if (lbl.ClassId.ToLower().EndsWith("DOCX".ToLower()))
                        {
                            ext = "docx";
                        }
                        else if (lbl.ClassId.ToLower().EndsWith("DOC".ToLower()))
                        {
                            ext = "doc";
                        }
                        else if (lbl.ClassId.ToLower().EndsWith("RTF".ToLower()))
                        {
                            ext = "rtf";
                        }
                        else if (lbl.ClassId.ToLower().EndsWith("TXT".ToLower()))
                        {
                            ext = "txt";
                        }
                    }
                    if (lbl.ClassId.ToLower().EndsWith("XLS".ToLower()) || lbl.ClassId.ToLower().EndsWith("XLSX".ToLower()) || lbl.ClassId.ToLower().EndsWith("CSV".ToLower()))
                    {
                        if (lbl.ClassId.ToLower().EndsWith("XLSX".ToLower()))
                        {
                            ext = "xlsx";
                        }
                        else if (lbl.ClassId.ToLower().EndsWith("XLS".ToLower()))
                        {
                            ext = "xls";
                        }
                        else if (lbl.ClassId.ToLower().EndsWith("CSV".ToLower()))
                        {
                            ext = "csv";
                        }
                    }
                    if (lbl.ClassId.ToLower().EndsWith("PDF".ToLower()))
                    {
                        ext = "pdf";
                    }
                    #endregion Extention
                    // Worked example: ClassId "report.PDF" gives ext "pdf" and the path
                    // CacheDirectory/report.PDF.pdf, which keeps the key as stored and adds the
                    // lower-case extension.
                    Documentpath = Path.Combine(FileSystem.CacheDirectory, FileName + "." + ext);
                    List<KeyValuePair<string, MemoryStream>> bytearray = ObjImageStreamDictionaryLis.Where(x => x.Key == lbl.ClassId).ToList();
                    // The bytes are written to disk on each tap, overwriting any earlier copy,
                    // because both the web view and the external launcher read from a file path
                    // rather than from a stream.
                    File.WriteAllBytes(Documentpath, bytearray[0].Value.ToArray());
                    if (lbl.ClassId.ToLower().EndsWith("PDF".ToLower()))
                    {
                        WebView webview1 = new WebView()
                        {
                            Source = new UrlWebViewSource()
                            {
                                Url = new Uri(Documentpath).AbsoluteUri
                            }
                        };
                        ContentPage pdfPage = new ContentPage()
                        {
                            Content = webview1,
                            Title = "PDFViewer",
                        };
                        await Application.Current.MainPage.Navigation.PushAsync(pdfPage, true);
                    }
                    else
                    {
                        // Files that are not PDFs are handed to the platform, which picks an app
                        // for the extension.
                        await Launcher.Default.OpenAsync(new OpenFileRequest(FileName + "." + ext, new ReadOnlyFile(Documentpath)));
                    }
                }
                else
                {

                    // Any sender that is not a Label is cast to Image, so a tap from another
                    // control type throws here and is reported by the catch below.
                    Image ImageObj = (Image)sender;
                    StackLayout layout = new StackLayout();
                    List<KeyValuePair<string, MemoryStream>> bytearray = ObjImageStreamDictionaryLis.Where(x => x.Key == ImageObj.ClassId).ToList();
                    // This horizontal bar above the image holds the Exit button, which runs
                    // Done().
                    StackLayout layout1 = new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(10, 10, 10, 10),
                            Children =
                        {
                                new Button
                                {
                                 Text = "Exit",
                                 HorizontalOptions = LayoutOptions.EndAndExpand,
                                 Command = new Command(() => { Done(); }),
                                }

                        },
                    };
                    Image Img = new Image
                    {
                        Source = ImageSource.FromStream(() => new MemoryStream(bytearray[0].Value.ToArray()))
                    };
                    layout.Children.Add(layout1);
                    layout.Children.Add(Img);
                    ContentPage Imagepage = new ContentPage
                    {
                        Content = layout,
                        Title = "Image Gallery",
                        Style = (Style)(Application.Current.Resources["backgroundStyle"])
                    };
                    await Application.Current.MainPage.Navigation.PushAsync(Imagepage, true);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Common.DisplayExceptionMessage(ex.Message);
            }
        }
        /// <summary>
        /// Removes one attachment tile from ImageLayout and drops it from the in-memory
        /// collections. The ClassId it received is recorded in DeleteImageList.
        /// </summary>
        private void BTNDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                StackLayout DeleteObjstack = null;
                ImageButton imgButton = (ImageButton)sender;
                // The tile is the StackLayout whose ClassId matches the button's ClassId. When
                // several match, the last one found wins.
                foreach (var image in ImageLayout.Children)
                {
                    // The type name is compared exactly, so subclasses of StackLayout are not
                    // matched.
                    if (image.GetType().Name == "StackLayout")
                    {
                        var obj = (StackLayout)image;
                        if (obj.ClassId == imgButton.ClassId)
                        {
                            DeleteObjstack = obj;
                        }
                    }
                }
                if (DeleteObjstack != null)
                {
                    ImageLayout.Children.Remove(DeleteObjstack);
                }
                // These three updates run even when no tile was found, so the key still leaves
                // both collections and is added to DeleteImageList.
                ObjImageStreamDictionaryLis.Remove(imgButton.ClassId);
                DeleteImageList.Add(imgButton.ClassId);
                ObjImageFilePath.Remove(imgButton.ClassId);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Common.DisplayExceptionMessage(ex.Message);
            }
        }
        /// <summary>
        /// Builds the polygon from all points tapped so far. PointArrayList keeps its points
        /// between calls, so each call adds one vertex.
        /// </summary>
        private void DrawPolygon(MapPoint objMapPoint)
        {
            try
            {
                PointArrayList.Add(objMapPoint);
                // The builder is created again on each call in the web map's spatial reference and
                // refilled with every stored point, rather than only the new one being appended.
                PolygonBuilderObject = new PolygonBuilder(WebMapModel.Webmap.SpatialReference);
                // With one point there is nothing to fill yet, so the else branch draws a marker
                // and switches the panels over to the editing form.
                if (PointArrayList.Count > 1)
                {
                    //Poly geometry is forming at base of point.
                    PolygonBuilderObject.AddPoints(PointArrayList);
                    // PolygonGeometry keeps the latest shape, so later code can read it without
                    // going back to the graphic.
                    Graphic polygonGraphic = new Graphic(GetPolygonGeometry, AppConstant.PolygonSymbol);
                    PolygonGeometry = polygonGraphic.Geometry;
                    // A new overlay is made and added on each call after the first point, and the
                    // Graphicoverlay field is set to point at it.
                    Graphicoverlay = new GraphicsOverlay();
                    Graphicoverlay.Graphics.Add(polygonGraphic);
                    // Overlays are added through the main thread because the map view's
                    // collections are changed on the UI thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        //refreshing the map by add graphic
                        WebMapView.GraphicsOverlays.Add(Graphicoverlay);
                    });
                }
                else
                {
                    DrawIntialPointForLineAndPolygon(objMapPoint);
                    EditFormFrameVisibility = true;
                    MeasurementValueFrameVisibility = false;
                    ProfileRefreshStackMargin = new Microsoft.Maui.Thickness(0, 80, 20, 0);
                    ProfileFrameVisibility = false;
                    DynamicFloaterFrameVisibility = true;
                    ToolsFrameVisibility = false;
                    LayerManagerFrameVisibility = false;
                    GPSFrameVisibility = false;
                    CompassFrameVisibility = false;

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Refreshes MeasurementValue each time the sketch geometry changes: lines get a length and
        /// polygons get an area. IsBusy is cleared when it finishes, in both the normal path and
        /// the catch path.
        /// </summary>
        private async void OnSketchEditGeomChanged(object sender, GeometryChangedEventArgs e)
        {
            try
            {
                var Geometry = ((SketchEditor)sender).Geometry;
                double LineLenght = 0;
                if (GeometryType == AppConstant.GeomType.Line.ToString())
                {
                    // The helper's result is treated as miles, since the US branch labels it as
                    // miles and the metric branch multiplies it by meters per mile.
                    LineLenght = Common.GetLineLengthByGeom(Geometry);
                    if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                    {
                        // Lengths of 1.0 or less are shown in feet. For example, 1.0 goes to feet
                        // and 1.2 stays as "1.2 Miles".
                        if (LineLenght > 1.0)
                        {
                            MeasurementValue = LineLenght.ToString() + " Miles";
                        }
                        else
                        {
                            // Convert Miles Distance Into Feet Distance if Distance is Less Than 1 Mile.
                            LineLenght = LineLenght * AppConstant.MILES_TO_FEET;
                            MeasurementValue = LineLenght.ToString() + " Feet";
                        }
                    }
                    else
                    {
                        // The meters-per-mile factor is looked up only while LineConversionValue
                        // is zero or negative, so after one good lookup later edits reuse the
                        // cached value.
                        if (LineConversionValue <= 0)
                        {
                            var metersPerMile = await Common.MeasurementConversion("Length", "mi", "m", "US");
                            LineConversionValue = metersPerMile;
                        }
                        var Dvalue = LineLenght * LineConversionValue;
                        MeasurementValue = Dvalue.ToString() + " Meters";
                    }
                }
                else if (GeometryType == AppConstant.GeomType.Polygon.ToString())
                {
                    double AcreValue = 0;
                    // The variable holds an area here, and the code treats it as acres because it
                    // scales the same value to square feet or to hectares.
                    LineLenght = Common.GetPolygonAreaByGeom(Geometry);
                    if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                    {
                        // Areas under one acre are shown in square feet. This factor is fetched on
                        // every such change and is not cached like the line factor.
                        if (LineLenght < 1)
                        {
                            AcreValue = await Common.MeasurementConversion("Area", "acre", "sq ft", "US");
                            LineLenght = LineLenght * AcreValue;
                            MeasurementValue = LineLenght.ToString() + " Sq. Feet";
                        }
                        else
                        {
                            MeasurementValue = LineLenght.ToString() + " Acres";
                        }
                    }
                    else
                    {
                        // For metric units the acres are first changed to hectares, and only then
                        // compared with 1. This picks square meters for areas under one hectare
                        // and "ha" otherwise.
                        LineLenght = LineLenght * AppConstant.ACRS_TO_HACTARES;

                        if (LineLenght < 1)
                        {
                            var squareMetersPerHectare = await Common.MeasurementConversion("Area", "ha", "sq m", "Metric");
                            LineLenght = LineLenght * squareMetersPerHectare;
                            MeasurementValue = LineLenght.ToString() + " sq m";
                        }
                        else
                        {
                            MeasurementValue = LineLenght.ToString() + " ha";
                        }
                    }

                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;

            }
        }

        /// <summary>
        /// Opens one of the search pages over the map after clearing any earlier search. Any busy
        /// state, or an unknown menu name, leaves the search cleared but opens no page.
        /// </summary>
        public async void GetSearchResult(string Searchmenu = "", bool RemoveBackPage = true)
        {
            try
            {
                // The previous search is cleared before the busy check, so it is cleared even when
                // no page is opened.
                DisCardSearch();
                if (!IsBusy)
                {
                    string Search = Searchmenu;
                    MainMap = WebMapModel.OnlineWebmap;
                    // The zoom handler is attached before the page is pushed, so zoom requests
                    // from the results reach Search_ResultCompletedFeature. A new lambda is
                    // attached on every call that passes the busy check.
                    SearchResultViewModel.OnZoomToFeature += (s, r) => Search_ResultCompletedFeature(r);
                    Page page = null;
                    switch (Search)
                    {
                        case "Standard":
                            page = new StandardSearchPage(MainMap);
                            break;
                        case "Custom":
                            page = new CustomSearchPage(MainMap);
                            break;
                        case "Saved Searches":
                            page = new SavedSearchesPage(MainMap);
                            break;
                        default:
                            // An unknown menu name returns here after the handler above has
                            // already been attached.
                            return;
                    }
                    await Application.Current.MainPage.Navigation.PushAsync(page);
                    // After the push the new page is last in the stack, so the entry just below it
                    // is the page the user came from. Removing it sends Back further down the
                    // stack.
                    if (RemoveBackPage)
                    {
                        var pages = Application.Current.MainPage.Navigation.NavigationStack;

                        if (pages.Count > 1)
                        {
                            var remove_pg = pages[pages.Count - 2];
                            Application.Current.MainPage.Navigation.RemovePage(remove_pg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine(" Exception occurred  in  GetSearchResult " + ex.Message);
            }
        }
        /// <summary>
        /// Resets the map after a search: it clears overlays, replaces the feature tables, restores
        /// layer visibility and filters, and empties the shared search state.
        /// </summary>
        public void DisCardSearch()
        {
            try
            {
                ClearAllGraphicsOverlay();
                // Each table that exists is switched to manual caching and then replaced by a new
                // empty ServiceFeatureTable, so after the first discard these fields stay
                // non-null.
                if (_featureTable != null)
                {
                    _featureTable.FeatureRequestMode = FeatureRequestMode.ManualCache;
                    _featureTable = new ServiceFeatureTable();
                }
                if (pointFeatureTable != null)
                {
                    pointFeatureTable.FeatureRequestMode = FeatureRequestMode.ManualCache;
                    pointFeatureTable = new ServiceFeatureTable();
                }
                if (lineFeatureTable != null)
                {
                    lineFeatureTable.FeatureRequestMode = FeatureRequestMode.ManualCache;
                    lineFeatureTable = new ServiceFeatureTable();
                }
                if (polyFeatureTable != null)
                {
                    polyFeatureTable.FeatureRequestMode = FeatureRequestMode.ManualCache;
                    polyFeatureTable = new ServiceFeatureTable();
                }


                //If Search Canceled by user then layer is reset
                if (FilterFrame.IsVisible)
                {
                    if (AppSetting.tempOperationalLayerState != null)
                    {
                        foreach (var item in AppSetting.tempOperationalLayerState)
                        {
                            var Layer = MainMap.OperationalLayers.Where(x => x.Name == item.Key).FirstOrDefault();
                            Layer.IsVisible = item.Value;
                        }
                    }
                }
                FilterFrame.IsVisible = false;
                // Filters that were applied are removed by clearing the definition expression on
                // each visible layer, so those layers show all their features again.
                if (AppSetting.ApplyFilterEnable)
                {
                    AppSetting.ApplyFilterEnable = false;
                    var VisibilityLayersList = Common.GetAllLayersByVisibility(MainMap, true);
                    foreach (FeatureLayer layer in VisibilityLayersList)
                    {
                        layer.DefinitionExpression = "";
                    }
                }
                AppSetting.SearchInfo.Clear(); AppSetting.FeatureGeometry.Clear();
            }
            catch (Exception ex)
            {
                // The shared search lists are emptied on the failure path as well, so a later
                // search never starts with stale results.
                Crashes.TrackError(ex);
                AppSetting.SearchInfo.Clear();
                AppSetting.FeatureGeometry.Clear();
            }
        }

        /// <summary>
        /// Zooms the shared map view to the extent of a search result. A null geometry is ignored.
        /// </summary>
        private async void ShowSelectFeature(Geometry FeaturesGeometry)
        {
            try
            {
                if (FeaturesGeometry != null)
                {
                    // The geometry is projected into the web map's spatial reference when the app
                    // is offline or when the search is not using the original symbols. Otherwise
                    // it is used as given.
                    if (AppSetting.IsOffline || !AppSetting.SearchOriginalSymbol)
                    {
                        FeaturesGeometry = GeometryEngine.Project(FeaturesGeometry, FieldSeeker.Models.WebMapModel.Webmap.SpatialReference);
                    }
                    await WebmapViewModel.WebMapView.SetViewpointGeometryAsync(FeaturesGeometry.Extent);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Draws one result geometry as a highlight in a new overlay of its own on the shared map
        /// view.
        /// </summary>
        private void HighlightFeatures(Geometry FeaturesGeometry, SearchResultInformation e)
        {
            try
            {
                Graphicoverlay = new GraphicsOverlay();
                switch (FeaturesGeometry.GeometryType)
                {
                    // Points get their symbol through the overlay's renderer, while lines and
                    // polygons carry their symbol on the graphic. Any other geometry type still
                    // adds an empty overlay.
                    case Esri.ArcGISRuntime.Geometry.GeometryType.Point:
                        Graphic pointGraphics = new Graphic(FeaturesGeometry);
                        SimpleRenderer pointRend = new SimpleRenderer(AppConstant.HighLightPoint);
                        Graphicoverlay.Renderer = pointRend;
                        Graphicoverlay.Graphics.Add(pointGraphics);
                        break;
                    case Esri.ArcGISRuntime.Geometry.GeometryType.Polyline:
                        Graphic lineGraphics = new Graphic(FeaturesGeometry, AppConstant.HeighlightLine);
                        Graphicoverlay.Graphics.Add(lineGraphics);
                        break;
                    case Esri.ArcGISRuntime.Geometry.GeometryType.Polygon:
                        Graphic polygonGraphics =
                            new Graphic(FeaturesGeometry, AppConstant.HighLightPolygon);
                        Graphicoverlay.Graphics.Add(polygonGraphics);
                        break;
                }
                WebmapViewModel.WebMapView.GraphicsOverlays.Add(Graphicoverlay);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Draws each search result in its own new overlay, with the same symbols as
        /// HighlightFeatures. The Graphicoverlay field ends up pointing at the last overlay.
        /// </summary>
        private void ShowAllFigures(List<SearchResultInformation> SearchList)
        {
            try
            {
                foreach (SearchResultInformation item in SearchList)
                {
                    Graphicoverlay = new GraphicsOverlay();
                    // The result's GeometryType property holds the geometry itself, and the switch
                    // below reads that geometry's type.
                    Geometry FeaturesGeometry = item.GeometryType;

                    switch (FeaturesGeometry.GeometryType)
                    {
                        case Esri.ArcGISRuntime.Geometry.GeometryType.Point:
                            Graphic pointGraphics = new Graphic(FeaturesGeometry);
                            SimpleRenderer pointRend = new SimpleRenderer(AppConstant.HighLightPoint);
                            Graphicoverlay.Renderer = pointRend;
                            Graphicoverlay.Graphics.Add(pointGraphics);
                            break;
                        case Esri.ArcGISRuntime.Geometry.GeometryType.Polyline:
                            Graphic lineGraphics = new Graphic(FeaturesGeometry, AppConstant.HeighlightLine);
                            Graphicoverlay.Graphics.Add(lineGraphics);
                            break;
                        case Esri.ArcGISRuntime.Geometry.GeometryType.Polygon:
                            Graphic polygonGraphics =
                                new Graphic(FeaturesGeometry, AppConstant.HighLightPolygon);
                            Graphicoverlay.Graphics.Add(polygonGraphics);
                            break;
                    }
                    WebmapViewModel.WebMapView.GraphicsOverlays.Add(Graphicoverlay);

                }


            }
            catch (Exception ex)
            {
                // A failure on one item, such as a null geometry, stops the loop, so results after
                // it are not drawn.
                Crashes.TrackError(ex);
            }
        }
        #endregion
        
    }
}
