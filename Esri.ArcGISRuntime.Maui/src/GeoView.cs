using Esri.ArcGISRuntime.UI.Controls;
using Esri.ArcGISRuntime.Mapping;
using Microsoft.Maui.Platform;
#if ANDROID
using NativePoint = System.Drawing.PointF;
#elif IOS
using NativePoint = CoreGraphics.CGPoint;
#else
using NativePoint = System.Object;
#endif

namespace Esri.ArcGISRuntime.Maui;

// Abstract class that acts as a MAUI-esque wrapper for the platform implementations of GeoView
// on Android, iOS, and UWP. Do not subclass!
// Derived classes should bind properties and delegate all of their methods to the native instance.
public abstract class GeoView : View, IGeoView
{
#region Callouts

	/// <summary>
	/// Shows a callout for the given geo element at the specified tap position.
	/// </summary>
	/// <param name="element">The geo element for which the callout is to be shown.</param>
	/// <param name="tapPosition">The position where the tap occurred.</param>
	/// <param name="definition">The callout definition containing information about how to display the callout.</param>
	public void ShowCalloutForGeoElement(Data.GeoElement element, Point tapPosition, UI.CalloutDefinition definition)
	{
		this.PlatformGeoView?.ShowCalloutForGeoElement(element, tapPosition.ToNativePoint(), definition);
	}

	/// <summary>
	/// Shows a callout at the specified geographic location with the provided callout definition.
	/// </summary>
	/// <param name="location">The geographic location where the callout should be shown.</param>
	/// <param name="definition">The callout definition containing information about how to display the callout.</param>
	public void ShowCalloutAt(Geometry.MapPoint location, UI.CalloutDefinition definition)
	{
		this.PlatformGeoView?.ShowCalloutAt(location, definition);
	}

	/// <summary>
	/// Shows a callout with custom content at the specified geographic location.
	/// </summary>
	/// <param name="location">The geographic location where the callout should be shown.</param>
	/// <param name="calloutContent">The custom content to display in the callout. Must not be null.</param>
	/// <param name="leaderOffset">Optional offset for the callout leader line from the callout's anchor point.</param>
	/// <exception cref="ArgumentNullException">Thrown when calloutContent is null.</exception>
	/// <exception cref="InvalidOperationException">Thrown when the content cannot be converted to a native view.</exception>
	public void ShowCalloutAt(Geometry.MapPoint location, VisualElement calloutContent, Point leaderOffset = default)
	{
		ArgumentNullException.ThrowIfNull(calloutContent);
		var mauiContext = Handler?.MauiContext;
		if (mauiContext != null)
		{
			var nativeContent = calloutContent.ToPlatform(mauiContext);
			if (nativeContent == null)
			{
				throw new InvalidOperationException("Unable to convert the VisualElement to a native view.");
			}
			this.PlatformGeoView?.ShowCalloutAt(location, nativeContent, leaderOffset.ToNativePoint());
		}
	}

	/// <summary>
	/// Dismisses the currently displayed callout on the platform-specific map view.
	/// </summary>
	public void DismissCallout()
	{
		this.PlatformGeoView?.DismissCallout();
	}

	/// <summary>
	/// Gets a value indicating whether the callout is currently visible.
	/// </summary>
	public bool IsCalloutVisible => PlatformGeoView?.IsCalloutVisible ?? false;
#endregion Callouts

#region Constructors
	private protected GeoView() // Interface; shouldn't be instantiated directly (use MapView or SceneView)
	{
		// Create default value for collection properties in case the user doesn't set this themselves
		SelectionProperties = new UI.SelectionProperties();
		
		GraphicsOverlays = new UI.GraphicsOverlayCollection();
		Labeling = new UI.ViewLabelProperties();
	}
#endregion Constructors

	/// <summary>
	/// This method is called when the handler is changed. It is responsible for performing any necessary actions
	/// when the handler is changed.
	/// </summary>
	protected override void OnHandlerChanged()
	{
		base.OnHandlerChanged();
		ExecutePendingViewpointOperations();
	}

