using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI.Controls;
using Esri.ArcGISRuntime.UI.Editing;
#if ANDROID
using NativePoint = System.Drawing.PointF;
#elif IOS
using NativePoint = CoreGraphics.CGPoint;
using Microsoft.Maui.Graphics;
#else
using NativePoint = System.Object;
#endif

namespace Esri.ArcGISRuntime.Maui;

// Wrapper interface for UWP MapView (API similarity)
public interface IMapView : IGeoView
{
	/// <summary>
	/// Gets or sets the Map displayed in the MapView.
	/// </summary>
	Mapping.Map? Map { get; set; }

	/// <summary>
	/// Gets or sets a value indicating how the MapView wraps map content at the international date line (+/- 180 degrees longitude).
	/// </summary>  
	UI.WrapAroundMode WrapAroundMode { get; set; }

	/// <summary>
	/// Gets the MapView's SketchEditor.
	/// </summary>
	UI.SketchEditor? SketchEditor { get; set; }

	/// <summary>
	/// Gets or sets the MapView's background grid.
	/// </summary>
	UI.BackgroundGrid? BackgroundGrid { get; set; }

	/// <summary>
	/// Gets or sets the MapView's grid.
	/// </summary>
	UI.Grid? Grid { get; set; }

	/// <summary>
	/// Gets or sets the interaction options for the map view.
	/// </summary>
	UI.MapViewInteractionOptions? InteractionOptions { get; set; }

	/// <summary>
	/// Gets the MapView's current geometry editor.
	/// </summary>
	public GeometryEditor? GeometryEditor
	{
		get => null; // not supported on platforms
		set { }
	}
}
