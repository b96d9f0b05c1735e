using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using PlatformView = Esri.ArcGISRuntime.UI.Controls.MapView;

namespace Esri.ArcGISRuntime.Maui.Handlers
{
    /// <summary>Maps MAUI properties and methods to the native MapView control.</summary>
    public partial class MapViewHandler : GeoViewHandler<IMapView, PlatformView>
    {
        public MapViewHandler()
            : this(MapViewMapper)
        {
        }

        private MapViewHandler(PropertyMapper mapper)
            : base(mapper)
        {
        }

        public static PropertyMapper<IMapView, MapViewHandler> MapViewMapper = new PropertyMapper<IMapView, MapViewHandler>(GeoViewMapper)
        {
            [nameof(IMapView.Map)] = (handler, view) => handler.PlatformView.Map = view.Map,
            [nameof(IMapView.WrapAroundMode)] = (handler, view) => handler.PlatformView.WrapAroundMode = view.WrapAroundMode,
            [nameof(IMapView.SketchEditor)] = (handler, view) => handler.PlatformView.SketchEditor = view.SketchEditor,
            [nameof(IMapView.GeometryEditor)] = (handler, view) => handler.PlatformView.GeometryEditor = view.GeometryEditor,
            [nameof(IMapView.BackgroundGrid)] = (handler, view) => handler.PlatformView.BackgroundGrid = view.BackgroundGrid,
            [nameof(IMapView.Grid)] = (handler, view) => handler.PlatformView.Grid = view.Grid,
            [nameof(IMapView.InteractionOptions)] = (handler, view) => handler.PlatformView.InteractionOptions = view.InteractionOptions,
        };

        protected override PlatformView CreatePlatformView()
        {
#if ANDROID
            return new PlatformView(Context);
#else
            return new PlatformView();
#endif
        }

        protected override void ConnectHandler(PlatformView nativeView)
        {
            base.ConnectHandler(nativeView);
            // The core view owns the location display; the MAUI view exposes it read-only.
            (VirtualView as BindableObject)?.SetValue(MapView.LocationDisplayProperty, nativeView.LocationDisplay);
        }

        protected override void DisconnectHandler(PlatformView nativeView)
        {
            nativeView.LocationDisplay.IsEnabled = false;
            base.DisconnectHandler(nativeView);
            nativeView.Map = null;
            nativeView.SketchEditor = null;
        }
    }
}
