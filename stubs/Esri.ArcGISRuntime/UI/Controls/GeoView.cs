// Stand-in for the map SDK core (Esri.ArcGISRuntime.UI.Controls): a headless view that holds its viewpoint, overlays and callout, raises its events and identifies features; nothing is drawn.
using System.Drawing;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;

namespace Esri.ArcGISRuntime.UI.Controls
{
    public abstract partial class GeoView
    {
        // The headless view's size in device-independent pixels, used to map screen points to locations.
        internal const double ViewWidth = 400, ViewHeight = 800;

        private protected Viewpoint CurrentViewpoint { get; set; }

        public event EventHandler<GeoViewInputEventArgs> GeoViewTapped;
        public event EventHandler<GeoViewInputEventArgs> GeoViewDoubleTapped;
        public event EventHandler<GeoViewInputEventArgs> GeoViewHolding;
        public event EventHandler<DrawStatusChangedEventArgs> DrawStatusChanged;
        public event EventHandler NavigationCompleted;
        public event EventHandler<LayerViewStateChangedEventArgs> LayerViewStateChanged;
        public event EventHandler SpatialReferenceChanged;
        public event EventHandler ViewpointChanged;

        public SelectionProperties SelectionProperties { get; set; }
        public ViewLabelProperties Labeling { get; set; }
        public GraphicsOverlayCollection GraphicsOverlays { get; set; }
        public TimeExtent TimeExtent { get; set; }
        public bool IsAttributionTextVisible { get; set; } = true;
        /// <summary>
        /// Attribution is always empty in this stub; the SDK shows the attribution of the map's
        /// layers and basemap.
        /// </summary>
        public string AttributionText => string.Empty;
        public virtual SpatialReference SpatialReference => null;
        public bool IsWrapAroundEnabled => true;
        /// <summary>
        /// The headless view is never navigating and never drawing, unlike the SDK, where both
        /// change as the view moves and renders.
        /// </summary>
        public bool IsNavigating => false;
        public DrawStatus DrawStatus => DrawStatus.Completed;
        public bool IsCalloutVisible { get; private set; }

        /// <summary>
        /// Each callout call only sets IsCalloutVisible, and nothing is shown; the SDK displays the
        /// callout on the view.
        /// </summary>
        public void ShowCalloutForGeoElement(GeoElement element, PointF tapPosition, CalloutDefinition definition) => IsCalloutVisible = true;

        public void ShowCalloutAt(MapPoint location, CalloutDefinition definition) => IsCalloutVisible = true;

        public void ShowCalloutAt(MapPoint location, object content, PointF leaderOffset) => IsCalloutVisible = true;

        public void DismissCallout() => IsCalloutVisible = false;

        /// <summary>
        /// Always gives an image with no bytes; the SDK captures what the view shows.
        /// </summary>
        public Task<RuntimeImage> ExportImageAsync() => Task.FromResult(new RuntimeImage(Array.Empty<byte>()));

        /// <summary>
        /// A default state is returned whatever the layer; the SDK reports the layer's actual view
        /// state.
        /// </summary>
        public LayerViewState GetLayerViewState(Layer layer) => new LayerViewState();

        public virtual Viewpoint GetCurrentViewpoint(ViewpointType viewpointType) => CurrentViewpoint;

        public void SetViewpoint(Viewpoint viewpoint)
        {
            CurrentViewpoint = viewpoint;
            ViewpointChanged?.Invoke(this, EventArgs.Empty);
            NavigationCompleted?.Invoke(this, EventArgs.Empty);
        }

        public Task<bool> SetViewpointAsync(Viewpoint viewpoint)
        {
            SetViewpoint(viewpoint);
            return Task.FromResult(true);
        }

        /// <summary>
        /// The duration is ignored, so the move is instant and always reports true; the SDK
        /// animates and can report false when the move is interrupted.
        /// </summary>
        public Task<bool> SetViewpointAsync(Viewpoint viewpoint, TimeSpan duration) => SetViewpointAsync(viewpoint);

        public Task<bool> SetBookmarkAsync(Bookmark bookmark) => SetViewpointAsync(bookmark.Viewpoint);

        public void CancelSetViewpointOperations() { }

        // Raises GeoViewTapped for a tap at the given screen point, as the platform's gesture would; a host or test calls it.
        public void OnGeoViewTapped(PointF screenPoint)
        {
            var location = ScreenToMapPoint(screenPoint);
            OnTapping(location);
            GeoViewTapped?.Invoke(this, new GeoViewInputEventArgs(screenPoint, location));
        }

        private protected virtual void OnTapping(MapPoint location) { }

        private protected virtual MapPoint ScreenToMapPoint(PointF screenPoint) => null;

        private protected virtual IEnumerable<Layer> Layers => Enumerable.Empty<Layer>();

        private protected virtual double PixelSize => 0;

        // The search area of an identify: the tolerance in device-independent pixels around the location.
        private Envelope Around(MapPoint location, double tolerance)
        {
            var radius = Math.Max(tolerance, 1) * PixelSize;
            return new Envelope(location.X - radius, location.Y - radius, location.X + radius, location.Y + radius, location.SpatialReference);
        }

        private protected void OnSpatialReferenceChanged() => SpatialReferenceChanged?.Invoke(this, EventArgs.Empty);

        public Task<IdentifyLayerResult> IdentifyLayerAsync(Layer layer, PointF screenPoint, double tolerance, bool returnPopupsOnly) => IdentifyLayerAsync(layer, screenPoint, tolerance, returnPopupsOnly, long.MaxValue, CancellationToken.None);

