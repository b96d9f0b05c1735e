using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using System;

namespace Esri.ArcGISRuntime.Maui
{
    /// <summary>The default interface for GeoView objects.</summary>
    public interface IGeoView : IView
    {
        #region Properties

        /// <summary>Gets or sets a value specifying whether an attribution control will be visible.</summary>
        /// <value>True to make the attribution control visible and false to hide it.</value>
        bool IsAttributionTextVisible { get; set; }

        /// <summary>Gets or sets the selection properties for the GeoView.</summary>
        SelectionProperties SelectionProperties { get; set; }

        /// <summary>
        /// Gets or sets the collection of GraphicsOverlay objects to include as part of the view.
        /// </summary>
        GraphicsOverlayCollection GraphicsOverlays { get; set; }

        /// <summary>
        /// Gets or sets properties on how a MapView or SceneView handles the display of labels.
        /// </summary>
        ViewLabelProperties Labeling { get; set; }

        /// <summary>
        /// Gets or sets the insets to control the center point of how the GeoView handles visible area, view padding
        /// </summary>
        Thickness ViewInsets { get; set; }

        /// <summary>
        /// Gets/sets one instance of a TimeExtent object to configure the view to filter data based on time.
        /// </summary>
        TimeExtent TimeExtent { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>Fires when the user taps the MAUI GraphicsView.</summary>
        /// <param name="e">GeoViewInputEventArgs object.</param>
        void GeoViewTapped(GeoViewInputEventArgs e);

        /// <summary>Fires when the user double taps the MAUI GraphicsView.</summary>
        /// <param name="e">GeoViewInputEventArgs object.</param>
        void GeoViewDoubleTapped(GeoViewInputEventArgs e);

        /// <summary>Fires when the user interacts with the MAUI GraphicsView by tap and hold.</summary>
        /// <param name="e">GeoViewInputEventArgs object.</param>
        void GeoViewHolding(GeoViewInputEventArgs e);

        /// <summary>Fires when the DrawStatus property changes between InProgress and Completed.</summary>
        /// <param name="e">DrawStatusChangedEventArgs object.</param>
        void DrawStatusChanged(DrawStatusChangedEventArgs e);

        /// <summary>Fires when the Navigating completes.</summary>
        /// <param name="e">EventArgs object.</param>
        void NavigationCompleted(EventArgs e);

        /// <summary>Fires when the LayerViewState for a layer has changed.</summary>
        /// <param name="e">LayerViewStateChangedEventArgs object.</param>
        void LayerViewStateChanged(LayerViewStateChangedEventArgs e);

        /// <summary>Fires after the GeoView’s SpatialReference property is set.</summary>
        /// <param name="e">EventArgs object.</param>
        void SpatialReferenceChanged(EventArgs e);

        /// <summary>Fires after the GeoView’s Viewpoint is changed.</summary>
        /// <param name="e">EventArgs object.</param>
        void ViewpointChanged(EventArgs e);

        /// <summary>Call this method to trigger the PropertyChanged event.</summary>
        /// <param name="propertyName">Name of property changed.</param>
        void PropertyChanged(string propertyName);

        #endregion Methods
    }
}
