using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using Esri.ArcGISRuntime.UI.GeoAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using PlatformView = Esri.ArcGISRuntime.UI.Controls.SceneView;

namespace Esri.ArcGISRuntime.Maui.Handlers
{
    /// <summary>Maps MAUI properties and methods to the native SceneView control.</summary>
    public partial class SceneViewHandler : GeoViewHandler<ISceneView, PlatformView>
    {
        #region Public Constructors

        /// <summary>Initializes a new instance of the <see cref="SceneViewHandler"/> class.</summary>
        public SceneViewHandler()
            : this(SceneViewMapper)
        {
        }

        private SceneViewHandler(PropertyMapper mapper)
            : base(mapper)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>Map the SceneView.Scene property on the MAUI type to the native SceneView control.</summary>
        /// <param name="handler">The handler to reference the platform control.</param>
        /// <param name="sceneView">The MAUI scene view object.</param>
        public static void MapScene(SceneViewHandler handler, ISceneView sceneView)
        {
            // A mapper can run while no platform view is attached, and then this call does
            // nothing. The value is not stored anywhere, so it reaches the native view only when
            // the mapper runs again with a platform view present.
            if (handler.PlatformGeoView != null)
            {
                handler.PlatformGeoView.Scene = sceneView.Scene;
            }
        }

        /// <summary>Map the SceneView.ImageOverlays property on the MAUI type to the native SceneView control.</summary>
        /// <param name="handler">The handler to reference the platform control.</param>
        /// <param name="sceneView">The MAUI scene view object.</param>
        public static void MapImageOverlays(SceneViewHandler handler, ISceneView sceneView)
        {
            if (handler.PlatformGeoView != null)
            {
                // The whole collection is assigned, replacing the native view's collection rather
                // than adding to it.
                handler.PlatformGeoView.ImageOverlays = sceneView.ImageOverlays;
            }
        }

        /// <summary>Map the SceneView.AtmosphereEffect property on the MAUI type to the native SceneView control.</summary>
        /// <param name="handler">The handler to reference the platform control.</param>
        /// <param name="sceneView">The MAUI scene view object.</param>
        public static void MapAtmosphereEffect(SceneViewHandler handler, ISceneView sceneView)
        {
            if (handler.PlatformGeoView != null)
            {
                handler.PlatformGeoView.AtmosphereEffect = sceneView.AtmosphereEffect;
            }
        }

        /// <summary>Map the SceneView.SunLighting property on the MAUI type to the native SceneView control.</summary>
        /// <param name="handler">The handler to reference the platform control.</param>
        /// <param name="sceneView">The MAUI scene view object.</param>
        public static void MapSunLighting(SceneViewHandler handler, ISceneView sceneView)
        {
            if (handler.PlatformGeoView != null)
            {
                handler.PlatformGeoView.SunLighting = sceneView.SunLighting;
            }
        }

        /// <summary>Map the SceneView.SunTime property on the MAUI type to the native SceneView control.</summary>
        /// <param name="handler">The handler to reference the platform control.</param>
        /// <param name="sceneView">The MAUI scene view object.</param>
        public static void MapSunTime(SceneViewHandler handler, ISceneView sceneView)
        {
            if (handler.PlatformGeoView != null)
            {
                handler.PlatformGeoView.SunTime = sceneView.SunTime;
            }
        }

        /// <summary>Map the SceneView.AmbientLightColor property on the MAUI type to the native SceneView control.</summary>
        /// <param name="handler">The handler to reference the platform control.</param>
        /// <param name="sceneView">The MAUI scene view object.</param>
        public static void MapAmbientLightColor(SceneViewHandler handler, ISceneView sceneView)
        {
            if (handler.PlatformGeoView != null)
            {
                // The MAUI color has to be converted to the native color type before the native
                // scene view can use it.
                handler.PlatformGeoView.AmbientLightColor = sceneView.AmbientLightColor.ToNativeColor();
            }
        }