        public Task<IdentifyLayerResult> IdentifyLayerAsync(Layer layer, PointF screenPoint, double tolerance, bool returnPopupsOnly, CancellationToken cancellationToken) => IdentifyLayerAsync(layer, screenPoint, tolerance, returnPopupsOnly, long.MaxValue, cancellationToken);

        public Task<IdentifyLayerResult> IdentifyLayerAsync(Layer layer, PointF screenPoint, double tolerance, bool returnPopupsOnly, long maximumResults) => IdentifyLayerAsync(layer, screenPoint, tolerance, returnPopupsOnly, maximumResults, CancellationToken.None);

        /// <summary>
        /// returnPopupsOnly is ignored here, and only visible feature layers give features; the SDK
        /// can identify other layer types and return popups.
        /// </summary>
        public async Task<IdentifyLayerResult> IdentifyLayerAsync(Layer layer, PointF screenPoint, double tolerance, bool returnPopupsOnly, long maximumResults, CancellationToken cancellationToken)
        {
            var features = new List<GeoElement>();
            var location = ScreenToMapPoint(screenPoint);
            if (layer is FeatureLayer featureLayer && featureLayer.IsVisible && featureLayer.FeatureTable != null && location != null)
            {
                var parameters = new QueryParameters { Geometry = Around(location, tolerance), SpatialRelationship = SpatialRelationship.Intersects, ReturnGeometry = true };
                if (maximumResults < int.MaxValue)
                {
                    parameters.MaxFeatures = (int)maximumResults;
                }
                cancellationToken.ThrowIfCancellationRequested();
                features.AddRange(await featureLayer.FeatureTable.QueryFeaturesAsync(parameters));
            }
            return new IdentifyLayerResult(layer, features);
        }

        public Task<IReadOnlyList<IdentifyLayerResult>> IdentifyLayersAsync(PointF screenPoint, double tolerance, bool returnPopupsOnly) => IdentifyLayersAsync(screenPoint, tolerance, returnPopupsOnly, long.MaxValue, CancellationToken.None);

        public Task<IReadOnlyList<IdentifyLayerResult>> IdentifyLayersAsync(PointF screenPoint, double tolerance, bool returnPopupsOnly, CancellationToken cancellationToken) => IdentifyLayersAsync(screenPoint, tolerance, returnPopupsOnly, long.MaxValue, cancellationToken);

        public Task<IReadOnlyList<IdentifyLayerResult>> IdentifyLayersAsync(PointF screenPoint, double tolerance, bool returnPopupsOnly, long maximumResultsPerLayer) => IdentifyLayersAsync(screenPoint, tolerance, returnPopupsOnly, maximumResultsPerLayer, CancellationToken.None);

        public async Task<IReadOnlyList<IdentifyLayerResult>> IdentifyLayersAsync(PointF screenPoint, double tolerance, bool returnPopupsOnly, long maximumResultsPerLayer, CancellationToken cancellationToken)
        {
            var results = new List<IdentifyLayerResult>();
            foreach (var layer in Layers.ToList())
            {
                var result = await IdentifyLayerAsync(layer, screenPoint, tolerance, returnPopupsOnly, maximumResultsPerLayer, cancellationToken);
                if (result.GeoElements.Count > 0)
                {
                    results.Add(result);
                }
            }
            return results;
        }

        public Task<IdentifyGraphicsOverlayResult> IdentifyGraphicsOverlayAsync(GraphicsOverlay graphicsOverlay, PointF screenPoint, double tolerance, bool returnPopupsOnly) => IdentifyGraphicsOverlayAsync(graphicsOverlay, screenPoint, tolerance, returnPopupsOnly, long.MaxValue);

        /// <summary>
        /// returnPopupsOnly is ignored here too; graphics are matched only by geometry intersecting
        /// the tolerance box.
        /// </summary>
        public Task<IdentifyGraphicsOverlayResult> IdentifyGraphicsOverlayAsync(GraphicsOverlay graphicsOverlay, PointF screenPoint, double tolerance, bool returnPopupsOnly, long maximumResults)
        {
            var location = ScreenToMapPoint(screenPoint);
            var graphics = location == null ? new List<Graphic>() : graphicsOverlay.Graphics
                .Where(g => g.Geometry != null && GeometryEngine.Intersects(Around(location, tolerance), g.Geometry))
                .Take((int)Math.Min(maximumResults, int.MaxValue)).ToList();
            return Task.FromResult(new IdentifyGraphicsOverlayResult(graphicsOverlay, graphics));
        }

        public Task<IReadOnlyList<IdentifyGraphicsOverlayResult>> IdentifyGraphicsOverlaysAsync(PointF screenPoint, double tolerance, bool returnPopupsOnly) => IdentifyGraphicsOverlaysAsync(screenPoint, tolerance, returnPopupsOnly, long.MaxValue);

        public async Task<IReadOnlyList<IdentifyGraphicsOverlayResult>> IdentifyGraphicsOverlaysAsync(PointF screenPoint, double tolerance, bool returnPopupsOnly, long maximumResultsPerOverlay)
        {
            var results = new List<IdentifyGraphicsOverlayResult>();
            foreach (var overlay in (GraphicsOverlays ?? new GraphicsOverlayCollection()).ToList())
            {
                var result = await IdentifyGraphicsOverlayAsync(overlay, screenPoint, tolerance, returnPopupsOnly, maximumResultsPerOverlay);
                if (result.Graphics.Count > 0)
                {
                    results.Add(result);
                }
            }
            return results;
        }
    }

    public partial class GeoViewInputEventArgs : EventArgs
    {
        public GeoViewInputEventArgs(PointF position, MapPoint location)
        {
            Position = position;
            Location = location;
        }

        public PointF Position { get; }
        public MapPoint Location { get; }
        public bool Handled { get; set; }
    }
}