	/// <summary>
	/// Gets the platform-specific GeoView from the current handler.
	/// </summary>
	/// <remarks>
	/// This property retrieves the native platform GeoView implementation from the current handler.
	/// Returns null if no handler is currently attached or if the PlatformView is not a GeoView.
	/// </remarks>
	private Esri.ArcGISRuntime.UI.Controls.GeoView? PlatformGeoView => this.Handler?.PlatformView as Esri.ArcGISRuntime.UI.Controls.GeoView;

	/// <summary>
	/// Gets the platform-specific GeoView from the handler, throwing an exception if not available.
	/// </summary>
	/// <exception cref="InvalidOperationException">Thrown when the handler is not initialized or the platform view is not a GeoView.</exception>
	private Esri.ArcGISRuntime.UI.Controls.GeoView PlatformGeoViewOrThrow => this.Handler?.PlatformView as Esri.ArcGISRuntime.UI.Controls.GeoView ?? throw new InvalidOperationException("Operation not supported until view handler is initialized");

	private TaskCompletionSource<bool>? pendingViewpointTCS;
	private Action? pendingViewpointAction;

	private protected Task<bool> ExecuteViewpointOperation(Func<Task<bool>> operation)
	{
		if (PlatformGeoView != null)
		{
			return operation();
		}

		// If a previous operation was still pending, complete it with false
		// because it is being replaced by the new operation.
		pendingViewpointTCS?.TrySetResult(false);

		var tcs = pendingViewpointTCS = new TaskCompletionSource<bool>();
		pendingViewpointAction = () =>
		{
			operation().ContinueWith(t =>
			{
				if (t.IsFaulted)
					tcs.TrySetException(t.Exception!.InnerExceptions);
				else if (t.IsCanceled)
					tcs.TrySetCanceled();
				else
					tcs.TrySetResult(t.Result);
			});
			pendingViewpointTCS = null;
			pendingViewpointAction = null;
		};
		return tcs.Task;
	}

	private protected void ExecuteViewpointOperation(Action operation)
	{
		if (PlatformGeoView != null)
		{
			operation();
			return;
		}

		// If a previous operation was still pending, complete it with false
		// because it is being replaced by the new operation.
		pendingViewpointTCS?.TrySetResult(false);
		pendingViewpointTCS = null;
		pendingViewpointAction = () =>
		{
			pendingViewpointTCS = null;
			pendingViewpointAction = null;
			operation();
		};
	}

	private void ExecutePendingViewpointOperations()
	{
		if (PlatformGeoView == null)
		{
			return;
		}

		Action? action = pendingViewpointAction;
		pendingViewpointAction = null;
		action?.Invoke();
	}

	private protected void ClearPendingSetViewpointOperations()
	{
		pendingViewpointAction = null;
		pendingViewpointTCS?.TrySetResult(false);
		pendingViewpointTCS = null;
	}

	protected override void OnParentSet()
	{
		base.OnParentSet();
		if (PlatformGeoView is not null)
		{
			ExecutePendingViewpointOperations();
		}
	}

	/// <summary>
	/// Exports the current view image.
	/// </summary>
	public Task<UI.RuntimeImage> ExportImageAsync() => this.PlatformGeoViewOrThrow.ExportImageAsync();

	/// <summary>
	/// Returns the current viewpoint of the specified type.
	/// </summary>
	public Viewpoint GetCurrentViewpoint(ViewpointType viewpointType) => this.PlatformGeoView != null ? this.PlatformGeoView.GetCurrentViewpoint(viewpointType) : null;

	/// <summary>
	/// Sets the view to the given viewpoint without animation.
	/// </summary>
	public void SetViewpoint(Viewpoint viewpoint)
	{
		ExecuteViewpointOperation(() =>
		{
			this.PlatformGeoView.SetViewpoint(viewpoint);
		});
	}