        /// <summary>Map the SceneView.SpaceEffect property on the MAUI type to the native SceneView control.</summary>
        /// <param name="handler">The handler to reference the platform control.</param>
        /// <param name="sceneView">The MAUI scene view object.</param>
        public static void MapSpaceEffect(SceneViewHandler handler, ISceneView sceneView)
        {
            if (handler.PlatformGeoView != null)
            {
                handler.PlatformGeoView.SpaceEffect = sceneView.SpaceEffect;
            }
        }

        /// <summary>Map the SceneViewInteractionOptions property on the MAUI type to the native SceneView control.</summary>
        /// <param name="handler">The handler to reference the platform control.</param>
        /// <param name="sceneView">The MAUI scene view object.</param>
        public static void MapInteractionOptions(SceneViewHandler handler, ISceneView sceneView)
        {
            if (handler.PlatformGeoView != null)
            {
                handler.PlatformGeoView.InteractionOptions = sceneView.InteractionOptions;
            }
        }

        /// <summary>Maps the camera controller.</summary>
        /// <param name="handler">The handler to reference the platform control.</param>
        /// <param name="sceneView">The MAUI scene view object.</param>
        public static void MapCameraController(SceneViewHandler handler, ISceneView sceneView)
        {
            if (handler.PlatformGeoView != null)
            {
                // The controller is assigned as given, which replaces whatever controller the
                // native view had before.
                handler.PlatformGeoView.CameraController = sceneView.CameraController;
            }
        }

        /// <summary>Maps the analysis overlays.</summary>
        /// <param name="handler">The handler to reference the platform control.</param>
        /// <param name="sceneView">The MAUI scene view object.</param>
        public static void MapAnalysisOverlays(SceneViewHandler handler, ISceneView sceneView)
        {
            if (handler.PlatformGeoView != null)
            {
                // The whole collection is assigned, replacing the native view's collection rather
                // than adding to it.
                handler.PlatformGeoView.AnalysisOverlays = sceneView.AnalysisOverlays;
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>Disconnect the element handler and cleanup any resources.</summary>
        /// <param name="nativeView">The native platform view to be disconnected.</param>
        protected override void DisconnectHandler(PlatformView nativeView)
        {
            // The base geo view cleanup runs first; only after it does this handler clear the
            // members it mapped itself.
            base.DisconnectHandler(nativeView);
            // The scene, both overlay collections and the camera controller are object references
            // handed in from the MAUI control, so they are set to null to drop the detached native
            // view's hold on them. The atmosphere, lighting, sun time, ambient color, space effect
            // and interaction settings are left as they are.
            nativeView.Scene = null;
            nativeView.ImageOverlays = null;
            nativeView.CameraController = null;
            nativeView.AnalysisOverlays = null;
        }

        /// <summary>Creates the native platform control.</summary>
        /// <returns>Returns a new instance of a PlatformView object.</returns>
        protected override PlatformView CreatePlatformView()
        {
            // The native scene view is built on the Android context of this handler, and a new one
            // is created for each call.
#if ANDROID
            return new PlatformView(Context);
#else
            return new PlatformView();
#endif
        }

        #endregion Protected Methods

        #region Public Fields

        /// <summary>Gets the Microsoft.Maui.PropertyMapper for the SceneView type.</summary>
        /// <remarks>
        /// This property maps MAUI generic types to ArcGIS Runtime native types.
        /// </remarks>
        public static PropertyMapper<ISceneView, SceneViewHandler> SceneViewMapper = new PropertyMapper<ISceneView, SceneViewHandler>(GeoViewMapper)
        {
            [nameof(ISceneView.Scene)] = MapScene,
            [nameof(ISceneView.ImageOverlays)] = MapImageOverlays,
            [nameof(ISceneView.AtmosphereEffect)] = MapAtmosphereEffect,
            [nameof(ISceneView.SunLighting)] = MapSunLighting,
            [nameof(ISceneView.SunTime)] = MapSunTime,
            [nameof(ISceneView.AmbientLightColor)] = MapAmbientLightColor,
            [nameof(ISceneView.SpaceEffect)] = MapSpaceEffect,
            [nameof(ISceneView.InteractionOptions)] = MapInteractionOptions,
            [nameof(ISceneView.CameraController)] = MapCameraController,
            [nameof(ISceneView.AnalysisOverlays)] = MapAnalysisOverlays
        };

        #endregion Public Fields
    }
}
