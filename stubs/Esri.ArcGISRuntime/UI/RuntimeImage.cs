// Stand-in for the map SDK core (Esri.ArcGISRuntime.UI): an image held as encoded bytes; nothing is rendered.
namespace Esri.ArcGISRuntime.UI
{
    public partial class RuntimeImage
    {
        private readonly byte[] _data;

        public RuntimeImage(byte[] data)
        {
            _data = data ?? Array.Empty<byte>();
        }

        public Task<Stream> GetEncodedBufferAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<Stream>(new MemoryStream(_data, false));
        }
    }
}
