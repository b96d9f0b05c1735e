/*
 * Turns a collection of search results into one map request. GoToMapView goes through the results
 * and projects each geometry into the web map's spatial reference. It unions those geometries,
 * opens the map page and raises the static OnZoomToFeature event with a single
 * SearchResultInformation that carries the union and the result lists. ZoomToMapAsync pops the
 * current page and forwards one chosen result through the same event. The constructor wires
 * FilterCommand to GoToMapView and reads the first item, so the collection must not be empty when
 * the view model is built.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Models;
using FieldSeeker.Views;
using FieldSeeker.Views.Webmap;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.ViewModels
{
    public class SearchResultViewModel : ContentPage
    {
        #region Events
        /// <summary>
        /// Static, so the subscribers are shared by every instance; it is raised with the view
        /// model as sender and the result to zoom to.
        /// </summary>
        public static event EventHandler<SearchResultInformation>? OnZoomToFeature;
        #endregion

        #region Private Variable
        /// <summary>
        /// Rebuilt on each GoToMapView call; it only gets entries when offline or when
        /// SearchOriginalSymbol is false.
        /// </summary>
        List<SearchResultInformation> FeatureGeometryList;
        #endregion

        #region Property
        public ICommand FilterCommand { get; private set; }
        public ObservableCollection<SearchResultInformation> SearchResultInformationList = new ObservableCollection<SearchResultInformation>();
        public string FeatureName = string.Empty;
        public SearchResultInformation ObjSearchResultInformation;
        #endregion

        #region Constructor
        public SearchResultViewModel(ObservableCollection<SearchResultInformation> ObjSearchResultInformationList)
        {
            // Keeps the caller's collection reference, so later changes to it are seen here.
            SearchResultInformationList = ObjSearchResultInformationList;
            FeatureName = ObjSearchResultInformationList[0].FeatureLayerName;
            FilterCommand = new Command(GoToMapView);
        }
        #endregion

        #region Methods

        public void GoToMapView()
        {
            try
            {
                // Ends up as the object built for the last result that has a geometry; it stays
                // null if no result has one.
                SearchResultInformation ObjSearchInformation = null;
                FeatureGeometryList = new List<SearchResultInformation>();
                Geometry GeometryUnion = null;
                List<Feature> LstSearchResultFeature = new List<Feature>();
                if (SearchResultInformationList.Count > 0)
                {
                    foreach (SearchResultInformation? objSearchResultInformation in SearchResultInformationList)
                    {
                        if (objSearchResultInformation.FeatureGeometry != null)
                        {                            
                            ObjSearchInformation = new SearchResultInformation();

                            if (AppSetting.IsOffline || !AppSetting.SearchOriginalSymbol)
                            {
                                //While Offline and searchmatching symbol should be false the; it should not list the number of search result in map
                                //In Offine application no need to call query search result information from Feature server
                                // so all search result will be display in map with selection. 
                                ObjSearchInformation.GeometryType = objSearchResultInformation.FeatureGeometry;
                                ObjSearchInformation.OBJECTID = objSearchResultInformation.OBJECTID;
                                FeatureGeometryList.Add(ObjSearchInformation);
                            }
                            LstSearchResultFeature.Add(objSearchResultInformation.SelectedFeature);
                            // Projecting first puts every geometry in the web map's coordinate
                            // system before they are unioned.
                            Geometry GeomtryProject = GeometryEngine.Project(objSearchResultInformation.FeatureGeometry, WebMapModel.Webmap.SpatialReference);
                            // The first geometry seeds the union; results A, B and C give
                            // Union(Union(A, B), C).
                            if(GeometryUnion == null)
                            {
                                GeometryUnion = GeomtryProject;
                            }
                            else
                            {
                                GeometryUnion = GeometryEngine.Union(GeometryUnion, GeomtryProject);
                            }
                        }
                    }

                    // Navigation is not awaited, so the map page is pushed before the event fires;
                    // with no geometries the page still opens but no event is raised.
                    _ = Application.Current.MainPage.Navigation.PushAsync(new WebmapView(null, false, false, false, false, false));
                    if (ObjSearchInformation == null)
                    {
                        return;
                    }
                    if (GeometryUnion != null)
                    {
                        ObjSearchInformation.FeatureGeometry = GeometryUnion;
                    }
                    //Result window in map will open only while FeatureGeometryList count is 1
                    ObjSearchInformation.NotShowIndividualFig = true;

                    ObjSearchInformation.IsShowingResult = true;
                    ObjSearchInformation.SearchResultFeatureList = LstSearchResultFeature;
                    // Takes the first result's ArcGIS feature, even when that result had no
                    // geometry.
                    ObjSearchInformation.SelectedArcGISFeature = SearchResultInformationList.FirstOrDefault().SelectedArcGISFeature;
                    // Empty here unless the offline or non-original-symbol branch added entries.
                    ObjSearchInformation.SearchResultInformationList = FeatureGeometryList;
                    OnZoomToFeature(this, ObjSearchInformation);

                }
                else
                {
                    // Reached only if the collection was emptied after construction; it returns to
                    // the previous page instead of opening the map.
                    Application.Current.MainPage.Navigation.PopAsync();
                }

            }
            catch (Exception ex)
            {
                // Here errors are shown to the user, while ZoomToMapAsync only reports them to App
                // Center.
                Common.DisplayExceptionMessage(ex.Message);
            }
        }

        /// <summary>
        /// Zoom to map and zoom to loaction based upon selected search result 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ZoomToMapAsync(object sender, SearchResultInformation e)
        {
            try
            {
                // Pops the current page without waiting, then passes the selected result through
                // unchanged.
                _ = Application.Current.MainPage.Navigation.PopAsync();
                OnZoomToFeature(this, e);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }


        #endregion
    }
}
