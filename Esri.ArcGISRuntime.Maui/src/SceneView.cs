using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.GeoAnalysis;
using CoreGraphics = Microsoft.Maui.Graphics;
using GeometryPoint = Esri.ArcGISRuntime.Geometry.Point;
using Microsoft.Maui.Controls;
using PlatformSceneView = Esri.ArcGISRuntime.UI.Controls.SceneView;
using Esri.ArcGISRuntime.Geometry;

namespace Esri.ArcGISRuntime.Maui
{
    /// <summary>
    /// Makes Scene the XAML content property, so a Scene element nested directly inside a SceneView
    /// is assigned to Scene without a property element.
    /// </summary>
    [ContentProperty(nameof(Scene))]
    public class SceneView : GeoView, ISceneView
    {
        // New view, take all the defaults.
        public SceneView()
        {
            // Create new default collections.
            AnalysisOverlays = new AnalysisOverlayCollection();

            // Assigned here because the bindable property's default is null. Without this, a new
            // view would start with no controller, and per the property remarks Cartesian
            // navigation would be disabled. The property binds TwoWay by default, so this instance
            // can flow back to a bound source.
            CameraController = new GlobeCameraController();

            // Each view creates its own collection here rather than through the bindable
            // property's default value, which is null. That way overlays added to one view are not
            // shared with another and the getter is not null on a fresh view.
            ImageOverlays = new ImageOverlayCollection();
        }

        // Consolidation using extension properties.
        private PlatformSceneView? PlatformSceneView => Handler?.PlatformView as PlatformSceneView;
        /// <summary>
        /// Used by the field-of-view setters so that calling them before a handler is attached
        /// throws InvalidOperationException instead of doing nothing. Members that read state use
        /// the nullable PlatformSceneView instead and fall back to a placeholder value. Viewpoint
        /// setters go through ExecuteViewpointOperation so they can be held until the native view
        /// is ready.
        /// </summary>
        private PlatformSceneView PlatformSceneViewThrow => Handler?.PlatformView as PlatformSceneView ?? throw new InvalidOperationException("Operation not supported until view handler is initialized");

        // Bindable property for scene.
        public static readonly BindableProperty SceneProperty =
            BindableProperty.Create(nameof(Scene), typeof(Scene), typeof(SceneView), default(Scene?), propertyChanged: OnSceneChanged);

        // Bindable properties for analysis overlays.
        public static readonly BindableProperty AnalysisOverlaysProperty =
            BindableProperty.Create(nameof(AnalysisOverlays), typeof(AnalysisOverlayCollection), typeof(SceneView), default(AnalysisOverlayCollection));

        // Bindable properties for image overlays.
        public static readonly BindableProperty ImageOverlaysProperty =
            BindableProperty.Create(nameof(ImageOverlays), typeof(ImageOverlayCollection), typeof(SceneView), default(ImageOverlayCollection));

        // Bindable property for AtmosphereEffect.
        public static readonly BindableProperty AtmosphereEffectProperty =
            BindableProperty.Create(nameof(AtmosphereEffect), typeof(AtmosphereEffect), typeof(SceneView), AtmosphereEffect.HorizonOnly);

        // Bindable Property for SunLighting.
        public static readonly BindableProperty SunLightingProperty =
            BindableProperty.Create(nameof(SunLighting), typeof(LightingMode), typeof(SceneView), default(LightingMode));
        
        // Bindable property for SunTime.
        public static readonly BindableProperty SunTimeProperty =
            BindableProperty.Create(nameof(SunTime), typeof(DateTimeOffset), typeof(SceneView), new DateTimeOffset(2000, 9, 22, 12, 0, 0, TimeSpan.Zero));

        // Bindable property for AmbientLightColor.
        public static readonly BindableProperty AmbientLightColorProperty =
            BindableProperty.Create(nameof(AmbientLightColor), typeof(CoreGraphics.Color), typeof(SceneView), CoreGraphics.Color.FromRgba(220, 220, 220, 255));

        /// <summary>
        /// Bindable property for SpaceEffect.
        /// </summary>
        public static readonly BindableProperty SpaceEffectProperty =
            BindableProperty.Create(nameof(SpaceEffect), typeof(SpaceEffect), typeof(SceneView), default(SpaceEffect));

        // Bindable Property for InteractionOptions.
        public static readonly BindableProperty InteractionOptionsProperty =
            BindableProperty.Create(nameof(InteractionOptions), typeof(SceneViewInteractionOptions), typeof(SceneView), default(SceneViewInteractionOptions));

