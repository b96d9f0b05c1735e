/*
 * Adapts a RuntimeImage into a MAUI ImageSource that pulls the image's encoded bytes only when
 * MAUI asks for its stream. ToImageSourceAsync returns an already-completed task holding the
 * wrapper. The wrapper's Stream delegate forwards MAUI's cancellation token to
 * GetEncodedBufferAsync.
 */
using Esri.ArcGISRuntime.Internal;
using Esri.ArcGISRuntime.Properties;
using Esri.ArcGISRuntime.UI;
using System.Threading.Tasks;

namespace Esri.ArcGISRuntime.Maui
{
    public static class RuntimeImageExtensions
    {
        /// <summary>
        /// Creates an ImageSource that reads the encoded image data of a RuntimeImage
        /// </summary>
        /// <param name="image">RuntimeImage object to create ImageSource from</param>
        /// <returns>Task that returns ImageSource from a RuntimeImage object</returns>
        public static Task<Microsoft.Maui.Controls.ImageSource> ToImageSourceAsync(this RuntimeImage image)
        {
            // A null image yields a completed task holding a null ImageSource rather than an
            // exception.
            if (image == null)
                return Task.FromResult<Microsoft.Maui.Controls.ImageSource>(null);

            // No image data is read here; the task is complete before any I/O happens.
            return Task.FromResult((Microsoft.Maui.Controls.ImageSource)new RuntimeImageSource(image));
        }

        class RuntimeImageSource : Microsoft.Maui.Controls.StreamImageSource
        {
            private readonly RuntimeImage _image;

            public RuntimeImageSource(RuntimeImage image)
            {
                _image = image;
            }

            /// <summary>
            /// Fixed to GetStreamFunction; the setter throws NotSupportedException, so the source
            /// cannot be pointed at another stream.
            /// </summary>
            public override System.Func<System.Threading.CancellationToken, Task<System.IO.Stream>> Stream
            {
                get
                {
                    return GetStreamFunction;
                }

                set
                {
                    throw new System.NotSupportedException();
                }
            }

            private Task<System.IO.Stream> GetStreamFunction(System.Threading.CancellationToken userToken)
            {
                // Each call starts a new GetEncodedBufferAsync request with the caller's token.
                return _image.GetEncodedBufferAsync(userToken);
            }
        }
    }
}