	/// <summary>
	/// Sets the view to the given viewpoint with animation.
	/// </summary>
	public Task<bool> SetViewpointAsync(Viewpoint viewpoint)
	{
		return ExecuteViewpointOperation(() =>
		{
			return this.PlatformGeoView.SetViewpointAsync(viewpoint);
		});
	}
	
	/// <summary>
	/// Sets the view to the given viewpoint with animation over the given duration.
	/// </summary>
	public Task<bool> SetViewpointAsync(Viewpoint viewpoint, TimeSpan duration)
	{
		return ExecuteViewpointOperation(() =>
		{
			return this.PlatformGeoView.SetViewpointAsync(viewpoint, duration);
		});
	}

	/// <summary>
	/// Sets the view given a bookmark.
	/// </summary>
	public Task<bool> SetBookmarkAsync(Bookmark bookmark)
	{
		return ExecuteViewpointOperation(() =>
		{
			return this.PlatformGeoView.SetBookmarkAsync(bookmark);
		});
	}

	/// <summary>
	/// Cancels any set viewpoint operations.
	/// </summary>
	public void CancelSetViewpointOperations()
	{
		this.PlatformGeoView?.CancelSetViewpointOperations();
		ClearPendingSetViewpointOperations();
	}

	/// <summary>
	/// Returns the current status for the given layer.
	/// </summary>
	public LayerViewState GetLayerViewState(Layer layer) => this.PlatformGeoView != null ? this.PlatformGeoView.GetLayerViewState(layer) : null;

	/// <summary>
	/// Performs an identify operation on the provided graphics overlay at a given screen position.
	/// </summary>
	public Task<Data.IdentifyGraphicsOverlayResult> IdentifyGraphicsOverlayAsync(UI.GraphicsOverlay graphicsOverlay, Point screenPoint, double tolerance, bool returnPopupsOnly) => this.PlatformGeoViewOrThrow.IdentifyGraphicsOverlayAsync(graphicsOverlay, screenPoint.ToNativePoint(), tolerance, returnPopupsOnly);
	
	/// <summary>
	/// Performs an identify operation with user-defined maximum results on the provided graphics overlay at a given screen position.
	/// </summary>
	public Task<Data.IdentifyGraphicsOverlayResult> IdentifyGraphicsOverlayAsync(UI.GraphicsOverlay graphicsOverlay, Point screenPoint, double tolerance, bool returnPopupsOnly, long maximumResults) => this.PlatformGeoViewOrThrow.IdentifyGraphicsOverlayAsync(graphicsOverlay, screenPoint.ToNativePoint(), tolerance, returnPopupsOnly, maximumResults);
	
	/// <summary>
	/// Performs an identify operation on all graphics overlays at a given screen position.
	/// </summary>
	public Task<IReadOnlyList<Data.IdentifyGraphicsOverlayResult>> IdentifyGraphicsOverlaysAsync(Point screenPoint, double tolerance, bool returnPopupsOnly) => this.PlatformGeoViewOrThrow.IdentifyGraphicsOverlaysAsync(screenPoint.ToNativePoint(), tolerance, returnPopupsOnly);

	/// <summary>
	/// Performs an identify operation with user-defined maximum results on all graphics overlays at a given screen position.
	/// </summary>
	public Task<IReadOnlyList<Data.IdentifyGraphicsOverlayResult>> IdentifyGraphicsOverlaysAsync(Point screenPoint, double tolerance, bool returnPopupsOnly, long maximumResultsPerOverlay) => this.PlatformGeoViewOrThrow.IdentifyGraphicsOverlaysAsync(screenPoint.ToNativePoint(), tolerance, returnPopupsOnly, maximumResultsPerOverlay);

	/// <summary>
	/// Performs an identify operation on the provided layer at a given screen position.
	/// </summary>
	public Task<Data.IdentifyLayerResult> IdentifyLayerAsync(Mapping.Layer layer, Point screenPoint, double tolerance, bool returnPopupsOnly) => this.PlatformGeoViewOrThrow.IdentifyLayerAsync(layer, screenPoint.ToNativePoint(), tolerance, returnPopupsOnly);

