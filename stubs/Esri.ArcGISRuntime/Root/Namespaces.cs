// Stand-in for the map SDK core (Esri.ArcGISRuntime): namespaces that callers import but use no type from.
namespace Esri.ArcGISRuntime.Exceptions
{
    internal static class RootNamespaceMarker
    {
    }
}

namespace Esri.ArcGISRuntime.Properties
{
    internal static class RootNamespaceMarker
    {
    }
}

namespace Esri.ArcGISRuntime.Http
{
    internal static class RootNamespaceMarker
    {
    }
}

namespace Esri.ArcGISRuntime.Ogc
{
    internal static class RootNamespaceMarker
    {
    }
}

namespace Esri.ArcGISRuntime.Editing
{
    internal static class RootNamespaceMarker
    {
    }
}
