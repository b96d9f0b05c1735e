// Stand-in for the map SDK core: the app imports this namespace but uses none of its types.
namespace Esri.ArcGISRuntime.Tasks.Geocoding
{
    internal static partial class GeocodingNamespace
    {
    }
}