	/// <summary>
	/// Performs an identify operation with cancellation support on the provided layer at a given screen position.
	/// </summary>
	public Task<Data.IdentifyLayerResult> IdentifyLayerAsync(Mapping.Layer layer, Point screenPoint, double tolerance, bool returnPopupsOnly, CancellationToken cancellationToken) => this.PlatformGeoViewOrThrow.IdentifyLayerAsync(layer, screenPoint.ToNativePoint(), tolerance, returnPopupsOnly, cancellationToken);
	
	/// <summary>
	/// Performs an identify operation with user-defined maximum results on the provided layer at a given screen position.
	/// </summary>
	public Task<Data.IdentifyLayerResult> IdentifyLayerAsync(Mapping.Layer layer, Point screenPoint, double tolerance, bool returnPopupsOnly, long maximumResults) => this.PlatformGeoViewOrThrow.IdentifyLayerAsync(layer, screenPoint.ToNativePoint(), tolerance, returnPopupsOnly, maximumResults);
	
	/// <summary>
	/// Performs an identify operation with cancellation support and user-defined maximum results on the provided layer at a given screen position.
	/// </summary>
	public Task<Data.IdentifyLayerResult> IdentifyLayerAsync(Mapping.Layer layer, Point screenPoint, double tolerance, bool returnPopupsOnly, long maximumResults, CancellationToken cancellationToken) => this.PlatformGeoViewOrThrow.IdentifyLayerAsync(layer, screenPoint.ToNativePoint(), tolerance, returnPopupsOnly, maximumResults, cancellationToken);
	
	/// <summary>
	/// Performs an identify operation on all layers at a given screen position.
	/// </summary>
	public Task<IReadOnlyList<Data.IdentifyLayerResult>> IdentifyLayersAsync(Point screenPoint, double tolerance, bool returnPopupsOnly) => this.PlatformGeoViewOrThrow.IdentifyLayersAsync(screenPoint.ToNativePoint(), tolerance, returnPopupsOnly);
	
	/// <summary>
	/// Performs an identify operation with cancellation support on all layers at a given screen position.
	/// </summary>
	public Task<IReadOnlyList<Data.IdentifyLayerResult>> IdentifyLayersAsync(Point screenPoint, double tolerance, bool returnPopupsOnly, CancellationToken cancellationToken) => this.PlatformGeoViewOrThrow.IdentifyLayersAsync(screenPoint.ToNativePoint(), tolerance, returnPopupsOnly, cancellationToken);

	/// <summary>
	/// Performs an identify operation with user-defined maximum results on all layers at a given screen position.
	/// </summary>
	public Task<IReadOnlyList<Data.IdentifyLayerResult>> IdentifyLayersAsync(Point screenPoint, double tolerance, bool returnPopupsOnly, long maximumResultsPerLayer) => this.PlatformGeoViewOrThrow.IdentifyLayersAsync(screenPoint.ToNativePoint(), tolerance, returnPopupsOnly, maximumResultsPerLayer);
	
	/// <summary>
	/// Performs an identify operation with cancellation support and user-defined maximum results on all layers at a given screen position.
	/// </summary>
	public Task<IReadOnlyList<Data.IdentifyLayerResult>> IdentifyLayersAsync(Point screenPoint, double tolerance, bool returnPopupsOnly, long maximumResultsPerLayer, CancellationToken cancellationToken) => this.PlatformGeoViewOrThrow.IdentifyLayersAsync(screenPoint.ToNativePoint(), tolerance, returnPopupsOnly, maximumResultsPerLayer, cancellationToken);


#region Events
	/// <summary>
	/// Fires when all layers are finished drawing in the view.
	/// This event might fire repeatedly during a Viewpoint change.
	/// </summary>
	public event EventHandler? NavigationCompleted;
	void IGeoView.NavigationCompleted(EventArgs e) => NavigationCompleted?.Invoke(this, e);

