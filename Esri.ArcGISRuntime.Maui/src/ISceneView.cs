using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.GeoAnalysis;
using Microsoft.Maui.Graphics;
using System;

namespace Esri.ArcGISRuntime.Maui
{
    /// <summary>The default interface for SceneView objects.</summary>
    /// <seealso cref="IGeoView"/>
    public interface ISceneView : IGeoView
    {
        #region Properties

        /// <summary>Gets or sets the Scene displayed in the SceneView.</summary>
        Scene Scene { get; set; }

        /// <summary>
        /// Gets or sets the AnalysisOverlayCollection used to work with analysis overlays.
        /// </summary>
        AnalysisOverlayCollection AnalysisOverlays { get; set; }

        /// <summary>Gets or sets the ImageOverlayCollection to work with image overlay objects.</summary>
        ImageOverlayCollection ImageOverlays { get; set; }

        /// <summary>
        /// Gets or sets the atmosphere effect used in the view. The default is None.
        /// </summary>
        AtmosphereEffect AtmosphereEffect { get; set; }

        /// <summary>
        /// Gets or sets how sunlight affects on the appearance of the SceneView's data.
        /// </summary>
        LightingMode SunLighting { get; set; }

        /// <summary>Gets or sets an instance of date and time offset.</summary>
        DateTimeOffset SunTime { get; set; }

        /// <summary>
        /// Gets or sets the ambient light color. This controls the way ambient light affects the visuals in the view.
        /// </summary>
        Color AmbientLightColor { get; set; }

        /// <summary>
        /// Gets or sets the selected effect to render when the user looks toward space.
        /// </summary>
        SpaceEffect SpaceEffect { get; set; }

        /// <summary>
        /// Gets or sets a new interaction settings for SceneView gestures.
        /// </summary>
        SceneViewInteractionOptions InteractionOptions { get; set; }

        /// <summary>
        /// Gets or sets the CameraController property to control the camera through the SceneView.
        /// </summary>
        CameraController CameraController { get; set; }

        #endregion Properties
    }
}