        // Bindable property for CameraController.
        public static readonly BindableProperty CameraControllerProperty =
            BindableProperty.Create(nameof(CameraController), typeof(CameraController), typeof(SceneView), default(CameraController), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>Gets or sets the current map scene assigned to the GeoView.</summary>
        [TypeConverter(typeof(SceneConverter))]
        public Scene? Scene { get => GetValue(SceneProperty) as Scene; set => SetValue(SceneProperty, value); }

        // On the event of one Scene being replaced with another, the pending viewpoint operations need to be cancelled.
        static void OnSceneChanged(BindableObject bindable, object oldValue, object newValue) => ((SceneView)bindable).ClearPendingSetViewpointOperations();

        /// <summary>
        /// Gets or sets the analysis overlays to apply to the scene.
        /// </summary>
        /// <remarks>Analysis overlays can be used to visualize various analysis effects, such as line of sight or shadows
        /// in a scene view.</remarks>
        public AnalysisOverlayCollection? AnalysisOverlays { get => GetValue(AnalysisOverlaysProperty) as AnalysisOverlayCollection; set => SetValue(AnalysisOverlaysProperty, value); }

        /// <summary>
        /// Gets or sets the image overlays to apply to the scene.
        /// </summary>
        /// <remarks>Image overlays can be used to overlay images (e.g., logos) on a SceneView.</remarks>
        public ImageOverlayCollection? ImageOverlays { get => GetValue(ImageOverlaysProperty) as ImageOverlayCollection; set => SetValue(ImageOverlaysProperty, value); }

        /// <summary>Gets or sets the atmosphere effect as controlled by <see cref="AtmosphereEffect"/>.</summary>
        public AtmosphereEffect AtmosphereEffect { get => (AtmosphereEffect)GetValue(AtmosphereEffectProperty); set => SetValue(AtmosphereEffectProperty, value); }

        /// <summary>Gets or sets the lighting type to use for <see cref="Sunlight"/>, see <see cref="LightingMode"/>.</summary>
        public LightingMode SunLighting { get => (LightingMode)GetValue(SunLightingProperty); set => SetValue(SunLightingProperty, value); }

        /// <summary>Gets or sets the time-of-day to be used for lighting within the scene.</summary>
        public DateTimeOffset SunTime { get => (DateTimeOffset)GetValue(SunTimeProperty); set => SetValue(SunTimeProperty, value); }

        /// <summary>Gets or sets the ambient light color to be used when <see cref="Sunlight"/> and the SceneView's <see cref="SceneViewInteractionOptions"/> setting for <see cref="SceneViewInteractionOptions.AllowMapLightingAdjustment"/> are <c>true</c>.</summary>
        public CoreGraphics.Color AmbientLightColor { get => (CoreGraphics.Color)GetValue(AmbientLightColorProperty); set => SetValue(AmbientLightColorProperty, value); }

        /// <summary>
        /// Gets or sets the space rendering effect as controlled by <see cref="SpaceEffect"/> (only evident when viewed from outside a map).
        /// </summary>
        public SpaceEffect SpaceEffect { get => (SpaceEffect)GetValue(SpaceEffectProperty); set => SetValue(SpaceEffectProperty, value); }

        /// <summary>Gets or sets the user interaction configuration options for the SceneView.</summary>
        public SceneViewInteractionOptions? InteractionOptions { get => GetValue(InteractionOptionsProperty) as SceneViewInteractionOptions; set => SetValue(InteractionOptionsProperty, value); }

        /// <summary>
        /// Gets the camera that defines current the viewpoint
        /// </summary>
        /// <remarks>If this camera is changed, the viewpoint changes.</remarks>
        public Camera Camera => PlatformSceneView?.Camera ?? new Camera(0, 0, 1e6, 0, 0, 0);

        /// <summary>
        /// Gets or sets the camera controller used to programmatically control the viewpoint position, rotation, or target.
        /// </summary>
        /// <remarks>Note that the default camera controller is the globe camera controller, which is intended for navigating along the
        /// surface of the globe.
        /// If a camera controller is not set, Cartesian navigation is disabled.</remarks>
        public CameraController? CameraController { get => GetValue(CameraControllerProperty) as CameraController; set => SetValue(CameraControllerProperty, value); }

        /// <summary>
        /// Gets the current field of view offset in degrees from the vertical.
        /// </summary>
        /// <remarks>The field of view is the angle between the view plane and the camera. All other values are calculated from this value.</remarks>
        public double FieldOfView => PlatformSceneView?.FieldOfView ?? double.NaN;

        /// <summary>
        /// Gets the current distortion ratio of the view.
        /// </summary>
        /// <remarks>The ratio is calculated as horizontal FOV length / vertical FOV length</remarks>
        public double FieldOfViewDistortionRatio => PlatformSceneView?.FieldOfViewDistortionRatio ?? 1.0;

        /// <summary>
        /// Retrieves the scene location for a given screen point.
        /// </summary>
        /// <param name="screenPoint">Input screen point</param>
        /// <returns>Map point or <c>null</c> if the screen point doesn't intersect the base surface</returns>
        public MapPoint? ScreenToBaseSurface(CoreGraphics.Point screenPoint) =>
            PlatformSceneView?.ScreenToBaseSurface(screenPoint.ToNativePoint());

        /// <summary>
        /// Gets the scene point on the basesurface for a given screen point.
        /// </summary>
        /// <param name="screenPoint">Screen point</param>
        /// <returns>MapPoint or Task{MapPoint}</returns>
        public Task<MapPoint>? ScreenToLocationAsync(CoreGraphics.Point screenPoint) => PlatformSceneView?.ScreenToLocationAsync(screenPoint.ToNativePoint()) ?? Task.FromResult((MapPoint)null);

        /// <summary>
        /// Returns (NaN, NaN) while no native view is attached, so callers can tell "no answer yet"
        /// apart from a real position such as (0, 0). Check with double.IsNaN, because NaN never
        /// compares equal to itself.
        /// </summary>
        public CoreGraphics.Point LocationToScreen(MapPoint location) => PlatformSceneView?.LocationToScreen(location).ToMauiPoint() ?? new CoreGraphics.Point(double.NaN, double.NaN);

        public CoreGraphics.Point LocationToScreen(MapPoint location, out LocationVisibility visibility)
        {
            // PlatformSceneView re-resolves Handler.PlatformView on each access. Both the null
            // test and the call below read it again.
            if (PlatformSceneView is not null)
            {
                // The native call fills in visibility, so on this path the value reported is the
                // native view's own answer.
                var native = PlatformSceneView.LocationToScreen(location, out visibility);
                // The native result is in platform screen coordinates and is converted to a MAUI
                // point before it is returned, matching the single-argument overload.
                return native.ToMauiPoint();
            }

            // An out parameter must be assigned on every path. NotOnScreen is paired with the NaN
            // point so a caller that only checks visibility still skips the result.
            visibility = LocationVisibility.NotOnScreen;
            return new CoreGraphics.Point(double.NaN, double.NaN);
        }

        /// <summary>
        /// Sets the field of view to the supplied angle.
        /// </summary>
        /// <param name="angle"></param>
        /// <remarks>Sets the field of view based on the vertical screen dimension. Horizontal field of view is determined by the
        /// distortion ratio.</remarks>
        public void SetFieldOfView(double angle) => PlatformSceneViewThrow?.SetFieldOfView(angle);

        /// <summary>
        /// Sets the field of view to the supplied angle and distortion ratio.
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="distortionRatio"></param>
        public void SetFieldOfView(double angle, double distortionRatio) => PlatformSceneViewThrow?.SetFieldOfView(angle, distortionRatio);

        /// <summary>
        /// Sets the field of view based on the device properties and orientation.
        /// </summary>
        /// <param name="xFocalLength"></param>
        /// <param name="yFocalLength"></param>
        /// <param name="xPrincipal"></param>
        /// <param name="yPrincipal"></param>
        /// <param name="xImageSize"></param>
        /// <param name="yImageSize"></param>
        /// <param name="deviceOrientation"></param>
        public void SetFieldOfView(float xFocalLength, float yFocalLength, float xPrincipal, float yPrincipal, float xImageSize, float yImageSize, DeviceOrientation deviceOrientation) => PlatformSceneViewThrow?.SetFieldOfView(xFocalLength, yFocalLength, xPrincipal, yPrincipal, xImageSize, yImageSize, deviceOrientation);

        /// <summary>
        /// Sets the viewpoint camera.
        /// </summary>
        /// <param name="camera">Target camera</param>
        public void SetViewpointCamera(Camera camera) => ExecuteViewpointOperation(
            () => PlatformSceneView!.SetViewpointCamera(camera));

        /// <summary>
        /// Sets the viewpoint camera over an animation with duration default 3 seconds unless defined in `AppConfig.xml`.
        /// </summary>
        /// <param name="camera">Target camera</param>
        /// <returns>Task</returns>
        public Task<bool> SetViewpointCameraAsync(Camera camera) => ExecuteViewpointOperation(()
            => PlatformSceneView!.SetViewpointCameraAsync(camera));

        /// <summary>
        /// Sets the viewpoint camera over an animation with specified duration.
        /// </summary>
        /// <param name="camera">Target camera</param>
        /// <param name="duration">Duration over which operation is completed</param>
        /// <returns>Task</returns>
        public Task<bool> SetViewpointCameraAsync(Camera camera, TimeSpan duration) => ExecuteViewpointOperation(()
            => PlatformSceneView!.SetViewpointCameraAsync(camera, duration));
    }
}
