/*
 * Wraps the platform ArcGIS map view as a .NET MAUI control. Settings such as the map, wrap-around
 * mode, editors, grids and interaction options live in bindable properties. Scale, rotation,
 * visible area and screen/map conversions are read live from the platform view that the handler
 * supplies, and fall back to NaN or null until a handler with a platform MapView is attached.
 * Every viewpoint change is handed to the inherited ExecuteViewpointOperation as a deferred call.
 * Assigning a different Map clears pending viewpoint operations through the inherited
 * ClearPendingSetViewpointOperations.
 */
using Esri.ArcGISRuntime.Exceptions;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Internal;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Properties;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using Esri.ArcGISRuntime.UI.Editing;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading.Tasks;
using PlatformMapView = Esri.ArcGISRuntime.UI.Controls.MapView;

namespace Esri.ArcGISRuntime.Maui
{
    /// <summary>
    /// Makes Map the element's XAML content, so a Map written between the MapView tags is assigned
    /// to the Map property.
    /// </summary>
    [Microsoft.Maui.Controls.ContentProperty(nameof(Map))]
    public class MapView : GeoView, IMapView
    {
        /// <summary>
        /// An attached <see cref="Microsoft.Maui.Controls.BindableProperty"/> for
        /// use with the ArcGIS Runtime .NET SDK's <see cref="Map"/>.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MapProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(Map),
            typeof(Mapping.Map),
            typeof(MapView),
            defaultValue: null,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay,
            propertyChanged: OnMapChanged);