	/// <summary>
	/// Fires before and after the view is drawn. 
	/// </summary>
	public event EventHandler<UI.DrawStatusChangedEventArgs>? DrawStatusChanged;
	void IGeoView.DrawStatusChanged(UI.DrawStatusChangedEventArgs e) => DrawStatusChanged?.Invoke(this, e);

	/// <summary>
	/// Fires when the view state of a layer in the map changes.
	/// </summary>  
	public event EventHandler<Mapping.LayerViewStateChangedEventArgs>? LayerViewStateChanged;
	void IGeoView.LayerViewStateChanged(Mapping.LayerViewStateChangedEventArgs e) => LayerViewStateChanged?.Invoke(this, e);

	/// <summary>
	/// Fires when the map's spatial reference changed.
	/// </summary>
	public event EventHandler? SpatialReferenceChanged;
	void IGeoView.SpatialReferenceChanged(EventArgs e) => SpatialReferenceChanged?.Invoke(this, e);

	/// <summary>
	/// Fires when the view's viewpoint changes.
	/// </summary>
	public event EventHandler? ViewpointChanged;
	void IGeoView.ViewpointChanged(EventArgs e) => ViewpointChanged?.Invoke(this, e);

	/// <summary>
	/// Fires when a single tap has occurred.
	///	</summary>
	public event EventHandler<GeoViewInputEventArgs>? GeoViewTapped;
	void IGeoView.GeoViewTapped(GeoViewInputEventArgs e) => GeoViewTapped?.Invoke(this, e);

	/// <summary>
	/// Fires when a double tap has occurred.
	/// </summary>
	public event EventHandler<GeoViewInputEventArgs>? GeoViewDoubleTapped;
	void IGeoView.GeoViewDoubleTapped(GeoViewInputEventArgs e) => GeoViewDoubleTapped?.Invoke(this, e);

	/// <summary>
	/// Fires when holding down the mouse or touch.
	/// </summary>
	public event EventHandler<GeoViewInputEventArgs>? GeoViewHolding;
	void IGeoView.GeoViewHolding(GeoViewInputEventArgs e) => GeoViewHolding?.Invoke(this, e);

	void IGeoView.PropertyChanged(string propertyName) => base.OnPropertyChanged(propertyName);
#endregion Events

#region IGeoView properties

	/// <summary>
	/// Gets or sets which Graphics Overlays will be drawn on the map.
	/// </summary>
	public UI.GraphicsOverlayCollection GraphicsOverlays
	{
		get => GetValue(GraphicsOverlaysProperty) as UI.GraphicsOverlayCollection;
		set => SetValue(GraphicsOverlaysProperty, value);
	}
	public static readonly BindableProperty GraphicsOverlaysProperty = BindableProperty.Create(
		nameof(GraphicsOverlays),
		typeof(UI.GraphicsOverlayCollection),
		typeof(GeoView));

	/// <summary>
	/// Gets or sets whether the attribution text is visible in the view.
	/// </summary>
	public bool IsAttributionTextVisible
	{
		get => (bool)GetValue(IsAttributionTextVisibleProperty);
		set => SetValue(IsAttributionTextVisibleProperty, value);
	}
	public static readonly BindableProperty IsAttributionTextVisibleProperty = BindableProperty.Create(
		nameof(IsAttributionTextVisible),
		typeof(bool),
		typeof(GeoView),
		true);
	
	/// <summary>
	/// Gets the attribution string of all visible layers.
	/// </summary>
	public string AttributionText => PlatformGeoView?.AttributionText ?? string.Empty;

	/// <summary>
	/// Gets or sets the label definitions for the view.
	/// </summary>
	public UI.ViewLabelProperties Labeling
	{
		get => GetValue(LabelingProperty) as UI.ViewLabelProperties;
		set => SetValue(LabelingProperty, value);
	}
	public static readonly BindableProperty LabelingProperty = BindableProperty.Create(
		nameof(Labeling),
		typeof(UI.ViewLabelProperties),
		typeof(GeoView));

