// Stand-in for the map SDK core (Esri.ArcGISRuntime.UI.Controls): a headless scene view that holds its scene, camera and settings; nothing is drawn.
using System.Drawing;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI.GeoAnalysis;

namespace Esri.ArcGISRuntime.UI.Controls
{
    public partial class SceneView : GeoView
    {
        public Scene Scene { get; set; }
        public ImageOverlayCollection ImageOverlays { get; set; }
        public AnalysisOverlayCollection AnalysisOverlays { get; set; }
        public AtmosphereEffect AtmosphereEffect { get; set; }
        public LightingMode SunLighting { get; set; }
        public DateTimeOffset SunTime { get; set; }
        public Color AmbientLightColor { get; set; }
        public SpaceEffect SpaceEffect { get; set; }
        public SceneViewInteractionOptions InteractionOptions { get; set; }
        public CameraController CameraController { get; set; }
        public Camera Camera { get; private set; } = new Camera(0, 0, 1e6, 0, 0, 0);
        public double FieldOfView { get; private set; } = 60;
        public double FieldOfViewDistortionRatio { get; private set; } = 1;

        /// <summary>
        /// Always null in this stub; ArcGIS Runtime returns the point on the base surface under the
        /// screen point.
        /// </summary>
        public MapPoint ScreenToBaseSurface(PointF screenPoint) => null;

        public Task<MapPoint> ScreenToLocationAsync(PointF screenPoint) => Task.FromResult<MapPoint>(null);

        /// <summary>
        /// Always NaN here; ArcGIS Runtime projects the location through the camera onto the
        /// screen.
        /// </summary>
        public PointF LocationToScreen(MapPoint location) => new PointF(float.NaN, float.NaN);

        public PointF LocationToScreen(MapPoint location, out LocationVisibility visibility)
        {
            visibility = LocationVisibility.NotOnScreen;
            return LocationToScreen(location);
        }

        public void SetFieldOfView(double angle) => FieldOfView = angle;

        public void SetFieldOfView(double angle, double distortionRatio)
        {
            FieldOfView = angle;
            FieldOfViewDistortionRatio = distortionRatio;
        }

        /// <summary>
        /// Only the x image size and x focal length are used; the y values, principal point and
        /// device orientation are ignored, unlike ArcGIS Runtime.
        /// </summary>
        public void SetFieldOfView(float xFocal, float yFocal, float xPrincipal, float yPrincipal, float xImageSize, float yImageSize, DeviceOrientation deviceOrientation)
        {
            FieldOfView = 2 * Math.Atan(xImageSize / 2 / xFocal) * 180 / Math.PI;
        }

        public void SetViewpointCamera(Camera camera)
        {
            Camera = camera;
            SetViewpoint(new Viewpoint(camera.Location, double.NaN));
        }

        public Task<bool> SetViewpointCameraAsync(Camera camera)
        {
            SetViewpointCamera(camera);
            return Task.FromResult(true);
        }

        /// <summary>
        /// The duration is ignored, and the camera is set at once without animation.
        /// </summary>
        public Task<bool> SetViewpointCameraAsync(Camera camera, TimeSpan duration) => SetViewpointCameraAsync(camera);
    }
}