        /// <summary>
        /// An attached <see cref="Microsoft.Maui.Controls.BindableProperty"/> for
        /// use with the ArcGIS Runtime .NET SDK's <see cref="WrapAroundMode"/>.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty WrapAroundModeProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(WrapAroundMode),
            typeof(WrapAroundMode),
            typeof(MapView),
            defaultValue: WrapAroundMode.EnabledWhenSupported,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay);

        /// <summary>
        /// An attached <see cref="Microsoft.Maui.Controls.BindableProperty"/> for
        /// use with the ArcGIS Runtime .NET SDK's <see cref="LocationDisplay"/>.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LocationDisplayProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(LocationDisplay),
            typeof(LocationDisplay),
            typeof(MapView),
            defaultValue: null,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay);

        /// <summary>
        /// An attached <see cref="Microsoft.Maui.Controls.BindableProperty"/> for
        /// use with the ArcGIS Runtime .NET SDK's <see cref="SketchEditor"/>.
        /// </summary>
        [Obsolete("Use GeometryEditor instead")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly Microsoft.Maui.Controls.BindableProperty SketchEditorProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(SketchEditor),
            typeof(SketchEditor),
            typeof(MapView),
            defaultValue: null,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay);

        /// <summary>
        /// An attached <see cref="Microsoft.Maui.Controls.BindableProperty"/> for
        /// use with the ArcGIS Runtime .NET SDK's <see cref="GeometryEditor"/>.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty GeometryEditorProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(GeometryEditor),
            typeof(GeometryEditor),
            typeof(MapView),
            defaultValue: null,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay);

        /// <summary>
        /// An attached <see cref="Microsoft.Maui.Controls.BindableProperty"/> for
        /// use with the ArcGIS Runtime .NET SDK's <see cref="BackgroundGrid"/>.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty BackgroundGridProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(BackgroundGrid),
            typeof(BackgroundGrid),
            typeof(MapView),
            defaultValue: null,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay);

        /// <summary>
        /// An attached <see cref="Microsoft.Maui.Controls.BindableProperty"/> for
        /// use with the ArcGIS Runtime .NET SDK's <see cref="Grid"/>.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty GridProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(Grid),
            typeof(UI.Grid),
            typeof(MapView),
            defaultValue: null,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay);

        /// <summary>
        /// An attached <see cref="Microsoft.Maui.Controls.BindableProperty"/> for
        /// use with the ArcGIS Runtime .NET SDK's <see cref="InteractionOptions"/>.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty InteractionOptionsProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(InteractionOptions),
            typeof(MapViewInteractionOptions),
            typeof(MapView),
            defaultValue: null,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay);

        /// <summary>
        /// Every new view starts with its own SketchEditor, GeometryEditor and BackgroundGrid
        /// instead of the null defaults the properties declare. Grid and InteractionOptions stay
        /// null, and LocationDisplay stays null until a handler connects.
        /// </summary>
        public MapView() : base()
        {
            // Creates a new SketchEditor by default
            SketchEditor = new SketchEditor();
            // Assigning through the property setters stores these instances as local values of the
            // bindable properties, so a binding or a later assignment can still replace them.
            GeometryEditor = new Esri.ArcGISRuntime.UI.Editing.GeometryEditor();

            // Creates a new BackgroundGrid by default
            BackgroundGrid = new BackgroundGrid();
        }

        #region Properties

        /// <summary>
        /// Resolves the platform view through the handler on every read. It yields null when no
        /// handler is set or the handler's platform view is not a platform MapView, which is why
        /// the members below use null-conditional access.
        /// </summary>
        private PlatformMapView PlatformMapView => (Handler as Microsoft.Maui.IElementHandler)?.PlatformView as PlatformMapView;

        /// <summary>
        /// Same lookup as PlatformMapView, but throws InvalidOperationException instead of
        /// returning null, for callers that cannot continue without the native view.
        /// </summary>
        private PlatformMapView PlatformMapViewThrow => (Handler as Microsoft.Maui.IElementHandler)?.PlatformView as PlatformMapView ?? throw new InvalidOperationException("Operation not supported until view handler is initialized");

        /// <summary>
        /// Lets XAML attribute text be turned into a Map through MapConverter.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(MapConverter))]
        public Mapping.Map Map
        {
            // The as cast returns null, rather than throwing, when the stored value is null or not
            // a Map.
            get { return GetValue(MapProperty) as Mapping.Map; }
            set { SetValue(MapProperty, value); }
        }

        /// <summary>
        /// Property-changed callback registered on MapProperty, which MAUI runs when the Map value
        /// changes; its only work is clearing the viewpoint operations still pending in the base
        /// view.
        /// </summary>
        private static void OnMapChanged(Microsoft.Maui.Controls.BindableObject bindable, object oldValue, object newValue)
        {
            ((MapView)bindable).ClearPendingSetViewpointOperations();
        }

        /// <summary>
        /// Without a platform view the scale is reported as NaN, so callers should test with
        /// double.IsNaN rather than compare against zero; rotation and units per pixel below follow
        /// the same rule.
        /// </summary>
        public double MapScale => PlatformMapView?.MapScale ?? double.NaN;

        public double MapRotation => PlatformMapView?.MapRotation ?? double.NaN;

        public double UnitsPerPixel => PlatformMapView?.UnitsPerPixel ?? double.NaN;

        /// <summary>
        /// Null until a handler supplies a platform view.
        /// </summary>
        public Polygon VisibleArea => PlatformMapView?.VisibleArea;

        public WrapAroundMode WrapAroundMode
        {
            // A direct cast is used here because the property's default is a non-null enum value,
            // so an unset property still unboxes correctly.
            get { return (WrapAroundMode)GetValue(WrapAroundModeProperty); }
            set { SetValue(WrapAroundModeProperty, value); }
        }

        /// <summary>
        /// Read-only here: the handler sets LocationDisplayProperty to the platform view's location
        /// display when it connects, so the value is null until then.
        /// </summary>
        public LocationDisplay LocationDisplay => (LocationDisplay)GetValue(LocationDisplayProperty);

        /// <summary>
        /// Hidden from editors and marked obsolete in favor of GeometryEditor, though the
        /// constructor still fills both.
        /// </summary>
        [Obsolete("Use GeometryEditor instead")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SketchEditor SketchEditor
        {
            get { return GetValue(SketchEditorProperty) as SketchEditor; }
            set { SetValue(SketchEditorProperty, value); }
        }

        public GeometryEditor GeometryEditor
        {
            get { return GetValue(GeometryEditorProperty) as GeometryEditor; }
            set { SetValue(GeometryEditorProperty, value); }
        }

        public BackgroundGrid BackgroundGrid
        {
            get { return GetValue(BackgroundGridProperty) as BackgroundGrid; }
            set { SetValue(BackgroundGridProperty, value); }
        }

        public UI.Grid Grid
        {
            get { return GetValue(GridProperty) as UI.Grid; }
            set { SetValue(GridProperty, value); }
        }

        public MapViewInteractionOptions InteractionOptions
        {
            get { return GetValue(InteractionOptionsProperty) as MapViewInteractionOptions; }
            set { SetValue(InteractionOptionsProperty, value); }
        }

        #endregion Properties

        /// <summary>
        /// Converts the MAUI point to the native point type before asking the platform view, and
        /// returns null when no platform view exists.
        /// </summary>
        public MapPoint ScreenToLocation(Point screenPoint)
        {
            return PlatformMapView?.ScreenToLocation(screenPoint.ToNativePoint());
        }

        public Point LocationToScreen(MapPoint location)
        {
            // Point is a value type, so with no platform view this returns a point whose X and Y
            // are both NaN instead of null.
            return PlatformMapView?.LocationToScreen(location).ToMauiPoint() ?? new Point(double.NaN, double.NaN);
        }

        #region Operations
        /// <summary>
        /// Each SetViewpoint overload wraps its platform call in a lambda, so PlatformMapView is
        /// looked up only when ExecuteViewpointOperation invokes it, not when the method is called.
        /// The returned task is whatever that inherited method produces.
        /// </summary>
        public Task<bool> SetViewpointAsync(Viewpoint viewpoint, TimeSpan duration, AnimationCurve animationCurve)
        {
            return ExecuteViewpointOperation(() => PlatformMapView.SetViewpointAsync(viewpoint, duration, animationCurve));
        }

        public Task<bool> SetViewpointCenterAsync(MapPoint center)
        {
            return ExecuteViewpointOperation(() => PlatformMapView.SetViewpointCenterAsync(center));
        }

        /// <summary>
        /// Latitude and longitude are passed unchanged to the platform overload of the same shape.
        /// </summary>
        public Task<bool> SetViewpointCenterAsync(double latitude, double longitude)
        {
            return ExecuteViewpointOperation(() => PlatformMapView.SetViewpointCenterAsync(latitude, longitude));
        }

        public Task<bool> SetViewpointCenterAsync(MapPoint center, double scale)
        {
            return ExecuteViewpointOperation(() => PlatformMapView.SetViewpointCenterAsync(center, scale));
        }

        public Task<bool> SetViewpointCenterAsync(double latitude, double longitude, double scale)
        {
            return ExecuteViewpointOperation(() => PlatformMapView.SetViewpointCenterAsync(latitude, longitude, scale));
        }

        public Task<bool> SetViewpointScaleAsync(double scale)
        {
            return ExecuteViewpointOperation(() => PlatformMapView.SetViewpointScaleAsync(scale));
        }

        public Task<bool> SetViewpointRotationAsync(double rotation)
        {
            return ExecuteViewpointOperation(() => PlatformMapView.SetViewpointRotationAsync(rotation));
        }

        public Task<bool> SetViewpointGeometryAsync(Geometry.Geometry boundingGeometry)
        {
            return ExecuteViewpointOperation(() => PlatformMapView.SetViewpointGeometryAsync(boundingGeometry));
        }

        /// <summary>
        /// The padding value is forwarded as given to the platform view.
        /// </summary>
        public Task<bool> SetViewpointGeometryAsync(Geometry.Geometry boundingGeometry, double padding)
        {
            return ExecuteViewpointOperation(() => PlatformMapView.SetViewpointGeometryAsync(boundingGeometry, padding));
        }
        #endregion
    }
}
