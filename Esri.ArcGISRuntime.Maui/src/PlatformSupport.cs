// Stand-in for the map SDK core's internal helpers that the wrapper calls: point and color conversions, the weak event listener, the type converters.
using System.ComponentModel;

namespace Esri.ArcGISRuntime.Maui
{
    /// <summary>
    /// Conversions between MAUI's points and colors and the core view's native ones.
    /// </summary>
    internal static class PlatformConversions
    {
        public static System.Drawing.PointF ToNativePoint(this Point point) => new System.Drawing.PointF((float)point.X, (float)point.Y);

        public static Point ToMauiPoint(this System.Drawing.PointF point) => new Point(point.X, point.Y);

        public static System.Drawing.Color ToNativeColor(this Color color) => System.Drawing.Color.FromArgb((int)(color.Alpha * 255), (int)(color.Red * 255), (int)(color.Green * 255), (int)(color.Blue * 255));
    }

    /// <summary>
    /// Forwards an event of a source to an instance that it holds weakly, so the source does not keep the instance alive.
    /// </summary>
    internal sealed class WeakEventListener<TInstance, TSource, TEventSender, TEventArgs>
        where TInstance : class
        where TSource : class
    {
        private readonly WeakReference<TInstance> _instance;
        private TSource _source;

        public WeakEventListener(TInstance instance, TSource source)
        {
            _instance = new WeakReference<TInstance>(instance);
            _source = source;
        }

        public Action<TInstance, TEventSender, TEventArgs> OnEventAction { get; set; }

        public Action<TInstance, TSource, WeakEventListener<TInstance, TSource, TEventSender, TEventArgs>> OnDetachAction { get; set; }

        public void OnEvent(TEventSender sender, TEventArgs eventArgs)
        {
            if (_instance.TryGetTarget(out var instance))
            {
                OnEventAction?.Invoke(instance, sender, eventArgs);
            }
            else
            {
                Detach();
            }
        }

        public void Detach()
        {
            if (_source != null)
            {
                _instance.TryGetTarget(out var instance);
                OnDetachAction?.Invoke(instance, _source, this);
                _source = null;
            }
        }
    }

    /// <summary>Type converter named by <see cref="MapView.Map"/>.</summary>
    internal sealed class MapConverter : TypeConverter { }

    /// <summary>Type converter named by <see cref="SceneView.Scene"/>.</summary>
    internal sealed class SceneConverter : TypeConverter { }
}

// Imported by the wrapper's files; the core stand-in has no internal types for them.
namespace Esri.ArcGISRuntime.Internal
{
}