	/// <summary>
	/// Gets or sets how much space to inset the edges of the view for the viewpoint.
	/// </summary>
	public Thickness ViewInsets
	{
		get => (Thickness)GetValue(ViewInsetsProperty);
		set => SetValue(ViewInsetsProperty, value);
	}
	public static readonly BindableProperty ViewInsetsProperty = BindableProperty.Create(
		nameof(ViewInsets),
		typeof(Thickness),
		typeof(GeoView),
		new Thickness(0.0));
	
	/// <summary>
	/// Gets or sets the time extent that the view should use to display time-sensitive features. 
	/// </summary>
	public TimeExtent? TimeExtent
	{
		get => GetValue(TimeExtentProperty) as TimeExtent;
		set => SetValue(TimeExtentProperty, value);
	}
	public static readonly BindableProperty TimeExtentProperty = BindableProperty.Create(
		nameof(TimeExtent),
		typeof(TimeExtent),
		typeof(GeoView));

	/// <summary>
	/// Gets the spatial reference of the platform-specific view.
	/// </summary>
	public Geometry.SpatialReference? SpatialReference => PlatformGeoView?.SpatialReference;

	/// <summary>
	/// Gets a value (System.Boolean) that indicates whether the map supports wrap around.
	/// </summary>
	public bool IsWrapAroundEnabled => PlatformGeoView?.IsWrapAroundEnabled ?? true;

	/// <summary>
	/// Gets whether the view is currently navigating its viewpoint.
	/// </summary>
	public bool IsNavigating => PlatformGeoView?.IsNavigating ?? false;

	/// <summary>
	/// Gets a flag indicating the draw status of a view.
	/// </summary>
	public UI.DrawStatus DrawStatus => PlatformGeoView?.DrawStatus ?? UI.DrawStatus.Completed;

	/// <summary>
	/// Gets or sets the GeoView's selection properties.
	/// </summary>
	public UI.SelectionProperties? SelectionProperties
	{
		get => GetValue(SelectionPropertiesProperty) as UI.SelectionProperties;
		set => SetValue(SelectionPropertiesProperty, value);
	}
	public static readonly BindableProperty SelectionPropertiesProperty = BindableProperty.Create(
		nameof(SelectionProperties),
		typeof(UI.SelectionProperties),
		typeof(GeoView));
#endregion IGeoView properties
}

/// <summary>
/// Represents the event data for input events triggered on a GeoView.
/// </summary>
/// <remarks>
/// This class provides information about user interactions such as taps, clicks, and touches
/// on the GeoView control, including the screen position, map location, and whether
/// the event has been handled.
/// </remarks>
public sealed class GeoViewInputEventArgs : System.EventArgs
{
	private readonly UI.Controls.GeoViewInputEventArgs _args;

	internal GeoViewInputEventArgs(UI.Controls.GeoViewInputEventArgs args)
	{
		_args = args;
	}

	/// <summary>
	/// Gets the position of the input event in device-independent pixels (DIPs) relative to the GeoView control.
	/// </summary>
	/// <remarks>
	/// This property provides the screen coordinates where the input event occurred, which can be
	/// useful for determining where a user tapped, clicked, or touched within the GeoView control.
	/// </remarks>
	public Point Position => _args.Position.ToMauiPoint();
	
	/// <summary>
	/// Gets the location on the map where the input event occurred.
	/// </summary>
	public Geometry.MapPoint Location => _args.Location;

	/// <summary>
	/// Gets or sets a value indicating whether the input event has been handled.
	/// </summary>
	/// <remarks>
	/// When set to <c>true</c>, indicates that the event has been processed and should not be propagated further.
	/// This is typically used to prevent additional event handling or to stop event bubbling in the visual tree.
	/// </remarks>
	public bool Handled
	{
		get => _args.Handled;
		set => _args.Handled = value;
	}
}
