#if ANDROID
using Android.Util;
using AndroidX.Core.App;
#endif
using Esri.ArcGISRuntime.Internal;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using System;
using System.ComponentModel;

namespace Esri.ArcGISRuntime.Maui.Handlers;

/// <summary>
/// Provides a base class for all views that derive from <see cref="GeoView"/>.
/// </summary>
/// <typeparam name="S">The mapped geoview instance.</typeparam>
/// <typeparam name="T">A <see cref="T:UI.Controls.GeoView" />.</typeparam>
public abstract class GeoViewHandler<S, T> : Microsoft.Maui.Handlers.ViewHandler<S, T> 
	where S : class, IGeoView 
	where T : UI.Controls.GeoView
{
	// Handlers connect the cross platform Maui GeoView (MapView, SceneView) with the native Android GeoView.
	// The WeakEventListener instances below passively listen to events of the native GeoView and forward them.

	private WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, UI.Controls.GeoViewInputEventArgs>? GeoViewTappedHandler;
	private WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, UI.Controls.GeoViewInputEventArgs>? GeoViewDoubleTappedHandler;
	private WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, UI.Controls.GeoViewInputEventArgs>? GeoViewHoldingHandler;
	private WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, UI.DrawStatusChangedEventArgs>? DrawStatusChangedHandler;
	private WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, EventArgs>? NavigationCompletedHandler;
	private WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, LayerViewStateChangedEventArgs>? LayerViewStateChangedHandler;
	private WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, EventArgs>? SpatialReferenceChangedHandler;
	private WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, EventArgs>? ViewpointChangedHandler;
	private WeakEventListener<GeoViewHandler<S, T>, INotifyPropertyChanged, object, PropertyChangedEventArgs>? PropertyChangedHandler;


	// Collect all mappers for handling changes in Maui views to update the native Android view
	public static PropertyMapper<IGeoView, GeoViewHandler<S, T>> GeoViewMapper = new(ViewMapper)
	{
		[nameof(IGeoView.IsAttributionTextVisible)] = MapIsAttributionTextVisible,
		[nameof(IGeoView.GraphicsOverlays)] = MapGraphicsOverlays,
		[nameof(IGeoView.SelectionProperties)] = MapSelectionProperties,
		[nameof(IGeoView.Labeling)] = MapLabeling,
		[nameof(IGeoView.ViewInsets)] = MapViewInsets,
		[nameof(IGeoView.TimeExtent)] = MapTimeExtent,
	};

	// The GeoView is an abstract class and must be subclassed for map and scene view handlers. In this area we define only 
	// handling that is common to all GeoView subclasses.
	private protected GeoViewHandler(PropertyMapper mapper)
		: base(mapper)
	{ }

	// Wire up all events of the native Android view to the corresponding Maui view.
	protected override void ConnectHandler(T nativeView)
	{
		// The base connection runs first, so the native view is fully set up before any listener
		// attaches to its events.
		base.ConnectHandler(nativeView);

		// Each listener holds the handler weakly. The native view's event therefore does not keep
		// the handler, or the Maui view behind it, alive. OnDetachAction gives Detach the exact
		// delegate it must remove from the source.
		GeoViewTappedHandler = new WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, UI.Controls.GeoViewInputEventArgs>(this, nativeView)
		{
			OnEventAction = (instance, sender, eventArgs) => instance.OnGeoViewTapped(instance, eventArgs),
			OnDetachAction = (instance, originalSource, weakEventListener) => originalSource.GeoViewTapped -= weakEventListener.OnEvent,
		};
		// Every subscription made here needs a matching Detach in DisconnectHandler. Any new
		// listener added in this method must also be added there.
		nativeView.GeoViewTapped += GeoViewTappedHandler.OnEvent;
		
		GeoViewDoubleTappedHandler = new WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, UI.Controls.GeoViewInputEventArgs>(this, nativeView)
		{
			OnEventAction = (instance, sender, eventArgs) => instance.OnGeoViewDoubleTapped(instance, eventArgs),
			OnDetachAction = (instance, originalSource, weakEventListener) => originalSource.GeoViewDoubleTapped -= weakEventListener.OnEvent,
		};
		nativeView.GeoViewDoubleTapped += GeoViewDoubleTappedHandler.OnEvent;
		
		GeoViewHoldingHandler = new WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, UI.Controls.GeoViewInputEventArgs>(this, nativeView)
		{
			OnEventAction = (instance, sender, eventArgs) => instance.OnGeoViewHolding(instance, eventArgs),
			OnDetachAction = (instance, originalSource, weakEventListener) => originalSource.GeoViewHolding -= weakEventListener.OnEvent,
		};
		nativeView.GeoViewHolding += GeoViewHoldingHandler.OnEvent;
		
		DrawStatusChangedHandler = new WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, UI.DrawStatusChangedEventArgs>(this, nativeView)
		{
			OnEventAction = (instance, sender, eventArgs) => instance.OnDrawStatusChanged(instance, eventArgs),
			OnDetachAction = (instance, originalSource, weakEventListener) => originalSource.DrawStatusChanged -= weakEventListener.OnEvent,
		};
		nativeView.DrawStatusChanged += DrawStatusChangedHandler.OnEvent;
		
		NavigationCompletedHandler = new WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, EventArgs>(this, nativeView)
		{
			OnEventAction = (instance, sender, eventArgs) => instance.OnNavigationCompleted(instance, eventArgs),
			OnDetachAction = (instance, originalSource, weakEventListener) => originalSource.NavigationCompleted -= weakEventListener.OnEvent,
		};
		nativeView.NavigationCompleted += NavigationCompletedHandler.OnEvent;
		
		LayerViewStateChangedHandler = new WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, LayerViewStateChangedEventArgs>(this, nativeView)
		{
			OnEventAction = (instance, sender, eventArgs) => instance.OnLayerViewStateChanged(instance, eventArgs),
			OnDetachAction = (instance, originalSource, weakEventListener) => originalSource.LayerViewStateChanged -= weakEventListener.OnEvent,
		};
		nativeView.LayerViewStateChanged += LayerViewStateChangedHandler.OnEvent;
		
		SpatialReferenceChangedHandler = new WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, EventArgs>(this, nativeView)
		{
			OnEventAction = (instance, sender, eventArgs) => instance.OnSpatialReferenceChanged(instance, eventArgs),
			OnDetachAction = (instance, originalSource, weakEventListener) => originalSource.SpatialReferenceChanged -= weakEventListener.OnEvent,
		};
		nativeView.SpatialReferenceChanged += SpatialReferenceChangedHandler.OnEvent;
		
		ViewpointChangedHandler = new WeakEventListener<GeoViewHandler<S, T>, UI.Controls.GeoView, object, EventArgs>(this, nativeView)
		{
			OnEventAction = (instance, sender, eventArgs) => instance.OnViewpointChanged(instance, eventArgs),
			OnDetachAction = (instance, originalSource, weakEventListener) => originalSource.ViewpointChanged -= weakEventListener.OnEvent,
		};
		nativeView.ViewpointChanged += ViewpointChangedHandler.OnEvent;
		
		// PropertyChanged is forwarded only when the native view implements
		// INotifyPropertyChanged. Otherwise PropertyChangedHandler stays null, and the
		// null-conditional Detach skips it.
		if (nativeView is INotifyPropertyChanged npcNativeView)
		{
			PropertyChangedHandler = new WeakEventListener<GeoViewHandler<S, T>, INotifyPropertyChanged, object, PropertyChangedEventArgs>(this, npcNativeView)
			{
				OnEventAction = (instance, sender, eventArgs) => instance.OnPropertyChanged(instance, eventArgs),
				OnDetachAction = (instance, originalSource, weakEventListener) => originalSource.PropertyChanged -= weakEventListener.OnEvent,
			};
			npcNativeView.PropertyChanged += PropertyChangedHandler.OnEvent;
		}
	}

	public override void SetVirtualView(IView view)
	{
		// Loaded and Unloaded are subscribed here, and not in ConnectHandler, because they are
		// events of the Maui element rather than the native view. DisconnectHandler removes them
		// again through MauiGeoView.
		if (view is VisualElement visualElement)
		{
			// track loading and unloading of the visual element
			visualElement.Loaded += GeoViewHandler_Loaded;
			visualElement.Unloaded += GeoViewHandler_Unloaded;
		}
		// The event subscriptions are added before the base call sets VirtualView.
		base.SetVirtualView(view);
	}

	private void GeoViewHandler_Loaded(object? sender, EventArgs e)
	{
#if ANDROID
		if (Context is AndroidX.AppCompat.App.AppCompatActivity appCompatActivity &&
			PlatformGeoView is not null)
		{
			// The native GeoView is registered as an AndroidX lifecycle observer so it follows the
			// activity's pause and resume. This only happens when the Context is an
			// AppCompatActivity; any other context leaves the view without lifecycle tracking.
			appCompatActivity.Lifecycle.AddObserver(PlatformGeoView);
		}
#endif
	}

	private void GeoViewHandler_Unloaded(object? sender, EventArgs e)
	{
#if ANDROID
		if (Context is AndroidX.AppCompat.App.AppCompatActivity appCompatActivity &&
			PlatformGeoView is not null)
		{
			// This mirrors Loaded. Unloaded removes the observer so the activity's lifecycle does
			// not keep a reference to a view that is no longer shown.
			appCompatActivity.Lifecycle.RemoveObserver(PlatformGeoView);
		}
#endif
	}

	// When a GeoView instance is disconnected we clean up the WeakEventListener objects we instantiated when the 
	// instance was connected, so that the native view does not keep the managed VirtualView alive longer than necessary.
	protected override void DisconnectHandler(T nativeView)
	{
		// Check the status of each WeakEventListener instance and detach if it exists.
		GeoViewTappedHandler?.Detach();
		// Each Detach is null-conditional because a listener stays null if ConnectHandler never
		// ran for it, as with PropertyChangedHandler above.
		GeoViewDoubleTappedHandler?.Detach();
		GeoViewHoldingHandler?.Detach();
		DrawStatusChangedHandler?.Detach();
		NavigationCompletedHandler?.Detach();
		LayerViewStateChangedHandler?.Detach();
		SpatialReferenceChangedHandler?.Detach();
		ViewpointChangedHandler?.Detach();
		PropertyChangedHandler?.Detach();

		// Clean up the PlatformGeoView properties, which otherwise will keep strong references (as in JNI GlobalReferences)
		// to the VirtualView (which is the Maui.GeoView subclass instance).

		nativeView.SelectionProperties = null;
		// These are cleared before disposal and before the base call. The native view would
		// otherwise keep holding the managed overlays, labeling and selection objects through JNI
		// global references.
		nativeView.Labeling = null;
		nativeView.GraphicsOverlays = null;

		// Runs the default DisconnectHandler behavior.
		base.DisconnectHandler(nativeView);

		// Disposal comes after base.DisconnectHandler, so the base teardown still runs against a
		// live native view. The disposed view must not be reused by a later ConnectHandler.
		if (nativeView is IDisposable disposableGeoViewInstance)
		{
			disposableGeoViewInstance.Dispose();
		}

		// Unsubscribe from the Loaded and Unloaded events.
		if (MauiGeoView is VisualElement visualElement)
		{
			visualElement.Loaded -= GeoViewHandler_Loaded;
			visualElement.Unloaded -= GeoViewHandler_Unloaded;
		}
	}

	// These methods map .NET Maui (cross platform) GeoView property changes to their corresponding property or method in the 
	// native Android platform View implementation.
	//
	// Property settings may arrive before the native GeoView is available, which is why each of them checks:
	//
	//		if(handler.PlatformGeoView is not null) ...

	public static void MapSelectionProperties(GeoViewHandler<S, T> handler, IGeoView geoView)
	{
		// Property mappers can fire before the platform view is created. In that case the value is
		// skipped and applied on a later mapping pass.
		if (handler.PlatformGeoView is not null)
		{
			handler.PlatformGeoView.SelectionProperties = geoView.SelectionProperties;
		}
	}

	public static void MapGraphicsOverlays(GeoViewHandler<S, T> handler, IGeoView geoView)
	{
		if (handler.PlatformGeoView is not null)
		{
			// The same collection instance is handed to the native view. The native view holds it
			// until DisconnectHandler sets it back to null.
			handler.PlatformGeoView.GraphicsOverlays = geoView.GraphicsOverlays;
		}
	}

	public static void MapLabeling(GeoViewHandler<S, T> handler, IGeoView geoView)
	{
		if(handler.PlatformGeoView is not null)
		{
			handler.PlatformGeoView.Labeling = geoView.Labeling;
		}
	}

	public static void MapViewInsets(GeoViewHandler<S, T> handler, IGeoView geoView)
	{
		// The mapper can run before the native view exists. Returning early drops this value, and
		// it is applied when the mapper runs again for the connected view.
		if (handler.PlatformGeoView is null)
		{
			return;
		}

#if ANDROID
		var thickness = geoView.ViewInsets;

		// Convert from device independent units to pixels using the display density
		var metrics = ExtensionMethods.GetDisplayMetrics();
		// Each edge is scaled by the display density and truncated toward zero, not rounded. At
		// density 2.625, an inset of 10 gives (int)26.25 = 26 pixels, and an inset of 0.3 gives
		// (int)0.7875 = 0.
		int left = (int)(thickness.Left * metrics.Density);
		int top = (int)(thickness.Top * metrics.Density);
		int right = (int)(thickness.Right * metrics.Density);
		int bottom = (int)(thickness.Bottom * metrics.Density);

		// Insets are passed in physical pixels, so a Maui Thickness in device independent units
		// must be converted first.
		handler.PlatformGeoView.SetViewInsets(left, top, right, bottom);
#endif
	}

	public static void MapTimeExtent(GeoViewHandler<S, T> handler, IGeoView geoView)
	{
		if (handler.PlatformGeoView is not null)
		{
			handler.PlatformGeoView.TimeExtent = geoView.TimeExtent;
		}
	}

	public static void MapIsAttributionTextVisible(GeoViewHandler<S, T> handler, IGeoView geoView)
	{
		if (handler.PlatformGeoView is not null)
		{
			handler.PlatformGeoView.IsAttributionTextVisible = geoView.IsAttributionTextVisible;
		}
	}

	// WeakEventListener related method implementations.
	// Events emanating from the platform GeoView are redirected to MauiGeoView, so that any subscribers to the 
	// Maui.GeoView events (e.g. GeoViewTapped) get notified.

	void OnGeoViewTapped(object sender, UI.Controls.GeoViewInputEventArgs e)
	{
		// The native input args are wrapped in the Maui GeoViewInputEventArgs type before being
		// raised. MauiGeoView is null once the virtual view is gone, and the event is then
		// dropped.
		MauiGeoView?.GeoViewTapped(new GeoViewInputEventArgs(e));
	}

	void OnGeoViewDoubleTapped(object sender, UI.Controls.GeoViewInputEventArgs e)
	{
		MauiGeoView?.GeoViewDoubleTapped(new GeoViewInputEventArgs(e));
	}

	void OnGeoViewHolding(object sender, UI.Controls.GeoViewInputEventArgs e)
	{
		MauiGeoView?.GeoViewHolding(new GeoViewInputEventArgs(e));
	}

	void OnDrawStatusChanged(object sender, UI.DrawStatusChangedEventArgs e)
	{
		// Unlike the input events, these args are forwarded without wrapping. The Maui side
		// receives the same native args object.
		MauiGeoView?.DrawStatusChanged(e);
	}

	void OnNavigationCompleted(object sender, EventArgs e)
	{
		MauiGeoView?.NavigationCompleted(e);
	}

	void OnLayerViewStateChanged(object sender, LayerViewStateChangedEventArgs e)
	{
		MauiGeoView?.LayerViewStateChanged(e);
	}

	void OnSpatialReferenceChanged(object sender, EventArgs e)
	{
		MauiGeoView?.SpatialReferenceChanged(e);
	}

	void OnViewpointChanged(object sender, EventArgs e)
	{
		MauiGeoView?.ViewpointChanged(e);
	}

	void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Only the property name is forwarded. The Maui view is expected to read the new value
		// itself.
		MauiGeoView?.PropertyChanged(e.PropertyName);
	}

	// Typed reference to the "Maui" (MapView or SceneView) instance which contains the value of the VirtualView property.
	private protected S? MauiGeoView => VirtualView;
	// Typed reference to the "Native" (MapView or SceneView) platform implementation of the VirtualView of Maui.
	private protected T? PlatformGeoView => PlatformView;
}
