#if !WINDOWS
using Microsoft.Maui.Hosting;
using Esri.ArcGISRuntime.UI.Controls;
using Esri.ArcGISRuntime.Maui.Handlers;
using Microsoft.Maui.Controls.Hosting;

namespace Esri.ArcGISRuntime.Maui;

public static class AppHostBuilderExtensions
{
	public static MauiAppBuilder UseArcGISRuntime(this MauiAppBuilder builder)
	{
		return UseArcGISRuntime(builder, null);
	}

	public static MauiAppBuilder UseArcGISRuntime(this MauiAppBuilder builder, Action<IArcGISConfiguration>? configure)
	{
		builder.ConfigureMauiHandlers(handlers =>
		{
			// Add custom Control handler to replace default one.
#if ANDROID
			handlers.AddHandler(typeof(MapView), typeof(MapViewHandler));
#elif IOS
			handlers.AddHandler(typeof(MapView), typeof(MapViewHandler));
#else
			handlers.AddHandler(typeof(MapView), typeof(MapViewHandler));
#endif
		});
		builder.ConfigureMauiHandlers(handlers =>
		{
			// Add custom Control handler to replace default one.
#if ANDROID
			handlers.AddHandler(typeof(SceneView), typeof(SceneViewHandler));
#elif IOS
			handlers.AddHandler(typeof(SceneView), typeof(SceneViewHandler));
#else
			handlers.AddHandler(typeof(SceneView), typeof(SceneViewHandler));
#endif
		});

		// The core's location source reports the position that the device's geolocation gives, then each new one while it listens.
		if (Location.SystemLocationDataSource.PositionProvider == null)
		{
			Geolocation.Default.LocationChanged += (sender, e) => Location.SystemLocationDataSource.ReportPosition(e.Location.Latitude, e.Location.Longitude);
			Location.SystemLocationDataSource.PositionProvider = async () =>
			{
				if (!Geolocation.Default.IsListeningForeground)
				{
					await Geolocation.Default.StartListeningForegroundAsync(new GeolocationListeningRequest());
				}
				var location = await Geolocation.Default.GetLastKnownLocationAsync() ?? await Geolocation.Default.GetLocationAsync();
				return location == null ? null : (location.Latitude, location.Longitude);
			};
		}
		ArcGISRuntimeEnvironment.Initialize(configure);
		return builder;
	}
}
#endif
