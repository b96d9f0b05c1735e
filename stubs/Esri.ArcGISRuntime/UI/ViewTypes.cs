// Stand-in for the map SDK core (Esri.ArcGISRuntime.UI): view settings and enums that views hold; nothing is drawn.
namespace Esri.ArcGISRuntime.UI
{
    public enum DrawStatus { InProgress, Completed }
    public enum WrapAroundMode { EnabledWhenSupported, Disabled }
    public enum AtmosphereEffect { None, HorizonOnly, Realistic }
    public enum LightingMode { NoLight, Light, LightAndShadows }
    public enum SpaceEffect { None, Stars, Transparent }
    /// <summary>
    /// ArcGIS Runtime offers many more easing curves than these two.
    /// </summary>
    public enum AnimationCurve { Linear, EaseInOutCubic }
    public enum DeviceOrientation { Portrait, LandscapeRight, ReversePortrait, LandscapeLeft }
    public enum LocationVisibility { Visible, HiddenByBaseSurface, HiddenByEarth, HiddenByElevation, NotOnScreen }
    /// <summary>
    /// ArcGIS Runtime also has multipoint, freehand, rectangle, ellipse, triangle and arrow modes;
    /// this stub has only these three.
    /// </summary>
    public enum SketchCreationMode { Point, Polyline, Polygon }
    public enum LocationDisplayAutoPanMode { Off, Recenter, Navigation, CompassNavigation }

    public partial class DrawStatusChangedEventArgs : EventArgs
    {
        public DrawStatusChangedEventArgs(DrawStatus status)
        {
            Status = status;
        }

        public DrawStatus Status { get; }
    }

    public partial class SelectionProperties { }
    public partial class ViewLabelProperties { }
    public partial class BackgroundGrid { }
    public partial class Grid { }
    public partial class CalloutDefinition { }
    public partial class ImageOverlayCollection { }
    public partial class SceneViewInteractionOptions { }
    public partial class CameraController { }
    public partial class GlobeCameraController : CameraController { }

    public partial class MapViewInteractionOptions
    {
        public bool IsRotateEnabled { get; set; } = true;
    }
}
